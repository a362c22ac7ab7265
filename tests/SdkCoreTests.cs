/*
 * Checks that the game's saved settings outlive a restart. A first session on a fresh data path
 * changes each setting through play, and Saved reads every setting the way the game's classes hold
 * it. The game is then started again on the same path, and the new snapshot must match.
 */
using System;
using System.Collections;
using System.Linq;
using Analytics;
using Challenges;
using FX;
using LevelDesign;
using UI;
using UI.Shop;
using UI.Upgrade;
using UI.WelcomeBack;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The SDK's core (issue 3): the game's settings kept on the device through DataSave and DataCache.</summary>
    public class SdkCoreTests
    {
        [Fact]
        public void Game_SettingsSurviveARestartOfTheGame()
        {
            // The path is kept so the second start reuses the same device data.
            string path = Play.StartGame();
            string[] fresh = Saved();
            Haptic.IsActive = false;
            ShopMenu.UnlockSkin("red");
            Play.Run("wait 0.6", "click StartButton", "wait 0.5");
            // Each coin is followed by 1.1 s so that its pickup is handled before the next touch.
            for (int coin = 0; coin < 5; coin++)
                Play.Run("touch Player Coin", "wait 1.1");
            // Waits at most 1500 ticks of 0.03 s for the finish menu.
            for (int i = 0; i < 1500 && Object.FindObjectOfType<UI.GameOver.FinishLineMenu>() == null; i++)
                Play.Run("wait 0.03");
            Play.Run("click CollectButton", "wait 0.1", "click \"Next race\"", "wait 0.1", "click SpeedUpgradeButton", "away 2");
            string[] before = Saved();
            // Zip pairs each entry with the matching fresh one, so every setting must have changed
            // and none can pass by keeping its default.
            Assert.All(fresh.Zip(before), pair => Assert.NotEqual(pair.First, pair.Second));
            // The five coins completed the first challenge, seen through the scene loads since.
            Assert.Contains("history CoinCollectx1", before);

            Play.StartGame(path);

            // The restart goes through Play.NewProcess, so statics and the cache's memory start
            // over; only what the device saved can make these match.
            Assert.Equal(before, Saved());
        }

        /// <summary>Each persisted setting as the game's classes read it.</summary>
        private static string[] Saved()
        {
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
            // Hidden looks for a property of any visibility, static or on the target, and falls
            // back to a field of that name.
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
