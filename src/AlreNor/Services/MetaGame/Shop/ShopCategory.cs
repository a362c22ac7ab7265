/*
 * Turns the cloud's catalogue JSON into categories keyed by category id, each holding its products
 * keyed by product id, and writes them back in the same field names. ShopCatalogue.Init builds
 * every category through ConvertIntoList, and each ShopCategory.Init then builds its own products
 * and passes itself to them, so a product can reach its category's id and currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A category of the shop and its products by id. A category of type "chest" holds
    /// ChestProducts; a category with a currency holds that currency's products.
    /// </summary>
    public class ShopCategory : JSONBasedClass
    {
        private string _type;

        public string CategoryId { get; private set; }
        public CURRENCY Currency { get; private set; }
        public Dictionary<string, ShopProduct> Products { get; private set; }

        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            _type = json["type"];
            // Parsing ignores case, so "coins" gives COINS; a missing or unknown currency leaves
            // NONE, which marks a category whose products credit no wallet.
            Currency = Enum.TryParse(json["currency"], true, out CURRENCY currency) ? currency : CURRENCY.NONE;
            Products = new Dictionary<string, ShopProduct>();
            foreach (JSONNode item in json["products"].AsArray)
            {
                // _type is set before this loop, so a "chest" category makes ChestProducts and any
                // other type makes plain ShopProducts.
                ShopProduct product = _type == "chest" ? new ChestProduct(item.AsObject, this) : new ShopProduct(item.AsObject, this);
                // A later product with the same id replaces the earlier one.
                Products[product.ProductId] = product;
            }
        }

        public override JSONObject ToJSON()
        {
            // The currency goes out in lower case and NONE as null, the same shape Init parses
            // back.
            return new JSONObject
            {
                { "category_id", CategoryId }, { "type", _type },
                { "currency", Currency == CURRENCY.NONE ? null : Currency.ToString().ToLower() },
                { "products", Products.Values.ConvertIntoJSONArray() }
            };
        }

        public List<ShopProduct> GetOrderedProducts()
        {
            // Sorted by ascending Order: orders 3, 1, 2 come out as 1, 2, 3.
            return Products.Values.OrderBy(p => p.Order).ToList();
        }
    }

    /// <summary>
    /// Every category of the shop by id.
    /// </summary>
    public class ShopCatalogue : JSONBasedClass
    {
        public Dictionary<string, ShopCategory> Categories { get; private set; }

        public override void Init(JSONObject json)
        {
            // ToDictionary throws when two categories share an id.
            Categories = json["categories"].AsArray.ConvertIntoList<ShopCategory>().ToDictionary(c => c.CategoryId);
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "categories", Categories.Values.ConvertIntoJSONArray() } };
        }
    }
}
