/*
 * Data model for chest products. ChestProduct extends ShopProduct with an activation time and a
 * list of ChestElement reward slots, each holding weighted Probability entries for the reward
 * category plus per-level weights. Init reads the same keys that ToJSON writes, so a chest can be
 * rebuilt from its own JSON; OpenChest and UserChest rely on this.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestProduct : ShopProduct
    {
        public ChestProduct() { }
        public ChestProduct(JSONObject json, ShopCategory category) : base(json, category) { }
        
        public List<ChestElement> ChestElements { get; private set; }
        public int ActivationTime { get; private set; }

        public override void Init(JSONObject json, ShopCategory category)
        {
            base.Init(json, category);
            // Each entry of "probabilities" becomes one ChestElement, and opening yields one
            // reward per element.
            ChestElements = json["probabilities"].AsArray.ConvertIntoList<ChestElement>();
            // UserChest uses this as the timer length, comparing it with timestamp differences and
            // reading it as milliseconds for a TimeSpan.
            ActivationTime = json["activationTime"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = base.ToJSON();
            json.Add("probabilities",ChestElements.ConvertIntoJSONArray());
            json.Add("activationTime", ActivationTime);
            return json;
        }

    }

    public class ChestElement : JSONBasedClass
    {
        public ChestElement()
        {
            Items = new List<Probability>();
            // Starts with four zero weights, so an element that is never initialised still has a
            // level list of that size.
            LevelProbabilities = new List<int>(){0,0,0,0};
        }
        public List<Probability> Items { get; private set; }
        public List<int> LevelProbabilities { get; private set; }

        public override void Init(JSONObject json)
        {
            // A null result from the conversion is replaced by an empty list.
            Items = json["type"].AsArray.ConvertIntoList<Probability>() ?? new List<Probability>();
            var levelArray = json["level"].AsArray;
            // Clearing first keeps a second Init from appending to the previous weights.
            LevelProbabilities.Clear();
            for(int i = 0; i < levelArray.Count; i++) {
                LevelProbabilities.Add(levelArray[i]);
            }
            // Pads with zeros up to four levels but never truncates: [70, 30] becomes [70, 30, 0,
            // 0], while five entries stay five.
            for(int i = LevelProbabilities.Count; i < 4; i++) {
                LevelProbabilities.Add(0);
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("type", Items.ConvertIntoJSONArray());
            JSONArray pArray = new JSONArray();
            foreach(int val in LevelProbabilities) {
                pArray.Add(val);
            }
            
            json.Add("level", pArray);
            return json;
        }
    }

    public class Probability : JSONBasedClass
    {
        public Probability() { }

        public string CategoryId { get; private set; }
        public int Quantity { get; private set; }
        /// <summary>
        /// Relative weight used when drawing a category; Quantity is how many units of the drawn
        /// product get unlocked.
        /// </summary>
        public int ItemProbability { get; private set; }


        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            Quantity = json["quantity"];
            ItemProbability = json["probability"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject
            {
                { "category_id", CategoryId },
                { "quantity", Quantity },
                { "probability", ItemProbability }
            };
            return json;
        }
    }
}
