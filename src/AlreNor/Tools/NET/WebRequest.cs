using System;
using System.Linq;
using AlreNor.Libs.JSON;
using UnityEngine.Networking;

namespace AlreNor.Tools.NET
{
    public static class WebRequest
    {
        /// <summary>Appends the values to url as URL-encoded query parameters.</summary>
        public static string BuildQueryString(string url, JSONObject parameters)
        {
            string query = string.Join("&", parameters.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value.AsString)));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        /// <summary>Sends a GET request without waiting for its answer.</summary>
        public static void GetRequest(string url)
        {
            UnityWebRequest.Get(url).SendWebRequest();
        }
    }
}
