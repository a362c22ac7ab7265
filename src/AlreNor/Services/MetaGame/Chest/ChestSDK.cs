/*
 * Looks up chest products in the shop's "chests" category through ShopSDK, passing isAdmin
 * through. The list variant casts each ordered product to ChestProduct, which throws
 * InvalidCastException if the category holds any other product type.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest
{
    internal class ChestSDK
    {
        internal static IPromise<List<ChestProduct>> GetChests(bool isAdmin = false)
        {
            return ShopSDK.GetCategory("chests", isAdmin)
                .Then(category =>
                {
                    return category.GetOrderedProducts().Select(e => (ChestProduct)e).ToList();
                });
        }

        internal static IPromise<ChestProduct> GetChest(string productId, bool isAdmin = false)
        {
            return ShopSDK.GetProduct<ChestProduct>("chests", productId, isAdmin);
        }
    }
}
