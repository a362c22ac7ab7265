/*
 * Builds the race scene in code. Each top-level object is made with no parent, given its
 * components and its fields by name through Set, and activated by Wake in a fixed order. Build
 * drives the whole process, and the private builders fill the environment and each UI branch of
 * the one Canvas. That canvas is woken only after all its menus exist. Some objects link across
 * branches: camera points made early go to the upgrade menu's shop, and the in-game canvas goes to
 * the start menu.
 */
using System.Collections.Generic;
using System.Linq;
using Advertising;
using AlreNor.Services.ExternalServices.Ads;
using Analytics;
using Challenges;
using EasyUtils.EasyUpgradeWindow;
using FX;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using LevelDesign.SpecialModes;
using UI;
using UI.GameOver;
using UI.InGame;
using UI.Shop;
using UI.StartMenu;
using UI.Upgrade;
using UI.WelcomeBack;
using UnityEngine;
using UnityEngine.UI;
using static Example.Make;

namespace Example
{
    /// <summary>
    /// Scene 0, the race: riders, camera, level builder, menus, ads and analytics, with the values a
    /// designer sets. Each root is built inactive, its fields set, then woken, in the order their Awakes need.
    /// </summary>
    public static class RaceScene
    {
        /// <summary>
        /// Objects are created one by one and each Wake activates its root at once, so anything a
        /// later object is handed must already exist, as with the popup canvas before Ads.
        /// </summary>
        public static void Build()
        {
            // A top-level node with no parent, so nothing activates it except an explicit Wake.
            GameObject Root(string name, params System.Type[] components) => Node(name, null, components);
            // Activates a root and returns it, so making and waking fit in one expression.
            GameObject Wake(GameObject root)
            {
                root.SetActive(true);
                return root;
            }

            // Roots with no values to set are woken straight away.
            Wake(Root("LowMemory", typeof(LowMemoryTrigger)));
            // Gives MoPub an Android ids object with isActive on; Set returns the component, which
            // is why .gameObject is needed to wake it.
            Wake(Set<MoPubProvider>(Root("MoPub", typeof(MoPubProvider)), "androidIds", Set(new MoPubPlateformIds(), "isActive", true)).gameObject);
            // Woken before Ads, because Ads receives this transform as the parent of its loading
            // screen and its GDPR popup.
            var popups = Wake(Root("PopupCanvas", typeof(RectTransform), typeof(Canvas)));
            // Values as named: 20 and 90 bound the delay between interstitials, 3 games pass
            // between them, and first ads are off.
            Wake(Set<AdvertisingBehaviour>(Root("Ads", typeof(AdvertisingBehaviour)), "minDelayBetweenInterstitial", 20f,
                "maxDelayBetweenInterstitial", 90f, "nbGamesBetweenInterstitial", 3, "enableFirstAds", false,
                "loadingScreenPrefab", Assets.LoadingScreen, "loadingParent", popups.transform, "gdprPopupParent", popups.transform,
                "gdprPopupPrefab", Assets.GdprPopup).gameObject);
            Wake(Root("Analytics", typeof(AnalyticsLogger)));

            // The player rider is made on its own root before waking; the second argument is false
            // here and true for each bot below.
            var player = Assets.Rider(Root("Player"), false, Color.white);
            // Stands at z 5, below the menu camera target at (0, 1, 5).
            player.transform.position = new Vector3(0, 0.1f, 5);
            Wake(player);

            // Each camera point is a woken root with one component at a fixed world position.
            GameObject Point(string name, System.Type type, Vector3 position)
            {
                var point = Root(name, type);
                point.transform.position = position;
                return Wake(point);
            }
            // The menu and the shop each get an anchor and a target. The camera starts on the menu
            // pair, and the shop pair goes to ShopMenu in UpgradeMenuUi.
            var menuAnchor = Point("MenuCameraAnchor", typeof(CameraAnchor), new Vector3(3, 3, -2));
            var menuTarget = Point("MenuCameraTarget", typeof(CameraTarget), new Vector3(0, 1, 5));
            var shopAnchor = Point("ShopCameraAnchor", typeof(CameraAnchor), new Vector3(0, 2, 1));
            var shopTarget = Point("ShopCameraTarget", typeof(CameraTarget), new Vector3(0, 1.2f, 5));
            // The rig stays inactive until its Main Camera child and both components are set, so
            // GameCamera wakes with its anchor and target already assigned.
            var rig = Root("CameraRig", typeof(CameraOrientationOffseter));
            rig.transform.position = new Vector3(0, 6, -6);
            Set<CameraOrientationOffseter>(rig, "maxOffset", 1f);
            var camera = Node("Main Camera", rig, typeof(Camera), typeof(GameCamera));
            camera.tag = "MainCamera";
            Set<GameCamera>(camera, "positionSmoothing", 0.15f, "RotationSmoothing", 0.1f, "cameraTilt", 0.2f, "minFov", 75f,
                "maxFov", 100f, "fovSmooth", 1f, "cameraTarget", menuTarget, "cameraAnchor", menuAnchor);
            Wake(rig);

            // Bot i uses index i of each array: Bot1 is red at x -8, z 3, speed 18, and Bot3 is
            // green at x 6, z 5, speed 21.
            var botColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), Color.green };
            var botX = new[] { -8f, -4f, 6f };
            var botSpeed = new[] { 18f, 19.5f, 21f };
            for (int i = 0; i < 3; i++)
            {
                var bot = Assets.Rider(Root("Bot" + (i + 1)), true, botColors[i], botSpeed[i]);
                bot.transform.position = new Vector3(botX[i], 0.1f, 3 + i);
                Wake(bot);
            }

