/*
 * Runs the chest lifecycle entirely on the client. Catalog reads go through ChestSDK, while the
 * player's owned chests live in a UserChestsSlot cached in DataCache under
 * ChestController.CACHE_KEY. An owned chest is added closed, activated to start its timer and
 * optionally accelerated. It is then claimed once the timer ends, or opened early by paying
 * premium currency; Buy instead pays and opens straight away without touching the slot. Opening
 * handles each chest, and each ChestElement inside it, one after another through chained promises,
 * drawing a weighted category and level and unlocking a matching shop product. Opened owned chests
 * are then removed from the cached slot.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestControllerOffline
    {
        public static IPromise<List<ChestProduct>> GetChests()
        {
            return ChestSDK.GetChests();
        }

        public static IPromise<ChestProduct> GetChest(string productId)
        {
            return ChestSDK.GetChest(productId);
        }

        public static UserChestsSlot GetMine()
        {
            // Returns the cached slot, or a fresh empty one when nothing is cached yet; the fresh
            // one is only persisted once a mutation calls Save.
            return DataCache.HasDataKey(ChestController.CACHE_KEY) ? DataCache.GetOne<UserChestsSlot>(ChestController.CACHE_KEY) : new UserChestsSlot();
        }

        public static UserChestsSlot ActivateOne(UserChest chest)
        {
            // Activation stamps the current timestamp on the chest and saves the slot; this starts
            // the timer that ClaimOne checks.
            var chestSlot = GetMine();
            chestSlot.ActivateOneUserChest(chest);
            return chestSlot;
        }
        
        public static IPromise<List<OpenChest>> ClaimOne(UserChest chest)
        {
            // Claiming is the free path, so it needs both an activation and an elapsed timer;
            // either check failing rejects before anything is opened or removed.
            if (!chest.IsActivated) return Promise<List<OpenChest>>.Rejected(new Exception("Chest not activated"));
            if (!chest.IsActivationTimeOver()) return Promise<List<OpenChest>>.Rejected(new Exception("Chest, activation time not over"));
            return OpenUserChests(chest);
        }

        public static IPromise<List<OpenChest>> OpenWithCurrency(UserChest chest)
        {
            return ApplicationController.GetSelectedApplication()
                .Then(app =>
                {
                    // A closed chest costs its full ActivationTime in currency and an activated
                    // one only its remaining time, both rounded up per timePerCurrency. Pay must
                    // resolve before OpenUserChests runs, so a rejected payment leaves the chest
                    // in the slot.
                    int currencyNumber  = (int)( !chest.IsActivated ? chest.GetNbCurrencyToOpen(app) : chest.GetNbCurrencyToAccelerate(app));
                    return MoneyController.Pay(CURRENCY.PREMIUM, currencyNumber)
                        .Then(wallet =>
                        {
                            return OpenUserChests(chest);
                        });
                });
        }
        
        public static IPromise<UserChest> AccelerateOne(UserChest chest)
        {
            if (!chest.IsActivated) return Promise<UserChest>.Rejected(new Exception("Chest not activated"));
            return ApplicationController.GetSelectedApplication()
                .Then(app =>
                {
                    // The config value is subtracted from ActivatedAt, moving the start earlier:
                    // with acceleration 600000, a chest that had 900000 left now has 300000, and
                    // anything below zero is floored to 0 by GetTimeRemaining.
                    var timeToReduceStamp = (int) app.ModulesConfig["chests"]["acceleration"];
                    var chestSlot = GetMine();

                    chest.SetActivatedAt(chest.ActivatedAt - timeToReduceStamp);
                    chestSlot.Save();
                    return Promise<UserChest>.Resolved(chest);
                });
        }
        

        public static IPromise<List<OpenChest>> Buy(ChestProduct chest, CURRENCY currency, int quantity = 1)
        {
            // Pays price times quantity, then opens that many chests at once; e.g. price 50 with
            // quantity 3 pays 150. Bought chests never enter the slot.
            return MoneyController.Pay(currency, chest.GetPrice(currency) * quantity)
                .Then((wallet) => { return Open(chest, quantity); });
        }
        
        public static UserChestsSlot UnlockClosed(ChestProduct chest, int quantity = 1)
        {
            var chestSlot = GetMine();
            // Adds closed chests to the cached slot, subject to the slot-count check in
            // UserChestsSlot.
            chestSlot.AddChests(chest, quantity);
            return chestSlot;
        }
        
        public static IPromise<List<OpenChest>> OpenUserChests(UserChest chest, int quantity = 1)
        {
            return Open(chest, quantity)
                .Then(openChests =>
                {
                    // The slot is fetched again after opening, and the chest is removed only if
                    // every open resolved.
                    var chestSlot = GetMine();
                    chestSlot.RemoveChest(chest);
                    return openChests;
                });
        }

        public static IPromise<List<OpenChest>> Open(ChestProduct chest, int quantity = 1)
        {
            // With quantity 0 this resolves to null rather than an empty list, because the
            // accumulator is created only after the base-case check.
            return OpenSequentiallyOne(chest, quantity)
                .Then(openChests =>
                {
                    return Promise<List<OpenChest>>.Resolved(openChests);
                });
        }

        private static IPromise<List<OpenChest>> OpenSequentiallyOne(ChestProduct chest, int quantity, List<OpenChest> openChests = null)
        {
            if (quantity == 0) return Promise<List<OpenChest>>.Resolved(openChests);
            if (openChests == null) openChests = new List<OpenChest>();
            // Each chest waits for the previous one's rewards before starting, so shop lookups
            // never overlap; quantity 2 yields two OpenChest entries in order.
            return OfferRandomShopProduct(chest)
                .Then(offeredProducts =>
                {
                    OpenChest openedChest = new OpenChest(chest, offeredProducts);
                    openChests.Add(openedChest);
                    quantity--;
                    return OpenSequentiallyOne(chest, quantity, openChests);
                });
        }

        private static IPromise<List<OfferedProduct>> OfferRandomShopProduct(ChestProduct chest, int index = 0, List<OfferedProduct> products = null)
        {
            // A null element list rejects and fails the whole open chain. An empty list instead
            // resolves to null on the first call, since products is only created after the bounds
            // check.
            if (chest.ChestElements == null) return Promise<List<OfferedProduct>>.Rejected(new Exception("Offer chest : No ShopProducts were found in the chest " + chest.Name));
            if (index >= chest.ChestElements.Count) return Promise<List<OfferedProduct>>.Resolved(products);
            if (products == null) products = new List<OfferedProduct>();

            // Category and level are drawn independently for each element. A random shop product
            // matching both is then fetched and unlocked with the drawn entry's Quantity and
            // CURRENCY.COINS.
            Probability categoryProbability = GetRandomShopProductCategory(chest.ChestElements[index]);
            int categoryLevel = GetRandomCategoryLevel(chest.ChestElements[index].LevelProbabilities);
            
            return ShopController.GetRandomShopProductByLevelAndCategory(categoryProbability.CategoryId, categoryLevel)
                .Then(shopProduct =>
                {
                    return ShopController.UnlockShopProduct(shopProduct.CategoryId, shopProduct.ProductId, categoryProbability.Quantity, CURRENCY.COINS)
                        .Then(unlockShopProduct =>
                        {
                            products.Add(unlockShopProduct);
                            // Moves to the next element only after this unlock resolves, so
                            // rewards are listed in element order.
                            return OfferRandomShopProduct(chest, index + 1, products);
                        });
                    
                });
        }

        private static Probability GetRandomShopProductCategory(ChestElement chestElement)
        {
            WeightedRandomizer<Probability> weighted = new WeightedRandomizer<Probability>();
            // Each Probability is registered under its ItemProbability as its weight.
            for (int i = 0; i < chestElement.Items.Count; i++)
            {
                weighted.Add(chestElement.Items[i].ItemProbability, chestElement.Items[i]);
            }

            return weighted.RandomElement();
        }

        private static int GetRandomCategoryLevel(List<int> levelProbabilities)
        {
            WeightedRandomizer<int> weighted = new WeightedRandomizer<int>();
            // The returned level is the list index, so levels are 0-based: with [50, 30, 20, 0]
            // the entry at index 1 is the weight for level 1.
            for (int i = 0; i < levelProbabilities.Count; i++)
            {
                weighted.Add(levelProbabilities[i], i);
            }

            return weighted.RandomElement();
        }
    }
}
