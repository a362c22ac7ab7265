/*
 * Merges the achievements catalogue, fetched through AchievementsRequest, with the player's values
 * stored on the device, and keeps the result for the rest of the run. The device state is one JSON
 * object under ACHIEVEMENTS_USER with "values" (achievement id to int) and "claimed" (achievement
 * id to the threshold values already rewarded). SetUserValueAndClaim updates the value in memory,
 * records the newly reached thresholds, writes the whole state back, and then unlocks their
 * products through ShopController.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Achievements.Http;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    /// <summary>
    /// The player's value per achievement and the thresholds already claimed, kept on the device:
    /// reaching a threshold unlocks its products once.
    /// </summary>
    public static class AchievementsController
    {
        private const string CACHE_KEY = "ACHIEVEMENTS_USER";

        /// <summary>The one catalogue of this run, with the player's values; value changes update it.</summary>
        private static AchievementsCatalogue _catalogue;

        public static IPromise<AchievementsCatalogue> GetAll()
        {
            if (_catalogue != null)
                return Promise<AchievementsCatalogue>.Resolved(_catalogue);
            // Until the first fetch resolves, every call starts its own request; the last one to
            // resolve is the catalogue that is kept.
            return AchievementsRequest.GetCatalogue().Then(catalogue =>
            {
                // On a first run nothing is stored, so this node is empty; each achievement reads
                // its value from it by id.
                JSONNode values = Load()["values"];
                catalogue.Achievements.ForEach(a => a.UserValue = values[a.Id]);
                return _catalogue = catalogue;
            });
        }

        public static IPromise<Achievement> GetOne(string achievementId)
        {
            return GetAll().Then(catalogue =>
            {
                Achievement achievement = catalogue.Achievements.FirstOrDefault(a => a.Id == achievementId);
                // Returning a promise here makes the outer promise reject with NOT_FOUND for an
                // unknown id.
                return achievement != null
                    ? Promise<Achievement>.Resolved(achievement)
                    : Promise<Achievement>.Rejected(new AlreNorError(ERROR_STATUS.NOT_FOUND, "No achievement " + achievementId));
            });
        }

        /// <summary>
        /// Sets the player's value, then unlocks the products of each threshold reached and not yet
        /// claimed: with claimFromScratch every such threshold up to the value, otherwise only those
        /// this change crosses.
        /// </summary>
        public static IPromise<AchievementReward> SetUserValueAndClaim(string achievementId, int value, bool claimFromScratch = true)
        {
            return GetOne(achievementId).Then(achievement =>
            {
                // The old value is kept so a threshold can be tested for being crossed by this
                // change.
                int previous = achievement.UserValue;
                achievement.UserValue = value;
                JSONObject state = Load();
                JSONObject values = state["values"].AsObject ?? new JSONObject();
                JSONObject claims = state["claimed"].AsObject ?? new JSONObject();
                JSONArray claimed = claims[achievementId].AsArray ?? new JSONArray();
                List<ShopProductRef> rewards = new List<ShopProductRef>();
                foreach (AchievementThreshold threshold in achievement.Thresholds)
                {
                    // For example, with thresholds 5, 10 and 20, a previous value of 7 and a new
                    // value of 15: without claimFromScratch only 10 qualifies, because 5 is not
                    // above 7 and 20 is above 15; with claimFromScratch both 5 and 10 qualify.
                    bool reached = threshold.ThresholdValue <= value && (claimFromScratch || threshold.ThresholdValue > previous);
                    // The claimed list stops a threshold from paying twice; lowering the value
                    // later never removes a claim.
                    if (!reached || claimed.Any(c => c.AsInt == threshold.ThresholdValue))
                        continue;
                    claimed.Add(threshold.ThresholdValue);
                    rewards.AddRange(threshold.Products);
                }
                // Entries for other achievements come from Load, so the rewrite keeps them.
                values.Add(achievementId, value);
                claims.Add(achievementId, claimed);
                // The state is written before the unlock, so these thresholds stay claimed even if
                // the unlock promise rejects.
                DataCache.CacheJSONObject(CACHE_KEY, new JSONObject { { "values", values }, { "claimed", claims } });
                return ShopController.UnlockMultipleShopProducts(rewards).Then(products => new AchievementReward(achievement, products));
            });
        }

        public static IPromise<AchievementReward> IncrementUserValueAndClaim(string achievementId)
        {
            // The value is read from the cached catalogue, and the full claimFromScratch check
            // then runs on value + 1.
            return GetOne(achievementId).Then(achievement => SetUserValueAndClaim(achievementId, achievement.UserValue + 1));
        }

        private static JSONObject Load()
        {
            // Gives an empty object when nothing is cached, so callers can index into it without a
            // null check.
            return DataCache.GetJSONObject(CACHE_KEY) ?? new JSONObject();
        }
    }
}
