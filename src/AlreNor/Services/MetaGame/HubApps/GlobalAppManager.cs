using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.CrossPromotion;
using RSG;

namespace AlreNor.Services.MetaGame.HubApps
{
    /// <summary>
    /// The studio's other applications, fetched from the cloud and cached per platform for seven
    /// days.
    /// </summary>
    public static class GlobalAppManager
    {
        /// <summary>
        /// An empty platform asks for the apps of every platform.
        /// </summary>
        public static IPromise<List<CrossPromotionModel>> GetOtherApps(string platform)
        {
            JSONObject body = new JSONObject { { "platform", platform } };
            return DataLoader.GetJSONArray("/public/application/get/others", "applications", body, "OTHER_APPS_" + platform, false, null, false, false, false, true, null, 7, TIME_UNIT.Days)
                .Then(apps =>
                {
                    List<CrossPromotionModel> list = new List<CrossPromotionModel>();
                    for (int i = 0; i < apps.Count; ++i)
                    {
                        // No ads type: the app is listed with its name, icon and links, without media.
                        list.Add(new CrossPromotionModel(apps[i].AsObject, false, null));
                    }
                    return list;
                });
        }
    }
}
