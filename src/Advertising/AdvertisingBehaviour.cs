/*
 * Sets up the shared AdsCenter at scene start and decides whether to show a banner. The decision
 * uses a saved purchase flag, which a public switch can override. Start passes the loading screen
 * and GDPR popup to AdsCenter before calling Init. It then shows the banner unless
 * IsAdShieldPurchased reads true, and it hides the banner when a "non_rewarded_collect" event
 * arrives.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.CustomUserData;
using UnityEngine;

namespace Advertising
{    
    public class AdvertisingBehaviour : MonoBehaviour
    {
        [SerializeField] private float minDelayBetweenInterstitial;
        [SerializeField] private float maxDelayBetweenInterstitial = 30f;
        [SerializeField] private int nbGamesBetweenInterstitial = 3;
        [SerializeField] private bool enableFirstAds;
        [SerializeField] private GameObject loadingScreenPrefab;
        [SerializeField] private Transform loadingParent;
        [SerializeField] private Transform gdprPopupParent;
        [SerializeField] private GDPRPopup gdprPopupPrefab;
        
        private const string NoBannerProductId = "com.ssr.noads";
        public bool IsLastMinuteHackNoAdsEnabled = true;
        

        /// <summary>
        /// Reads false whenever IsLastMinuteHackNoAdsEnabled is true, whatever is stored. Otherwise
        /// it returns the saved "IsAdShieldPurchased" value, which defaults to false when nothing
        /// was saved. The setter writes to storage even while the switch is on.
        /// </summary>
        public bool IsAdShieldPurchased
        {
            get
            {
                if (IsLastMinuteHackNoAdsEnabled)
                    return false;
                
                return DataSave.Get<bool>("IsAdShieldPurchased", false);
            }
            set
            {
                DataSave.Set("IsAdShieldPurchased", value);
            } 
        }

        private void Start()
        {
            AdsCenter.SetLoadingScreen(loadingScreenPrefab, loadingParent);
            AdsCenter.SetCustomGDPR(gdprPopupPrefab, gdprPopupParent);
            AdsCenter.Init(minDelayBetweenInterstitial, maxDelayBetweenInterstitial, nbGamesBetweenInterstitial, enableFirstAds);
            
            if(!IsAdShieldPurchased)
            {
                AdsCenter.Instance.DisplayBanner();
            }
            
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("non_rewarded_collect", gameObject, OnNonRewardedCollectPressed);
        }

        /// <summary>
        /// The bool payload is ignored, so any event under this name hides the banner.
        /// </summary>
        private void OnNonRewardedCollectPressed(bool obj)
        {
            AdsCenter.Instance.HideBanner();
        }
    }
}
