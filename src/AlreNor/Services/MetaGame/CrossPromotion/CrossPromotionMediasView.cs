using AlreNor.Tools.Extensions;
using AlreNor.Tools.NET;
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// Shows one promotion of the set type as a video or an image and opens its store page when
    /// tapped.
    /// </summary>
    public class CrossPromotionMediasView : MonoBehaviour
    {
        [SerializeField]
        private CROSSPROMOTION_TYPE crossPromotionType;
        
        [SerializeField]
        private GameObject whiteContainer;

        [SerializeField]
        private RawImage videoContainer;

        [SerializeField]
        private Image image;

        [SerializeField]
        private Text gameTitle;

        [SerializeField]
        private Image shadow;

        [SerializeField]
        private Image adIcon;

        [SerializeField]
        private GameObject resumeOverlay;

        private string crossPromoUrl;

        private CrossPromotionModel promotedApplication;

        private void OnEnable()
        {
            DisplayUI();
            
        }

        /// <summary>
        /// Hides every part first, so nothing stale shows while the promotion loads or if it fails.
        /// </summary>
        private void DisplayUI()
        {
            if(whiteContainer != null)
                whiteContainer.SetActive(false);

            if (videoContainer != null)
                videoContainer.enabled = false;
            if (image != null)
                image.enabled = false;
            if (adIcon != null)
                adIcon.enabled = false;
            if (shadow != null)
                shadow.enabled = false;
            
            if(CrossPromotionManager.Instance == null)
                return;
            CrossPromotionManager.Instance.CheckAndDisplayCrossPromo(crossPromotionType).Then(crossPromotionApp =>
            {
                // A video needs only the container switched on; the manager draws into the
                // RenderTexture it shows.
                if (crossPromotionApp.IsVideo && videoContainer != null)
                {
                    videoContainer.enabled = true;
                }
                else if (image != null)
                {
                    image.enabled = true;
                    crossPromotionApp.PromotionMedia.GetSprite().Then(sprite =>
                    {
                        image.sprite = sprite;
                    });
                }

                promotedApplication = crossPromotionApp;

                crossPromoUrl = crossPromotionApp.Links.GetURL();
                if (gameTitle != null)
                {
                    gameTitle.text = crossPromotionApp.Name;
                }

                if (whiteContainer != null)
                    whiteContainer.SetActive(true);
                if (shadow != null)
                    shadow.enabled = true;
                if (adIcon != null)
                    adIcon.enabled = true;
            });
        }

        private void OnDisable()
        {
            if(promotedApplication == null || CrossPromotionManager.Instance == null)
                return;
            // Pauses and rewinds this promotion's video when the view goes away, so it doesn't
            // keep playing in the background.
            CrossPromotionManager.Instance.HideCrossPromo(promotedApplication.Slug, crossPromotionType);
        }
        
        public void GoToStore()
        {
            if (resumeOverlay != null)
            {
                resumeOverlay.SetActive(true);
                // The game is paused while the store is open; OnClickToResume sets the time scale
                // back to 1.
                Time.timeScale = 0;
            }
        
#if UNITY_IOS
            AppstoreHandler.Instance.openAppInStore(promotedApplication.iOSAppId);
#else
            AppstoreHandler.Instance.openAppInStore(promotedApplication.AndroidAppId);
#endif
            // The request is only sent; its result is not used here.
            WebRequest.GetRequest(crossPromoUrl);
        }

        public void OnClickToResume()
        {
            if (resumeOverlay != null)
            {
                Time.timeScale = 1;
                resumeOverlay.SetActive(false);
            }
            else
                ShellLog.Log(ShellLog.LogSource.CrossPromotion, "Need to defined a resumeOverlay in the CrossPromotionMediasView script");
        }

        /// <summary>
        /// Sizes the RectTransform in the editor to match the size set for this ad type.
        /// </summary>
        public void OnValidate()
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].size;
        }
    }
}
