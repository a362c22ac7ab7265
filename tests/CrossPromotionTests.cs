/*
 * Exercises cross-promotion end to end with xUnit: fetching and caching promotions from the local
 * cloud server, weighted picks, platform links, the banner and popup views, video preparation in
 * the manager, the interstitial scene and the hub. Each test starts either the SDK alone or the
 * full game through Play, whose start calls return the data path used to inspect cache and media
 * files. Scene objects are built by hand with Host.Set filling serialized fields, and frames are
 * advanced with Host.Step. Promises are read synchronously through Settle and Get. Dispose resets
 * the shared static state so that no test inherits another's server, game or no-fill setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.CrossPromotion;
using Cloud;
using Example;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Issue 7: cross-promotion views, the manager, the interstitial scene and the hub.</summary>
    public class CrossPromotionTests : IDisposable
    {
        /// <summary>
        /// Key of the video format in the promotions dictionary, and the suffix of both the video
        /// player key (slug + "_" + type) and the cached promotion file name.
        /// </summary>
        const string VideoType = "video_interstitial_320_570";

        /// <summary>
        /// xUnit calls this after every test; clearing the ad provider's static NoFill flag and
        /// stopping the game keeps one test's state from reaching the next.
        /// </summary>
        public void Dispose()
        {
            MoPubProvider.NoFill = false;
            Game.Stop();
        }

        /// <summary>
        /// Returns at once with whatever the promise has settled to. A still-pending promise yields
        /// (default, null), which Get would accept as a successful default value, so callers must
        /// only pass promises that settle synchronously or have already settled.
        /// </summary>
        static (T value, Exception error) Settle<T>(IPromise<T> promise)
        {
            (T, Exception) result = (default, null);
            promise.Then(v => { result = (v, null); }).Catch(e => result = (default, e));
            return result;
        }

        static T Get<T>(IPromise<T> promise)
        {
            // Any rejection fails the test here with the exception in the assertion message.
            var (value, error) = Settle(promise);
            Assert.Null(error);
            return value;
        }

        /// <summary>A manager as the race scene has it, preloading the video interstitial.</summary>
        static GameObject VideoManager()
        {
            var manager = new GameObject("CrossPromotionManager");
            // Unity defers Awake on an inactive object, so the preload list is set before the
            // component starts, and activation then makes it preload the video format.
            manager.SetActive(false);
            Host.Set(manager.AddComponent<CrossPromotionManager>(), "PreloadTypes", new[] { CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570 });
            manager.SetActive(true);
            return manager;
        }

        /// <summary>
        /// Prefab instances carry a "(Clone)" suffix, so both spellings match; First throws when
        /// nothing in the scene matches.
        /// </summary>
        static GameObject Find(string name) => Host.SceneObjects().First(g => g.name == name || g.name == name + "(Clone)");

        [Fact]
        public void GetPromotion_picks_an_app_of_the_format_whose_link_has_a_fresh_click_id()
        {
            Play.StartSdk();
            var promotion = Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570));
            Assert.Contains(promotion.Slug, new[] { "peak-climber", "frozen-drift" });
            Assert.True(promotion.IsVideo);
            Assert.Equal(570, promotion.PromotionMedia.Height);
            // The picked promotion is also kept in the static dictionary under its format key.
            Assert.Same(promotion, CrossPromotionController.promotions[VideoType]);
            string first = promotion.Links.GetURL();
            Assert.StartsWith($"{CloudServer.BaseUrl}/public/cross_promotion/click/{promotion.Slug}/android?", first);
            Assert.Contains("remote_click_id=", first);
            // Every GetURL call builds a new click id, so two calls on the same promotion give
            // different URLs.
            Assert.NotEqual(first, promotion.Links.GetURL());
        }

        [Fact]
        public void Banner_and_popup_show_their_media_sized_to_the_screen_and_a_tap_opens_the_link()
        {
            Play.StartGame();
            Play.Run("wait 0.5");
            var banner = Find("CrossPromoBanner");
            Assert.True(banner.GetComponent<Image>().enabled);
            Assert.NotNull(banner.GetComponent<Image>().sprite);
            var size = banner.GetComponent<RectTransform>().sizeDelta;
            // The size keeps the 728:90 banner ratio at the screen width: 864 × 90 / 728 ≈ 106.8.
            Assert.Equal((864, 106.8), (Math.Round(size.x, 1), Math.Round(size.y, 1)));
            string output = Play.Run("click CrossPromoBanner");
            Assert.Contains("CROSSPROMO_CLICKED", output);
            Assert.Contains($"[Application.OpenURL] {CloudServer.BaseUrl}/public/cross_promotion/click/", output);

            var popup = Find("CrossPromoPopup");
            Assert.True(popup.GetComponent<Image>().enabled && Find("Panel").activeSelf && Find("CrossButton").activeSelf);
            Assert.NotEqual(Vector2.zero, popup.GetComponent<RectTransform>().sizeDelta);
            Assert.Contains("TYPE=popup", Play.Run("click CrossPromoPopup"));
            Play.Run("click CrossButton");
            Assert.False(popup.activeSelf);
        }

        [Fact]
        public void Manager_keeps_one_instance_and_prepares_the_downloaded_video()
        {
            string dataPath = Play.StartGame();
            Play.Run("wait 0.5");
            var manager = CrossPromotionManager.Instance;
            // Reloading scene 0 brings in another manager; the same Instance and a single
            // component afterwards show that the duplicate is dropped.
            Play.Run("load 0", "wait 0.5");
            Assert.Same(manager, CrossPromotionManager.Instance);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<CrossPromotionManager>());
            string slug = CrossPromotionController.promotions[VideoType].Slug, key = slug + "_" + VideoType;
            var player = CrossPromotionManager.CrossPromotionVideoPlayer[key];
            // The downloaded video is stored under CrossPromoMedias and named by the slug_type
            // key, and the player points at that local file.
            Assert.Equal(Path.Combine(dataPath, "CrossPromoMedias", key + ".mp4"), player.url);
            Assert.True(File.Exists(player.url));
            Assert.True(player.isPrepared && !player.isPlaying);
            // Displaying plays the prepared video into the manager's texture; hiding stops it and
            // detaches that texture again.
            Get(manager.DisplayCrossPromo(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570));
            Assert.True(player.isPlaying);
            Assert.Same(manager.texture, player.targetTexture);
            manager.HideCrossPromo(slug, CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570);
            Assert.False(player.isPlaying);
            Assert.Null(player.targetTexture);
        }

        [Fact]
        public void Hub_lists_the_other_apps_in_a_grid_after_the_feature_image()
        {
            Play.StartGame();
            string output = Play.Run("click HubButton", "wait 1", "screen");
            Assert.Contains("HubPortrait/Pages/AppsPage(Clone)/AppContainer/AppList/AppLine(Clone)/AppName: Sled Party", output);
            Assert.Equal(3, Find("AppList").transform.childCount);
            Assert.Equal(380, Find("AppList").GetComponent<RectTransform>().sizeDelta.y);
            Assert.False(Find("Loader").activeSelf);
            Assert.True(Find("FeatureImage").activeInHierarchy && Find("FeatureImage").GetComponent<Image>().enabled);
            Assert.Contains($"[Application.OpenURL] {CloudServer.BaseUrl}/public/cross_promotion/click/sled-party/android?", Play.Run("click \"Sled Party\""));
        }

        [Fact]
        public void Promotions_are_cached_per_format_and_platform_for_seven_days()
        {
            string dataPath = Play.StartSdk();
            Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90));
            CloudServer.Stop();
            // With the server stopped, only the cached answer can satisfy this request.
            Assert.NotNull(Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90)));
            // The ios platform and the popup format were never fetched, so nothing is cached for
            // them and both requests fail; the cache is keyed by format and platform.
            Assert.NotNull(Settle(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90, "ios")).error);
            Assert.NotNull(Settle(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.POPUP)).error);
            string file = Path.Combine(dataPath, "DataCache", "CROSS_PROMOTION_APPS_banner_728_90_android.json");
            // Ages the cache entry to just under and just over seven days; for 6.9 the time field
            // is set back 6.9 × 86,400,000 = 596,160,000 ms.
            foreach (var (days, cached) in new[] { (6.9, true), (7.1, false) })
            {
                var entry = JsonNode.Parse(File.ReadAllText(file));
                entry["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(days * 86400000);
                File.WriteAllText(file, entry.ToJsonString());
                // A new process drops the in-memory promotions, so the next request has to read
                // the rewritten cache file.
                Play.NewProcess();
                Assert.Equal(cached, Settle(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90)).error == null);
            }
        }

        [Fact]
        public void Picks_follow_the_weights_and_no_app_rejects()
        {
            Play.StartSdk();
            // Fresh picks are drawn 600 times; the ranges below centre on 300, 200 and 100, that
            // is shares of one half, one third and one sixth.
            var picks = Enumerable.Range(0, 600).Select(_ => Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90)).Slug).ToList();
            Assert.InRange(picks.Count(s => s == "peak-climber"), 240, 360);
            Assert.InRange(picks.Count(s => s == "frozen-drift"), 140, 260);
            Assert.InRange(picks.Count(s => s == "sled-party"), 50, 150);
            // No app offers a web link, so the promise rejects with a null value.
            var (none, error) = Settle(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90, "web"));
            Assert.Null(none);
            Assert.Contains("No app to promote", error.Message);
        }

        [Theory]
        [InlineData("{\"ios\":\"i\",\"web\":\"w\",\"android\":\"a\",\"universal\":\"u\"}", "u?")]
        [InlineData("{\"ios\":\"i\",\"web\":\"w\",\"android\":\"a\"}", "a?")]
        [InlineData("{\"windows\":\"x\"}", null)]
        public void Link_is_the_first_by_platform_priority(string links, string start)
        {
            string url = new CrossPlaterformLinks(JSONNode.Parse(links).AsObject).GetURL();
            if (start == null)
                Assert.Null(url);
            else
                Assert.StartsWith(start, url);
        }

        [Fact]
        public void A_failed_media_keeps_the_banner_and_the_popup_hidden_and_unclickable()
        {
            Play.StartSdk();
            Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.BANNER_728_90));
            Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.POPUP));
            // Both promotions are already cached, but their media can no longer be downloaded.
            CloudServer.Stop();
            var banner = new GameObject("Banner", typeof(RectTransform));
            // Kept inactive until every field is set, so the component starts with its references
            // in place.
            banner.SetActive(false);
            Host.Set(banner.AddComponent<CrossPromotionBanner>(), "AdsType", CROSSPROMOTION_TYPE.BANNER_728_90);
            // Host.Set returns the component it was given, which lets the calls be chained.
            Host.Set(Host.Set(banner.GetComponent<CrossPromotionBanner>(), "Image", banner), "Button", banner);
            var popup = new GameObject("Popup", typeof(RectTransform));
            popup.SetActive(false);
            GameObject panel = new GameObject("Panel"), cross = new GameObject("Cross");
            Host.Set(popup.AddComponent<CrossPromotionPopUp>(), "AdsType", CROSSPROMOTION_TYPE.POPUP);
            Host.Set(Host.Set(Host.Set(Host.Set(popup.GetComponent<CrossPromotionPopUp>(), "Image", popup), "Button", popup), "Panel", panel), "CrossButton", cross);
            banner.SetActive(true);
            popup.SetActive(true);
            Host.Step(3);
            Assert.False(banner.GetComponent<Image>().enabled);
            // Click gives false when the button does not accept the click.
            Assert.False(Host.Click(banner.GetComponent<Button>()));
            Assert.False(popup.GetComponent<Image>().enabled || panel.activeSelf || cross.activeSelf);
        }

        [Fact]
        public void A_failed_download_streams_the_video()
        {
            Play.StartSdk();
            // The selected application is fetched while the server still answers, so only the
            // media download fails afterwards.
            Get(ApplicationController.GetSelectedApplication(true));
            Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570));
            CloudServer.Stop();
            var manager = VideoManager();
            Host.Step(3);
            var promotion = CrossPromotionController.promotions[VideoType];
            Assert.StartsWith("http://", promotion.PromotionMedia.URL);
            // Without a local file the player streams straight from the remote media URL.
            Assert.Equal(promotion.PromotionMedia.URL, CrossPromotionManager.CrossPromotionVideoPlayer[promotion.Slug + "_" + VideoType].url);
        }

        [Fact]
        public void A_video_still_preparing_is_refused_and_a_second_init_adds_no_player()
        {
            Play.StartSdk();
            var video = CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570;
            var manager = VideoManager();
            Host.Step();
            // A second Init while the first preparation is still running must not create another
            // player.
            CrossPromotionManager.Instance.Init(video);
            Assert.Empty(CrossPromotionManager.CrossPromotionVideoPlayer);
            // Display is refused with a "not ready" rejection until the player exists and is
            // prepared.
            Assert.Contains("not ready", Settle(CrossPromotionManager.Instance.DisplayCrossPromo(video)).error.Message);
            Host.Step(10);
            Assert.Single(CrossPromotionManager.CrossPromotionVideoPlayer);
            // After the preparation finishes there is exactly one player in the dictionary and one
            // VideoPlayer component under the manager.
            Assert.Single(manager.GetComponentsInChildren<UnityEngine.Video.VideoPlayer>());
        }

        [Fact]
        public void A_video_answered_with_an_error_is_not_kept_as_downloaded()
        {
            string dataPath = Play.StartSdk();
            Get(CrossPromotionController.GetPromotion(CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570));
            string file = Path.Combine(dataPath, "DataCache", "CROSS_PROMOTION_APPS_" + VideoType + "_android.json");
            // Points the cached media at a path the server answers with an error.
            File.WriteAllText(file, File.ReadAllText(file).Replace("/media/video/", "/media/missing/"));
            Play.NewProcess();
            var manager = VideoManager();
            Host.Step(3);
            var player = Assert.Single(CrossPromotionManager.CrossPromotionVideoPlayer).Value;
            Assert.StartsWith("http://", player.url);
            // The error body is not stored as a downloaded video, so the media folder stays empty
            // and the player streams instead.
            Assert.Empty(Directory.GetFiles(Path.Combine(dataPath, "CrossPromoMedias")));
        }

        [Fact]
        public void An_interstitial_scene_without_its_root_gives_false_and_leaves_the_game_running()
        {
            Play.StartSdk();
            // Replaces the interstitial scene with one holding a hub page controller without
            // pages.
            Host.RegisterScene(CrossPromoScenes.Interstitial, () =>
                Host.Set(new GameObject(CrossPromoScenes.Interstitial).AddComponent<AlreNor.Hub.HubPageController>(), "Pages", new AlreNor.Hub.AbstractPage[0]));
            VideoManager();
            Host.Step(3);
            bool? shown = null;
            CrossPromotionController.GetInterstitial().Then(result => { shown = result; });
            Host.Step();
            // The interstitial resolves to false and the time scale stays 1, so the game is not
            // left paused.
            Assert.Equal((false, 1f), (shown, Time.timeScale));
        }

        [Fact]
        public void Hub_error_leaves_the_loader_and_is_logged()
        {
            Play.StartGame();
            CloudServer.Stop();
            string output = Play.Run("click HubButton", "wait 1");
            // With the server stopped the hub request fails; the loader stays visible, the app
            // list and feature stay hidden, and the failure is logged as an error.
            Assert.True(Find("Loader").activeInHierarchy);
            Assert.False(Find("AppContainer").activeSelf);
            Assert.False(Find("Feature").activeSelf);
            Assert.Contains("[Error]", output);
        }
    }
}
