using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.GameTools.Csv;
using AlreNor.Tools.Class;
using AlreNor.Tools.Extensions;
using Analytics;
using Challenges;
using FX;
using LevelDesign;
using LevelDesign.SpecialModes;
using UI;
using UI.Shop;
using UI.Upgrade;
using UI.WelcomeBack;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>The SDK's core (issue 3): device data, cache, events, sequencing, picks, JSON and promises.</summary>
    public class SdkCoreTests
    {
        [Fact]
        public void DataSave_ValuesSurviveARestartOnTheSameDevice()
        {
            string path = Play.StartSdk();
            DateTime collected = new DateTime(2024, 3, 1, 12, 30, 0, DateTimeKind.Utc);
            DataSave.Set("current_level", 12);
            DataSave.Set("speed", 1.5f);
            DataSave.Set("haptic", false);
            DataSave.Set("current_skin", "yeti");
            DataSave.Set("LastCollectedTime", collected);
            DataSave.Set("current_challenge", new Challenge { title = "Flip", type = ChallengeType.Flip, goal = 3, currentProgress = 2 });
            DataSave.Set("history", new List<Challenge> { new Challenge { reward = 50 }, new Challenge { reward = 70 } });
            DataSave.Set("gone", 1);
            DataSave.Clear("gone");

            Host.Reset(Play.NewDataPath());
            Assert.False(DataSave.Exist("current_level"));
            Host.Reset(path);

            Assert.Equal(12, DataSave.Get("current_level", 0));
            Assert.Equal(1.5f, DataSave.Get("speed", 0f));
            Assert.False(DataSave.Get("haptic", true));
            Assert.Equal("yeti", DataSave.Get("current_skin", "default"));
            Assert.Equal(collected, DataSave.Get("LastCollectedTime", new DateTime(0)));
            Challenge challenge = DataSave.Get<Challenge>("current_challenge");
            Assert.Equal(("Flip", ChallengeType.Flip, 3, 2), (challenge.title, challenge.type, challenge.goal, challenge.currentProgress));
            Assert.Equal(new[] { 50, 70 }, DataSave.Get<List<Challenge>>("history").Select(c => c.reward));
            Assert.False(DataSave.Exist("gone"));
            Assert.Equal(4, DataSave.Get("gone", 4));
        }

        [Fact]
        public void DataCache_EntryReadsAsMissingOnceItsLifetimeIsOver()
        {
            string path = Play.StartSdk();
            DataCache.CacheValue("short", 7, 1);
            DataCache.CacheJSONObject("hour", new JSONObject { { "coins", 30 } }, 1, TIME_UNIT.Hours);
            DataCache.CacheValue("forever", "kept");
            Assert.True(DataCache.HasDataKey("short"));
            Assert.Equal(7, DataCache.GetValue("short", 0));

            Thread.Sleep(1100);
            Host.Reset(path);

            Assert.False(DataCache.HasDataKey("short"));
            Assert.Equal(0, DataCache.GetValue("short", 0));
            Assert.Equal(30, DataCache.GetJSONObject("hour")["coins"].AsInt);
            Assert.Equal("kept", DataCache.GetValue<string>("forever"));
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Assert.InRange(DataCache.GetTimeStamp(), now - 1000, now + 1000);
        }

        [Fact]
        public void EventListener_SubscriptionEndsWhenItsObjectIsDestroyed()
        {
            Play.StartSdk();
            var kept = new GameObject("kept");
            var gone = new GameObject("gone");
            var got = new List<string>();
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", kept, b => got.Add("kept " + b));
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gone, b => got.Add("gone " + b));
            EventListenerCenter.Default.SubscribeUntilDestroy<int>("victory", kept, i => got.Add("int " + i));

            EventListenerCenter.Default.Trigger("victory", true);
            Object.Destroy(gone);
            Host.Step();
            EventListenerCenter.Default.Trigger("victory", false);
            EventListenerCenter.Default.Trigger("gamestart", true);

            Assert.Equal(new[] { "kept True", "gone True", "kept False" }, got);
        }

        [Fact]
        public void Sequence_RunsItsStepsInOrderInRealTimeUntilStopped()
        {
            Play.StartSdk();
            Time.timeScale = 0;
            var log = new List<string>();
            IEnumerator TwoFrames()
            {
                log.Add("routine");
                yield return null;
                yield return null;
                log.Add("routine end");
            }
            Sequence sequence = Sequence.Create().AddAction(() => log.Add("a")).AddRealTimeDelay(1)
                .AddAction(TwoFrames()).AddAction(() => log.Add("b")).Run();
            Sequence stopped = Sequence.Create().AddRealTimeDelay(1).AddAction(() => log.Add("late")).Run();

            Host.RunSeconds(0.9f);
            Assert.Equal(new[] { "a" }, log);
            Assert.True(sequence.IsRunning);
            stopped.StopNow();
            Host.RunSeconds(0.3f);

            Assert.Equal(new[] { "a", "routine", "routine end", "b" }, log);
            Assert.False(sequence.IsRunning);
        }

        [Fact]
        public void ExponentialBackOff_DelayDoublesWithEachFailureUntilReset()
        {
            Play.StartSdk();
            var retries = new List<(int failures, float at)>();
            ExponentialBackOff backOff = null;
            backOff = new ExponentialBackOff(n =>
            {
                retries.Add((n, Time.unscaledTime));
                if (retries.Count < 3)
                    backOff.Failed();
            });

            backOff.Failed();
            Host.RunSeconds(7.5f);
            Assert.Equal(new[] { 1, 2, 3 }, retries.Select(r => r.failures));
            Assert.All(retries.Zip(new[] { 1f, 3f, 7f }), r => Assert.InRange(r.First.at, r.Second - 0.1f, r.Second + 0.1f));

            backOff.Failed();
            backOff.Reset();
            Host.RunSeconds(2);
            Assert.Equal(3, retries.Count);

            float failedAt = Time.unscaledTime;
            backOff.Failed();
            Host.RunSeconds(1.1f);
            Assert.Equal(1, retries[3].failures);
            Assert.InRange(retries[3].at - failedAt, 0.9f, 1.1f);
        }

        [Fact]
        public void Picks_FollowWeightsAndHandEachShuffledItemOncePerRound()
        {
            Random.InitState(7);
            var levels = new WeightedRandomizer<int>();
            int[] weights = { 0, 3, 1, 0 };
            for (int i = 0; i < weights.Length; i++)
                levels.Add(weights[i], i);
            int[] counts = new int[4];
            for (int n = 0; n < 4000; n++)
                counts[levels.RandomElement()]++;
            Assert.Equal(0, counts[0] + counts[3]);
            Assert.InRange(counts[1], 2850, 3150);

            var shuffler = new Shuffler<string>(new[] { "flip", "grab", "spin" });
            for (int round = 0; round < 3; round++)
                Assert.Equal(new[] { "flip", "grab", "spin" }, Enumerable.Range(0, 3).Select(_ => shuffler.GetNext()).OrderBy(s => s));
        }

        [Fact]
        public void LoopElement_CountsRoundPastTheLastElement()
        {
            var settings = new List<string> { "dawn", "noon", "dusk" };
            Assert.Equal(new[] { "dawn", "noon", "dusk", "dawn", "noon" }, Enumerable.Range(0, 5).Select(i => settings.LoopElement(i)));
            Assert.Equal(new[] { Mode.Moon, Mode.GoPro, Mode.Big, Mode.Moon }, new[] { 1, 4, 5, 6 }.Select(i => i.LoopElement<Mode>()));
        }

        [Fact]
        public void Json_ParsedTextIsWrittenBackTheSame()
        {
            const string text = "{\"name\":\"Zoé \\\"K2\\\"\",\"coins\":1.5,\"level\":3,\"owned\":true,\"slot\":null,\"items\":[{\"id\":\"a\"},2,\"x\"],\"empty\":{}}";
            JSONNode node = JSONNode.Parse(text);

            Assert.Equal(text, node.ToString());
            Assert.Equal("Zoé \"K2\"", (string)node["name"]);
            Assert.Equal(1.5f, (float)node["coins"]);
            Assert.Equal(3, node["level"].AsInt);
            Assert.True(node["owned"].AsBool);
            Assert.Equal(new[] { "name", "coins", "level", "owned", "slot", "items", "empty" }, node.AsObject.Keys);
            Assert.Equal("a", node["items"].AsArray[0]["id"].AsString);
            Assert.Equal(3, node["items"].AsArray.Count);
            Assert.True(node.AsObject.Has("slot"));
            Assert.Null(node["missing"].AsString);
            Assert.Equal(0, (int)node["missing"]["deeper"]);
            Assert.False(node["slot"]);
            Assert.Equal("{\"won\":2,\"lost\":0}", new Dictionary<string, int> { { "won", 2 }, { "lost", 0 } }.ConvertToJSON().ToString());
        }

        [Fact]
        public void RandomNames_ThrowUntilTheCloudsNamesAreLoaded()
        {
            Play.StartSdk();
            Assert.Throws<InvalidOperationException>(() => RandomNames.GetRandomName());

            RandomNames.Init(8, TIME_UNIT.Hours);

            string[] cloud = { "snowfox", "alpine_jo", "kristall", "RidgeRunner", "mika.b", "Lumi", "poudreuse", "Yeti99", "carve.king", "frostbyte", "ola_n", "slushie", "K2", "backcountry", "zoe_sk" };
            Assert.All(Enumerable.Range(0, 20).Select(_ => RandomNames.GetRandomName()), name => Assert.Contains(name, cloud));
        }
        [Fact]
        public void Game_SettingsSurviveARestartOfTheGame()
        {
            string path = Play.StartGame();
            string[] fresh = Saved();
            Haptic.IsActive = false;
            ShopMenu.UnlockSkin("red");
            Play.Run("wait 0.6", "click StartButton", "wait 0.5");
            for (int coin = 0; coin < 5; coin++)
                Play.Run("touch Player Coin", "wait 1.1");
            for (int i = 0; i < 1500 && Object.FindObjectOfType<UI.GameOver.FinishLineMenu>() == null; i++)
                Play.Run("wait 0.03");
            Play.Run("click CollectButton", "wait 0.1", "click \"Next race\"", "wait 0.1", "click SpeedUpgradeButton", "away 2");
            string[] before = Saved();
            Assert.All(fresh.Zip(before), pair => Assert.NotEqual(pair.First, pair.Second));
            // The five coins completed the first challenge, seen through the scene loads since.
            Assert.Contains("history CoinCollectx1", before);

            Play.StartGame(path);

            Assert.Equal(before, Saved());
        }

        /// <summary>Each persisted setting as the game's classes read it.</summary>
        private static string[] Saved()
        {
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
            object Hidden(Type type, string name, object target = null) =>
                type.GetProperty(name, any)?.GetValue(target) ?? type.GetField(name, any).GetValue(target);
            Challenge challenge = ChallengeManager.CurrentChallenge;
            var history = (IEnumerable)Hidden(typeof(ChallengeManager), "challengeCompletionHistory");
            return new[]
            {
                "level " + LevelBuilder.CurrentLevelIndex,
                "money " + UpgradeMenu.Money,
                "speed " + Object.FindObjectOfType<UpgradeMenu>().GetUpgradeLevel(UpgradeMenu.Upgrade.Speed),
                "skin " + ShopMenu.CurrentSkin,
                $"challenge {challenge.title} {challenge.goal} {challenge.currentProgress}",
                "history " + string.Join(",", history.Cast<object>().Select(log => Hidden(log.GetType(), "type", log) + "x" + Hidden(log.GetType(), "completionCount", log))),
                "tutorial " + Hidden(typeof(TutorialTrigger), "IsTutorialPlayed"),
                "collected " + Hidden(typeof(WelcomeBackScreen), "LastCollectedTime", Resources.FindObjectsOfTypeAll<WelcomeBackScreen>().First()),
                "haptic " + Haptic.IsActive,
                "wins " + Hidden(typeof(AnalyticsLogger), "WinCount")
            };
        }
    }
}
