using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements.Http
{
    /// <summary>
    /// The achievements' catalogue from the cloud, cached for a day.
    /// </summary>
    public static class AchievementsRequest
    {
        public static IPromise<AchievementsCatalogue> GetCatalogue()
        {
            return DataLoader.GetOne<AchievementsCatalogue>("/achievement/get", null, null, "ACHIEVEMENTS", cacheTimeSpan: 1, timeUnit: TIME_UNIT.Days);
        }
    }
}
