/*
 * Holds the player's owned chests for offline play and writes the whole collection to DataCache
 * under ChestController.CACHE_KEY after each change. Additions are capped by the application's
 * chests.nbSlots setting and proceed one chest at a time through promises, each checked and saved
 * before the next. Removal and activation save immediately.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class UserChestsSlot : JSONBasedClass
    {
        public UserChestsSlot()
        {
            UserChests = new List<UserChest>();
        }
        public UserChestsSlot(JSONObject json)
        {
            Init(json);
        }
        
        public List<UserChest> UserChests { get; private set; }

        public override void Init(JSONObject json)
        {
            // If the key is missing, UserChests keeps whatever value it had.
            if(json.Has("user_chests"))
            {
                UserChests = json["user_chests"].AsArray.ConvertIntoList<UserChest>();
            }
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject
            {
                { "user_chests", UserChests.ConvertIntoJSONArray() }
            };
        }

        public void Save()
        {
            // Writes the entire slot, so any mutation must be followed by Save to be seen by a
            // later GetMine.
            DataCache.CacheOne(ChestController.CACHE_KEY, this, -1);
        }
        
        public void AddChests(ChestProduct chestProduct, int quantity = 1)
        {
            AddChest(chestProduct, quantity);
        }
        
        private void AddChest(ChestProduct chestProduct, int quantity)
        {
            // Recursion base case. Each step checks room for exactly one chest, so quantity 3 with
            // one free slot adds one chest and stops at the second check.
            if (quantity == 0) return;
            CheckAuthorizedToAddChest(1)
                .Then(authorizedToAddChest =>
                {
                    // Once the slots are full, the rest of the quantity is dropped, not queued.
                    if (!authorizedToAddChest) return;
                    // Round-tripping the product JSON gives the new UserChest a fresh ownership
                    // GUID.
                    var userChest = new UserChest(chestProduct.ToJSON(), chestProduct.Category);
                    UserChests.Add(userChest);
                    Save();
                    quantity--;
                    AddChest(chestProduct, quantity);
                });
        }
        
        public void RemoveChest(UserChest userChest)
        {
            // Nothing is saved when the chest is not in the list.
            if (UserChests.Contains(userChest))
            {
                UserChests.Remove(userChest);
                Save();
            }
        }
        
        public IPromise<bool> CheckAuthorizedToAddChest(int quantity)
        {
            return GetNbSlot()
                .Then(nbSlot =>
                {
                    // Example: 3 chests and 4 slots allow one more (3 + 1 <= 4); at 4 chests the
                    // check fails and logs.
                    if (UserChests.Count + quantity <= nbSlot)
                        return Promise<bool>.Resolved(true);
                   
                    ShellLog.Log(ShellLog.LogSource.Shop,"Your slots are full");
                    return Promise<bool>.Resolved(false);
                });
        }

        public IPromise<int> GetNbSlot()
        {
            return ApplicationController.GetSelectedApplication()
                .Then(app =>Promise<int>.Resolved(app.ModulesConfig["chests"]["nbSlots"].AsInt));

        }

        public void ActivateOneUserChest(UserChest userChest)
        {
            // -1 makes SetActivatedAt stamp the current cache timestamp before the whole slot is
            // saved.
            userChest.SetActivatedAt(-1);
            Save();
        }
    }
}
