/*
 * Registers three cross-promotion scenes (the interstitial and two hub layouts) and adds
 * cross-promotion objects to the race scene's canvas. Register must run before AddToRaceScene,
 * because the manager takes the shared video texture created there. That same texture is shown by
 * the interstitial's RawImage. Both hub scenes list the one AppsPage prefab built in Register,
 * whose AppIconPrefab field points at an AppLine prefab built with it.
 */
using System.Collections.Generic;
using AlreNor.Hub;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Example.Make;

namespace Example
{
    /// <summary>
    /// Cross-promotion: the race scene's manager, banner and hub button, the CrossPromoInterstitial scene
    /// and the portrait and landscape hub scenes with their apps page.
    /// </summary>
    public static class CrossPromoScenes
    {
        /// <summary>
        /// These names are used both to register the scenes and as the sceneName values of the hub
        /// button's SceneFields.
        /// </summary>
        public const string Interstitial = "CrossPromoInterstitial", HubPortrait = "HubPortrait", HubLandscape = "HubLandscape";

        /// <summary>
        /// Both fields are null until Register runs.
        /// </summary>
        static RenderTexture videoTexture;
        static AppsPage appsPage;

        public static void Register()
        {
            // The 320 by 570 size matches the VIDEO_INTERSTITIAL_320_570 type that the manager
            // preloads.
            videoTexture = new RenderTexture(320, 570, 0) { name = "CrossPromoVideo" };
            appsPage = AppsPagePrefab();
            Host.RegisterScene(Interstitial, InterstitialScene);
            // The two hub scenes differ only in their root's name.
            Host.RegisterScene(HubPortrait, () => Hub(HubPortrait));
            Host.RegisterScene(HubLandscape, () => Hub(HubLandscape));
        }

        /// <summary>The race scene's part: the manager (a root, awake at once) and, on the canvas, the banner, the popup and the hub button.</summary>
        public static void AddToRaceScene(GameObject canvas)
        {
            // Node leaves the root inactive, so the texture and preload list are set before it is
            // activated at the end of the statement.
            Set<CrossPromotionManager>(Node("CrossPromotionManager", null, typeof(CrossPromotionManager)), "texture", videoTexture,
                "PreloadTypes", new List<CROSSPROMOTION_TYPE> { CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570 }).gameObject.SetActive(true);
            var banner = Ui("CrossPromoBanner", canvas, typeof(Image), typeof(Button), typeof(CrossPromotionBanner));
            // The banner object serves as its own Image and Button.
            Set<CrossPromotionBanner>(banner, "AdsType", CROSSPROMOTION_TYPE.BANNER_728_90, "Image", banner, "Button", banner);
            var popup = Ui("CrossPromoPopup", canvas, typeof(Image), typeof(Button), typeof(CrossPromotionPopUp));
            Set<CrossPromotionPopUp>(popup, "AdsType", CROSSPROMOTION_TYPE.POPUP, "Image", popup, "Button", popup,
                "Panel", Ui("Panel", popup), "CrossButton", Button("CrossButton", popup, "X", () => popup.SetActive(false)));
            var hubButton = Button("HubButton", canvas, "More games", null, typeof(HubAccessBehaviour));
            // _choosenHub starts at PORTRAIT. Each SceneField carries one hub scene's name.
            var hub = Set<HubAccessBehaviour>(hubButton, "Portrait", Set(new SceneField(), "sceneName", HubPortrait),
                "Landscape", Set(new SceneField(), "sceneName", HubLandscape), "_choosenHub", HUB_CHOOSED.PORTRAIT);
            // The click listener is added after Set, so it is bound to the configured component.
            hubButton.GetComponent<Button>().onClick.AddListener(hub.ClickOnButton);
        }

        /// <summary>Loaded additively when no interstitial ad fills: its camera, the promoted video with the app's name (a tap opens
        /// its store page), the close button.</summary>
        static void InterstitialScene()
        {
            var root = Node(Interstitial, null, typeof(RectTransform), typeof(Canvas), typeof(SceneCrossPromoInterstitial));
            var camera = Node("InterstitialCamera", root, typeof(Camera));
            // The camera is built inactive.
            camera.SetActive(false);
            var ad = Ui("CrossPromoAd", root, typeof(Button), typeof(CrossPromotionMediasView));
            // A tap on the promoted video calls the media view's GoToStore.
            ad.GetComponent<Button>().onClick.AddListener(ad.GetComponent<CrossPromotionMediasView>().GoToStore);
            var video = Ui("Video", ad, typeof(RawImage));
            video.GetComponent<RawImage>().texture = videoTexture;
            Set<CrossPromotionMediasView>(ad, "crossPromotionType", CROSSPROMOTION_TYPE.VIDEO_INTERSTITIAL_320_570,
                "videoContainer", video, "gameTitle", Label("GameTitle", ad));
            var scene = root.GetComponent<SceneCrossPromoInterstitial>();
            // The close button calls OnCloseAd. timeAbleToCloseInter is 2 and adTransform is the
            // ad object.
            Set(scene, "InterstitialCamera", camera, "CloseButton", Button("CloseButton", root, "X", scene.OnCloseAd),
                "timeAbleToCloseInter", 2f, "adTransform", ad);
            // Activated only after all fields are set.
            root.SetActive(true);
        }

        static void Hub(string name)
        {
            var root = Node(name, null, typeof(RectTransform), typeof(Canvas), typeof(HubPageController));
            // Both hub scenes share the single appsPage prefab. Pages are placed under the Pages
            // object.
            Set<HubPageController>(root, "Pages", new[] { appsPage }, "PageContainer", Ui("Pages", root));
            root.SetActive(true);
        }

        /// <summary>The apps page: loader, feature image, and a three-column grid of app lines.</summary>
        static AppsPage AppsPagePrefab()
        {
            var line = Host.NewAsset("AppLine");
            line.AddComponent<RectTransform>();
            line.AddComponent<Button>();
            var app = line.AddComponent<AppLineBehaviour>();
            Set(app, "AppName", Label("AppName", line), "Icon", Ui("Icon", line, typeof(Image)), "Button", line);

            var page = Host.NewAsset("AppsPage");
            page.AddComponent<RectTransform>();
            var apps = page.AddComponent<AppsPage>();
            var feature = Ui("Feature", page);
            var image = Ui("FeatureImage", feature, typeof(Image), typeof(Button), typeof(HUBFeatureImage));
            Set<HUBFeatureImage>(image, "AdsType", CROSSPROMOTION_TYPE.HUB_FEATURE, "Image", image, "Button", image, "FeatureField", feature);
            var container = Ui("AppContainer", page);
            // The app container starts hidden, with only the Loader label showing.
            container.SetActive(false);
            var list = Ui("AppList", container, typeof(GridLayoutGroup));
            // A width of 960 fits the three 300-wide columns with two 30 gaps: 3 × 300 + 2 × 30 =
            // 960.
            list.GetComponent<RectTransform>().sizeDelta = new Vector2(960, 0);
            Set<GridLayoutGroup>(list, "constraint", GridLayoutGroup.Constraint.FixedColumnCount, "constraintCount", 3,
                "cellSize", new Vector2(300, 360), "spacing", new Vector2(30, 40), "padding", new RectOffset { top = 20 });
            Set(apps, "Loader", Label("Loader", page, "Loading..."), "AppContainer", container, "AppList", list,
                "FeatureImage", image, "AppIconPrefab", app);
            return apps;
        }
    }
}
