/*
 * Static helpers that turn ad lifecycle steps into AnalyticsCenter events, each with a fixed key
 * and a small parameter dictionary. No provider flags are passed, so every registered provider
 * gets each event. AnalyticsCenter sets its providers up on the first call and holds events until
 * each provider is ready.
 */
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Ads;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// Turns what AdsCenter does with ads into analytics events.
    /// </summary>
    public static class AdsEvents
    {
        /// <summary>
        /// The state goes out as its enum member name, from ToString.
        /// </summary>
        public static void AdsInitialization(INIT_STATE state)
        {
            AnalyticsCenter.SendEvent("ads initialization", new Dictionary<string, object> { { "state", state.ToString() } });
        }

        /// <summary>
        /// Sent for any shown ad, with its type name ("Interstitial" or "Rewarded").
        /// </summary>
        public static void AdsShown(AD_TYPE type, string location)
        {
            // The location is stored as given, even when it is null or empty.
            AnalyticsCenter.SendEvent("ads shown", new Dictionary<string, object> { { "type", type.ToString() }, { "location", location } });
        }

        public static void InterstitialPrint(string location)
        {
            AnalyticsCenter.SendEvent("interstitial print", new Dictionary<string, object> { { "location", location } });
        }

        public static void InterstitialFailed(string reason)
        {
            // The reason string is passed through unchanged and is not checked.
            AnalyticsCenter.SendEvent("interstitial failed", new Dictionary<string, object> { { "reason", reason } });
        }

        public static void RewardedPrint(string location)
        {
            AnalyticsCenter.SendEvent("rewarded print", new Dictionary<string, object> { { "location", location } });
        }

        public static void RewardedFailed(string reason)
        {
            AnalyticsCenter.SendEvent("rewarded failed", new Dictionary<string, object> { { "reason", reason } });
        }
    }
}
