/*
 * Base asset type that Skin matches to a product by comparing name to ProductId.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class PlayerSkinScriptable : ScriptableObject
    {
        public string name;
    }
}
