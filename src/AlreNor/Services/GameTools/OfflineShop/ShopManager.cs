/*
 * Generic per-shop singleton that loads one shop category, builds a skin for each of its products,
 * and keeps track of the selected skin. Init fetches the category, then UpdateSkins creates the
 * skins and selects either the server's activated product or the default one. FillShop
 * instantiates a cell for each skin, and UpdateShopUI refreshes those cells and the owned counter
 * whenever the selection changes. Skins call back into this class through SetSelected, so
 * selection state lives here, not in the cells.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Managers.Utils;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class ShopManager<TCell, TSkin> : Singleton<ShopManager<TCell, TSkin>>
        where TCell : PlayerCell<TCell, TSkin>
        where TSkin : Skin<TCell, TSkin>, new()
    {   
        [Header("Shop vars")] 
        public string CategoryName = "skins";
        public string DefaultSkinName = "basic";
        [Header("Refs")] 
        public PlayerCell<TCell, TSkin> playerCellPrefab;
        public Dictionary<SkinType, Transform> playerCellHolder;
        public Text nbUnlockedText;
        public HorizontalScrollSnap shopScrollView;

        [Header("Title")]
        public Text titleText;
        public string[] titleTextValuesPerPage;

        /// <summary>
        /// This is set only through SetSelected, so it changes only when a different ProductId is
        /// selected.
        /// </summary>
        public Skin<TCell,TSkin> selected { get; private set; }
        public Skin<TCell,TSkin> previewSkin { get; private set; }
        public ShopCatalogue catalogue { get; private set; }
        public ShopCategory category { get; private set; }
        /// <summary>
        /// This stays null until the activated-product lookup in UpdateSkins settles. Methods that
        /// loop over it need Init's callback to have run first.
        /// </summary>
        public List<Skin<TCell,TSkin>> skins { get; private set; }
        
        public List<PlayerSkinScriptable> SkinScriptables;
        [Header("MISC")]
        public Text descriptionText;
        /// <summary>
        /// This guards FillShop so cells are created only once.
        /// </summary>
        [HideInInspector]
        public bool filled=false;
        
        private int _nbUnlocked = 0;
        
        /// <summary>
        /// Init sets this to -1.
        /// </summary>
        public int JumpOnPage { get; set; }

        /// <summary>
        /// The count is cached lazily. A cached value of 0 counts as "not computed", so with no
        /// owned skins the list is scanned again on every read. UpdateShopUI resets the cache and
        /// recounts it.
        /// </summary>
        public int nbUnlocked
        {
            get
            {
                if (_nbUnlocked == 0)
                {
                    _nbUnlocked = 0;
                    foreach (var s in skins)
                    {
                        if (s.product.IsOwned) _nbUnlocked++;
                    }
                }

                return _nbUnlocked;
            }
        }

        /// <summary>
        /// The optional callback runs after the skins are built and a selection has been requested,
        /// whether or not the activated-product lookup succeeded.
        /// </summary>
        public virtual void Init(Action a = null)
        {
            JumpOnPage = -1;
            selected = null;
            previewSkin = null;
            ShopController.GetCategory(CategoryName).Then(shopCategory =>
            {
                category = shopCategory;
                UpdateSkins(a);
            });
            
            if (titleText != null)
            {
                UpdatePageTitle(0);
                // The listener is removed before it is added, so calling Init again does not
                // register UpdatePageTitle twice.
                shopScrollView.OnSelectionPageChangedEvent.RemoveListener(UpdatePageTitle);
                shopScrollView.OnSelectionPageChangedEvent.AddListener(UpdatePageTitle);
            }
        }

        /// <summary>
        /// This is a linear scan by exact ProductId. It returns the first match, or null.
        /// </summary>
        public virtual Skin<TCell,TSkin> GetSkinWithId(string id)
        {
            foreach (var s in skins)
            {
                if (s.product.ProductId == id)
                    return s;
            }

            return null;
        }

        /// <summary>
        /// An unknown id resolves to false instead of rejecting.
        /// </summary>
        public virtual IPromise<bool> SelectSkinWithId(string id)
        {
            var s = GetSkinWithId(id);
            if (s != null)
                return SelectSkin(s);
            return Promise<bool>.Resolved(false);
        }

        public virtual IPromise<bool> SelectSkin(ShopProduct p)
        {
            var s = GetSkinWithId(p.ProductId);
            if (s != null)
                return SelectSkin(s);
            return Promise<bool>.Resolved(false);
        }

        public virtual IPromise<bool> SelectSkin(Skin<TCell,TSkin> s)
        {
            return s.Select();
        }

        public virtual void SetSelected(Skin<TCell, TSkin> s)
        {
            if (s != null)
            {
                // A null skin is ignored. The UI refreshes only when the ProductId actually
                // changes, so re-selecting the current skin does nothing here.
                if (selected == null || s.product.ProductId != selected.product.ProductId)
                {
                    selected = s;
                    UpdateShopUI();
                }
            }
        }

        public virtual void FillShop()
        {
            if (filled) return;
            // Sorting uses Skin.CompareTo, which orders skins by the product's Order value.
            skins.Sort();
            foreach (var s in skins)
            {
                var t = s.GetType();
                if (t == SkinType.None) continue;
                // Each non-None skin type needs an entry in playerCellHolder, or the dictionary
                // indexer throws.
                var cellHolder = playerCellHolder[t];
                var cell = Instantiate(playerCellPrefab, Vector3.zero, Quaternion.identity, cellHolder);
                cell.transform.SetSiblingIndex(999);
                // The cell and the skin are linked both ways, so UpdateShopUI can reach cells
                // through skins.
                cell.skin = s;
                s.cell = cell;
                cell.UpdateUI();
            }

            filled = true;
        }

        public virtual void UpdateShopUI()
        {
            _nbUnlocked = 0;
            foreach (var s in skins)
            {
                if (s.product.IsOwned) _nbUnlocked++;
                if (s != null && s.cell != null)
                {
                    var cell = (TCell)s.cell;
                    cell.UpdateUI();
                }
            }

            if (nbUnlockedText != null)
            {
                // For example, 3 owned skins out of 12 shows "3/12".
                nbUnlockedText.text = _nbUnlocked + "/" + skins.Count;
            }
        }

        public virtual bool IsReady()
        {
            // The shop is not ready until there are skins, one of them is selected, and every skin
            // has matched its asset and finished its achievement lookup.
            if (skins == null || skins.Count <= 0 || selected == null) return false;
            foreach (var s in skins)
            {
                if (!s.IsReady()) return false;
            }

            return true;
        }

        private void UpdateSkins(Action a = null)
        {
            var updatedSkins = new List<Skin<TCell,TSkin>>();
            // Instantiate on each new skin also runs Init, which matches the asset, starts loading
            // the image and fetches the achievement threshold.
            foreach (var p in category.Products.Values)
            {
                var s = new TSkin();
                s.Instantiate(p);
                updatedSkins.Add(s);
            }
            ShopController.GetCategoryActivated(CategoryName)
                .Then(product =>
                {
                    // Skins are published inside both branches, so the list is replaced only after
                    // the lookup settles. On failure the default skin is selected.
                    skins = updatedSkins;
                    if(product == null)
                        SelectDefault();
                    else
                        SelectSkin(product);
         
                    if (a != null)
                        a();
                })
                .Catch(err =>
                {
                    skins = updatedSkins;
                    SelectDefault();
                    if (a != null)
                        a();
                });
        }

        private System.Collections.IEnumerator InitSkins(List<Skin<TCell, TSkin>> l)
        {
            for (var i = 0; i < l.Count; i++)
            {
                l[i].Init();
                yield return null;
            }
        }
        
        private void UpdatePageTitle(int index)
        {
            // The page index is used directly as an index into titleTextValuesPerPage, so that
            // array needs one entry per scroll page.
            titleText.text = titleTextValuesPerPage[index];
        }

        private void SelectDefault()
        {   
            // The default product is unlocked with a count of 1 before it is selected. The
            // selection then goes through the normal SelectSkinWithId path.
            ShopController.UnlockShopProduct(CategoryName, DefaultSkinName, 1)
                .Then(product =>
                {
                    SelectSkinWithId(DefaultSkinName);
                })
                .Catch(e =>
                {
                    ShellLog.LogError(ShellLog.LogSource.Shop, e);
                });
        }
    }
}
