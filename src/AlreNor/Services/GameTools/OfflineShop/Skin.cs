/*
 * Abstract model for one shop skin, built from a ShopProduct. Init matches a scriptable asset by
 * name, starts loading the icon and fetches the product's achievement threshold. Select activates
 * the product through the shop controller, then runs the subclass's OnActivate and records itself
 * as the manager's selection. Threshold getters feed the cell's status text. WaitForInit runs its
 * callbacks on the manager's coroutine runner once a product is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Managers.Utils;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Http;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using RSG;
using UnityEngine;

namespace AlreNor.Services.GameTools.OfflineShop
{
    [Serializable]
    public abstract class Skin<TCell,TSkin> : IComparable<Skin<TCell,TSkin>> where TCell : PlayerCell<TCell,TSkin> where TSkin : Skin<TCell,TSkin>, new()
    {
    
        public string name;
        public ShopProduct product;
        public Sprite img;
        public PlayerCell<TCell,TSkin> cell;
        private PlayerSkinScriptable scriptable;
        public AchievementThreshold achievement { get; private set; }
        /// <summary>
        /// This becomes true whether the threshold fetch succeeds or fails, so IsReady does not
        /// wait forever on a failed fetch.
        /// </summary>
        private bool achievementFetched = false;

        public Skin() { }

        public Skin(ShopProduct p)
        {
            Instantiate(p);
        }

        /// <summary>
        /// This is the entry point ShopManager uses after calling the parameterless constructor.
        /// The name comes from ProductId, which SetScriptable and GetImage then rely on.
        /// </summary>
        public void Instantiate(ShopProduct p)
        {
            product = p;
            name = p.ProductId;
            Init();
        }

        public void Init()
        {
            SetScriptable();
            // The returned promise is not used here. Calling it only fills the img cache in the
            // background.
            GetImage();
            product.GetAchievementThreshold()
                .Then(a =>
                {
                    achievementFetched = true;
                    achievement = a;
                })
                .Catch(err =>
                {
                    achievementFetched = true;
                });
        }

        public bool IsReady()
        {
            // A product with no matching scriptable asset never becomes ready, and that keeps the
            // whole shop's IsReady false.
            return product != null && scriptable != null && achievementFetched;
        }

        public PlayerSkinScriptable GetScriptable()
        {
            return scriptable;
        }

        public IPromise<bool> Select()
        {
            var prm = new Promise<bool>();
            WaitForInit(() =>
            {
                // WaitForInit returns once the product is set, when the asset lookup has run; this
                // check turns a missing asset into a rejection.
                if (scriptable == null)
                {
                    prm.Reject(new Exception("Scriptable not ready for " + product.ProductId));
                    return;
                }
                ShopController.ActivateProduct(product)
                    .Then(p =>
                    {
                        // Activate and its callback both call SetSelected. SetSelected ignores a
                        // repeat with the same ProductId, so the UI refreshes only once.
                        Activate(() =>
                        {
                            Singleton<ShopManager<TCell, TSkin>>.Instance.SetSelected(this);
                            prm.Resolve(true);
                        });
                    })
                    .Catch(err =>
                    {
                        ShellLog.LogError(ShellLog.LogSource.Shop, "Skin select error: " + err);
                        prm.Reject(err);
                    });
            });

            return prm;
        }

        public void Activate(Action a = null)
        {
            Singleton<ShopManager<TCell,TSkin>>.Instance.SetSelected(this);
            // Without an asset, OnActivate is deferred to a coroutine. That coroutine only waits
            // for a product, so OnActivate can still run with no asset.
            if (scriptable != null)
            {
                OnActivate(a);
            }
            else
            {
                WaitForInit(() =>
                {
                    OnActivate(a);
                });
            }
        }
        
        public IPromise<Sprite> GetImage()
        {
            // After the first successful load, the cached sprite is returned without another
            // request.
            if (img != null)
            {
                return Promise<Sprite>.Resolved(img);
            }
            var prm = new Promise<Sprite>();
            AlreNor.Services.DevTools.Media.GetSprite(product.IconURL).Then(s =>
            {
                img = s;
                prm.Resolve(s);
            }).Catch(err =>
            {
                prm.Reject(err);
            });
            return prm;
        }

        public string GetDescription()
        {
            if (achievement == null)
            {
                // Skins without an achievement have an empty description, except the manager's
                // default skin, which gets a fixed text.
                if (product.ProductId == Singleton<ShopManager<TCell, TSkin>>.Instance.DefaultSkinName)
                {
                    return "The original";
                }

                return String.Empty;
            }
            return achievement.Description;
        }

        public int GetThreshold()
        {
            if (achievement == null)
            {
                // Here and in the two getters below, -1 means there is no achievement. This
                // sentinel appears as-is in the cell's placeholder text.
                return -1;
            }
            return achievement.ThresholdValue;
        }
        
        public int GetThresholdUserValue()
        {
            if (achievement == null)
            {
                return -1;
            }
            return achievement.Achievement.UserValue;
        }

        public int GetRemainingThreshold()
        {
            if (achievement == null)
            {
                return -1;
            }
            // For example, a threshold of 10 with a user value of 4 gives 6. Once the user passes
            // the threshold, the value can be negative.
            return achievement.ThresholdValue - achievement.Achievement.UserValue;
        }
        
        public IPromise<AchievementReward> MarkRewardedWatched()
        {
            // This rejects when there is no achievement, and also for the achievement whose id is
            // "levels". Only other achievements are incremented and claimed, using the product id
            // when the achievement id is null.
            if (achievement == null || achievement.Achievement == null || achievement.Achievement.Id == "levels")
                return Promise<AchievementReward>.Rejected(new Exception("Not a rewarded skin"));
            return AchievementsController.IncrementUserValueAndClaim(achievement.Achievement.Id ?? product.ProductId);
        }

        public abstract void OnActivate(Action a = null);

        private void WaitForInit(Action a)
        {
            // The coroutine runs on the manager's MonoBehaviour, so it only advances while that
            // object is active.
            Singleton<ShopManager<TCell,TSkin>>.Instance.StartCoroutine(SubWaitForInit(a));
        }

        /// <summary>
        /// This polls once per frame until a product is assigned, then runs the callback.
        /// </summary>
        private IEnumerator SubWaitForInit(Action a)
        {
            while (product == null)
            {
                yield return null;
            }
            a();
        }

        private void SetScriptable()
        {
            var manager = Singleton<ShopManager<TCell,TSkin>>.Instance;
            foreach (var s in manager.SkinScriptables)
            {
                // The match ignores case, and the first matching asset wins. With no match,
                // scriptable stays null.
                if (s.name.ToLower() == product.ProductId.ToLower())
                {
                    scriptable = s;
                    break;
                }
            }
        }

        /// <summary>
        /// This orders skins by the product's Order, ascending. FillShop's sort uses it to decide
        /// cell order.
        /// </summary>
        public int CompareTo(Skin<TCell,TSkin> other)
        {
            return product.Order.CompareTo(other.product.Order);
        }


        /// <summary>
        /// This declares its own GetType with the same name as object.GetType. It returns the
        /// SkinType used to pick a cell holder and a locked mode.
        /// </summary>
        public abstract SkinType GetType();
        public abstract int GetPageIndex();
    }
}
