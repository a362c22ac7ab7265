/*
 * Calls the SDK's services once against the local cloud and a fresh device, and reports each step
 * as text. The shop classes subclass the SDK's generic shop, cell and skin types with empty hooks
 * or fixed answers. DifficultyPicker turns the difficulty a score law picks into a named pattern.
 * Run clears the device folder, then runs five jobs in order; each builds its text through Result,
 * which reads a promise that has already settled, and Try, which turns any failure into a
 * "rejected" line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AlreNor.Libs.JSON;
using AlreNor.Services.GameTools.OfflineShop;
using AlreNor.Services.GameTools.PatternSpawner;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;
using Cloud;
using RSG;
using Shell.Template.Chests.UserChests;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>The offline shop of skins as the game would subclass it (cells and skins of one type).</summary>
    public class SkinShop : ShopManager<SkinCell, RiderSkin>
    {
    }

    /// <summary>
    /// A skin shop cell whose SDK click and loading hooks do nothing.
    /// </summary>
    public class SkinCell : PlayerCell<SkinCell, RiderSkin>
    {
        // A dictionary is not serialized: the cell makes its status table (no status objects) when it wakes.
        void Awake() => StatusesAccordingToMode = Enum.GetValues<Mode>().ToDictionary(m => m, m => new ObjAndTextRefs());

        public override void OnSelectedClicked() { }
        public override void OnSelected(Skin<SkinCell, RiderSkin> s, string error) { }
        public override void OnLockedClicked(Skin<SkinCell, RiderSkin> s) { }
        public override void UpdateRewardedLoadingUI(bool loading) { }
    }

    /// <summary>
    /// Every rider skin reports the Basic type and page 0, matching the single holder keyed on
    /// SkinType.Basic in AchievementsAndShop; OnActivate just runs the callback when one is given.
    /// </summary>
    public class RiderSkin : Skin<SkinCell, RiderSkin>
    {
        public override void OnActivate(Action a = null) => a?.Invoke();
        public override SkinType GetType() => SkinType.Basic;
        public override int GetPageIndex() => 0;
    }

    /// <summary>
    /// An empty skin asset type, so one can be created per product id with
    /// ScriptableObject.CreateInstance.
    /// </summary>
    public class SkinAsset : PlayerSkinScriptable
    {
    }

    /// <summary>Hands back a pattern named after the difficulty the law chose.</summary>
    public class DifficultyPicker : IPatternPicker
    {
        /// <summary>
        /// Reads the difficulty from the parameters, which throws if the key is absent, and
        /// resolves at once with a new object named after it: difficulty 2 gives Pattern2.
        /// </summary>
        public IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters) =>
            Promise<PatternController>.Resolved(new GameObject("Pattern" + parameters[PatternSpawnerManager.DIFFICULTY_KEY]).AddComponent<PatternController>());
    }

    /// <summary>The sdk mode: the SDK's calls made once against the cloud stand-in on a fresh device, printing what comes back.</summary>
    public static class Sdk
    {
        /// <summary>
        /// Deletes the device folder with its contents before Host.Reset, so no earlier run's files
        /// remain. The five jobs then share that device and the cloud started here, in this order,
        /// and the cloud is stopped at the end.
        /// </summary>
        public static void Run()
        {
            Game.StartCloud();
            string device = Path.Combine(Path.GetTempPath(), "snowboard-sdk");
            if (Directory.Exists(device)) Directory.Delete(device, true);
            Host.Reset(device);
            foreach (var job in new Func<string>[] { OfflineChests, OnlineChests, DailyRewards, AchievementsAndShop, ScoreLaws })
                Console.Write(job());
            CloudServer.Stop();
        }

        /// <summary>The value the promise resolved with (the SDK's promises settle at once here); throws its rejection.</summary>
        public static T Result<T>(IPromise<T> promise)
        {
            // Then and Catch only record what they receive; the checks below rely on the promise
            // having settled during these calls.
            T value = default;
            Exception error = null;
            bool settled = false;
            // A rejection with no exception is replaced, so it still counts as an error.
            promise.Then(v => { value = v; settled = true; }).Catch(e => { error = e ?? new Exception("rejected"); settled = true; });
            // An error is thrown first. A value is returned only if a callback ran; otherwise the
            // promise is reported as still pending.
            if (error != null) throw error;
            return settled ? value : throw new InvalidOperationException("Promise still pending");
        }

        /// <summary>
        /// Runs the call and describes its value. An exception from the call, from a rejection
        /// through Result, or from describe itself becomes "rejected (message)".
        /// </summary>
        static string Try<T>(Func<IPromise<T>> call, Func<T, string> describe)
        {
            try
            {
                return describe(Result(call()));
            }
            catch (Exception e)
            {
                return "rejected (" + e.Message + ")";
            }
        }

        /// <summary>
        /// Lists every product in all given chests as id xQuantity, adding owned when the product
        /// is owned: a product P with quantity 3 gives "P x3 owned".
        /// </summary>
        static string Names(IEnumerable<OpenChest> chests) =>
            string.Join(", ", chests.SelectMany(c => c.Content).Select(p => p.Product.ProductId + " x" + p.Quantity + (p.Product.IsOwned ? " owned" : "")));

        /// <summary>
        /// Reads coins and premium at each call, so each line shows the balance at that point.
        /// </summary>
        static string Wallet() => "wallet " + MoneyController.GetWallet().Get(CURRENCY.COINS) + " coins, " + MoneyController.GetWallet().Get(CURRENCY.PREMIUM) + " premium";

        /// <summary>Chests kept on the device: slots, the loot box's chests and their buttons, timer, premium and coins.</summary>
        public static string OfflineChests()
        {
            var o = new StringBuilder("== offline chests\n");
            // Asks for five wood chests at once; the count read back shows how many the free slots
            // took.
            ChestProduct wood = Result(ChestControllerOffline.GetChest("chest_wood"));
            ChestControllerOffline.UnlockClosed(wood, 5);
            o.AppendLine($"5 {wood.Name}s asked, {ChestControllerOffline.GetMine().UserChests.Count} kept (free slots)");

            // The loot box scene spawns a chest per owned chest; the first one's buttons activate it and speed it up.
            Assets.Register();
            // Assets are registered before the scene uses Assets.Chest, and Host.Step runs before
            // the lookup so the spawned chest components exist.
            OtherScenes.LootBox();
            Host.Step();
            var chests = Object.FindObjectOfType<CustomChestsContainerComponent>().ChestsContainer.GetComponentsInChildren<CustomChestComponent>();
            o.AppendLine($"loot box shows {chests.Length} chests");
            // Reads the first two chest components, so at least two chests must have been kept;
            // their user chests are used for the direct calls below.
            UserChest first = chests[0]._userChest, second = chests[1]._userChest;
            // The first chest is claimed right after its activate click, then again after two
            // speed-up clicks, so the two lines compare those stages.
            Host.Click(chests[0].transform.Find("ActivateButton").GetComponent<Button>());
            o.AppendLine("claim at once: " + Try(() => ChestControllerOffline.ClaimOne(first), Names));
            Host.Click(chests[0].transform.Find("AccelerateButton").GetComponent<Button>());
            Host.Click(chests[0].transform.Find("AccelerateButton").GetComponent<Button>());
            o.AppendLine("claim after two speed-ups: " + Try(() => ChestControllerOffline.ClaimOne(first), Names));

            // The second chest is opened with premium before and after buying gems_small; then a
            // wood chest is bought with coins after coins_large.
            o.AppendLine("open with premium: " + Try(() => ChestControllerOffline.OpenWithCurrency(second), Names));
            Result(ShopController.UnlockShopProduct("premium", "gems_small"));
            o.AppendLine("open with premium after buying gems: " + Try(() => ChestControllerOffline.OpenWithCurrency(second), Names));
            Result(ShopController.UnlockShopProduct("coins", "coins_large"));
            o.AppendLine("buy one for coins: " + Try(() => ChestControllerOffline.Buy(wood, CURRENCY.COINS), Names));
            o.AppendLine($"{ChestControllerOffline.GetMine().UserChests.Count} chest left, {Wallet()}");
            return o.ToString();
        }

        /// <summary>Chests kept by the cloud: each call reaches its route and its answer is cached.</summary>
        public static string OnlineChests()
        {
            // Formats a list as its count and ids, marking activated ones: two chests A and B with
            // A activated print as "2 [A active, B]".
            var o = new StringBuilder("== online chests\n");
            string Ids(List<UserChest> list) => list.Count + " [" + string.Join(", ", list.Select(c => c.ProductId + (c.IsActivated ? " active" : ""))) + "]";
            o.AppendLine("free chest: " + Try(ChestControllerOnline.ClaimFreeOne, c => c.ProductId));
            ChestProduct silver = Result(ChestControllerOnline.GetChest("chest_silver"));
            o.AppendLine("buy a silver chest: " + Try(() => ChestControllerOnline.Buy(silver, CURRENCY.COINS, 1), Ids));
            // mine is fetched once and reused; the last line fetches the list again to show its
            // final state.
            List<UserChest> mine = Result(ChestControllerOnline.GetMine());
            o.AppendLine("mine: " + Ids(mine));
            // The first chest is activated and claimed at once, then sped up twice and claimed;
            // mine[1] is then opened, so the list needs two chests.
            o.AppendLine("activate the first: " + Try(() => ChestControllerOnline.ActivateOne(mine[0]), Ids));
            o.AppendLine("claim it at once: " + Try(() => ChestControllerOnline.ClaimOne(mine[0]), c => c.ProductId));
            for (int i = 0; i < 2; i++)
            {
                // A new rewarded-video token is made for each speed-up.
                string token = new ActionToken(ACTION_ID.DISPLAY_REWARDED.ToString(), null).action_token;
                o.AppendLine("speed it up after a video: " + Try(() => ChestControllerOnline.AccelerateOne(mine[0], token), Ids));
            }
            // Lists each given product as category/id xQuantity.
            string Given(UserChest c) => string.Join(", ", c.Products.Select(p => p.CategoryId + "/" + p.ProductId + " x" + p.Quantity));
            o.AppendLine("claim it: " + Try(() => ChestControllerOnline.ClaimOne(mine[0]), Given));
            o.AppendLine("open the silver one: " + Try(() => ChestControllerOnline.OpenOne(mine[1]), Given));
            o.AppendLine("mine: " + Ids(Result(ChestControllerOnline.GetMine())));
            return o.ToString();
        }

        /// <summary>Time passes for the daily rewards: the profile's dates move back that many days.</summary>
        public static void DaysPass(int days)
        {
            // Loads the profile, moves the last check-in and the streak start back by the same
            // number of days so the gap between them is kept, and saves it.
            SelfUser user = Result(Account.GetProfile(true));
            user.SetLastCheckIn(user.LastCheckin.AddDays(-days));
            user.SetDailyRewardStrikeStart(user.DailyRewardStrikeStart.AddDays(-days));
            user.Save();
        }

        /// <summary>Check-in day after day, claims, a missed day restored, a reset, a new series, and the admin's prices.</summary>
        public static string DailyRewards()
        {
            var o = new StringBuilder("== daily rewards\n");
            // Reads the rewards again at each call, so every line shows each day's current state,
            // separated by spaces.
            string States() => string.Join(" ", Result(DailyRewardController.Get()).Select(d => d.State));
            o.AppendLine("day 1: " + States());
            o.AppendLine("claim: " + Try(() => DailyRewardController.Claim(Result(DailyRewardController.Get())[0]), p => p.ProductId) + ", " + Wallet());
            DaysPass(1);
            o.AppendLine("day 2: " + States());
            o.AppendLine("claim all: " + Try(() => DailyRewardController.ClaimAll(), l => string.Join(", ", l.Select(p => p.ProductId))));
            // Two days pass after day 2, leaving a missed day. Restoring is tried with IAP, then
            // with premium after buying gems_small.
            DaysPass(2);
            o.AppendLine("two days later: " + States());
            o.AppendLine("restore with IAP: " + Try(() => DailyRewardController.Restore(CURRENCY.IAP), _ => "done"));
            Result(ShopController.UnlockShopProduct("premium", "gems_small"));
            o.AppendLine("restore with premium: " + Try(() => DailyRewardController.Restore(CURRENCY.PREMIUM), _ => "done") + ", " + Wallet());
            o.AppendLine("now: " + States());
            DaysPass(3);
            // Three more days pass before Reset; the describe step reads the states after the
            // reset.
            o.AppendLine("three days later: " + States() + ", reset: " + Try(DailyRewardController.Reset, _ => States()));
            // Six rounds of claiming everything and then passing one day, for days 2 to 7 of the
            // new series.
            for (int day = 2; day <= 7; day++)
            {
                Result(DailyRewardController.ClaimAll());
                DaysPass(1);
            }
            o.AppendLine("day 7: " + States() + ", claim all: " + Try(() => DailyRewardController.ClaimAll(), l => string.Join(", ", l.Select(p => p.ProductId))));
            DaysPass(1);
            o.AppendLine("the day after: " + States());
            // Reads the restore prices, then an admin update for the daily_reward module sets
            // premium 3 and coins 800, and the new prices are read back from its result.
            o.AppendLine("restore prices: " + Try(() => DailyRewardAdmin.Get(), c => c.GetRestorePrice(CURRENCY.PREMIUM).Price + " premium"));
            var update = new JSONObject { { "module", "daily_reward" }, { "config", new JSONObject { { "restore_prices", new JSONObject { { "premium", 3 }, { "coins", 800 } } } } } };
            o.AppendLine("admin update: " + Try(() => DailyRewardAdmin.Update(update), c => c.GetRestorePrice(CURRENCY.PREMIUM).Price + " premium, " + c.GetRestorePrice(CURRENCY.COINS).Price + " coins"));
            return o.ToString();
        }

        /// <summary>The achievement manager, and the offline skin shop filled from the cloud's "skin" category.</summary>
        public static string AchievementsAndShop()
        {
            var o = new StringBuilder("== achievements and offline shop\n");
            // A new manager on its own object, initialised before its readiness is checked.
            var achievements = new GameObject("AchievementManager").AddComponent<AchievementManager>();
            achievements.Init();
            o.AppendLine("ready: " + achievements.isReady());
            // The same levels value 5 is sent twice; the second line only counts the products
            // returned.
            o.AppendLine("5 races: " + Try(() => achievements.SendAchievement("levels", 5), l => string.Join(", ", l.Select(p => p.ProductId))));
            o.AppendLine("5 races again: " + Try(() => achievements.SendAchievement("levels", 5), l => l.Count + " products"));
            o.AppendLine("levels value: " + Result(achievements.GetAchievementUserValue("levels")));

            // The shop as a designer sets it up: a cell prefab, a holder for basic skins, one asset per skin.
            var cell = Host.NewAsset("SkinCell").AddComponent<SkinCell>();
            // The prefab cell gets an empty image list before the shop uses it.
            cell.playerImg = new List<Image>();
            var holder = new GameObject("SkinCells");
            var go = new GameObject("SkinShop");
            // The shop object stays inactive while its fields are set, so it wakes with the
            // category, default skin, cell prefab, basic-type holder and one asset per cloud skin
            // id.
            go.SetActive(false);
            var shop = Make.Set(go.AddComponent<SkinShop>(), "CategoryName", "skin", "DefaultSkinName", "default", "playerCellPrefab", cell,
                "playerCellHolder", new Dictionary<SkinType, Transform> { [SkinType.Basic] = holder.transform },
                "SkinScriptables", Result(ShopController.GetCategory("skin")).Products.Keys.Select(id =>
                {
                    var asset = ScriptableObject.CreateInstance<SkinAsset>();
                    asset.name = id;
                    return asset;
                }).ToList());
            go.SetActive(true);
            // Init gets FillShop as its callback, and Host.Step runs before the cells under the
            // holder are counted.
            shop.Init(shop.FillShop);
            Host.Step();
            // Prints the holder's child count, the owned skin names and the selected skin's name,
            // which is empty when none is selected.
            string Shop() => $"{holder.transform.childCount} cells, owned {string.Join(" ", shop.skins.Where(s => s.product.IsOwned).Select(s => s.name))}, selected {shop.selected?.name}";
            o.AppendLine("shop: " + Shop());
            // Selects the blue skin's cell, then reads the cloud's activated skin to compare with
            // the shop's selection.
            shop.GetSkinWithId("blue").cell.Select();
            o.AppendLine("blue cell clicked: " + Shop() + ", activated " + Result(ShopController.GetCategoryActivated("skin")).ProductId);
            return o.ToString();
        }

        /// <summary>A score law as a designer fills it in: per level its max score and (difficulty, weight) pairs; a debug score when given.</summary>
        public static ScoreLaw NewScoreLaw(float? debugScore, params (float maxValue, (int difficulty, int weight)[] weights)[] levels)
        {
            // Creates a serialized helper type by name from ScoreLaw's assembly and namespace,
            // allowing a non-public constructor, then sets its fields by name.
            object Serialized(string type, params object[] pairs) =>
                Make.Set(Activator.CreateInstance(typeof(ScoreLaw).Assembly.GetType(typeof(ScoreLaw).Namespace + "." + type), true), pairs);
            // DebugProbability is active only when a debug score is given, with score 0 otherwise.
            // Each level becomes a ProbabilitiesDefinition holding its MaxValue and one
            // ProbabiltyDefinition per pair.
            return Make.Set(new ScoreLaw(), "DebugProbability", Serialized("DebugProbability", "IsActive", debugScore != null, "DebugScore", debugScore ?? 0f),
                "DifficultyLevels", levels.Select(l => Serialized("ProbabilitiesDefinition", "MaxValue", l.maxValue,
                    "Probabilities", l.weights.Select(w => Serialized("ProbabiltyDefinition", "Difficulty", w.difficulty, "Weight", w.weight)))));
        }

        /// <summary>Difficulty 1 under 100 points, 2 or 3 (3 to 1) under 500; then the same law with a debug score of 50.</summary>
        public static string ScoreLaws()
        {
            var o = new StringBuilder("== score law\n");
            var levels = new[] { (100f, new[] { (1, 1) }), (500f, new[] { (2, 3), (3, 1) }) };
            var law = NewScoreLaw(null, levels);
            var picker = new DifficultyPicker();
            // The score goes in under SCORE_KEY, and the picked pattern's name carries the
            // difficulty, e.g. Pattern1.
            string Pick(ScoreLaw l, float score) => Try(() => l.GetRandomPattern(picker, new Dictionary<string, object> { [PatternSpawnerManager.SCORE_KEY] = score }), p => p.name);
            o.AppendLine("score 40: " + Pick(law, 40));
            // Eight draws at 300 show how picks fall between the two weighted difficulties.
            o.AppendLine("score 300, 8 times: " + string.Join(" ", Enumerable.Range(0, 8).Select(_ => Pick(law, 300))));
            // No score key at all; whatever comes back, or the message of whatever is thrown, is
            // printed.
            o.AppendLine("no score: " + Try(() => law.GetRandomPattern(picker, new Dictionary<string, object>()), p => p.name));
            // The same levels with a debug score of 50, asked at 300.
            o.AppendLine("debug score 50, score 300: " + Pick(NewScoreLaw(50f, levels), 300));
            return o.ToString();
        }
    }
}
