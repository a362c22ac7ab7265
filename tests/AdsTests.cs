/*
 * Drives the game scene, the ads layer and the analytics layer through scripted commands, then
 * checks what the SDK and its providers print to the console. The tests cover the consent popup,
 * the banner, interstitial pacing, rewarded and cross-promotion ads, and the events each analytics
 * provider receives. Each test starts a fresh device with Play.StartGame or Play.StartSdk, or
 * reuses a data path to simulate a restart. Frames then run through Play.Run or Host.Step. Console
 * output is captured around the steps of interest and matched by substring or regular expression.
 * After each test, Dispose resets the no-fill switch and stops the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using Example;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Issue 5: consent popup, banner, interstitial pacing, rewarded ads and analytics.</summary>
    public class AdsTests : IDisposable
    {
        /// <summary>
        /// xUnit calls this after every test. NoFill is static on the provider, so a test that sets
        /// it would otherwise leave interstitials without fill for the tests that run after it.
        /// </summary>
        public void Dispose()
        {
            MoPubProvider.NoFill = false;
            Game.Stop();
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter only while the action runs. The finally restores
        /// the previous writer even when an assertion inside the action throws, so output printed
        /// later is not swallowed.
        /// </summary>
        static string Capture(Action action)
        {
            var output = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try { action(); }
            finally { Console.SetOut(output); }
            return captured.ToString();
        }

        /// <summary>Runs frames until the promise settles; returns its value (its error fails the test).</summary>
        static T Get<T>(IPromise<T> promise)
        {
            bool done = false;
            T value = default;
            Exception error = null;
            // Catch records a rejection instead of throwing, so either outcome sets done and ends
            // the frame loop below.
            promise.Then(v => { value = v; done = true; }).Catch(e => { error = e; done = true; });
            // Each Host.Step advances one frame. Thirty frames is the cap, so a promise that takes
            // longer fails on Assert.True instead of hanging the test.
            for (int i = 0; i < 30 && !done; i++) Host.Step();
            Assert.True(done);
            Assert.Null(error);
            return value;
        }

        /// <summary>
        /// Counts regex matches in the output. Callers escape brackets and braces because the
        /// logged lines contain them.
        /// </summary>
        static int Count(string output, string pattern) => Regex.Matches(output, pattern).Count;

        /// <summary>
        /// Objects instantiated from prefabs carry the (Clone) suffix, so either the plain name or
        /// the suffixed name counts as present.
        /// </summary>
        static bool Live(string name) => Host.SceneObjects().Any(g => g.name == name || g.name == name + "(Clone)");

        /// <summary>Starts the game on a device (fresh unless given) and accepts the consent popup when it shows.</summary>
        static string StartAccepted(string dataPath = null)
        {
            dataPath = Play.StartGame(dataPath);
            // On a data path where consent was already accepted the popup does not show, so the
            // click is skipped.
            if (Live("GDPRPopup")) Play.Run("wait 0.5", "click AcceptButton");
            // This is the same 1.5 s wait after which the consent test finds both ads ready.
            Play.Run("wait 1.5");
            return dataPath;
        }

        /// <summary>
        /// One lost race: start, touch an obstacle, then wait for the end screen. The steps are
        /// pipe-separated so more steps can be appended before Run splits them.
        /// </summary>
        const string Race = "click StartButton|wait 0.6|touch Player Obstacle|wait 3";

        static string Run(string commands) => Play.Run(commands.Split('|'));

        // ---- the jobs, played from the race scene ----

        [Fact]
        public void Consent_popup_privacy_button_banner_and_the_no_ads_buttons()
        {
            // Nothing is accepted yet. The banner shows at once, but neither ad is ready until the
            // popup is answered.
            string start = Capture(() => Play.StartGame());
            Assert.Contains("[MoPub] Banner shown", start);
            Assert.Contains("[Facebook] LogAppEvent GDPR popup show valueToSum=none {custom=True, location=start}", start);
            Assert.True(Live("GDPRPopup"));
            Assert.False(Live("NoBannerButton") || Live("RestorePurchaseButton"));
            Assert.False(AdsCenter.Instance.IsInterstitialReady || AdsCenter.Instance.IsRewardedReady);

            // Accept is clicked twice to check that the second click logs no second consent event.
            string accept = Play.Run("click AcceptButton", "click AcceptButton", "wait 1.5");
            Assert.Equal(1, Count(accept, @"\[Facebook\] LogAppEvent GDPR popup consent valueToSum=none \{consent=ACCEPTED, custom=True, location=start\}"));
            Assert.True(AdsCenter.Instance.IsInterstitialReady && AdsCenter.Instance.IsRewardedReady);
            Assert.False(Live("GDPRPopup"));

            // Reopening the popup from settings changes its location field to settings. The double
            // reject again logs a single consent event.
            string reject = Play.Run("click PrivacyButton", "click RejectButton", "click RejectButton", "wait 1.5");
            Assert.Contains("GDPR popup show valueToSum=none {custom=True, location=settings}", reject);
            Assert.Equal(1, Count(reject, @"\[Facebook\] LogAppEvent GDPR popup consent .*consent=DENIED"));
            // Closing without choosing logs UNKNOWN and sets the stored consent back to UNKNOWN,
            // even after an earlier DENIED.
            Assert.Contains("[Facebook] LogAppEvent GDPR popup consent valueToSum=none {consent=UNKNOWN", Play.Run("click PrivacyButton", "click CloseButton", "wait 1.5"));
            Assert.Equal(GDPREvents.CONSENT_TYPE.UNKNOWN, AdsCenter.Instance.GetGDPRConsent());

            // After a race the privacy button is no longer interactable, and collecting the result
            // hides the banner.
            Run(Race);
            Assert.False(Host.SceneObjects().First(g => g.name == "PrivacyButton").GetComponent<Button>().interactable);
            Assert.Contains("[MoPub] Banner hidden", Play.Run("click CollectButton"));
        }

        [Fact]
        public void Interstitial_shows_once_the_minimum_delay_is_over_and_three_games_were_played()
        {
            StartAccepted();
            var shown = new List<int>();
            for (int race = 1; race <= 5; race++)
            {
                // Each pass ends with Continue and a 2 s wait back on the start screen. The race
                // whose output includes a shown interstitial is recorded.
                string output = Run(Race + "|click ContinueButton|wait 2");
                if (output.Contains("[MoPub] Interstitial shown")) shown.Add(race);
                Assert.True(Live("StartButton"));
            }
            // Continue at about 6, 12, 18, 24 and 30 s: the third game is before 20 s, the fifth too soon after the ad.
            Assert.Equal(new[] { 4 }, shown);
        }

        [Fact]
        public void A_race_its_menus_upgrade_skin_death_photo_and_ads_reach_every_provider()
        {
            StartAccepted();
            // A single captured run covers an upgrade, a lost race and a photo share, so the
            // expected lines from every provider are checked against one output.
            string output = Run("click SpeedUpgradeButton|" + Race + "|click ShareButton");
            foreach (var line in new[]
                     {
                         "[Facebook] LogAppEvent upgrade valueToSum=none {name=Speed, key2=1}", "[GameAnalytics] Design upgrade:Speed:1 value=1",
                         "Analytics.CustomEvent upgrade {name=Speed, key2=1}",
                         "[Facebook] LogAppEvent ads shown valueToSum=none {type=Rewarded", "[Tenjin] SendEvent ads shown",
                         "[Facebook] LogAppEvent skin played default valueToSum=none {}", "Analytics.CustomEvent skin played default {}",
                         "[Facebook] LogAppEvent game started valueToSum=none {mode=stage, level=0}", "[GameAnalytics] Progression Start stage:0",
                         "[Tenjin] SendEvent game started", "Analytics.CustomEvent game started {mode=stage, level=0}",
                         "[GameAnalytics] Progression Fail stage:0: score=", "status=FAILED, level=0, deathItem=obstacle, completion=1}",
                         "[Facebook] LogAppEvent game attempt valueToSum=1 {mode=stage, level=0}", "[Tenjin] SendEvent game attempt value=1",
                         "[GameAnalytics] Design game attempt value=1", "Analytics.CustomEvent game attempt {mode=stage, level=0, value=1}",
                         "[Facebook] LogAppEvent open menu valueToSum=none {name=game}", "[Tenjin] SendEvent close menu value=",
                         "[Facebook] LogAppEvent killed by valueToSum=none {name=EasySlope(Clone), key2=Obstacle}",
                         "[GameAnalytics] Design killed by:EasySlope(Clone):Obstacle value=1",
                         "[Facebook] LogAppEvent Photo sharing clicked valueToSum=none {}", "[GameAnalytics] Design Photo sharing clicked value=1",
                         "[Tenjin] SendEvent Photo sharing clicked", "Analytics.CustomEvent Photo sharing clicked {}",
                     })
                Assert.Contains(line, output);
            // The close-menu value is matched by its form, digits with a decimal point, instead of
            // by a literal number.
            Assert.Matches(@"\[Facebook\] LogAppEvent close menu valueToSum=\d+\.\d+ \{name=mainmenu\}", output);
        }

        // ---- the rules they rest on ----

        [Fact]
        public void Closing_the_first_popup_keeps_consent_unknown_yet_loads_go_on_and_the_next_start_asks_again()
        {
            string path = Play.StartGame();
            // Closing gives no answer, so no consent event is logged, yet both ads still load.
            string close = Play.Run("click CloseButton", "wait 1.5");
            Assert.DoesNotContain("GDPR popup consent", close);
            Assert.True(AdsCenter.Instance.IsInterstitialReady && AdsCenter.Instance.IsRewardedReady);

            // Restarting on the same data path asks again because nothing was chosen. After an
            // accept, a third start shows no popup.
            Play.StartGame(path);
            Assert.True(Live("GDPRPopup"));
            Play.Run("click AcceptButton", "wait 1.5");
            Assert.DoesNotContain("GDPR popup show", Capture(() => Play.StartGame(path)));
            Assert.False(Live("GDPRPopup"));
        }

        [Fact]
        public void Pacing_min_and_max_delays_every_third_game_a_counter_that_survives_a_restart_and_any_shown_ad_resetting_both()
        {
            string path = StartAccepted();
            var ads = AdsCenter.Instance;
            bool EndGame() => Get(ads.DisplayEndGameInterstitial());
            // With no minimum delay and a maximum that is never reached, only the game count
            // matters. The calls return false, false, then true on the third.
            ads.SetMinDelayBetweenInterstitial(0);
            ads.SetMaxDelayBetweenInterstitial(1000);
            Assert.Equal(new[] { false, false, true }, new[] { EndGame(), EndGame(), EndGame() });

            // A 5 s minimum, counted from the ad just shown, blocks every call even once more than
            // three games are counted. After 5.1 s the next call shows an ad.
            ads.SetMinDelayBetweenInterstitial(5);
            Assert.Equal(new[] { false, false, false, false }, new[] { EndGame(), EndGame(), EndGame(), EndGame() });
            Play.Run("wait 5.1");
            Assert.True(EndGame());

            // A 2 s maximum makes an ad due by time alone. One game after the last ad returns
            // false, but after 2.1 s the next call returns true.
            ads.SetMinDelayBetweenInterstitial(0);
            ads.SetMaxDelayBetweenInterstitial(2);
            Assert.False(EndGame());
            Play.Run("wait 2.1");
            Assert.True(EndGame());

            // Two games counted and the maximum delay over: a rewarded ad resets both, so no interstitial is due.
            Assert.False(EndGame());
            Assert.False(EndGame());
            Play.Run("wait 2.1");
            Assert.NotNull(Get(ads.DisplayRewarded()));
            Assert.False(EndGame());
            Assert.False(EndGame());

            // Restart on the same path with the minimum cleared. The two games counted after the
            // rewarded ad survive the restart, so this call is the third and shows.
            StartAccepted(path);
            AdsCenter.Instance.SetMinDelayBetweenInterstitial(0);
            Assert.Contains("[MoPub] Interstitial shown", Capture(() => Assert.True(Get(AdsCenter.Instance.DisplayEndGameInterstitial()))));
        }

        [Fact]
        public void Without_fill_the_due_interstitial_fails_and_the_cross_promotion_interstitial_shows_and_counts()
        {
            // With one game between ads and no minimum delay, the first finished race makes an
            // interstitial due, but the provider has no fill.
            MoPubProvider.NoFill = true;
            StartAccepted();
            AdsCenter.Instance.SetNbOfGamesBetweenInterstitial(1);
            AdsCenter.Instance.SetMinDelayBetweenInterstitial(0);
            string output = Run(Race + "|click ContinueButton");
            // The failure is logged with its reason. The cross-promotion scene then loads and the
            // game pauses with a time scale of 0.
            Assert.Contains("[Facebook] LogAppEvent interstitial failed valueToSum=none {reason=no fill}", output);
            Assert.DoesNotContain("[MoPub] Interstitial shown", output);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(CrossPromoScenes.Interstitial, SceneManager.GetSceneByName(CrossPromoScenes.Interstitial).name);
            // After the cross-promotion ad is closed, an ads-shown event is logged as an
            // interstitial at END_GAMES, and the time scale is back to 1.
            output = Play.Run("wait 2.5", "click CloseButton", "wait 1");
            Assert.Contains("[Facebook] LogAppEvent ads shown valueToSum=none {type=Interstitial, location=END_GAMES}", output);
            Assert.True(Live("StartButton"));
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Ads_fail_without_a_provider_or_on_an_inactive_platform()
        {
            // An SDK with no MoPub component. Init rejects instead of throwing but still leaves an
            // instance. A second Init therefore rejects as already initialized, and calls on that
            // instance throw or return false.
            Play.StartSdk();
            Exception error = null;
            AdsCenter.Init().Catch(e => error = e);
            Assert.Contains("MoPubProvider COMPONENT", error.Message);
            AdsCenter.Init().Catch(e => error = e);
            Assert.Equal("Already Initialized", error.Message);
            Assert.Throws<ProviderNotSetupException>(() => AdsCenter.Instance.LoadInterstitial());
            Assert.False(AdsCenter.Instance.ShouldPlayInterstitial());

            // In a new process the component is present but has no active platform ids. Init
            // throws synchronously and no instance is created.
            Play.NewProcess();
            new GameObject("MoPub").AddComponent<MoPubProvider>();
            Assert.Throws<InactivePlatformException>(() => AdsCenter.Init());
            Assert.Null(AdsCenter.Instance);

            // The platform goes inactive once the SDK is up, so both first loads fail: Init rejects.
            var ids = new MoPubPlateformIds();
            // The ids are switched on and given to the provider as its android ids, so Init
            // starts. Switching them off before any frame runs makes both first loads fail.
            Host.Set(ids, "isActive", true);
            Host.Set(MoPubProvider.Instance, "androidIds", ids);
            error = null;
            AdsCenter.Init().Catch(e => error = e);
            Host.Set(ids, "isActive", false);
            for (int i = 0; i < 30 && error == null; i++) Host.Step();
            Assert.IsType<InactivePlatformException>(error);
        }

        [Fact]
        public void Providers_split_keys_take_the_float_value_and_branch_progression_resource_and_design_events()
        {
            // One event is sent and a frame stepped before capturing starts, so the assertions
            // look only at the calls inside Capture.
            Play.StartSdk();
            AnalyticsCenter.SendEvent("warm up");
            Host.Step();
            string output = Capture(() =>
            {
                // Facebook and Unity split the colon key into name and key2, while GameAnalytics
                // keeps the full key as a Design event. The float 3 is passed as the value
                // everywhere.
                AnalyticsCenter.SendEvent("upgrade:Speed:2", 3f);
                AnalyticsCenter.SendEvent("facebook only", AnalyticsCenter.PROVIDERS.FACEBOOK);
                GameEvents.StartGame("stage", 3);
                // The death item is given as (Rock and expected in the output as deathItem=Rock.
                GameEvents.EndGame(COMPLETION_STATUS.FAILED, 40, "(Rock");
                GameEvents.StartGame("stage", 3);
                GameEvents.EndGame(COMPLETION_STATUS.COMPLETED, 100, null);
                ShopEvents.ResourcesEarned("coins", 50, "race", "reward");
                ShopEvents.ResourcesSpent("coins", 30.5f, "upgrade", "Speed");
                GameEvents.AchievementUnlocked("runner", 5);
            });
            foreach (var line in new[]
                     {
                         "[Facebook] LogAppEvent upgrade valueToSum=3 {name=Speed, key2=2}", "Analytics.CustomEvent upgrade {value=3, name=Speed, key2=2}",
                         "[GameAnalytics] Design upgrade:Speed:2 value=3", "[Tenjin] SendEvent upgrade:Speed:2 value=3",
                         "[GameAnalytics] Progression Start stage:3", "[GameAnalytics] Progression Fail stage:3: score=40",
                         "deathItem=Rock", "[GameAnalytics] Progression Complete stage:3: score=100",
                         "[GameAnalytics] Resource Source coins amount=50 itemType=race itemId=reward",
                         "[GameAnalytics] Resource Sink coins amount=30.5 itemType=upgrade itemId=Speed",
                         "[Facebook] LogAppEvent resources spent valueToSum=none {name=coins, amount=30.5, itemType=upgrade, itemId=Speed}",
                         "[Facebook] LogAppEvent achievement unlocked valueToSum=5 {name=runner}", "[GameAnalytics] Design achievement unlocked value=5",
                     })
                Assert.Contains(line, output);
            // The Facebook-only event reaches a single provider, so its name appears exactly once.
            Assert.Equal(1, Count(output, "facebook only"));
            // Game starts and resource changes go to GameAnalytics as Progression and Resource
            // events, never as Design events.
            Assert.DoesNotContain("Design game started", output);
            Assert.DoesNotContain("Design resources", output);
        }

        [Fact]
        public void Attempts_retries_stage_cleared_and_the_session_count_persist_across_restarts()
        {
            string path = Play.StartSdk();
            // Each game is a start and an end at the same level with score 10.
            void Game(int level, COMPLETION_STATUS status)
            {
                GameEvents.StartGame("stage", level);
                GameEvents.EndGame(status, 10, null);
            }
            string first = Capture(() =>
            {
                Game(0, COMPLETION_STATUS.FAILED);
                Game(0, COMPLETION_STATUS.COMPLETED);
                Game(0, COMPLETION_STATUS.FAILED);
                Game(1, COMPLETION_STATUS.FAILED);
            });
            Assert.Contains("[Facebook] LogAppEvent session count valueToSum=1 {}", first);
            // Four games give three attempt events, valued 1, 2 and 1. Level 1's count starts
            // again at 1.
            Assert.Equal(new[] { "1", "2", "1" }, Regex.Matches(first, @"\[Facebook\] LogAppEvent game attempt valueToSum=(\d+)").Select(m => m.Groups[1].Value));
            Assert.Equal(1, Count(first, @"\[Facebook\] LogAppEvent game reached"));
            Assert.Equal(1, Count(first, @"\[Facebook\] LogAppEvent game retry"));

            // Restarting on the same path raises the session count to 2. Level 1's attempt count
            // carries over from the first session, so its next failure logs 2.
            Play.StartSdk(path);
            string second = Capture(() =>
            {
                Game(0, COMPLETION_STATUS.COMPLETED);
                Game(1, COMPLETION_STATUS.FAILED);
            });
            Assert.Contains("[Facebook] LogAppEvent session count valueToSum=2 {}", second);
            Assert.Equal(1, Count(second, @"\[Facebook\] LogAppEvent game retry"));
            Assert.Contains("[Facebook] LogAppEvent game attempt valueToSum=2 {mode=stage, level=1}", second);
            // One cache key holds retries per stage, the last cleared stage and the session count.
            // Level 0 has 2 retries, one from each session.
            var saved = DataCache.GetJSONObject("EVENTS_CACHEKEY");
            Assert.Equal((2, 0, 2), (saved["numberOfRetries"]["stage0"].AsInt, saved["lastStageCleared"]["stage"].AsInt, saved["sessionCount"].AsInt));

            // A session that ends no game keeps the counters.
            Play.StartSdk(path);
            GameEvents.OpenMenu("shop");
            Play.StartSdk(path);
            // Level 1 failed twice in earlier sessions, so this third failure logs 3.
            Assert.Contains("game attempt valueToSum=3 {mode=stage, level=1}", Capture(() => Game(1, COMPLETION_STATUS.FAILED)));
        }

        [Fact]
        public void A_rating_is_requested_on_every_fifth_win_only()
        {
            StartAccepted();
            // The win count starts at 4, so the next victory is the fifth. The lost race leaves
            // the count unchanged and requests nothing.
            DataSave.Set("wincount", 4);
            Assert.DoesNotContain("Native review requested", Run(Race));
            var requested = new List<int>();
            // Seven victories take the count from 5 to 11. Only 5 and 10, the multiples of five,
            // ask for a review.
            for (int win = 5; win <= 11; win++)
                if (Capture(() => EventListenerCenter.Default.Trigger("victory", true)).Contains("Native review requested"))
                    requested.Add(win);
            Assert.Equal(new[] { 5, 10 }, requested);
            Assert.Equal(11, DataSave.Get("wincount", 0));
        }
    }
}
