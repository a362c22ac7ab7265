/*
 * Reads the shop catalogue through DataLoader and narrows it to one category or one product.
 * GetProduct goes through GetCategory, which goes through GetCatalogue, so every lookup starts
 * from the catalogue, and an absent id rejects with NOT_FOUND.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The shop's catalogue from the cloud, cached for a day.
    /// </summary>
    public static class ShopSDK
    {
        public static IPromise<ShopCatalogue> GetCatalogue(bool isAdmin = false)
        {
            // One day of caching comes from cacheTimeSpan 1 with TIME_UNIT.Days; isAdmin is passed
            // on as adminUse.
            return DataLoader.GetOne<ShopCatalogue>("/shop/catalogue/get", "catalogue", null, "SHOP_CATALOGUE", adminUse: isAdmin, cacheTimeSpan: 1, timeUnit: TIME_UNIT.Days);
        }

        public static IPromise<ShopCategory> GetCategory(string categoryId, bool isAdmin = false)
        {
            return GetCatalogue(isAdmin).Then(catalogue => catalogue.Categories.TryGetValue(categoryId, out ShopCategory category)
                ? Promise<ShopCategory>.Resolved(category)
                : Promise<ShopCategory>.Rejected(new AlreNorError(ERROR_STATUS.NOT_FOUND, "No shop category " + categoryId)));
        }

        public static IPromise<T> GetProduct<T>(string categoryId, string productId, bool isAdmin = false) where T : ShopProduct
        {
            // The cast to T throws when the stored product is not a T, for example
            // GetProduct<ChestProduct> on a product from a category whose type is not "chest".
            return GetCategory(categoryId, isAdmin).Then(category => category.Products.TryGetValue(productId, out ShopProduct product)
                ? Promise<T>.Resolved((T)product)
                : Promise<T>.Rejected(new AlreNorError(ERROR_STATUS.NOT_FOUND, "No product " + productId + " in " + categoryId)));
        }
    }
}
