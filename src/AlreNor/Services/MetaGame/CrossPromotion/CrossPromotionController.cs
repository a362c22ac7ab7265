/*
 * Fetches candidate apps for one ad format from a config endpoint through DataLoader. It picks one
 * at random, weighted by Weight, and records it as the latest pick for that format in promotions.
 * crossPromotionAdsTypes maps each enum value to the server's format name, a native size and a
 * video flag. GetInterstitial loads the interstitial scene, pauses game time until the ad closes,
 * then sets the time scale back to 1.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public static class CrossPromotionController
    {
        /// <summary>
        /// Created on the first GetPromotion call. It is keyed by format string and holds the last
        /// model chosen for each format, overwritten on every successful pick.
        /// </summary>
        public static Dictionary<string, CrossPromotionModel> promotions;

        /// <summary>
        /// An enum value missing from this map makes the dictionary indexer in GetPromotion throw
        /// KeyNotFoundException before any request is made.
        /// </summary>
        public static Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat> crossPromotionAdsTypes = new Dictionary<CROSSPROMOTION_TYPE, CrossPromotionFormat>
            {
                { CROSSPROMOTION_TYPE.POPUP, new CrossPromotionFormat("popup", 900, 1500) },
                { CROSSPROMOTION_TYPE.HUB_FEATURE, new CrossPromotionFormat("hub_feature", 720, 400) },
                { CROSSPROMOTION_TYPE.VIDEO_SQUARE_404_434, new CrossPromotionFormat("video_square_404_434", 404, 434, true) },
                { CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570, new CrossPromotionFormat("video_interstitial_320_570", 320, 570, true) },
                { CROSSPROMOTION_TYPE.BANNER_728_90, new CrossPromotionFormat("banner_728_90", 728, 90) },
            };

        public static IPromise<CrossPromotionModel> GetPromotion(CROSSPROMOTION_TYPE type, string targetDevice = null, bool forceReset = false, bool adminUse = false)
        {
            string adsType = crossPromotionAdsTypes[type].adsType;
            bool isVideo = crossPromotionAdsTypes[type].isVideo;
            return GetPromotion(adsType, isVideo, targetDevice, forceReset, adminUse);
        }

        private static IPromise<CrossPromotionModel> GetPromotion(string adsType, bool isVideo, string targetDevice, bool forceReset, bool adminUse)
        {
            if (promotions == null)
                promotions = new Dictionary<string, CrossPromotionModel>();
            // This check only matters if a format was registered with a null name.
            if (adsType == null)
            {
                return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "Ads Type is not registered in SDK."));
            }
            JSONObject mBody = new JSONObject();
            mBody.Add("format", adsType);
            // The platform defaults to "android" when no target device is given, and that value
            // also goes into the cache key and file name below.
            if (targetDevice != null)
                mBody.Add("platform", targetDevice);
            else
                mBody.Add("platform", "android");

            string mURL = "/public/cross_promotion/get/config";
            string mRootKey = "applications";
            // For example, format banner_728_90 with no target device gives key
            // CROSS_PROMOTION_APPS_banner_728_90_android and file
            // cross_promotion_apps_banner_728_90_android.json.
            string mKey = "CROSS_PROMOTION_APPS_" + adsType + "_" + (string)mBody["platform"];
            string mName = "cross_promotion_apps_" + adsType + "_" + (string)mBody["platform"] + ".json";
            // forceReset and adminUse are passed straight through to DataLoader.
            return DataLoader.GetJSONArray(mURL, mRootKey, mBody, mKey, true, mName, adminUse, false, forceReset, true, null, 7, TIME_UNIT.Days)
                .Then<CrossPromotionModel>(apps =>
                {
                    List<CrossPromotionModel> candidates = new List<CrossPromotionModel>();
                    int totalWeight = 0;
                    for (int i = 0; i < apps.Count; ++i)
                    {
                        candidates.Add(new CrossPromotionModel(apps[i].AsObject, isVideo, adsType));
                        // Weight stays 0 for an entry without a "weight" field, because
                        // InitWithCheck only sets it when the field is present.
                        totalWeight += candidates[i].Weight;
                    }
                    System.Random r = new System.Random();
                    // rand falls between 1 and totalWeight, and weights are taken away in order
                    // until it reaches 0 or less. For example, with weights 3, 1 and 6, rand 1–3
                    // picks index 0, rand 4 picks 1, and rand 5–10 picks 2. Zero-weight entries
                    // are passed over. If every weight is 0, the loop runs to the end and picks
                    // the last candidate.
                    int rand = r.Next(totalWeight) + 1;
                    int index = -1;
                    while (rand > 0 && index + 1 < candidates.Count)
                    {
                        rand -= (candidates[++index].Weight);
                    }
                    // With at least one candidate, index always ends inside the list. Only an
                    // empty app list leaves it at -1.
                    if (index < 0 || index >= candidates.Count)
                    {
                        return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "No app to promote."));
                    }
                    CrossPromotionModel promotion = candidates[index];
                    if (CrossPromotionController.promotions.ContainsKey(adsType))
                        CrossPromotionController.promotions[adsType] = promotion;
                    else
                        CrossPromotionController.promotions.Add(adsType, promotion);

                    return Promise<CrossPromotionModel>.Resolved(promotion);
                });
        }

        public static IPromise<bool> GetInterstitial()
        {
            // When the manager reports the interstitial format is not ready, the result is a
            // rejected promise, not a promise resolved to false.
            if (!CrossPromotionManager.Instance.IsCrossPromoReady(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570))
                return Promise<bool>.Rejected(new Exception("CrossPromo is not ready"));

            return ASceneController.LoadSceneAsync("CrossPromoInterstitial", false)
                .Then(rootObject =>
                {
                    // Game time is paused while the interstitial is shown. The chain waits on the
                    // scene's AdClosed promise.
                    Time.timeScale = 0;
                    SceneCrossPromoInterstitial scene = rootObject.gameObject.GetComponent<SceneCrossPromoInterstitial>();
                    if (scene == null)
                        return Promise.Rejected(new Exception("No Root SceneCrossPromoInterstitial Found"));
                    return scene.AdClosed;
                }).Then<bool>(() =>
                {
                    // Time scale is restored on success, and on failure by the catch, which returns false.
                    Time.timeScale = 1;
                    return Promise<bool>.Resolved(true);
                }).Catch(err =>
                {
                    // Any failure after the scene starts loading, including a missing root
                    // component, resolves to false instead of rejecting. The time scale is set to
                    // 1, whatever it was before the call.
                    Time.timeScale = 1;
                    return Promise<bool>.Resolved(false);
                });
        }
    }

    /// <summary>
    /// Describes one ad format: the format name sent to the server, its native width and height
    /// stored as a Vector2, and whether it is video.
    /// </summary>
    public class CrossPromotionFormat
    {
        public CrossPromotionFormat(string adsType, int width, int height, bool isVideo = false)
        {
            this.adsType = adsType;
            this.isVideo = isVideo;
            this.size = new Vector2(width, height);
        }

        public string adsType { get; private set; }
        public bool isVideo { get; private set; }
        public Vector2 size { get; private set; }
    }
}
