using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GameTools.Csv;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.CrossPromotion;
using Challenges;
using Example;
using UI.Shop;
using UnityEngine;

namespace Tests
{
    /// <summary>Starts scenarios the way the example does: the whole game, or the SDK alone over the cloud stand-in.</summary>
    public static class Play
    {
        public static string NewDataPath() => Path.Combine(Path.GetTempPath(), "snowboard-tests", Guid.NewGuid().ToString("N"));

        /// <summary>The game as `dotnet run --project example` starts it, on a fresh device unless a data path is given.</summary>
        public static string StartGame(string dataPath = null)
        {
            dataPath ??= NewDataPath();
            NewProcess();
            Game.Start(dataPath);
            return dataPath;
        }

        /// <summary>Runs typed commands as the example reads them; returns what they printed.</summary>
        public static string Run(params string[] lines) => string.Join("\n", lines.Select(Commands.Run));

        /// <summary>An empty scene on a fresh device with the cloud stand-in answering.</summary>
        public static string StartSdk(string dataPath = null)
        {
            Game.StartCloud();
            dataPath ??= NewDataPath();
            NewProcess();
            Host.Reset(dataPath);
            return dataPath;
        }

        /// <summary>
        /// Each start is a new app process: the game's and the SDK's statics and the cache's memory, which
        /// Host.Reset does not reach, start over (MoPubProvider.NoFill stays: a test sets it before it starts the game).
        /// </summary>
        public static void NewProcess()
        {
            typeof(AdsCenter).GetProperty("Instance").SetValue(null, null);
            typeof(MoPubProvider).GetProperty("Instance").SetValue(null, null);
            typeof(AnalyticsCenter).GetField("_providers", Private).SetValue(null, null);
            ((IList)typeof(AnalyticsCenter).GetField("_pending", Private).GetValue(null)).Clear();
            foreach (var name in new[] { "numberOfRetry", "numberOfAttempt", "lastStageCleared", "lastOpenedMenuName" })
                typeof(GameEvents).GetField(name, Private).SetValue(null, null);
            typeof(GameEvents).GetField("sessionCount", Private).SetValue(null, 1);
            ChallengeManager.CurrentChallenge = null;
            ChallengeManager.hasChallengeCompletionNotification = false;
            ShopMenu.hasUnlockedNewSkin = false;
            typeof(ShopMenu).GetField("skinCategory", Private).SetValue(null, null);
            CrossPromotionController.promotions = null;
            CrossPromotionManager.CrossPromotionVideoPlayer.Clear();
            typeof(RandomNames).GetField("_names", Private).SetValue(null, null);
            ((IDictionary)typeof(DataCache).GetField("InMemory", Private).GetValue(null)).Clear();
            typeof(AchievementsController).GetField("_catalogue", Private).SetValue(null, null);
        }

        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
    }
}
