using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Money;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The player's side of the shop, kept on the device: how many of each product they own and the
    /// activated product of each category (e.g. the worn skin). Unlocking a product of a currency's
    /// category credits the wallet with its units times the quantity.
    /// </summary>
    public static class ShopController
    {
        private const string OWNED_KEY = "SHOP_OWNED";
        private const string ACTIVATED_KEY = "SHOP_ACTIVATED";

        public static IPromise<ShopCategory> GetCategory(string categoryId)
        {
            return ShopSDK.GetCategory(categoryId);
        }

        /// <summary>Resolves null when no product of the category is activated.</summary>
        public static IPromise<ShopProduct> GetCategoryActivated(string categoryId)
        {
            string productId = Load(ACTIVATED_KEY)[categoryId];
            return productId == null ? Promise<ShopProduct>.Resolved(null) : ShopSDK.GetProduct<ShopProduct>(categoryId, productId);
        }

        /// <summary>Rejects a product the player does not own.</summary>
        public static IPromise<ShopProduct> ActivateProduct(ShopProduct product)
        {
            if (!product.IsOwned)
                return Promise<ShopProduct>.Rejected(new AlreNorError(ERROR_STATUS.BAD_REQUEST, "Product not owned: " + product.ProductId));
            JSONObject activated = Load(ACTIVATED_KEY);
            activated.Add(product.CategoryId, product.ProductId);
            DataCache.CacheJSONObject(ACTIVATED_KEY, activated);
            return Promise<ShopProduct>.Resolved(product);
        }

        /// <summary>
        /// Gives the player amount of the product. paymentCurrency only names how it was paid: the
        /// payment is the caller's (MoneyController.Pay).
        /// </summary>
        public static IPromise<OfferedProduct> UnlockShopProduct(string categoryId, string productId, int amount = 1, CURRENCY paymentCurrency = CURRENCY.NONE)
        {
            return ShopSDK.GetProduct<ShopProduct>(categoryId, productId).Then(product =>
            {
                JSONObject owned = Load(OWNED_KEY);
                JSONObject inCategory = owned[categoryId].AsObject ?? new JSONObject();
                inCategory.Add(productId, inCategory[productId].AsInt + amount);
                owned.Add(categoryId, inCategory);
                DataCache.CacheJSONObject(OWNED_KEY, owned);
                if (product.Category.Currency != CURRENCY.NONE)
                    MoneyController.Credit(product.Category.Currency, product.Value * amount);
                return new OfferedProduct(product, amount);
            });
        }

        /// <summary>Unlocks the products one after another; resolves with them in order.</summary>
        public static IPromise<List<ShopProduct>> UnlockMultipleShopProducts(List<ShopProductRef> productRefs)
        {
            IPromise<List<ShopProduct>> chain = Promise<List<ShopProduct>>.Resolved(new List<ShopProduct>());
            foreach (ShopProductRef productRef in productRefs)
                chain = chain.Then(products => UnlockShopProduct(productRef.CategoryId, productRef.ProductId, productRef.Quantity)
                    .Then(offered =>
                    {
                        products.Add(offered.Product);
                        return products;
                    }));
            return chain;
        }

        /// <summary>A random product of the category at that level; rejects when it has none.</summary>
        public static IPromise<ShopProduct> GetRandomShopProductByLevelAndCategory(string categoryId, int level)
        {
            return GetCategory(categoryId).Then(category =>
            {
                List<ShopProduct> products = category.Products.Values.Where(p => p.Level == level).ToList();
                return products.Count > 0
                    ? Promise<ShopProduct>.Resolved(products[UnityEngine.Random.Range(0, products.Count)])
                    : Promise<ShopProduct>.Rejected(new AlreNorError(ERROR_STATUS.NOT_FOUND, "No product of level " + level + " in " + categoryId));
            });
        }

        internal static int GetOwnedQuantity(string categoryId, string productId)
        {
            return Load(OWNED_KEY)[categoryId][productId].AsInt;
        }

        private static JSONObject Load(string key)
        {
            return DataCache.GetJSONObject(key) ?? new JSONObject();
        }
    }
}
