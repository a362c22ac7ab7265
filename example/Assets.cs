/*
 * Builds, at startup, every asset the game's scenes reference, using Make's helpers to assemble
 * GameObjects field by field. Register is the entry point, and its order matters. It sets the
 * layer names first. It then builds the shared impact effect, the coin and the UI prefabs, which
 * are kept in static fields. Next come the level patterns, which the fixed levels look up by key.
 * Last, it builds one rider prefab per skin id read from data.json. Make.Set writes private
 * serialized fields by name through Host.Set, and it returns the component so callers can keep it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AlreNor.Services.ExternalServices.Ads;
using Entities.LevelDesign;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using Shell.Template.Chests.UserChests;
using UI;
using UI.Shop;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds objects the way a scene or prefab file describes them: named, placed, inactive until
    /// their serialized fields are set.
    /// </summary>
    internal static class Make
    {
        /// <summary>A child of parent (an inactive root when parent is null) with these components.</summary>
        public static GameObject Node(string name, GameObject parent, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name);
            // A root with no parent is switched off before any component is added. A child is
            // parented with worldPositionStays false, so it keeps its parent's active state and
            // takes position as a local offset.
            if (parent == null) go.SetActive(false);
            else go.transform.SetParent(parent.transform, false);
            // This is applied after parenting, so position is local to the parent for a child and
            // world-space for a root.
            go.transform.localPosition = position;
            // Components are added in the order given, after the object is placed.
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>
        /// The same as above, placed at the local origin.
        /// </summary>
        public static GameObject Node(string name, GameObject parent, params Type[] components) =>
            Node(name, parent, Vector3.zero, components);

        /// <summary>A UI object: a RectTransform and these components.</summary>
        public static GameObject Ui(string name, GameObject parent, params Type[] components)
        {
            // Node is given no components here, so the RectTransform is attached before any of the
            // caller's UI components.
            var go = Node(name, parent);
            go.AddComponent<RectTransform>();
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        public static GameObject Label(string name, GameObject parent, string text = "", params Type[] components)
        {
            // Text is put ahead of the caller's extra components and then given its text. The
            // empty default leaves the label blank, as the coin's CoinWonText and the rider's Name
            // are.
            var go = Ui(name, parent, components.Prepend(typeof(Text)).ToArray());
            go.GetComponent<Text>().text = text;
            return go;
        }

        /// <summary>A button with a label; onClick is the listener wired in the scene file.</summary>
        public static GameObject Button(string name, GameObject parent, string label, UnityAction onClick = null, params Type[] components)
        {
            // Button comes first. For example, HubButton gets Button and then HubAccessBehaviour.
            var go = Ui(name, parent, components.Prepend(typeof(Button)).ToArray());
            // A null label skips the child. The child is named after the button, so AcceptButton
            // gets AcceptButtonLabel.
            if (label != null) Label(name + "Label", go, label);
            // Without onClick, the caller wires the listener itself later, as the hub button does.
            if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
            return go;
        }

        /// <summary>Sets serialized fields in pairs: name, value, name, value...</summary>
        public static T Set<T>(T target, params object[] pairs)
        {
            // The loop steps by two, so pairs needs an even length with string names at even
            // indices. An odd count makes pairs[i + 1] throw IndexOutOfRangeException, and a
            // non-string name throws InvalidCastException.
            for (int i = 0; i < pairs.Length; i += 2) Host.Set(target, (string)pairs[i], pairs[i + 1]);
            return target;
        }

        /// <summary>
        /// Sets fields on the first T found on go and returns that component. Assets stores the
        /// returned component for SkinButton and GdprPopup.
        /// </summary>
        public static T Set<T>(GameObject go, params object[] pairs) where T : Component => Set(go.GetComponent<T>(), pairs);

        /// <summary>An instance of a serialized class the inspector would create (private nested ones too).</summary>
        public static object New(Type owner, string nested, params object[] pairs) =>
            Set(Activator.CreateInstance(owner.GetNestedType(nested, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic), true), pairs);

        /// <summary>
        /// Every picture is the same blank 64 by 64 texture, covered whole, with its pivot at the
        /// centre. Only the name tells two pictures apart.
        /// </summary>
        public static Sprite Picture(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static ParticleSystem Fx(string name, GameObject parent, bool active = true)
        {
            // Callers pass active false for effects that start hidden, such as HeadFx,
            // TrickLanding and BoostTrail.
            var go = Node(name, parent, typeof(ParticleSystem));
            go.SetActive(active);
            return go.GetComponent<ParticleSystem>();
        }

        public static T Collider<T>(GameObject go, Vector3 center, Vector3 size, bool trigger = false) where T : Collider
        {
            var collider = go.AddComponent<T>();
            // This is set for every collider type. Types other than the three cases below get
            // nothing else.
            collider.isTrigger = trigger;
            switch (collider)
            {
                // A box takes center and size as given.
                case BoxCollider box:
                    box.center = center;
                    box.size = size;
                    break;
                // A sphere treats size.x as its diameter. For example, the coin's Vector3.one * 2
                // gives radius 1.
                case SphereCollider sphere:
                    sphere.center = center;
                    sphere.radius = size.x / 2;
                    break;
                // The mesh has no vertices, only bounds built from center and size. For example,
                // ground of length 100 gives bounds centred at z 50 with depth 100.
                case MeshCollider mesh:
                    mesh.sharedMesh = new Mesh { bounds = new Bounds(center, size) };
                    break;
            }
            return collider;
        }
    }

    /// <summary>
    /// The project's assets: layers, the coin, level patterns, levels, skins and the prefabs that
    /// serialized fields reference.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// These are layer indices. Rider's masks shift 1 by them: 1 &lt;&lt; ObstacleLayer is 512,
        /// 1 &lt;&lt; JumpLayer is 1024 and 1 &lt;&lt; BoosterLayer is 2048.
        /// </summary>
        public const int PlayerLayer = 8, ObstacleLayer = 9, JumpLayer = 10, BoosterLayer = 11;
        /// <summary>
        /// The x extent shared by every pattern's ground, ramp, landing and finish line.
        /// </summary>
        public const float Width = 40f;

        /// <summary>
        /// These fields stay null until Register has run.
        /// </summary>
        internal static ParticleSystem ImpactFx;
        internal static SkinButton SkinButton;
        internal static GDPRPopup GdprPopup;
        internal static GameObject LoadingScreen, Chest;

        public static void Register()
        {
            // The project's layer names (its tag manager settings).
            LayerMask.Names[PlayerLayer] = "Player";
            LayerMask.Names[ObstacleLayer] = "Obstacle";
            LayerMask.Names[JumpLayer] = "Jump";
            LayerMask.Names[BoosterLayer] = "Booster";

            // Created before any rider, because Rider stores it as each Snowboarder's
            // impactFxPrefab.
            ImpactFx = Host.NewAsset("ImpactFx").AddComponent<ParticleSystem>();
            // Registered under the key CoinPrefab.
            Host.RegisterAsset("CoinPrefab", Coin());
            // Fills SkinButton, GdprPopup, LoadingScreen and Chest.
            Prefabs();

            // Each key matches the name given to Pattern. The fixed levels below select patterns
            // by these keys.
            var patterns = new Dictionary<string, Pattern>
            {
                ["EasySlope"] = Pattern("EasySlope", Difficulty.Easy, 100, coins: 2, obstacles: 1, boosters: 1),
                ["EasyJump"] = Pattern("EasyJump", Difficulty.Easy, 120, coins: 1, jump: true),
                ["MediumSlalom"] = Pattern("MediumSlalom", Difficulty.Medium, 120, coins: 2, obstacles: 3, boosters: 1),
                ["HardRocks"] = Pattern("HardRocks", Difficulty.Hard, 140, coins: 2, obstacles: 5, jump: true),
                ["Finish"] = Pattern("Finish", Difficulty.Finish, 60, finish: true),
            };
            // Each pattern root is registered under Patterns/ followed by its key, e.g.
            // Patterns/EasyJump.
            foreach (var pattern in patterns) Host.RegisterAsset("Patterns/" + pattern.Key, pattern.Value.gameObject);

            // Start levels name patterns by key. A key missing from the dictionary throws
            // KeyNotFoundException.
            Level("Levels/StartLevels/Level1", patterns, "EasySlope", "EasyJump", "Finish");
            Level("Levels/StartLevels/Level2", patterns, "EasySlope", "MediumSlalom", "Finish");
            Level("Levels/StartLevels/Level3", patterns, "EasyJump", "MediumSlalom", "HardRocks", "Finish");
            // Passing null patterns makes a random level, so its strings are parsed as Difficulty
            // names instead.
            Level("Levels/RandomLevels/Random1", null, "Easy", "Medium", "Hard", "Finish");
            Level("Levels/RandomLevels/Random2", null, "Medium", "Hard", "Hard", "Finish");

            // Colours cycle by skin index. For example, the seventh skin (i = 6) gets white again,
            // since 6 % 6 is 0.
            var palette = new[] { Color.white, new Color(1, 0, 0), new Color(0, 0, 1), Color.green, Color.yellow, new Color(1, 0, 1) };
            var skins = SkinIds();
            // Each skin is a player rider (isBot false), built on a new asset and registered under
            // Skins/ followed by its product id.
            for (int i = 0; i < skins.Count; i++)
                Host.RegisterAsset("Skins/" + skins[i], Rider(Host.NewAsset("Player"), false, palette[i % palette.Length]));
        }

        /// <summary>The product ids of the cloud's "skin" category, from the data the cloud stand-in serves.</summary>
        static List<string> SkinIds()
        {
            // data.json is read from the folder of the assembly that holds CloudServer.
            var folder = Path.GetDirectoryName(typeof(Cloud.CloudServer).Assembly.Location);
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
            // First throws InvalidOperationException when no category has the id skin.
            var skin = data["catalogue"]["categories"].AsArray().First(c => (string)c["category_id"] == "skin");
            // Product ids keep their order in the file, and that order sets each skin's palette
            // colour.
            return skin["products"].AsArray().Select(p => (string)p["product_id"]).ToList();
        }

        static GameObject Coin()
        {
            var coin = Host.NewAsset("Coin");
            coin.AddComponent<Coin>();
            coin.AddComponent<CollectibleCoin>();
            coin.AddComponent<Animator>();
            // A trigger sphere of radius 1, centred on the coin.
            Make.Collider<SphereCollider>(coin, Vector3.zero, Vector3.one * 2, trigger: true);
            // The Sparkle effect starts active as a child of the coin.
            Make.Fx("Sparkle", coin);
            return coin;
        }

        /// <summary>
        /// A flat section along +z: ground on top at y 0 (its MeshCollider gives the pattern's bounds), an
        /// end point level with the start, coin groups (two per tag), obstacles, boosters, a loop jump over
        /// a gap, or the finish line.
        /// </summary>
        static Pattern Pattern(string name, Difficulty difficulty, float length, int coins = 0, int obstacles = 0,
            int boosters = 0, bool jump = false, bool finish = false)
        {
            // The pattern's root object, which also carries the Pattern component.
            var root = Host.NewAsset(name);
            var pattern = root.AddComponent<Pattern>();
            pattern.Difficulty = difficulty;
            // With a jump, the ground covers only the first 40%. For example, length 120 gives
            // groundEnd 48.
            float groundEnd = jump ? length * 0.4f : length;
            // The ground box is 2 deep and centred at y -1, so its top lies at y 0. It runs from z
            // 0 to groundEnd.
            Make.Collider<MeshCollider>(Make.Node("Ground", root), new Vector3(0, -1, groundEnd / 2), new Vector3(Width, 2, groundEnd));
            // The end point sits at z length, at the same height as the start.
            Make.Set(pattern, "manualEndPoint", Make.Node("End", root, new Vector3(0, 0, length)).transform);
            if (jump)
            {
                // The ramp covers z from groundEnd - 4 to groundEnd and y from 0 to 1. It is on
                // JumpLayer, the layer that SnowboarderRotor's layersForRotation mask selects.
                var ramp = Make.Node("Ramp", root, new Vector3(0, 0.5f, groundEnd - 2));
                ramp.layer = JumpLayer;
                Make.Collider<BoxCollider>(ramp, Vector3.zero, new Vector3(Width, 1, 4));
                // The landing spans z from 0.7 × length to length. For 120, that is a box centred
                // at z 102 with depth 36, which leaves a gap from 48 to 84.
                float landing = length * 0.7f;
                Make.Collider<BoxCollider>(Make.Node("Landing", root), new Vector3(0, -1, (landing + length) / 2), new Vector3(Width, 2, length - landing));
            }
            // Each tag gets two groups that share groupTag line followed by the tag. One group
            // sits at x -6 and one at x 6, at z 20 + 30 × tag, so two tags give rows at z 20 and
            // 50.
            for (int tag = 0; tag < coins; tag++)
            for (int variant = 0; variant < 2; variant++)
            {
                var group = Make.Node($"CoinGroup{tag}{variant}", root, new Vector3(variant == 0 ? -6 : 6, 1, 20 + tag * 30), typeof(CoinGroup));
                Make.Set<CoinGroup>(group, "groupTag", "line" + tag);
                // Five spawns follow each group, 4 apart, covering z offsets 0 to 16.
                for (int i = 0; i < 5; i++) Make.Node("CoinSpawn", group, new Vector3(0, 0, i * 4), typeof(CoinSpawn));
            }
            for (int i = 0; i < obstacles; i++)
            {
                // x cycles through lanes: ((i × 7) % 3 - 1) × 8 gives -8, 0, 8, -8, 0. z starts at
                // 15 and steps by (length - 20) / obstacles. For HardRocks (140, 5 obstacles) that
                // gives 15, 39, 63, 87 and 111.
                var obstacle = Make.Node("Obstacle", root, new Vector3(((i * 7) % 3 - 1) * 8, 1, 15 + i * (length - 20) / obstacles));
                obstacle.tag = "Obstacle";
                obstacle.layer = ObstacleLayer;
                Make.Collider<BoxCollider>(obstacle, Vector3.zero, new Vector3(3, 2, 2));
            }
            for (int i = 0; i < boosters; i++)
            {
                // Boosters start at mid-length and repeat every 10 units. For example, EasySlope's
                // single booster sits at z 50.
                var booster = Make.Node("Booster", root, new Vector3(0, 0.1f, length / 2 + i * 10));
                booster.tag = "Booster";
                booster.layer = BoosterLayer;
                Make.Collider<BoxCollider>(booster, Vector3.zero, new Vector3(4, 0.2f, 4));
            }
            if (finish)
            {
                // The finish line sits at mid-length. Its trigger box is 10 tall and rises from y
                // 0 to y 10.
                var line = Make.Node("FinishLine", root, new Vector3(0, 0, length / 2), typeof(FinishLine));
                line.tag = "Finish";
                Make.Collider<BoxCollider>(line, new Vector3(0, 5, 0), new Vector3(Width, 10, 1), trigger: true);
                var confetti = Make.Fx("Confetti", line);
                // Confetti starts with emission off, and EndGameParticles is attached to the same
                // effect object.
                confetti.enableEmission = false;
                confetti.gameObject.AddComponent<FX.EndGameParticles>();
            }
            return pattern;
        }

        /// <summary>A fixed level names its patterns; a random one names difficulties.</summary>
        static void Level(string path, Dictionary<string, Pattern> patterns, params string[] content)
        {
            var level = ScriptableObject.CreateInstance<Level>();
            // The name is the last path segment, e.g. Level1.
            level.name = Path.GetFileName(path);
            // Whether patterns is null decides the kind of level. The list for the other kind is
            // left empty, not null.
            level.HasFixedComposition = patterns != null;
            level.FixedComposition = patterns == null ? new List<Pattern>() : content.Select(p => patterns[p]).ToList();
            // Enum.Parse throws ArgumentException for a name that is not a Difficulty member.
            level.DifficultyComposition = patterns != null ? new List<Difficulty>() : content.Select(Enum.Parse<Difficulty>).ToList();
            Host.RegisterAsset(path, level);
        }

        /// <summary>
        /// A rider on root (a prefab asset or an inactive scene root): body, controllers, stickman with
        /// animator, head, board, ragdoll, camera points, crown slot, effects and name label. Riders keep
        /// their height (y frozen): the engine stand-in has no collision response to hold them on the snow.
        /// </summary>
        public static GameObject Rider(GameObject root, bool isBot, Color color, float minimumSpeed = 20)
        {
            // Bots stay Untagged, so only a player rider carries the Player tag.
            root.tag = isBot ? "Untagged" : "Player";
            root.layer = PlayerLayer;
            var body = root.AddComponent<Rigidbody>();
            body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            var capsule = root.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0, 1, 0);
            root.AddComponent<Snowboarder>();
            // Only the player gets SnowBoardController. Every rider gets an IAController, which is
            // configured at the end.
            if (!isBot) root.AddComponent<SnowBoardController>();
            root.AddComponent<IAController>();
            root.AddComponent<SnowboarderRotor>();

            // Rotor holds the stickman and is passed to SnowboarderRotor as its rotor field.
            var rotor = Make.Node("Rotor", root);
            var stickman = Make.Node("Stickman", rotor, typeof(Stickman), typeof(Animator));
            // Each rider gets its own Material tinted with the palette colour.
            Make.Node("Body", stickman, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().material = new Material { color = color };
            Make.Node("HeadMesh", stickman, new Vector3(0, 1.7f, 0), typeof(MeshRenderer));
            var head = Make.Node("Head", stickman, new Vector3(0, 1.7f, 0), typeof(Head));
            Make.Collider<SphereCollider>(head, Vector3.zero, Vector3.one * 0.6f, trigger: true);
            // killedBy is the mask 1 << 0. HeadFx is built inactive.
            Make.Set<Head>(head, "killedBy", 1 << 0, "failFx", Make.Fx("HeadFx", head, false));
            Make.Node("CrownSlot", stickman, new Vector3(0, 2.1f, 0), typeof(CrownSlot));
            Make.Node("Trail", stickman, typeof(TrailRenderer));
            var spray = Make.Fx("SnowSpray", stickman);
            var landingFx = Make.Fx("TrickLanding", stickman, false);
            // trailParticles holds only SnowSpray. The grab and landing effects are built
            // inactive.
            Make.Set(stickman.GetComponent<Stickman>(), "xSmoothTime", 0.1f, "xMaxSpeed", 10f, "zSmoothTime", 0.1f, "zMaxSpeed", 10f,
                "maxCollisionForce", 20f, "minCollisionForce", 5f, "trailParticles", new[] { spray },
                "trickPoses", new[] { new AnimationClip { name = "Grab" }, new AnimationClip { name = "Tail" } },
                "trickGrabbingFx", Make.Fx("TrickGrabbing", stickman, false), "trickGrabbedFx", Make.Fx("TrickGrabbed", stickman, false),
                "trickLandingFx", landingFx);

            var board = Make.Node("Board", root, typeof(Rigidbody));
            // The board's own Rigidbody is kinematic, and Snowboarder receives the board through
            // its board field.
            board.GetComponent<Rigidbody>().isKinematic = true;
            Make.Collider<BoxCollider>(board, Vector3.zero, new Vector3(0.4f, 0.1f, 1.6f));
            var ragdoll = Make.Node("Ragdoll", root);
            var pelvis = Make.Node("Pelvis", ragdoll, new Vector3(0, 1, 0), typeof(Rigidbody));
            Make.Collider<BoxCollider>(pelvis, Vector3.zero, new Vector3(0.5f, 0.5f, 0.3f));
            // The camera target is 3 units ahead at height 1. The anchor below is 8 units behind
            // at height 4.
            Make.Node("CameraTarget", root, new Vector3(0, 1, 3), typeof(CameraTarget));
            Make.Node("CameraAnchor", root, new Vector3(0, 4, -8), typeof(CameraAnchor));
            // The GameObject is kept rather than the ParticleSystem, because fxTrailBoost is set
            // to the object.
            var boostTrail = Make.Fx("BoostTrail", root, false).gameObject;
            Make.Fx("SpeedUpgradeFx", root, false);
            Make.Set(Make.Node("AirTrail", root, typeof(FX.AirTrail)).GetComponent<FX.AirTrail>(), "target", board.transform);

            var money = Make.Node("MoneyFx", root, typeof(MoneyCollectionFx));
            var coinWon = Make.Node("CoinWon", money, new Vector3(0, 3, 0), typeof(Animator));
            Make.Label("CoinWonText", coinWon);
            // The coin burst starts hidden. coinWonAnimator is the CoinWon object that carries the
            // Animator.
            Make.Set<MoneyCollectionFx>(money, "fx", Make.Fx("CoinBurst", money, false), "coinWonAnimator", coinWon, "minimumDelay", 0.5f);

            // The name label floats 3 units above the rider, with maxDisplayDistance 80.
            var label = Make.Node("NameLabel", root, new Vector3(0, 3, 0), typeof(Canvas), typeof(PlayerNameLabel));
            Make.Set<PlayerNameLabel>(label, "maxDisplayDistance", 80f);
            Make.Label("Name", label);
            Make.Set<Flag>(Make.Ui("Flag", label, typeof(Image), typeof(Flag)), "allFlags", new[] { Make.Picture("FlagA"), Make.Picture("FlagB") });

            // Bots top out at speed 24 against the player's 25. minimumSpeed defaults to 20.
            Make.Set(root.GetComponent<Snowboarder>(), "IsBot", isBot, "aerialSmoothing", 0.3f, "deathEjectionForce", 10,
                "ForwardMinimumSpeed", minimumSpeed, "ForwardMaximumSpeed", isBot ? 24f : 25f, "TurningForce", 25f,
                "boosterSpeedBoost", 10f, "malusSpeedBoost", 8f, "BoosterDuration", 2f, "malusDuration", 1.5f, "boosterFxDuration", 1.5f,
                "minDistanceFromGround", 1.5f, "ragdollRoot", ragdoll, "board", board, "frontSnow", Make.Fx("FrontSnow", root),
                "impactFxPrefab", ImpactFx, "fxTrailBoost", boostTrail);
            // avoidanceMask is 512, the obstacle layer, and attractionMask is 2048, the booster
            // layer.
            Make.Set(root.GetComponent<IAController>(), "distance", 30f, "fovAngle", 20f, "upAngle", 5f, "inputSmoothing", 0.3f,
                "avoidanceForce", 1f, "sphereSize", 2f, "avoidanceMask", 1 << ObstacleLayer, "attractionMask", 1 << BoosterLayer);
            // layersForRotation is 1024, the jump layer used by pattern ramps.
            Make.Set(root.GetComponent<SnowboarderRotor>(), "rotationSpeed", 540f, "smoothTime", 0.2f,
                "layersForRotation", 1 << JumpLayer, "rotor", rotor.transform);
            return root;
        }

        /// <summary>Prefabs referenced by the scenes' fields.</summary>
        static void Prefabs()
        {
            var button = Host.NewAsset("SkinButton");
            button.AddComponent<RectTransform>();
            button.AddComponent<Animator>();
            button.AddComponent<Button>();
            button.AddComponent<Text>();
            // The static field keeps the SkinButton component, and its icon is an Image child.
            SkinButton = Make.Set(button.AddComponent<SkinButton>(), "icon", Make.Ui("Icon", button, typeof(Image)));

            var popup = Host.NewAsset("GDPRPopup");
            popup.AddComponent<RectTransform>();
            Make.Label("ConsentText", popup, "We use your data to show you ads that matter. Do you agree?");
            // The popup's four buttons each carry a label child. The Animator is added last,
            // inside the same call that stores it.
            GdprPopup = Make.Set(popup.AddComponent<GDPRPopup>(), "AcceptButton", Make.Button("AcceptButton", popup, "Accept"),
                "RejectButton", Make.Button("RejectButton", popup, "Reject"), "CloseButton", Make.Button("CloseButton", popup, "X"),
                "PrivacyButton", Make.Button("PrivacyPolicyButton", popup, "Privacy policy"), "Animator", popup.AddComponent<Animator>());

            // The loading screen is only a RectTransform and a label.
            LoadingScreen = Host.NewAsset("LoadingScreen");
            LoadingScreen.AddComponent<RectTransform>();
            Make.Label("LoadingText", LoadingScreen, "Loading...");

            Chest = Host.NewAsset("Chest");
            Chest.AddComponent<RectTransform>();
            // The component is created first so its methods can be bound as the button listeners
            // below.
            var chest = Chest.AddComponent<CustomChestComponent>();
            Make.Label("ChestName", Chest, "Chest");
            // Open calls ActivateChest and Speed up calls AccelerateChest on the same component.
            Make.Button("ActivateButton", Chest, "Open", chest.ActivateChest);
            Make.Button("AccelerateButton", Chest, "Speed up", chest.AccelerateChest);
        }
    }
}
