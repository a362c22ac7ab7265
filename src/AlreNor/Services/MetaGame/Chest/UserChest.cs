/*
 * UserChest is an owned copy of a chest product, adding an ownership id, an activation timestamp
 * and optional product references. Its timer is derived rather than stored: remaining time is
 * ActivationTime minus the time elapsed since ActivatedAt, floored at zero. The premium cost to
 * open or accelerate is a duration divided by the application's timePerCurrency setting, rounded
 * up. ChestControllerOffline and UserChestsSlot set ActivatedAt and read these values to decide
 * whether a chest can be claimed.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using UnityEngine;
using AlreNorApplication = AlreNor.Services.GamingCloud.Application;

namespace AlreNor.Services.MetaGame.Chest
{
    public class UserChest : ChestProduct
    {
        public UserChest(){}
        public UserChest(JSONObject json, ShopCategory category) { Init(json,category); }
        
        public string UserCategoryProductOwnerShipId { get; private set; }
        public string UserCategoryActivatedId { get; private set; }
        /// <summary>
        /// Any ActivatedAt of zero or below counts as not activated.
        /// </summary>
        public bool IsActivated => ActivatedAt > 0;
        public double ActivatedAt { get; private set; }
        public List<ShopProductRef> Products { get; private set; }


        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);
            
            // Chests built from plain product JSON, as the offline slot builds them, get a fresh
            // GUID here, so each owned copy has its own id.
            UserCategoryProductOwnerShipId = json.Has("user_category_product_ownership_id") ? json["user_category_product_ownership_id"] : Guid.NewGuid().ToString();
            UserCategoryActivatedId = json["user_category_activated_id"];
            ActivatedAt = json["activatedAt"];
            
            // Products stays unset when the key is absent.
            if (json.Has("products")) {
                Products = json["products"].AsArray.ConvertIntoList<ShopProductRef>();
            }          
        }

        public override JSONObject ToJSON()
        {
            var values = base.ToJSON();
            values.Add("user_category_product_ownership_id", UserCategoryProductOwnerShipId);
            values.Add("user_category_activated_id", UserCategoryActivatedId);
            values.Add("activatedAt", ActivatedAt);
            
            return values;
        }

        #region Activation

        public void SetActivatedAt(double time = -1)
        {
            // -1 is the sentinel for "now", so passing -1 stamps the current cache timestamp.
            time = time != -1 ? time : DataCache.GetTimeStamp();
            ActivatedAt = time;
        }

        public double GetNbCurrencyToOpen(AlreNorApplication app)
        {
            // Uses the full timer regardless of progress: ActivationTime 3600000 with
            // timePerCurrency 1000000 gives ceil(3.6) = 4.
            return Math.Ceiling(ActivationTime / (double) app.ModulesConfig["chests"]["timePerCurrency"]);
        }
        
        public double GetNbCurrencyToAccelerate(AlreNorApplication app)
        {
            double totalTimeRemaining = GetTimeRemaining();
            return Math.Ceiling(totalTimeRemaining / (double) app.ModulesConfig["chests"]["timePerCurrency"]);
        }

        public TimeSpan GetTimeBeforeUnlockFree()
        {
            // Reads ActivationTime as milliseconds, so 90000 becomes 1 minute 30 seconds.
            return TimeSpan.FromMilliseconds(ActivationTime);
        }
        
        public double GetTimeRemaining()
        {
            // Example: ActivationTime 60000 and activated 45000 ago gives 15000; after 70000 the
            // raw -10000 is clamped to 0.
            var difTime = DataCache.GetTimeStamp() - ActivatedAt;
            return Math.Max(ActivationTime - difTime, 0);
        }
        
        public bool IsActivationTimeOver()
        {
            // With ActivatedAt at 0 the elapsed time is the whole timestamp, so this also turns
            // true for a chest that was never activated.
            return GetTimeRemaining() <= 0;
        }

        #endregion
    }
}
