using System;
using System.IO;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.GamingCloud.WorkspaceSettings
{
    /// <summary>
    /// The cloud's base URL and the app's slug, read from settings.json shipped beside the game;
    /// the example and the tests set BaseUrl to the cloud stand-in they start.
    /// </summary>
    public static class CloudSettings
    {
        private static JSONObject _file;
        private static string _baseUrl;

        public static string BaseUrl
        {
            get => _baseUrl ?? File["base_url"];
            set => _baseUrl = value;
        }

        public static string AppSlug => File["app_slug"];

        private static JSONObject File => _file ?? (_file = JSONNode.Parse(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).AsObject);
    }
}
