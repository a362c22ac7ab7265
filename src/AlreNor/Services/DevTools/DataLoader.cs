using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using RSG;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// Posts data to a route of the cloud (CloudSettings.BaseUrl, with the app's slug in the
    /// App-Slug header), takes the answer's root key (the whole answer when null), builds the models
    /// from it and caches that node under the cache key for cacheTimeSpan timeUnits (negative:
    /// forever). For a read (a "/get" route), a cached node of the same route and data is used instead of
    /// the request unless forceReset; a call that changes the cloud's state always reaches it.
    /// writeOnFiles keeps the cache entry on disk, and with a file name a copy of the node under
    /// persistentDataPath. The request runs synchronously. adminUse, isBackgroundCall and
    /// needSDKInitialized change nothing here: this build has no admin session, loading screen or
    /// SDK start to wait for.
    /// </summary>
    public static class DataLoader
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static IPromise<T> GetOne<T>(string route, string rootKey = null, JSONObject data = null, string cacheKey = null, bool writeOnFiles = false, string fileName = null, bool adminUse = false, bool isBackgroundCall = false, bool forceReset = false, bool needSDKInitialized = true, Dictionary<string, string> headers = null, double cacheTimeSpan = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds) where T : new()
        {
            return Load(route, rootKey, data, cacheKey, writeOnFiles, fileName, forceReset, headers, cacheTimeSpan, timeUnit)
                .Then(node => Convert<T>(node.AsObject ?? throw new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "No object under " + rootKey + " in " + route)));
        }

        public static IPromise<List<T>> GetList<T>(string route, string rootKey = null, JSONObject data = null, string cacheKey = null, bool writeOnFiles = false, string fileName = null, bool adminUse = false, bool isBackgroundCall = false, bool forceReset = false, bool needSDKInitialized = true, Dictionary<string, string> headers = null, double cacheTimeSpan = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds) where T : new()
        {
            return GetJSONArray(route, rootKey, data, cacheKey, writeOnFiles, fileName, adminUse, isBackgroundCall, forceReset, needSDKInitialized, headers, cacheTimeSpan, timeUnit)
                .Then(array =>
                {
                    List<T> list = new List<T>();
                    foreach (JSONNode item in array)
                        list.Add(Convert<T>(item.AsObject));
                    return list;
                });
        }

        public static IPromise<JSONArray> GetJSONArray(string route, string rootKey = null, JSONObject data = null, string cacheKey = null, bool writeOnFiles = false, string fileName = null, bool adminUse = false, bool isBackgroundCall = false, bool forceReset = false, bool needSDKInitialized = true, Dictionary<string, string> headers = null, double cacheTimeSpan = -1, TIME_UNIT timeUnit = TIME_UNIT.Seconds)
        {
            return Load(route, rootKey, data, cacheKey, writeOnFiles, fileName, forceReset, headers, cacheTimeSpan, timeUnit)
                .Then(node => node.AsArray ?? throw new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "No list under " + rootKey + " in " + route));
        }

        /// <summary>A JSONBasedClass is built by Init; a JSON object type (ActionToken) gets the keys.</summary>
        private static T Convert<T>(JSONObject json) where T : new()
        {
            T model = new T();
            if (model is JSONBasedClass based)
                based.Init(json);
            else if (model is JSONObject target)
                foreach (KeyValuePair<string, JSONNode> pair in json)
                    target.Add(pair.Key, pair.Value);
            return model;
        }

        private static IPromise<JSONNode> Load(string route, string rootKey, JSONObject data, string cacheKey, bool writeOnFiles, string fileName, bool forceReset, Dictionary<string, string> headers, double cacheTimeSpan, TIME_UNIT timeUnit)
        {
            // The cache holds any JSON value through its System.Text.Json form. Only reads (a route with a
            // "/get" part) are answered from it, and a cached node stands for the route and data that gave
            // it: another route or data under the same key reaches the cloud, and so does every call that
            // changes the cloud's state (the chests' activate, claim, open, buy...), each time.
            bool fromCache = cacheKey != null && !forceReset && route.Contains("/get") && DataCache.GetValue<string>(cacheKey + "_ROUTE") == route + data;
            JsonNode cached = fromCache ? DataCache.GetValue<JsonNode>(cacheKey) : null;
            if (cached != null)
                return Promise<JSONNode>.Resolved(JSONNode.Parse(cached.ToJsonString()));
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, CloudSettings.BaseUrl + route)
                {
                    Content = new StringContent((data ?? new JSONObject()).ToString(), Encoding.UTF8, "application/json")
                };
                request.Headers.Add("App-Slug", CloudSettings.AppSlug);
                if (headers != null)
                    foreach (KeyValuePair<string, string> header in headers)
                        request.Headers.Add(header.Key, header.Value);
                using (HttpResponseMessage response = Client.Send(request))
                {
                    string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    JSONNode answer = text.Length > 0 ? JSONNode.Parse(text) : new JSONObject();
                    if (!response.IsSuccessStatusCode)
                    {
                        ERROR_STATUS status = Enum.TryParse(answer["error"]["status"], out ERROR_STATUS parsed) ? parsed : ERROR_STATUS.UNKNOWN_ERROR;
                        return Promise<JSONNode>.Rejected(new AlreNorError(status, answer["error"]["message"] ?? response.ReasonPhrase));
                    }
                    JSONNode node = rootKey == null ? answer : answer[rootKey];
                    if (cacheKey != null)
                    {
                        DataCache.CacheValue(cacheKey, JsonNode.Parse(node.ToString()), cacheTimeSpan, timeUnit, writeOnFiles);
                        DataCache.CacheValue(cacheKey + "_ROUTE", route + data, -1, timeUnit, writeOnFiles);
                    }
                    if (writeOnFiles && fileName != null)
                    {
                        Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
                        File.WriteAllText(Path.Combine(UnityEngine.Application.persistentDataPath, fileName), node.ToString());
                    }
                    return Promise<JSONNode>.Resolved(node);
                }
            }
            catch (Exception ex)
            {
                return Promise<JSONNode>.Rejected(new AlreNorError(ex is HttpRequestException || ex is TaskCanceledException ? ERROR_STATUS.NETWORK_ERROR : ERROR_STATUS.UNKNOWN_ERROR, ex.Message));
            }
        }
    }
}
