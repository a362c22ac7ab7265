/*
 * Describes a promotion's media for one ad format. It reads the sub-object stored under the format
 * name, applies fixed host substitutions to its URL, and keeps the size and playback flags. ToJSON
 * writes the same fields back under the same key. GetSprite downloads the image once and keeps it
 * for later calls.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionMedias : JSONBasedClass
    {
        public string URL { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool DisableSound { get; private set; }
        public bool DoesLoop { get; private set; }
        private Sprite sprite;
        /// <summary>
        /// The format key must be set before Init runs. The two-argument constructor sets it, then
        /// calls Init.
        /// </summary>
        private string typeKey;

        public CrossPromotionMedias() : base()
        {
        }

        public CrossPromotionMedias(JSONObject json, string adsType) : this()
        {
            typeKey = adsType;
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            JSONObject mediaJson = json[typeKey].AsObject;
            URL = mediaJson["url"].AsString;
            URL = mediaJson["url"].AsString;
            // Two fixed substring substitutions are applied. A URL that contains neither substring
            // is left unchanged.
            URL = URL.Replace("s3-eu-west-1.amazonaws.com/api.peldelix.com", "s3.api.peldelix.com");
            URL = URL.Replace("s3-eu-west-1.amazonaws.com/stage.api.peldelix.com", "s3.stage.api.peldelix.com");
            // ResizeElement in the behaviour class divides the screen size by these values.
            Width = mediaJson["width"].AsInt;
            Height = mediaJson["height"].AsInt;
            DisableSound = mediaJson["disableSound"].AsBool;
            DoesLoop = mediaJson["doesLoop"].AsBool;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();

            JSONObject value = new JSONObject();
            value.Add("url", URL);
            value.Add("width", Width);
            value.Add("height", Height);
            value.Add("disableSound", DisableSound);
            value.Add("doesLoop", DoesLoop);

            json.Add(typeKey, value);
            return json;
        }

        public IPromise<Sprite> GetSprite()
        {
            // The sprite is cached only once the download finishes. A second call made before that
            // starts its own download.
            if (this.sprite != null)
                return Promise<Sprite>.Resolved(this.sprite);

            return Media.GetSprite(URL).Then(sprite =>
            {
                this.sprite = sprite;
                return sprite;
            });
        }
    }
}
