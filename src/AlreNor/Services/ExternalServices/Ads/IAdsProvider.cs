using AlreNor.Services.ExternalServices.Analytics;
using RSG;

namespace AlreNor.Services.ExternalServices.Ads
{
    /// <summary>
    /// One ad network as AdsCenter drives it: SDK start, interstitial, rewarded and banner ads,
    /// and the privacy consent.
    /// </summary>
    public interface IAdsProvider
    {
        void Init(string appleId, string androidId);
        bool IsSDKInitialized();
        bool IsInterstitialReady { get; }
        bool IsRewardedReady { get; }
        IPromise<bool> LoadInterstitial(bool exponentialBackOff, int nbRepeat);
        IPromise<bool> LoadRewarded(bool exponentialBackOff, int nbRepeat);

        /// <summary>
        /// Resolves true when an ad was shown.
        /// </summary>
        IPromise<bool> DisplayInterstitial();

        /// <summary>
        /// Resolves with the network's reward token; null or empty when no reward was earned.
        /// </summary>
        IPromise<string> DisplayRewarded();
        void DisplayBanner();
        void HideBanner();

        /// <summary>
        /// True when the network needs the user's consent to be asked.
        /// </summary>
        bool CanShowPopUp();

        /// <summary>
        /// Shows the network's own consent popup; resolves true when consent is given.
        /// </summary>
        IPromise<bool> ShowGDPRPopUp(bool force);
        void SetGDPRConsent(GDPREvents.CONSENT_TYPE type);
        GDPREvents.CONSENT_TYPE GetGDPRConsent();
    }

    public enum AD_TYPE
    {
        Interstitial,
        Rewarded,
    }

    public enum AD_LOCATION
    {
        END_GAMES,
    }

    public enum INIT_STATE
    {
        START,
    }
}
