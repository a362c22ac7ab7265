/*
 * Keeps a list of names fetched through DataLoader under the cache key RANDOM_NAMES, and picks one
 * at random on request. Init must have resolved before GetRandomName can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.GameTools.Csv
{
    /// <summary>
    /// Rider names from the cloud, cached for the given lifetime.
    /// </summary>
    public static class RandomNames
    {
        /// <summary>
        /// Null until the loader's promise resolves; each successful Init replaces it whole.
        /// </summary>
        private static List<string> _names;

        public static void Init(int timeToLive, TIME_UNIT timeUnit)
        {
            // A failure is only logged as a warning and leaves _names as it was.
            DataLoader.GetJSONArray("/public/random_names/get", "names", null, "RANDOM_NAMES", cacheTimeSpan: timeToLive, timeUnit: timeUnit)
                .Then(names => { _names = names.Select(name => (string)name).ToList(); })
                .Catch(err => ShellLog.LogWarning(err));
        }

        /// <summary>Throws until the names are loaded.</summary>
        public static string GetRandomName()
        {
            // A load that returned no names counts as not loaded.
            if (_names == null || _names.Count == 0)
                throw new InvalidOperationException("Random names are not loaded");
            return _names.RandomElement();
        }
    }
}
