/*
 * Per-platform ad settings serialized by Unity: an active flag, banner type and position, arrays
 * of unit ids for each ad kind, and two more single ids.
 */
using System;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Class;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
    [Serializable]
    public class MoPubPlateformIds
    {
        [SerializeField]
        internal bool isActive;
        [SerializeField]
        internal MoPubBase.BannerType bannerType;
        [SerializeField]
        internal MoPubBase.AdPosition bannerPosition;
        /// <summary>
        /// Values set in the inspector replace these initial arrays when the object is
        /// deserialized.
        /// </summary>
        [SerializeField]
        internal string[] rewardedIds = {"REWARDED_ID"};
        [SerializeField]
        internal string[] interstitialIds = {"INTER_ID"};
        [SerializeField]
        internal string[] bannerIds = {"BANNER_ID"};

        [SerializeField]
        internal string FyberId;
        
        [SerializeField]
        internal string OguryId;
    }
}
