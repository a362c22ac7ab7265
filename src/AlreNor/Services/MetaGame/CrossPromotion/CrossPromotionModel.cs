/*
 * One app that can be promoted, parsed from an entry of the config array. It holds the name, slug,
 * store ids, weight, icon, organization, links, impression tracking links and the media for the
 * requested format. The controller builds it with isVideo and adsType set before parsing, since
 * media parsing is keyed on AdsType. InitWithCheck parses the entry and reports whether it is
 * usable. Init ignores that result, so the controller keeps every entry as a candidate, including
 * partly filled ones. The icon sprite is loaded on first request and then cached.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionModel : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }
        public string iOSAppId { get; private set; }
        public string AndroidAppId { get; private set; }
        public int Weight { get; private set; }

        public CrossPromotionOrganization Organization { get; private set; }
        public CrossPlaterformLinks Links { get; private set; }
        public CrossPlaterformLinks ImpressionTrackingLinks { get; private set; }
        public CrossPromotionMedias PromotionMedia { get; private set; }
        public bool IsVideo { get; private set; }
        public string AdsType { get; private set; }
        public string IconURL { get; private set; }

        public Sprite Sprite { get; private set; }

        public CrossPromotionModel()
        {
        }

        /// <summary>
        /// Passes a null JSON object, so InitWithCheck returns false at once and every parsed field
        /// keeps its default.
        /// </summary>
        public CrossPromotionModel(bool isVideo, string adsType) : this(null, isVideo, adsType)
        {
        }

        /// <summary>
        /// IsVideo and AdsType are set before Init because InitWithCheck reads AdsType to pick the
        /// media sub-object.
        /// </summary>
        public CrossPromotionModel(JSONObject json, bool isVideo, string adsType)
        {
            IsVideo = isVideo;
            AdsType = adsType;
            Init(json);
        }

        /// <summary>
        /// Returns false at the first missing required part: icon_url, cross_promotion, links, or a
        /// link for a known platform. Fields parsed before that point stay set. Weight is optional
        /// and stays 0 when absent. The presence of medias and impression_tracking_links is not
        /// checked.
        /// </summary>
        public bool InitWithCheck(JSONObject json)
        {
            if (json == null)
                return false;

            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
            AndroidAppId = json["androidAppId"].AsString;
            iOSAppId = json["iosAppId"].AsString;
            if (json.Has("weight"))
                Weight = json["weight"].AsInt;
            if (!json.Has("icon_url"))
                return false;
            IconURL = json["icon_url"].AsString;

            JSONObject orga = json["organization"].AsObject;

            if (!json.Has("cross_promotion"))
                return false;

            JSONObject cross_promotion = json["cross_promotion"].AsObject;
            if (!cross_promotion.Has("links"))
                return false;
            JSONObject medias = cross_promotion["medias"].AsObject;
            JSONObject links = cross_promotion["links"].AsObject;
            JSONObject impression_tracking_links = cross_promotion["impression_tracking_links"].AsObject;

            Organization = new CrossPromotionOrganization(orga);
            Links = new CrossPlaterformLinks(links);
            ImpressionTrackingLinks = new CrossPlaterformLinks(impression_tracking_links);
            // Media is built only when a format is known, since it is stored under the format
            // name. Otherwise PromotionMedia stays null.
            if (AdsType != null)
                PromotionMedia = new CrossPromotionMedias(medias, AdsType);
            // An entry whose links hold none of universal, android, web or ios is reported as
            // unusable. The URL built here is used only for this null test.
            if (Links.GetURL() == null)
                return false;
            return true;
        }

        /// <summary>
        /// The success flag is discarded, so a caller going through Init cannot tell a complete
        /// entry from a partial one.
        /// </summary>
        public override void Init(JSONObject json)
        {
            InitWithCheck(json);
        }

        /// <summary>
        /// Writes organization and cross_promotion under an "application" key. Name, slug, store
        /// ids, weight and icon_url are not included, so the output has a different shape from the
        /// entry that InitWithCheck reads.
        /// </summary>
        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            JSONObject application = new JSONObject();

            JSONObject organization = Organization.ToJSON();

            JSONObject crossPromotion = new JSONObject();
            JSONObject medias = PromotionMedia.ToJSON();
            JSONObject links = Links.ToJSON();
            JSONObject impressionTrackingLinks = ImpressionTrackingLinks.ToJSON();

            crossPromotion.Add("medias", medias);
            crossPromotion.Add("links", links);
            crossPromotion.Add("impression_tracking_links", impressionTrackingLinks);

            application.Add("organization", organization);
            application.Add("cross_promotion", crossPromotion);

            json.Add("application", application);

            return json;
        }

        /// <summary>
        /// The first call downloads the icon from IconURL and stores it in Sprite, and later calls
        /// return that stored sprite directly.
        /// </summary>
        public IPromise<Sprite> GetIcon()
        {
            if (Sprite != null)
                return Promise<Sprite>.Resolved(Sprite);

            return Media.GetSprite(IconURL).Then(sprite =>
            {
                Sprite = sprite;
                return sprite;
            });
        }
    }
}
