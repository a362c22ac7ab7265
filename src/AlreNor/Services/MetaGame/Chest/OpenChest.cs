/*
 * OpenChest is a chest that has been opened. It carries the chest's own product data plus Content,
 * the OfferedProduct rewards produced by ChestControllerOffline, and serializes as the chest's
 * JSON with an extra "content" array.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Chest
{
    public class OpenChest : ChestProduct
    {
        public OpenChest() { }
        public OpenChest(ChestProduct chest, List<OfferedProduct> offeredProducts)
        {
            // Copies the source chest by serializing and re-reading it. ChestProduct's Init is
            // called directly because the source JSON has no "content" key for this class's
            // override to read.
            base.Init(chest.ToJSON(), chest.Category);
            Content = offeredProducts;
        }
        public OpenChest(JSONObject json, ShopCategory category) : base(json, category) { }
        
        public List<OfferedProduct> Content { get; private set; }

        public override void Init(JSONObject json, ShopCategory category)
        {
            // Reads the flat layout that ToJSON writes: the chest's fields beside "content".
            base.Init(json, category);
            Content = json["content"].AsArray.ConvertIntoList<OfferedProduct>();
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("content", Content.ConvertIntoJSONArray());
            return json;
        }
    }
}
