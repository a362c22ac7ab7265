// Stand-in for the MoPub ad network behind the SDK's IAdsProvider: a component placed in the scene
// (MoPubProvider.Instance). It loads and shows ads at once, gives a fresh reward token for a shown
// rewarded ad, raises the AdsCenter.Notif_* events, keeps the consent in PlayerPrefs and throws
// InactivePlatformException while the platform's MoPubPlateformIds is not active. A test, or the
// example's `nofill` command, sets MoPubProvider.NoFill to make every load answer "no fill".
using System;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class MoPubProvider : MonoBehaviour, IAdsProvider
    {
        public static MoPubProvider Instance { get; private set; }

        /// <summary>
        /// Set only by a test or the example's `nofill` command: while true, every load answers "no fill".
        /// </summary>
        public static bool NoFill;

        private const string ConsentKey = "MoPubGDPRConsent";

        [SerializeField] private MoPubPlateformIds androidIds = new MoPubPlateformIds();
        [SerializeField] private MoPubPlateformIds iosIds = new MoPubPlateformIds();

        private bool _initialized;

        public bool IsInterstitialReady { get; private set; }
        public bool IsRewardedReady { get; private set; }

        /// <summary>
        /// Placed on its own root object. The first provider lives on across scene loads, since
        /// AdsCenter keeps it; the copy a reloaded scene brings removes its object.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

#if UNITY_IOS
        private MoPubPlateformIds Platform => iosIds;
#else
        private MoPubPlateformIds Platform => androidIds;
#endif

        private void CheckPlatform()
        {
            if (!Platform.isActive)
                throw new InactivePlatformException();
        }

        public void Init(string appleId, string androidId)
        {
            CheckPlatform();
            _initialized = true;
        }

        public bool IsSDKInitialized()
        {
            return _initialized;
        }

        public IPromise<bool> LoadInterstitial(bool exponentialBackOff, int nbRepeat)
        {
            IsInterstitialReady = Load(AdsCenter.Notif_Interstitial_Loaded, AdsCenter.Notif_Interstitial_LoadFailed);
            return Promise<bool>.Resolved(IsInterstitialReady);
        }

        public IPromise<bool> LoadRewarded(bool exponentialBackOff, int nbRepeat)
        {
            IsRewardedReady = Load(AdsCenter.Notif_Rewarded_Loaded, AdsCenter.Notif_Rewarded_LoadFailed);
            return Promise<bool>.Resolved(IsRewardedReady);
        }

        private bool Load(string loadedNotif, string failedNotif)
        {
            CheckPlatform();
            EventListenerCenter.Default.Trigger(NoFill ? failedNotif : loadedNotif, !NoFill);
            return !NoFill;
        }

        /// <summary>
        /// Shows the loaded interstitial at once; resolves false when none is loaded.
        /// </summary>
        public IPromise<bool> DisplayInterstitial()
        {
            CheckPlatform();
            if (!IsInterstitialReady)
                return Promise<bool>.Resolved(false);
            IsInterstitialReady = false;
            EventListenerCenter.Default.Trigger(AdsCenter.Notif_Interstitial_Started, true);
            Debug.Log("[MoPub] Interstitial shown");
            EventListenerCenter.Default.Trigger(AdsCenter.Notif_Interstitial_Closed, true);
            return Promise<bool>.Resolved(true);
        }

        /// <summary>
        /// Shows the loaded rewarded ad at once, watched to the end; resolves with a new reward
        /// token, or null when none is loaded.
        /// </summary>
        public IPromise<string> DisplayRewarded()
        {
            CheckPlatform();
            if (!IsRewardedReady)
                return Promise<string>.Resolved(null);
            IsRewardedReady = false;
            EventListenerCenter.Default.Trigger(AdsCenter.Notif_Rewarded_Started, true);
            Debug.Log("[MoPub] Rewarded shown");
            EventListenerCenter.Default.Trigger(AdsCenter.Notif_Rewarded_Reward, true);
            EventListenerCenter.Default.Trigger(AdsCenter.Notif_Rewarded_Closed, true);
            return Promise<string>.Resolved(Guid.NewGuid().ToString("N"));
        }

        public void DisplayBanner()
        {
            CheckPlatform();
            Debug.Log("[MoPub] Banner shown " + Platform.bannerType + " " + Platform.bannerPosition);
        }

        public void HideBanner()
        {
            Debug.Log("[MoPub] Banner hidden");
        }

        /// <summary>
        /// The consent popup is needed while no consent is known.
        /// </summary>
        public bool CanShowPopUp()
        {
            return GetGDPRConsent() == GDPREvents.CONSENT_TYPE.UNKNOWN;
        }

        /// <summary>
        /// The network's own popup shows nothing here; it answers with the consent kept.
        /// </summary>
        public IPromise<bool> ShowGDPRPopUp(bool force)
        {
            return Promise<bool>.Resolved(GetGDPRConsent() == GDPREvents.CONSENT_TYPE.ACCEPTED);
        }

        public void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
        {
            PlayerPrefs.SetInt(ConsentKey, (int)type);
        }

        public GDPREvents.CONSENT_TYPE GetGDPRConsent()
        {
            return (GDPREvents.CONSENT_TYPE)PlayerPrefs.GetInt(ConsentKey, (int)GDPREvents.CONSENT_TYPE.UNKNOWN);
        }
    }
}
