/*
 * Turns shop and resource actions into analytics events. Resource gains and spendings share one
 * builder that appends the transaction type to the event name. Purchase attempts, successes and
 * failures each send their own event carrying the item. Unlocks are reported by type and name,
 * with skins using a fixed "skin" type.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics {
    public static class ShopEvents {
        public static void ResourcesEarned (string name, float amount, string itemType, string itemId) {
            ResourcesEvents(name, amount, itemType, itemId, "earned");
        }
        public static void ResourcesSpent (string name, float amount, string itemType, string itemId) {
            ResourcesEvents(name, amount, itemType, itemId, "spent");
        }

        /// <summary>
        /// Event names come out as "resources earned" or "resources spent". The amount is boxed as
        /// a float, which GameAnalyticsProvider casts back directly.
        /// </summary>
        static void ResourcesEvents (string name, float amount, string itemType, string itemId, string transactionType) {
            var data = new Dictionary<string, object>() {
                {"name", name },
                {"amount", amount },
                {"itemType", itemType },
                {"itemId", itemId },
            };
            AnalyticsCenter.SendEvent("resources " + transactionType, data);
        }

        public static void TryBuy (string item) {
            AnalyticsCenter.SendEvent("try buy", new Dictionary<string, object> { { "item", item } });
        }

        public static void Bought (string item) {
            AnalyticsCenter.SendEvent("buy", new Dictionary<string, object> { { "item", item } });
        }

        /// <summary>
        /// The failure reason is sent as "reason" next to the item.
        /// </summary>
        public static void FailBuy (string item, string failReason) {
            var data = new Dictionary<string, object>() {
                {"item", item },
                {"reason", failReason }
            };
            AnalyticsCenter.SendEvent("error buy", data);
        }

        public static void UnlockSkin (string skinName) {
            Unlock("skin", skinName);
        }

        public static void Unlock (string type, string name) {
            var data = new Dictionary<string, object>() {
                {"type", type },
                {"name", name }
            };
            AnalyticsCenter.SendEvent("unlock", data);
        }
    }

}
