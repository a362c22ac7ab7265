/*
 * Base component for one shop cell showing a single skin. Start draws the cell and, for rewarded
 * skins the player does not own, follows ad-loading notifications. UpdateUI picks a display mode:
 * selected first, then owned, otherwise the skin's locked type. SetMode turns on that mode's
 * object and fills its text with achievement numbers. Select sends a tap to one of the abstract
 * handlers, depending on whether the skin is the shop's current selection, locked, or owned.
 */
using System.Collections.Generic;
using AlreNor.Managers.Utils;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.GameTools.FeedbackHaptic;
using AlreNor.Services.MetaGame.Achievements.Http;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class PlayerCell<TCell, TSkin> : MonoBehaviour
        where TCell : PlayerCell<TCell, TSkin>
        where TSkin : Skin<TCell, TSkin>, new()
    {
        [Header("Refs")] 
        public Dictionary<Mode, ObjAndTextRefs> StatusesAccordingToMode;

        [Header("General")] 
        public List<Image> playerImg;

        public Skin<TCell, TSkin> skin;
        private bool imageSet = false;
        
        /// <summary>
        /// Unity calls this once. The cell's skin must already be set, which FillShop does right
        /// after instantiating the cell.
        /// </summary>
        public void Start()
        {
            imageSet = false;
            UpdateUI();
            if(skin.GetType() == SkinType.Rewarded)
            {
                if (!skin.product.IsOwned)
                {
                    // Once an ad has loaded the cell stops showing loading, and once an ad starts
                    // it shows loading again. Both subscriptions end when this GameObject is
                    // destroyed.
                    EventListenerCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.Notif_Rewarded_Loaded, gameObject,
                        result => { UpdateRewardedLoadingUI(false); });
                    EventListenerCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.Notif_Rewarded_Started, gameObject,
                        result => { UpdateRewardedLoadingUI(true); });
                    // The starting state comes from whether an ad is ready now, so the UI is
                    // correct before any notification arrives.
                    UpdateRewardedLoadingUI(!AdsCenter.Instance.IsRewardedReady);
                }
            }
        }
        
        public virtual void UpdateUI()
        {
            // Modes are checked in priority order: selected beats owned, and owned beats any
            // locked type. Skins are matched by ProductId rather than by reference.
            if (Singleton<ShopManager<TCell,TSkin>>.Instance.selected != null && Singleton<ShopManager<TCell,TSkin>>.Instance.selected.product.ProductId == skin.product.ProductId)
            {
                SetMode(Mode.Selected);
            }
            else if (skin.product.IsOwned)
            {
                SetMode(Mode.Unlocked);
            }
            else
            {
                var type = skin.GetType();
                // A None type leaves the current mode as it is.
                if (type != SkinType.None)
                {
                    // This cast depends on SkinType's numeric values matching the Locked members
                    // (0 to 12). Unlocked and Selected start at 13, past that range.
                    SetMode((Mode)type);
                }
            }

            // Once a sprite has been applied, later refreshes only change the mode and do not
            // reload the image.
            if (imageSet) return;
            // If the sprite is already cached and a scriptable asset was matched, it is shown
            // right away. GetImage below resolves at once from that cache anyway.
            if (skin.img != null && skin.GetScriptable() != null)
            {
                foreach (var image in playerImg)
                {
                    image.sprite = skin.img;
                }
            }

            // The sprite loads asynchronously. Only a successful load sets imageSet, so after a
            // failure the next UpdateUI tries again.
            skin.GetImage().Then(s =>
            {
                foreach (var image in playerImg)
                {
                    image.sprite = s;
                }

                imageSet = true;
            });
        }

        public abstract void OnSelectedClicked();

        public void Select()
        {
            // Tapping the skin that is already selected goes to OnSelectedClicked, and tapping a
            // locked one goes to OnLockedClicked. Only an owned skin that is not selected starts a
            // selection.
            if (Singleton<ShopManager<TCell,TSkin>>.Instance.selected?.product.ProductId == skin.product.ProductId)
            {
                OnSelectedClicked();
            }
            else if (!skin.product.IsOwned)
            {
                OnLockedClicked(skin);
            }
            else
            {
                skin.Select()
                    .Then(selected =>
                    {
                        // Selection results give a success haptic when the promise resolves true.
                        // Failures give a failure haptic and call OnSelected with a null skin and
                        // the error message.
                        FeedbackHapticHandler.Trigger(selected ? FeedbackHapticType.Success : FeedbackHapticType.Selection);
                        OnSelected(skin, null);
                    })
                    .Catch(err =>
                    {
                        ShellLog.LogError(ShellLog.LogSource.Shop, err);
                        FeedbackHapticHandler.Trigger(FeedbackHapticType.Failure);
                        OnSelected(null, err.Message);
                    });
            }
        }

        public abstract void OnSelected(Skin<TCell, TSkin> s, string error);
        public abstract void OnLockedClicked(Skin<TCell, TSkin> s);
        public abstract void UpdateRewardedLoadingUI(bool loading);

        /// <summary>
        /// Every other mode is reset: its object is hidden and its text goes back to the raw
        /// template. Then only the requested mode is shown. Each mode passed in must be a key in
        /// StatusesAccordingToMode, or the dictionary indexer throws.
        /// </summary>
        private void SetMode(Mode mode)
        {
            foreach (var otherMode in StatusesAccordingToMode.Keys)
            {
                if (otherMode == mode) continue;
                var otherRefs = StatusesAccordingToMode[otherMode];
                
                if(otherRefs.go)
                    otherRefs.go.SetActive(false);
                if(otherRefs.text)
                    otherRefs.text.text = otherRefs.str;
            }
            
            var modeRefs = StatusesAccordingToMode[mode];
            if (modeRefs.go)
                modeRefs.go.SetActive(true);
            // The placeholders are {0} for the threshold, {1} for the remaining amount and {2} for
            // the user's value. For example, the template "{2}/{0}" with a threshold of 10 and a
            // user value of 4 becomes "4/10". When the skin has no achievement, each of these is
            // -1.
            if (modeRefs.text)
                modeRefs.text.text = modeRefs.str.Replace("{0}", skin.GetThreshold().ToString()).Replace("{1}", skin.GetRemainingThreshold().ToString()).Replace("{2}", skin.GetThresholdUserValue().ToString());
        }

        /// <summary>
        /// These are the serialized references for one mode: an object to toggle, a Text to fill,
        /// and its template string.
        /// </summary>
        public class ObjAndTextRefs
        {
            public GameObject go;
            public Text text;
            public string str;
        }

        public enum Mode
        {
            Unlocked = 13,
            Selected = Unlocked + 1,
            LockedBasic = 0,
            LockedRewarded,
            LockedSocial,
            LockedPremium,
            LockedCustom1,
            LockedCustom2,
            LockedCustom3,
            LockedCustom4,
            LockedCustom5,
            LockedCustom6,
            LockedCustom7,
            LockedCustom8,
            LockedCustom9,
        }
    }
}