            // Filled by BuildEnvironment while inactive, so DayNightCycle and Weather wake with
            // their settings in place.
            var environment = Root("Environment", typeof(DayNightCycle), typeof(Weather));
            BuildEnvironment(environment);
            Wake(environment);
            // The freeze lasts 1; the curve runs from 0.05 at time 0 to 1 at time 1.
            Wake(Set<TimeStopper>(Root("TimeStopper", typeof(TimeStopper)), "freezeDuration", 1f,
                "curve", new AnimationCurve(new Keyframe(0, 0.05f), new Keyframe(1, 1))).gameObject);
            // Values as named: slow motion 0.3, a wait of 1, and a game-over position of (4, 1,
            // 0).
            Wake(Set<GameOverTrigger>(Root("GameOverTrigger", typeof(GameOverTrigger)), "slowMo", 0.3f, "slowmoWaitTime", 1f,
                "gameOverPosition", new Vector3(4, 1, 0)).gameObject);
            // The start gate stands 3 units past the player's z of 5.
            Point("StartGate", typeof(DisappearingObject), new Vector3(0, 0, 8));

            // Bonus speed and slow-down are given as two-value Vector2s, each (10, 30).
            Wake(Set<HiveMind>(Root("HiveMind", typeof(HiveMind)), "maximumContenderLagDistance", 50f, "maximumContenderLeadDistance", 30f,
                "hiddenSpawnDistance", 10f, "bonusSpeedAfterCheating", new Vector2(10, 30), "slowDownMalus", new Vector2(10, 30),
                "levelHalfWidth", 30f, "dontCheatAfterRaceCompletion", 80f).gameObject);
            // Both crown meshes are made as children of the inactive crown, so Crown wakes with
            // its default and special-race meshes already set.
            var crown = Root("Crown", typeof(Crown));
            Set<Crown>(crown, "snapDistance", 1f, "smoothTime", 0.2f, "rotationSpeed", 90f, "heightOffset", 0.5f,
                "defaultMesh", Node("CrownMesh", crown, typeof(MeshRenderer)), "specialRaceMesh", Node("SpecialCrownMesh", crown, typeof(MeshRenderer)));
            Wake(crown);

