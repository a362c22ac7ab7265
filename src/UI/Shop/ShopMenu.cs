/*
 * Runs the skin shop tab. It loads the "skin" shop category once and caches it in a static field,
 * builds one SkinButton per product sorted by Order, and swaps the player's Snowboarder for the
 * chosen skin prefab from Resources. The selected skin id persists under "current_skin". Clicking
 * this window's tab moves the camera to the shop anchor and target and crossfades the upgrade menu
 * to "Shop", while any other tab restores the start view. Both switches stop working once
 * "gamestart" fires.
 */
using System.Collections.Generic;
using System.Linq;
using EasyUpgradeWindow = EasyUtils.EasyUpgradeWindow;
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using UI.StartMenu;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.Events;

namespace UI.Shop
{
    public class ShopMenu : MonoBehaviour
    {
        [SerializeField] private SkinButton skinButtonPrefab;
        [SerializeField] private CameraAnchor shopAnchor;
        [SerializeField] private CameraTarget shopTarget;
        [SerializeField] private EasyUpgradeWindow.Tab myTab;
        [SerializeField] private Transform content;
        [SerializeField] private GameObject wallet;
        [SerializeField] private GameObject shopBanner;

        /// <summary>
        /// Static flag that NewSkinNotification reads, and clears when it is disabled.
        /// </summary>
        public static bool hasUnlockedNewSkin;
        
        private List<ShopProduct> skins;
        private const string Path = "Skins/";
        private CameraTarget initialCameraTarget;
        private CameraAnchor initialCameraAnchor;
        private GameCamera gameCamera;

        private Animator upgradeMenuAnimator;
        private StartMenu.StartMenu startMenu;
        /// <summary>
        /// Static, so a reloaded scene reuses the loaded category instead of fetching it again.
        /// </summary>
        private static ShopCategory skinCategory;
        private bool isRaceStarted;
        private const float FixedTransitionDuration = 0.3f;

        /// <summary>
        /// Falls back to "default" when nothing is saved; only ButtonClicked and UnlockSkin write
        /// it.
        /// </summary>
        public static string CurrentSkin
        {
            get { return DataSave.Get("current_skin", "default"); }
            private set { DataSave.Set("current_skin", value); }
        }
        private void Start()
        {
	        if (skinCategory == null)
	        {
		        // The first load is asynchronous: the buttons and the current skin appear only
		        // when CategoryLoaded runs.
		        ShopController.GetCategory("skin").Done(CategoryLoaded);
	        }
	        else
	        {
		        LoadButtons();
		        InstantiateCurrentSkin();
	        }


            startMenu = FindObjectOfType<StartMenu.StartMenu>();
            EasyUpgradeWindow.Tab.onClick += TabClicked;
            gameCamera = FindObjectOfType<GameCamera>();
            upgradeMenuAnimator = GetComponentInParent<UpgradeMenu>().GetComponent<Animator>();
            // Captured before SetToDefaultMode, so the default view can return to them.
            initialCameraTarget = gameCamera.cameraTarget;
            initialCameraAnchor = gameCamera.cameraAnchor;

            SetToDefaultMode();

            // Once the race starts, tab clicks no longer move the camera or switch menus.
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, b => { isRaceStarted = true; });
        }

        private void TabClicked(EasyUpgradeWindow.Tab clickedTab)
        {
            if (clickedTab == myTab)
            {
                SetShopMode();
            }
            else
            {
                SetToDefaultMode();
            }
        }
        private void CategoryLoaded(ShopCategory category)
        {
            // Grants the free "default" skin, which is CurrentSkin's fallback id, before anything
            // reads ownership.
            EnsureDefaultSkinIsOwned();
            InstantiateCurrentSkin();
            // Set before LoadButtons, which reads it.
            skinCategory = category;
            LoadButtons();
        }

        private static void EnsureDefaultSkinIsOwned()
        {
            ShopController.UnlockShopProduct("skin", "default", amount: 1, paymentCurrency: CURRENCY.NONE);
        }

        private void LoadButtons()
        {
            skins = skinCategory.Products.Values.Select(v => v).ToList();
            // Sorted ascending by Order, so products with orders 2, 0 and 1 get buttons in the
            // order 0, 1, 2 under content.
            skins.Sort((p1, p2) => p1.Order.CompareTo(p2.Order));
            
            foreach (var skin in skins)
            {
                var button = Instantiate(skinButtonPrefab, content);
                button.Setup(skin);
                button.Button.onClick.AddListener(() => ButtonClicked(skin));
            }
        }

        private static void InstantiateCurrentSkin()
        {
            var prefab = LoadSkin(CurrentSkin);
            ApplySkin(prefab);
        }

        private static void ApplySkin(Snowboarder skinPrefab)
        {
            var currentSkin = Snowboarder.Player().gameObject;
            var position = currentSkin.transform.position;
            // Only the position carries over; the new instance starts with identity rotation.
            Destroy(currentSkin);
            Instantiate(skinPrefab, position, Quaternion.identity);
            Snowboarder.ResetPlayer();
        }

        private void ButtonClicked(ShopProduct skin)
        {
            var prefab = LoadSkin(skin);
            ApplySkin(prefab);
            CurrentSkin = skin.ProductId;
            // Refreshes every button, so the old selection turns Unlocked and the new one Active.
            UpdateButtonsState();
        }

        private void UpdateButtonsState()
        {
            var skinButtons = GetComponentsInChildren<SkinButton>();
            foreach (var b in skinButtons)
            {
                b.UpdateState();
            }
        }

        public static Snowboarder LoadSkin(ShopProduct skin)
        {
            return LoadSkin(skin.ProductId);
        }

        private static Snowboarder LoadSkin(string skinId)
        {
            // Loads the prefab at "Skins/<id>" inside a Resources folder; a missing id gives null.
            return Resources.Load<Snowboarder>(Path + skinId);
        }
        /// <summary>
        /// Grants the skin for free and makes it the saved selection, without swapping the model in
        /// the scene.
        /// </summary>
        public static void UnlockSkin(string skinId)
        {
            ShopController.UnlockShopProduct("skin", skinId, amount: 1, paymentCurrency: CURRENCY.NONE);
            CurrentSkin = skinId;
        }




        private void SetShopMode()
        {
            if (isRaceStarted)
            {
                return;
            }

            gameCamera.cameraAnchor = shopAnchor;
            gameCamera.cameraTarget = shopTarget;
            // The transition lasts 0.3 seconds rather than a fraction of the state's length.
            upgradeMenuAnimator.CrossFadeInFixedTime("Shop", FixedTransitionDuration);
            // Hide switches off the start menu's children; SetToDefaultMode shows them again.
            startMenu.Hide();
            shopBanner.SetActive(true);
        }

        private void SetToDefaultMode()
        {
            if (isRaceStarted)
            {
                return;
            }

            gameCamera.cameraAnchor = initialCameraAnchor;
            gameCamera.cameraTarget = initialCameraTarget;
            upgradeMenuAnimator.CrossFadeInFixedTime("Regular", FixedTransitionDuration);
            startMenu.Show();
            shopBanner.SetActive(false);
        }

        private void OnValidate()
        {
        }
    }
}
