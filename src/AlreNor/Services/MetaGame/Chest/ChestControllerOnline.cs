/*
 * Server-backed counterpart to the offline controller: catalog reads go through ChestSDK, and each
 * player chest action is a DataLoader request to a /chest endpoint. Chest requests identify the
 * chest by product_id plus user_category_product_ownership_id. Most results are stored under
 * ChestController.CACHE_KEY with a 3-hour span.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestControllerOnline
    {
        public static IPromise<List<ChestProduct>> GetChests()
        {
            return ChestSDK.GetChests();
        }

        public static IPromise<ChestProduct> GetChest(string productId)
        {
            return ChestSDK.GetChest(productId);
        }

        public static IPromise<List<UserChest>> GetMine()
        {
            // The second argument names the response field to read, here the "chests" list; the
            // cache key is the same one the list-returning actions below use.
            return DataLoader.GetList<UserChest>("/chest/get/mine", "chests", null, ChestController.CACHE_KEY, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }

        public static IPromise<List<UserChest>> ActivateOne(UserChest chest)
        {
            JSONObject dataValues = new JSONObject();
            dataValues.Add("product_id", chest.ProductId);
            // The ownership id tells this owned copy apart from other owned chests of the same
            // product.
            dataValues.Add("user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId);

            return DataLoader.GetList<UserChest>("/chest/activate", "chests", dataValues, ChestController.CACHE_KEY, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }
        
        public static IPromise<UserChest> ClaimOne(UserChest chest)
        {
            JSONObject dataValues = new JSONObject();
            dataValues.Add("product_id", chest.ProductId);
            dataValues.Add("user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId);
            
            return DataLoader.GetOne<UserChest>("/chest/claim", "chest", dataValues, ChestController.CACHE_KEY, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }

        public static IPromise<UserChest> OpenOne(UserChest chest)
        {
            JSONObject dataValues = new JSONObject();
            dataValues.Add("product_id", chest.ProductId);
            dataValues.Add("user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId);
            
            // No cache key is passed here, so this result is not stored under the chest key.
            return DataLoader.GetOne<UserChest>("/chest/open", "chest", dataValues, null, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }
        
        public static IPromise<UserChest> ClaimFreeOne()
        {
            // Sends no payload and no cache key.
            return DataLoader.GetOne<UserChest>("/chest/claim/free", "chests", null, null, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }

        public static IPromise<List<UserChest>> AccelerateOne(UserChest chest, string actionToken)
        {
            JSONObject dataValues = new JSONObject();
            dataValues.Add("product_id", chest.ProductId);
            dataValues.Add("user_category_product_ownership_id", chest.UserCategoryProductOwnerShipId);
            // actionToken is forwarded unchanged as action_token.
            dataValues.Add("action_token", actionToken);
            
            return DataLoader.GetList<UserChest>("/chest/open", "chests", dataValues, ChestController.CACHE_KEY, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }

        public static IPromise<List<UserChest>> Buy(ChestProduct chest, CURRENCY currency, int quantity)
        {
            JSONObject dataValues = new JSONObject();
            dataValues.Add("product_id", chest.ProductId);
            // The currency goes out as the lowercased enum name, e.g. CURRENCY.PREMIUM becomes
            // "premium".
            dataValues.Add("currency", currency.ToString().ToLower());
            dataValues.Add("quantity", quantity);
            
            // The wallet is charged price times quantity before the request is built; price 40
            // with quantity 2 charges 80.
            MoneyController.Pay(currency, chest.GetPrice(currency) * quantity);
            
            return DataLoader.GetList<UserChest>("/chest/buy", "chests", dataValues, ChestController.CACHE_KEY, cacheTimeSpan: 3, timeUnit: TIME_UNIT.Hours);
        }

        
    }
}
