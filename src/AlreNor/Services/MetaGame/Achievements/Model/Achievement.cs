/*
 * JSON models of the achievements catalogue: the catalogue lists achievements, each achievement
 * lists thresholds, and each threshold lists product refs. Each Init reads the keys that the
 * matching ToJSON writes. The player's value and the threshold back-links are not serialised;
 * Achievement.Init rebuilds the back-links, and AchievementsController fills the value from the
 * device. AchievementReward is not JSON-backed and only carries the result of a claim.
 */
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// An achievement of the cloud with its thresholds, and the player's value for it (kept on the
    /// device).
    /// </summary>
    public class Achievement : JSONBasedClass
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Left out of ToJSON, so a catalogue read from its cache starts at the default until
        /// AchievementsController sets it.
        /// </summary>
        public int UserValue { get; internal set; }
        public List<AchievementThreshold> Thresholds { get; private set; }

        public override void Init(JSONObject json)
        {
            Id = json["id"];
            Name = json["name"];
            // If the conversion gives null, an empty list is used, so a missing "thresholds" key
            // leaves the achievement with none.
            Thresholds = json["thresholds"].AsArray.ConvertIntoList<AchievementThreshold>() ?? new List<AchievementThreshold>();
            // Each threshold can reach its achievement only after this back-link is set.
            Thresholds.ForEach(t => t.Achievement = this);
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "id", Id }, { "name", Name }, { "thresholds", Thresholds.ConvertIntoJSONArray() } };
        }
    }

    /// <summary>
    /// A value of an achievement that, once reached, gives its products.
    /// </summary>
    public class AchievementThreshold : JSONBasedClass
    {
        /// <summary>
        /// Stored under the JSON key "value"; a threshold counts as reached when the player's value
        /// is at least this.
        /// </summary>
        public int ThresholdValue { get; private set; }
        public string Description { get; private set; }
        public List<ShopProductRef> Products { get; private set; }
        /// <summary>
        /// Not serialised; it is set only by the owning Achievement's Init.
        /// </summary>
        public Achievement Achievement { get; internal set; }

        public override void Init(JSONObject json)
        {
            ThresholdValue = json["value"];
            Description = json["description"];
            Products = json["products"].AsArray.ConvertIntoList<ShopProductRef>() ?? new List<ShopProductRef>();
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "value", ThresholdValue }, { "description", Description }, { "products", Products.ConvertIntoJSONArray() } };
        }
    }

    /// <summary>
    /// The products a change of an achievement's value gave.
    /// </summary>
    public class AchievementReward
    {
        /// <summary>
        /// The products are the ones ShopController returned from the unlock, not the threshold's
        /// refs.
        /// </summary>
        public AchievementReward(Achievement achievement, List<ShopProduct> products)
        {
            Achievement = achievement;
            Products = products;
        }

        public Achievement Achievement { get; private set; }
        public List<ShopProduct> Products { get; private set; }
    }

    /// <summary>
    /// Every achievement of the app.
    /// </summary>
    public class AchievementsCatalogue : JSONBasedClass
    {
        public List<Achievement> Achievements { get; private set; }

        public override void Init(JSONObject json)
        {
            // A missing "achievements" array gives an empty catalogue, so lookups by id then
            // reject with NOT_FOUND.
            Achievements = json["achievements"].AsArray.ConvertIntoList<Achievement>() ?? new List<Achievement>();
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "achievements", Achievements.ConvertIntoJSONArray() } };
        }
    }
}
