using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// Applications from the cloud, cached for a day; the selected one is the app named by the
    /// settings' slug.
    /// </summary>
    public static class ApplicationController
    {
        /// <summary>The selected application once loaded, otherwise null.</summary>
        public static Application Application { get; private set; }

        /// <summary>wantResolved changes nothing: the application is always loaded.</summary>
        public static IPromise<Application> GetSelectedApplication(bool wantResolved = false)
        {
            return GetOne(CloudSettings.AppSlug);
        }

        public static IPromise<Application> GetOne(string slug, bool adminUse = false, bool forceReset = false)
        {
            return DataLoader.GetOne<Application>("/public/application/get", "application", new JSONObject { { "slug", slug } }, "APPLICATION_" + slug, adminUse: adminUse, forceReset: forceReset, cacheTimeSpan: 1, timeUnit: TIME_UNIT.Days)
                .Then(application =>
                {
                    if (application.Slug == CloudSettings.AppSlug)
                        Application = application;
                    return application;
                });
        }
    }
}
