/*
 * Base component for a clickable cross-promotion element on an Image and a Button. The first time
 * it is enabled, it hides both and calls the BeforeLoading hook. It then asks
 * CrossPromotionController for a promotion of AdsType, stores it, and hands it to the subclass
 * through DisplayAds. On failure it logs, calls FailedPromotion and clears IsLoading. On success
 * the subclass must clear IsLoading itself. A click sends an analytics event and opens the
 * promotion's link.
 */
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public abstract class CrossPromotionBehaviour : MonoBehaviour
    {
        [SerializeField]
        protected CROSSPROMOTION_TYPE AdsType;
        [SerializeField]
        protected Image Image;
        [SerializeField]
        protected Button Button;
        [SerializeField]
        protected float widthScale = 0.8f;
        [SerializeField]
        protected float heightScale = 0.8f;

        public bool IsLoading { get; protected set; }

        private CrossPromotionModel _promotion;

        /// <summary>
        /// Makes the fetch happen only once per instance, even if the object is disabled and
        /// enabled again.
        /// </summary>
        private bool alreadyEnabled = false;

        protected CrossPromotionBehaviour()
        {
        }

        private void OnEnable()
        {
            if (alreadyEnabled)
                return;
            alreadyEnabled = true;
            Image.enabled = false;
            Button.enabled = false;

            BeforeLoading();

            IsLoading = true;
            // Success uses plain Then, while failure uses CatchInMainThread. The banner subclass
            // switches to the main thread itself before it touches the UI.
            CrossPromotionController.GetPromotion(AdsType)
                .Then(promo =>
                {
                    _promotion = promo;
                    DisplayAds(promo);
                    return promo;
                })
                .CatchInMainThread(err =>
                {
                    ShellLog.LogWarning(ShellLog.LogSource.CrossPromotion, err);
                    FailedPromotion();
                    IsLoading = false;
                });
        }

        protected abstract void DisplayAds(CrossPromotionModel promotion);

        protected virtual void BeforeLoading()
        {
        }

        protected virtual void FailedPromotion()
        {
        }

        protected virtual void OnClickAds()
        {
            // GetURL builds a new URL with a fresh click id on each click. A null result means no
            // known platform key exists, and the click then does nothing and sends no event.
            string url = _promotion.Links.GetURL();
            if (url == null)
                return;
            string eventName = "CROSSPROMO_CLICKED";
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                { "APP_NAME", _promotion.Name },
                { "TYPE", _promotion.AdsType },
            };
            // The one event goes to all six providers combined in the flag mask.
            AnalyticsCenter.SendEvent(eventName, data, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            Application.OpenURL(url);
        }

        protected void ResizeElement(RectTransform transform)
        {
            // Scales the media's native size by the smaller of the two ratios, so it fits within
            // widthScale of the screen width and heightScale of the screen height. For example, a
            // 1080x1920 screen, 728x90 media and 0.8 scales give x = 864/728 ≈ 1.187 and y =
            // 1536/90 ≈ 17.07. The smaller one gives about 864x106.8.
            float xScale = Screen.width * widthScale / _promotion.PromotionMedia.Width;
            float yScale = Screen.height * heightScale / _promotion.PromotionMedia.Height;
            Vector2 resize = new Vector2(_promotion.PromotionMedia.Width, _promotion.PromotionMedia.Height);
            transform.sizeDelta = resize * ((xScale < yScale) ? xScale : yScale);
        }
    }
}