            // Every menu is built under this canvas before it wakes, so all their components wake
            // in the same activation.
            var canvas = Root("Canvas", typeof(RectTransform), typeof(Canvas));
            // The in-game canvas comes first because StartMenuUi needs it; the upgrade menu comes
            // before MenuDirectorUi for the same reason.
            var inGame = InGameUi(canvas);
            StartMenuUi(canvas, inGame);
            var upgradeMenu = UpgradeMenuUi(canvas, shopAnchor, shopTarget);
            MenuDirectorUi(canvas, upgradeMenu);
            WelcomeBackUi(canvas);
            // CrossPromoScenes adds its own parts to the same canvas before it wakes.
            CrossPromoScenes.AddToRaceScene(canvas);
            Wake(canvas);
            // After the canvas: MenuDirector hears a win before LevelBuilder moves the index to the next level.
            Wake(Root("Level", typeof(LevelBuilder)));

            // Six challenges. NewChallenge maps the numbers to goal, maximumGoal and
            // challengeStep, so Flipper has goal 3, maximum 20 and step 2. Collector has equal
            // goal and maximum, step 0 and a reset on race start. Survivor alone has
            // isWithoutDying.
            Wake(Set<ChallengeManager>(Root("ChallengeManager", typeof(ChallengeManager)), "challenges", new List<Challenge>
            {
                NewChallenge("Flipper", "Do {0} flips", ChallengeType.Flip, 3, 20, 2),
                NewChallenge("Bully", "Hit {0} riders", ChallengeType.Hit, 2, 10, 1),
                NewChallenge("Gold rush", "Collect {0} coins", ChallengeType.CoinCollect, 5, 100, 10),
                NewChallenge("Survivor", "Finish {0} races", ChallengeType.DontDie, 2, 10, 1, withoutDying: true),
                NewChallenge("Champion", "Win {0} races", ChallengeType.FinishFirst, 1, 10, 1),
                NewChallenge("Collector", "Collect {0} coins", ChallengeType.CoinCollect, 8, 8, 0, resetOnRaceStart: true),
            }).gameObject);
        }

        /// <summary>
        /// Maps each argument to its field, one for one; both flags default to false.
        /// </summary>
        static Challenge NewChallenge(string title, string description, ChallengeType type, int goal, int maximumGoal, int step,
            bool resetOnRaceStart = false, bool withoutDying = false) => new Challenge
        {
            title = title, description = description, type = type, goal = goal, maximumGoal = maximumGoal, challengeStep = step,
            isResetOnRaceStart = resetOnRaceStart, isWithoutDying = withoutDying
        };

        /// <summary>
        /// Fills the inactive environment root: the light, sun, moon and earth children, the
        /// regular time-of-day list, special settings per Mode, and the weather fog configs.
        /// </summary>
        static void BuildEnvironment(GameObject environment)
        {
            // Every setting shares the fixed light rotation, shadow strength and sun position. Fog
            // color copies the light color, and sun intensity copies the light intensity. Each
            // setting gets its own empty skybox material named after it, e.g. Day gets DaySky.
            TimeOfDaySetting Look(string name, float intensity, Color light, bool sun, bool moon, bool earth, Color gui)
            {
                var setting = ScriptableObject.CreateInstance<TimeOfDaySetting>();
                setting.name = name;
                setting.LightRotation = new Vector3(50, -30, 0);
                setting.LightIntensity = intensity;
                setting.ShadowStrength = 0.6f;
                setting.LightColor = light;
                setting.SunActive = sun;
                setting.MoonActive = moon;
                setting.EarthActive = earth;
                setting.FogColor = light;
                setting.SunPosition = new Vector3(0, 80, 300);
                setting.SunIntensity = intensity;
                setting.Skybox = new Material { name = name + "Sky" };
                setting.GuiColor = gui;
                return setting;
            }
            // Night and space are made once. Night sits in the regular list and is reused for
            // BigHead; space is used only for Moon.
            var night = Look("Night", 0.3f, new Color(0.3f, 0.3f, 0.6f), false, true, false, new Color(0, 1, 1));
            var space = Look("Space", 0.5f, Color.white, false, false, true, Color.white);
            // The sun is placed at the same point as each setting's SunPosition, (0, 80, 300),
            // with a zOffset of 300.
            var sun = Node("Sun", environment, new Vector3(0, 80, 300), typeof(Sun), typeof(LensFlare));
            Set<Sun>(sun, "zOffset", 300f);
            // The regular cycle runs Day, Sunset, Night, with changeEvery 6.
            Set<DayNightCycle>(environment, "settings", new List<TimeOfDaySetting>
                {
                    Look("Day", 1f, Color.white, true, false, false, new Color(0.9137256f, 0.6078432f, 0.1490196f)),
                    Look("Sunset", 0.7f, new Color(1, 0.6f, 0.4f), true, false, false, new Color(1, 0, 0)), night
                },
                "light", Node("Light", environment, typeof(Light)), "sun", sun, "moon", Node("Moon", environment),
                "earth", Node("Earth", environment), "changeEvery", 6, "specialTimeOfDaySettings", new[]
                {
                    New(typeof(DayNightCycle), "SpecialTimeOfDaySetting", "mode", Mode.Moon, "setting", space),
                    New(typeof(DayNightCycle), "SpecialTimeOfDaySetting", "mode", Mode.BigHead, "setting", night),
                });
            // A fog config with only start and end set: Fog(20, 150) gives fogStart 20 and fogEnd
            // 150.
            WeatherConfig Fog(float start, float end)
            {
                var config = ScriptableObject.CreateInstance<WeatherConfig>();
                config.fogStart = start;
                config.fogEnd = end;
                return config;
            }
            // Starts from the 50 to 400 config with startDuration 3, lists three other configs,
            // and uses a straight 0-to-1 interpolation curve.
            Set<Weather>(environment, "startDuration", 3f, "startConfig", Fog(50, 400),
                "weathers", new[] { Fog(20, 150), Fog(60, 300), Fog(10, 80) }, "interpolationCurve", AnimationCurve.Linear(0, 0, 1, 1));
        }

        /// <summary>
        /// Builds the in-game HUD hidden, and hands the hidden flip and fail effects to InGameGui.
        /// </summary>
        static GameObject InGameUi(GameObject canvas)
        {
            var inGame = Ui("InGameCanvas", canvas, typeof(InGameGui));
            // Deactivated before the canvas wakes, so its children do not wake with the menus;
            // StartMenu receives it as inGameCanvas.
            inGame.SetActive(false);
            var flip = Ui("FlipBoostFx", inGame, typeof(Animator), typeof(FlipBoostFx));
            Label("FlipBoostText", flip);
            flip.SetActive(false);
            var fail = Ui("FailBoostFx", inGame, typeof(Animator));
            Label("FailText", fail, "FAIL!");
            fail.SetActive(false);
            Set<InGameGui>(inGame, "flipBoostFx", flip, "failBoostFx", fail);
            Ui("RankIndicator", inGame, typeof(RankIndicator));
            Ui("RaceProgress", inGame, typeof(RaceProgressIndicator));
            // The in-game popup has no progress bar.
            FillPopup(Ui("InGameChallengePopup", inGame, typeof(InGameChallengePopup)), false);
            return inGame;
        }

        /// <summary>
        /// Start menu: the tap-to-race button wired to StartGame, three buttons driven only by
        /// their components, and the meta banner.
        /// </summary>
        static void StartMenuUi(GameObject canvas, GameObject inGame)
        {
            var menu = Ui("StartMenu", canvas, typeof(StartMenu));
            var startMenu = Set<StartMenu>(menu, "inGameCanvas", inGame);
            // The start button is given no text; the ColoredText label made next is its child.
            var start = Button("StartButton", menu, null, startMenu.StartGame, typeof(Image), typeof(ColoredImage), typeof(Shadow), typeof(ColoredShadow));
            Label("StartLabel", start, "TAP TO RACE", typeof(ColoredText));
            Button("PrivacyButton", menu, "Privacy", null, typeof(PrivacySettingsButton));
            Button("NoBannerButton", menu, "No ads", null, typeof(NoBannerButton));
            Button("RestorePurchaseButton", menu, "Restore", null, typeof(RestorePurchaseButton));

            // The banner has two branches, and MetaBannerWrapper gets both. The regular branch
            // holds Race1 to Race4 with offsets 1 to 4, races left and the race word; the special
            // branch holds the special race name and its banner.
            var banner = Ui("MetaBanner", menu, typeof(MetaBannerWrapper));
            var regular = Ui("RegularRace", banner);
            for (int i = 1; i <= 4; i++) Set<CurrentRaceDisplay>(Label("Race" + i, regular, "", typeof(CurrentRaceDisplay)), "offset", i, "prefix", "", "suffix", "");
            Set<RaceLeftDisplay>(Label("RacesLeft", regular, "", typeof(RaceLeftDisplay)), "prefix", "", "suffix", "");
            Set<RaceDisplay>(Label("RaceWord", regular, "", typeof(RaceDisplay)), "prefix", "", "suffix", "");
            Label("BeforeSpecial", regular, "before the special race");
            var special = Ui("SpecialRace", banner);
            Label("SpecialRaceTitle", special, "SPECIAL RACE");
            Label("SpecialRaceName", special, "", typeof(SpecialRaceName));
            // One banner image per Mode, each using a sprite named after the mode: Mode.Moon uses
            // MoonBanner.
            Set<EnGameBanner>(Ui("SpecialModeBanner", special, typeof(Image), typeof(EnGameBanner)), "bannerImages",
                System.Enum.GetValues<Mode>().Select(m => new EnGameBanner.BannerImage { mode = m, sprite = Picture(m + "Banner") }).ToList());
            Set<MetaBannerWrapper>(banner, "regularRace", regular, "specialRace", special);
        }

        /// <summary>
        /// Builds the upgrade menu with its wallet, money rain and three tabs, fills the upgrade,
        /// shop and challenge panels, and returns the menu for MenuDirector.
        /// </summary>
        static GameObject UpgradeMenuUi(GameObject canvas, GameObject shopAnchor, GameObject shopTarget)
        {
            var menu = Ui("UpgradeMenu", canvas, typeof(UpgradeMenu), typeof(Animator), typeof(TutorialTrigger));
            var wallet = Ui("Wallet", menu, typeof(Animator));
            Label("Money", wallet, "", typeof(MoneyDisplay));
            var rain = Fx("MoneyRain", menu, false);
            // Each curve is a straight line. The price goes from 50 at 0 to 25000 at 50, so at 25
            // it is 12525. The effect goes from 1 to 3 over the same range. The reward goes from
            // 20 at 0 to 500 at 100.
            Set<UpgradeMenu>(menu, "upgradePrice", AnimationCurve.Linear(0, 50, 50, 25000), "upgradeEffect", AnimationCurve.Linear(0, 1, 50, 3),
                "rewardCurve", AnimationCurve.Linear(0, 20, 100, 500), "walletAnimator", wallet, "minSpeed", 25f, "maxSpeed", 40f, "moneyRain", rain);

            // Tabs and windows sit side by side under this window; ShopMenu lives on the Windows
            // object.
            var window = Ui("Menu", menu, typeof(UpgradeWindow));
            var tabs = Ui("Tabs", window, typeof(TabsGroup));
            var windows = Ui("Windows", window, typeof(WindowsGroup), typeof(ShopMenu));
            (GameObject tab, GameObject content) AddTab(string name, string label, System.Type notification)
            {
                // Each tab is a button with a notification badge showing "!". It gets a Window
                // under Windows holding a panel, and the tab's toggledObj is that panel, which
                // AddTab returns as content.
                var tab = Button(name + "Tab", tabs, label, null, typeof(Tab));
                var badge = Ui(name + "Notification", tab, typeof(Image), notification);
                Label(name + "Badge", badge, "!");
                var content = Ui(name + "Panel", Ui(name + "Window", windows, typeof(Window)));
                Set<Tab>(tab, "toggledObj", content);
                return (tab, content);
            }
            var upgrades = AddTab("Upgrade", "Upgrades", typeof(UpgradeNotification)).content;
            // Only the shop tab itself is kept, for ShopMenu's myTab.
            var (shopTab, shop) = AddTab("Shop", "Skins", typeof(NewSkinNotification));
            var challenge = AddTab("Challenge", "Challenge", typeof(ChallengeNotification)).content;

            // One button per upgrade, with price, level and value labels. Names come from the
            // enum, so Speed gives SpeedUpgradeButton, SpeedPrice, SpeedLevel and SpeedValue, with
            // unit " km/h", min 60 and max 120.
            foreach (var (upgrade, unit, min, max) in new[] { (UI.Upgrade.UpgradeMenu.Upgrade.Speed, " km/h", 60f, 120f),
                         (UI.Upgrade.UpgradeMenu.Upgrade.Boost, " s", 2f, 6f), (UI.Upgrade.UpgradeMenu.Upgrade.Earning, "x", 1f, 3f) })
            {
                var button = Button(upgrade + "UpgradeButton", upgrades, upgrade.ToString(), null, typeof(Animator), typeof(UpgradeButton));
                Set<UpgradeButton>(button, "upgrade", upgrade);
                Set<UpgradePriceDisplay>(Label(upgrade + "Price", button, "", typeof(UpgradePriceDisplay)), "upgrade", upgrade);
                Set<CurrentUpgradeLevelDisplay>(Label(upgrade + "Level", button, "", typeof(CurrentUpgradeLevelDisplay)), "upgrade", upgrade);
                Set<UpgradeValueDisplay>(Label(upgrade + "Value", button, "", typeof(UpgradeValueDisplay)), "type", upgrade,
                    "unit", unit, "min", min, "max", max);
            }

            // The shop banner panel is a child of the canvas, not of the upgrade menu, and is
            // passed to ShopMenu as shopBanner.
            var banner = Ui("ShopBannerPanel", canvas);
            Set<ShopBanner>(Label("ShopBanner", banner, "", typeof(ShopBanner)), "bigFontSize", 60, "smallFontSize", 40,
                "raceCountColor", Color.yellow, "prefix", "", "suffix", "");
            Label("ShopBannerReward", banner, "a new skin to win");
            // ShopMenu gets the shop camera points from Build and the wallet from this menu.
            Set<ShopMenu>(windows, "skinButtonPrefab", Assets.SkinButton, "shopAnchor", shopAnchor, "shopTarget", shopTarget,
                "myTab", shopTab, "content", Ui("Content", shop), "wallet", wallet,
                "shopBanner", banner);

            // The challenge panel's display reuses the popup layout of five labels and a bar, with
            // canHide on.
            var display = Ui("ChallengeProgress", challenge, typeof(ChallengeProgressDisplay));
            Set<ChallengeProgressDisplay>(display, "title", Label("Title", display), "description", Label("Description", display),
                "reward", Label("Reward", display), "currentProgress", Label("Progress", display), "goal", Label("Goal", display),
                "progressBar", Ui("ProgressBar", display, typeof(Image)), "canHide", true);
            return menu;
        }

        /// <summary>Fills a challenge popup's fields with its texts, bar and animator.</summary>
        static void FillPopup(GameObject popup, bool withBar)
        {
            // The Animator is added here, so callers do not list it, and is then handed to the
            // popup's animator field.
            popup.AddComponent<Animator>();
            // The bar exists only when withBar is true; otherwise progressBar is null.
            Set(popup.GetComponent<ChallengePopup>(), "title", Label("Title", popup), "description", Label("Description", popup),
                "reward", Label("Reward", popup), "currentProgress", Label("Progress", popup), "goal", Label("Goal", popup),
                "progressBar", withBar ? Ui("ProgressBar", popup, typeof(Image)) : null, "progressBarSmoothTime", 0.3f,
                "animator", popup.GetComponent<Animator>());
        }

        /// <summary>
        /// End-of-race menus: a finish menu and a fall menu, each with its buttons, passed to
        /// MenuDirector along with the upgrade menu.
        /// </summary>
        static void MenuDirectorUi(GameObject canvas, GameObject upgradeMenu)
        {
            var director = Ui("MenuDirector", canvas, typeof(MenuDirector));
            // Each menu starts hidden with an earning label, a challenge popup with a bar set as
            // its popup field, and a photo screen. The share button is 600 by 400 and holds the
            // Photo RawImage, while Frame is the photoImage.
            GameObject Menu(string name, System.Type type)
            {
                var menu = Ui(name, director, type, typeof(Animator));
                menu.SetActive(false);
                Label("Earning", menu, "", typeof(EndOfRaceEarningDisplay));
                var popup = Ui("ChallengePopup", menu, typeof(ChallengePopup));
                FillPopup(popup, true);
                Set(menu.GetComponent(type), "popup", popup);
                var photo = Ui("PhotoScreen", menu, typeof(Animator), typeof(PhotoScreen));
                var share = Button("ShareButton", photo, "Share", null, typeof(PhotoSharing));
                share.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
                Set<PhotoScreen>(photo, "photoImage", Ui("Frame", photo, typeof(Image)));
                Ui("Photo", share, typeof(RawImage));
                return menu;
            }
            var finish = Menu("FinishLineMenu", typeof(FinishLineMenu));
            var fall = Menu("FallMenu", typeof(FallMenu));
            // All five buttons carry CollectButton, and MenuDirector receives them grouped in
            // separate arrays. Two of them share the name CollectButton under different menus.
            var collectWin = Button("CollectButton", finish, "Collect", null, typeof(CollectButton));
            var lootBox = Button("LootBoxButton", finish, "Open loot box", null, typeof(CollectButton));
            var collectLoss = Button("CollectButton", fall, "Collect", null, typeof(CollectButton));
            var cont = Button("ContinueButton", fall, "Continue", null, typeof(CollectButton));
            var skip = Button("SkipButton", fall, "Skip level", null, typeof(CollectButton));
            Set<MenuDirector>(director, "upgradeMenu", upgradeMenu, "finishLineMenu", finish, "fallMenu", fall,
                "collectButtons", new[] { collectWin, collectLoss }, "continueButtons", new[] { cont }, "skipButtons", new[] { skip },
                "lootBoxButtons", new[] { lootBox });
        }

        /// <summary>
        /// Sets minimumHoursBeforeReward 1 and maximumCumulativeHours 6, and adds a plain collect
        /// button and a rewarded double button whose price label is its child.
        /// </summary>
        static void WelcomeBackUi(GameObject canvas)
        {
            var screen = Ui("WelcomeBack", canvas, typeof(WelcomeBackScreen));
            Set<WelcomeBackScreen>(screen, "minimumHoursBeforeReward", 1f, "maximumCumulativeHours", 6f);
            Label("WelcomeBackTitle", screen, "Welcome back! While you were away you earned");
            Label("WelcomeBackAmount", screen, "", typeof(WelcomeBackAmountDisplay));
            Button("WelcomeBackCollectButton", screen, "Collect", null, typeof(WelcomeBackCollectButton));
            var doubled = Button("WelcomeBackDoubleButton", screen, null, null, typeof(WelcomeBackRewardedCollectButton));
            Set<WelcomeBackRewardedCollectButton>(doubled, "priceText", Label("DoublePrice", doubled));
        }
    }
}
