using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A product of a shop category as the cloud describes it: id, name, order, level (for random
    /// draws), icon, price per currency and, for a currency's product, the units it gives. Whether
    /// the player owns it is kept on the device.
    /// </summary>
    public class ShopProduct : JSONBasedClass
    {
        private JSONObject _prices;

        public ShopProduct() { }
        public ShopProduct(JSONObject json, ShopCategory category) { Init(json, category); }

        public string ProductId { get; private set; }
        public string CategoryId { get; private set; }
        public string Name { get; private set; }
        public int Order { get; private set; }
        public string IconURL { get; private set; }
        public ShopCategory Category { get; private set; }
        internal int Level { get; private set; }
        internal int Value { get; private set; }

        public bool IsOwned => ShopController.GetOwnedQuantity(CategoryId, ProductId) > 0;

        public override void Init(JSONObject json)
        {
            Init(json, null);
        }

        public virtual void Init(JSONObject json, ShopCategory category)
        {
            Category = category;
            ProductId = json["product_id"];
            CategoryId = category != null ? category.CategoryId : (string)json["category_id"];
            Name = json["name"];
            Order = json["order"];
            IconURL = json["icon_url"];
            Level = json["level"];
            Value = json["value"];
            _prices = json["prices"].AsObject ?? new JSONObject();
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject
            {
                { "product_id", ProductId }, { "category_id", CategoryId }, { "name", Name }, { "order", Order },
                { "icon_url", IconURL }, { "level", Level }, { "value", Value }, { "prices", _prices }
            };
        }

        /// <summary>The price in that currency; 0 when the product has none in it.</summary>
        public int GetPrice(CURRENCY currency)
        {
            return _prices[currency.ToString().ToLower()];
        }

        public IPromise<Sprite> GetIcon()
        {
            return Media.GetSprite(IconURL);
        }

        /// <summary>The achievement's threshold that gives this product; rejects when none does.</summary>
        public IPromise<AchievementThreshold> GetAchievementThreshold()
        {
            return AchievementsController.GetAll().Then(catalogue =>
            {
                AchievementThreshold threshold = catalogue.Achievements.SelectMany(a => a.Thresholds)
                    .FirstOrDefault(t => t.Products.Any(p => p.CategoryId == CategoryId && p.ProductId == ProductId));
                return threshold != null
                    ? Promise<AchievementThreshold>.Resolved(threshold)
                    : Promise<AchievementThreshold>.Rejected(new AlreNorError(ERROR_STATUS.NOT_FOUND, "No achievement gives " + ProductId));
            });
        }
    }
}
