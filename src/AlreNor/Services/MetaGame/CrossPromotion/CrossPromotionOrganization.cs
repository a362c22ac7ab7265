/*
 * Holds an organization's name and slug, read from a JSON object with "name" and "slug" keys and
 * written back under the same keys.
 */
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionOrganization : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }

        public CrossPromotionOrganization()
        {
        }

        public CrossPromotionOrganization(JSONObject json)
        {
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            // Both fields are read with no presence check on the keys.
            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject
            {
                {"name", Name},
                {"slug", Slug},
            };

            return json;
        }
    }
}
