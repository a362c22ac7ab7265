/*
 * Holds a map from platform key to URL, built from the keys of a JSON object and written back the
 * same way. GetURL picks one link by a fixed key order and appends query parameters for the
 * device, the app and a new click id. Init adds to the existing map, so a key added a second time
 * throws from Dictionary.Add.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.NET;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPlaterformLinks : JSONBasedClass
    {
        private Dictionary<string, string> links;

        public CrossPlaterformLinks()
        {
            links = new Dictionary<string, string>();
        }

        public CrossPlaterformLinks(JSONObject json) : this()
        {
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            foreach (string platform in json.Keys)
            {
                links.Add(platform, json[platform].AsString);
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();

            foreach (KeyValuePair<string, string> pair in links)
            {
                json.Add(pair.Key, pair.Value);
            }

            return json;
        }

        /// <summary>
        /// Looks up the raw stored link for a key, without the query parameters that GetURL adds.
        /// </summary>
        public bool TryGetValue(string key, out string url)
        {
            return links.TryGetValue(key, out url);
        }

        public string GetURL()
        {
            // The order is universal, then android, then web, then ios, and the first key present
            // wins whatever platform is running. For example, links holding only android and ios
            // give the android link.
            List<string> platforms = new List<string>();
            platforms.Add("universal");
            platforms.Add("android");
            platforms.Add("web");
            platforms.Add("ios");
            string link = null;
            foreach (string platform in platforms)
            {
                if (links.ContainsKey(platform))
                {
                    link = links[platform];
                    break;
                }
            }
            // Returns null when none of the four keys is present, and callers read null as having
            // no usable link.
            if (link == null)
                return null;
            string advertisingId = SystemInfo.deviceUniqueIdentifier;
            // When ApplicationController.Application is null, the Unity application identifier is
            // used as the site id instead of the slug.
            string siteId = (ApplicationController.Application == null ? UnityEngine.Application.identifier : ApplicationController.Application.Slug);
            JSONObject mBody = new JSONObject();
            mBody.Add("advertising_id", advertisingId);
            mBody.Add("site_id", siteId);
            // A new GUID is made on every call, so two calls return different URLs even for the
            // same link.
            mBody.Add("remote_click_id", System.Guid.NewGuid().ToString());
            return WebRequest.BuildQueryString(link, mBody);
        }
    }
}
