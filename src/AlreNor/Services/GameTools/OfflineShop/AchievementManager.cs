/*
 * Wraps the achievements controller for the offline shop. Init starts an asynchronous fetch of the
 * full catalogue, and isReady reports whether it has arrived. SendAchievement sets a user value,
 * claims the reward and returns its shop products. GetAchievementUserValue reads one achievement's
 * current value.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Managers.Utils;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Http;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using RSG;
using UnityEngine;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public class AchievementManager : Singleton<AchievementManager>
    {
        private AchievementsCatalogue catalogue;

        public void Init()
        {
            // The catalogue is only stored when the promise resolves, so isReady stays false until
            // then and also stays false if the fetch fails.
            AchievementsController.GetAll().Then(c => catalogue = c);
        }

        public bool isReady()
        {
            return catalogue != null;
        }

        public IPromise<List<ShopProduct>> SendAchievement(string achievementName, int value = 1, bool claimFromScratch = true)
        {
            return AchievementsController.SetUserValueAndClaim(achievementName, value, claimFromScratch).Then(reward =>
            {
                var products = reward.Products;
                // A reward with a null or empty product list yields a fresh empty list, so callers
                // can iterate without a null check.
                if (products != null && products.Count > 0) return products;
                return new List<ShopProduct>();
            });
        }

        public IPromise<int> GetAchievementUserValue(string achievementName)
        {
            return AchievementsController.GetOne(achievementName).Then(a => a.UserValue);
        }
    }
}
