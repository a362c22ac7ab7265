/*
 * Runs the example's SDK scenarios and the SDK's controllers against a local cloud server, on a
 * fresh device for each test. The checks cover chests, daily rewards, achievements, the shop, the
 * wallet, the data loader's cache and score laws. Restarts reuse a data path through
 * Play.StartSdk. Result resolves a promise, and Rejection expects one to fail and returns its
 * error so the message or status can be checked. Time moves through DaysPass and chest
 * accelerations instead of real waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.GameTools.OfflineShop;
using AlreNor.Services.GameTools.PatternSpawner;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.DailyRewards;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using Cloud;
using Example;
using RSG;
using Xunit;
using static Example.Sdk;
using STATE = AlreNor.Services.MetaGame.DailyRewards.Model.DailyRewardProduct.STATE;

namespace Tests
{
    /// <summary>Issue 4: the SDK's jobs as the example's sdk mode makes them, then the rules they rest on; a fresh device each.</summary>
    public class CloudTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each constructor call gives that test a
        /// fresh device.
        /// </summary>
        public CloudTests() => Play.StartSdk();

        /// <summary>
        /// Fails the test if the promise resolves; otherwise it returns the exception Result threw.
        /// </summary>
        static Exception Rejection<T>(IPromise<T> promise) => Assert.ThrowsAny<Exception>(() => Result(promise));

        static int Balance(CURRENCY currency) => MoneyController.GetWallet().Get(currency);

        static ChestProduct Wood() => Result(ChestControllerOffline.GetChest("chest_wood")); // 15 min to open, 5 min a premium

        /// <summary>What the opened chests gave in that currency's category.</summary>
        static int Gained(List<OpenChest> opened, string category) =>
            opened.SelectMany(c => c.Content).Where(p => p.Product.CategoryId == category).Sum(p => p.Product.ToJSON()["value"].AsInt * p.Quantity);

        /// <summary>
        /// The day states of the current series, in order.
        /// </summary>
        static STATE[] States() => Result(DailyRewardController.Get()).Select(d => d.State).ToArray();

        /// <summary>
        /// Pads the given first days with UNAVAILABLE up to seven. For example, Week(CLAIMABLE) is
        /// CLAIMABLE followed by six UNAVAILABLE.
        /// </summary>
        static STATE[] Week(params STATE[] first) => first.Concat(Enumerable.Repeat(STATE.UNAVAILABLE, 7 - first.Length)).ToArray();

        [Fact]
        public void OfflineChestsFillTheFreeSlotsAndOpenByTimerPremiumAndCoins()
        {
            // Of the 5 wooden chests asked for, only 4 fit in the free slots.
            string text = OfflineChests();
            Assert.Contains("5 Wooden chests asked, 4 kept", text);
            Assert.Contains("loot box shows 4 chests", text);
            foreach (string step in new[] { "claim after two speed-ups", "open with premium after buying gems", "buy one for coins" })
                Assert.Matches(step + @": \w+ x\d owned, \w+ x\d owned\r?\n", text);
            Assert.Equal(2, ChestControllerOffline.GetMine().UserChests.Count);
        }

        [Fact]
        public void OnlineChestsReachTheirRoutesAndTheAnswerIsCached()
        {
            // After the scenario, the last answer for the owned chests is an empty list.
            string text = OnlineChests();
            Assert.Contains("free chest: chest_wood", text);
            Assert.Contains("activate the first: 2 [chest_wood active, chest_silver]", text);
            Assert.Matches(@"claim it: \w+/\w+ x\d, coins/\w+ x\d\r?\n", text);
            Assert.Matches(@"open the silver one: \w+/\w+ x\d, \w+/\w+ x\d\r?\n", text);
            Assert.Contains("mine: 0 []", text);
            // With the server stopped, GetMine still returns that empty list, so the answer comes
            // from the cache.
            CloudServer.Stop();
            Assert.Empty(Result(ChestControllerOnline.GetMine()));
        }

        [Fact]
        public void DailyRewardsGoDayByDayWithClaimsRestoreResetAndANewSeries()
        {
            // The scenario prints one line per step, and each expected line pins the day states or
            // the reward after that step.
            string text = DailyRewards();
            foreach (string line in new[]
                     {
                         "day 1: CLAIMABLE UNAVAILABLE", "claim: coins_small, wallet 100 coins", "day 2: CLAIMED CLAIMABLE UNAVAILABLE",
                         "claim all: coins_small", "restore with premium: done", "now: CLAIMED CLAIMED CLAIMABLE UNAVAILABLE",
                         "reset: CLAIMABLE UNAVAILABLE", "day 7: CLAIMED CLAIMED CLAIMED CLAIMED CLAIMED CLAIMED CLAIMABLE, claim all: green",
                         "the day after: CLAIMABLE UNAVAILABLE", "restore prices: 5 premium", "admin update: 3 premium, 800 coins"
                     })
                Assert.Contains(line, text);
        }

        [Fact]
        public void AchievementsUnlockSkinsThatTheOfflineShopShowsAndSelects()
        {
            string text = AchievementsAndShop();
            Assert.Contains("ready: True", text);
            Assert.Contains("5 races: blue", text);
            Assert.Contains("levels value: 5", text);
            Assert.Contains("shop: 6 cells, owned default blue, selected default", text);
            Assert.Contains("blue cell clicked: 6 cells, owned default blue, selected blue, activated blue", text);

            var shop = UnityEngine.Object.FindObjectOfType<SkinShop>();
            // Setting levels to 30 and watching three rewarded videos for neon move the two skins'
            // threshold values to 30 and 3. Three videos are enough to own neon.
            Result(UnityEngine.Object.FindObjectOfType<AchievementManager>().SendAchievement("levels", 30));
            for (int video = 0; video < 3; video++)
                Result(shop.GetSkinWithId("neon").MarkRewardedWatched());
            Assert.Equal((30, 3), (shop.GetSkinWithId("gold").GetThresholdUserValue(), shop.GetSkinWithId("neon").GetThresholdUserValue()));
            Assert.True(shop.GetSkinWithId("neon").product.IsOwned);

            // A skin without its asset is refused; a tap while no skin is selected yet is handled.
            shop.SkinScriptables.RemoveAll(asset => asset.name == "gold");
            var gold = new RiderSkin();
            gold.Instantiate(shop.GetSkinWithId("gold").product);
            Assert.Contains("Scriptable not ready", Rejection(gold.Select()).Message);
            // Clearing the shop's selected field checks that a cell tap with nothing selected
            // still selects neon.
            UnityEngine.Host.Set(shop, "selected", null);
            shop.GetSkinWithId("neon").cell.Select();
            Assert.Equal("neon", shop.selected.name);
        }

        [Fact]
        public void OfflineChestsKeepTheirStateAcrossARestartOfTheApp()
        {
            string device = UnityEngine.Application.persistentDataPath;
            // Two wooden chests are unlocked closed, and the same data path is reused for every
            // restart.
            ChestControllerOffline.UnlockClosed(Wood(), 2);
            Play.StartSdk(device);
            ChestControllerOffline.ActivateOne(ChestControllerOffline.GetMine().UserChests[0]);
            // Activation survives the restart. Two speed-ups end the timer so the chest can be
            // claimed.
            Play.StartSdk(device);
            UserChest chest = ChestControllerOffline.GetMine().UserChests[0];
            Assert.True(chest.IsActivated);
            Result(ChestControllerOffline.AccelerateOne(chest));
            Result(ChestControllerOffline.AccelerateOne(chest));
            Result(ChestControllerOffline.ClaimOne(chest));
            Assert.Single(ChestControllerOffline.GetMine().UserChests);
            // The second chest, never activated, is still closed after another restart.
            Play.StartSdk(device);
            Assert.False(Assert.Single(ChestControllerOffline.GetMine().UserChests).IsActivated);
        }

        [Fact]
        public void AScoreLawPicksADifficultyByScoreAndHandsItToThePicker()
        {
            // At score 300, eight draws give only Pattern2 or Pattern3. With a debug score of 50
            // set, a score of 300 gives Pattern1, the same pattern as score 40.
            string text = ScoreLaws();
            Assert.Contains("score 40: Pattern1", text);
            Assert.Matches(@"score 300, 8 times: (Pattern[23] ?){8}\r?\n", text);
            Assert.Contains("no score: rejected", text);
            Assert.Contains("debug score 50, score 300: Pattern1", text);
        }

        [Fact]
        public void AChestIsClaimedOnlyOnceActivatedAndItsTimerOver()
        {
            // Claiming and accelerating both require activation first.
            UserChest chest = ChestControllerOffline.UnlockClosed(Wood()).UserChests[0];
            Assert.Contains("not activated", Rejection(ChestControllerOffline.ClaimOne(chest)).Message);
            Assert.Contains("not activated", Rejection(ChestControllerOffline.AccelerateOne(chest)).Message);
            ChestControllerOffline.ActivateOne(chest);
            // One speed-up leaves time on the timer; the second speed-up ends it.
            Result(ChestControllerOffline.AccelerateOne(chest));
            Assert.Contains("time not over", Rejection(ChestControllerOffline.ClaimOne(chest)).Message);
            Assert.True(Assert.Single(ChestControllerOffline.GetMine().UserChests).IsActivated);
            Result(ChestControllerOffline.AccelerateOne(chest));
            // The claim yields one opened chest holding two items, and the chest leaves the owned
            // list.
            Assert.Equal(2, Assert.Single(Result(ChestControllerOffline.ClaimOne(chest))).Content.Count);
            Assert.Empty(ChestControllerOffline.GetMine().UserChests);
        }

        [Fact]
        public void OpeningWithPremiumCostsTheTimeLeftAndIsRefusedWhenShort()
        {
            List<UserChest> chests = ChestControllerOffline.UnlockClosed(Wood(), 2).UserChests.ToList();
            // With no premium the open is refused and both chests stay.
            Assert.Contains("Not enough PREMIUM", Rejection(ChestControllerOffline.OpenWithCurrency(chests[0])).Message);
            Assert.Equal(2, ChestControllerOffline.GetMine().UserChests.Count);

            // gems_small gives 5 premium.
            Result(ShopController.UnlockShopProduct("premium", "gems_small"));
            Assert.Equal(5, Balance(CURRENCY.PREMIUM));
            ChestControllerOffline.ActivateOne(chests[0]);
            Result(ChestControllerOffline.AccelerateOne(chests[0]));
            List<OpenChest> opened = Result(ChestControllerOffline.OpenWithCurrency(chests[0]));
            // The activated chest with one speed-up costs 1 premium. Premium found inside the
            // chest is added back through Gained.
            Assert.Equal(5 - 1 + Gained(opened, "premium"), Balance(CURRENCY.PREMIUM));

            int before = Balance(CURRENCY.PREMIUM);
            opened = Result(ChestControllerOffline.OpenWithCurrency(chests[1]));
            // An untouched wooden chest costs 3: 15 minutes left at 5 minutes per premium.
            Assert.Equal(before - 3 + Gained(opened, "premium"), Balance(CURRENCY.PREMIUM));
            Assert.Empty(ChestControllerOffline.GetMine().UserChests);
        }

        [Fact]
        public void PayRejectsWhenTheBalanceIsShortAndABuyThenOpensNothing()
        {
            // A fresh wallet is empty, so paying 1 coin rejects with an AlreNorError.
            Assert.IsType<AlreNorError>(Rejection(MoneyController.Pay(CURRENCY.COINS, 1)));
            Result(ShopController.UnlockShopProduct("coins", "coins_small", 2));
            Assert.Equal(200, Balance(CURRENCY.COINS));
            // 200 coins are short for one wooden chest. The refused buy leaves both balances
            // unchanged, and a buy with IAP is refused.
            Assert.Contains("Not enough COINS", Rejection(ChestControllerOffline.Buy(Wood(), CURRENCY.COINS)).Message);
            Assert.Equal(200, Balance(CURRENCY.COINS));
            Assert.Equal(0, Balance(CURRENCY.PREMIUM));
            Assert.Contains("IAP", Rejection(ChestControllerOffline.Buy(Wood(), CURRENCY.IAP)).Message);
            Assert.Equal(0, Balance(CURRENCY.PREMIUM));
            Assert.Equal(0, Result(MoneyController.Pay(CURRENCY.COINS, 200)).Get(CURRENCY.COINS));

            // Two chests cost twice the price; an opened chest rebuilds from its JSON.
            Result(ShopController.UnlockShopProduct("coins", "coins_small", 4));
            // 400 coins buy one chest but not two. Together with the refusal at 200, this puts the
            // wooden price above 200 and at most 400.
            Assert.Contains("Not enough COINS", Rejection(ChestControllerOffline.Buy(Wood(), CURRENCY.COINS, 2)).Message);
            OpenChest open = Assert.Single(Result(ChestControllerOffline.Buy(Wood(), CURRENCY.COINS)));
            var copy = new OpenChest(open.ToJSON(), open.Category);
            Assert.Equal((open.Name, open.Content.Count), (copy.Name, copy.Content.Count));
        }

        [Fact]
        public void AThresholdUnlocksItsProductsOnce()
        {
            // Twenty increments move levels from 1 to 20. Index 4 is value 5, which gives blue;
            // index 19 is value 20, which gives gold and gems_medium. The other 18 claims give
            // nothing.
            var given = Enumerable.Range(0, 20).Select(_ => string.Join(" ", Result(AchievementsController.IncrementUserValueAndClaim("levels")).Products.Select(p => p.ProductId))).ToList();
            Assert.Equal("blue", given[4]);
            Assert.Equal("gold gems_medium", given[19]);
            Assert.Equal(18, given.Count(g => g == ""));
            // The wallet starts empty, and gems_medium is the only currency product among the
            // claims, so it accounts for all 20 premium.
            Assert.Equal(20, Balance(CURRENCY.PREMIUM));
            // Dropping back to 0 and jumping to 25 passes both thresholds again but unlocks
            // nothing, since each threshold pays once.
            Result(AchievementsController.SetUserValueAndClaim("levels", 0));
            Assert.Empty(Result(AchievementsController.SetUserValueAndClaim("levels", 25)).Products);

            // For coins, 999 is under the threshold and 1000 reaches it, giving coins_medium,
            // which puts 500 coins in the empty wallet.
            Assert.Empty(Result(AchievementsController.SetUserValueAndClaim("coins", 999, false)).Products);
            Assert.Equal("coins_medium", Assert.Single(Result(AchievementsController.SetUserValueAndClaim("coins", 1000, false)).Products).ProductId);
            Assert.Equal(500, Balance(CURRENCY.COINS));
            Assert.Equal(1000, Result(AchievementsController.GetOne("coins")).UserValue);
        }

        [Fact]
        public void AMissedDayShowsAndIsRestoredOnlyWithAPaidCurrency()
        {
            // Restore is refused while no day is missed.
            Assert.Contains("Should not restore", Rejection(DailyRewardController.Restore(CURRENCY.COINS)).Message);
            Result(DailyRewardController.Get());
            // Two days later, day 1 is still claimable and day 2 is missed.
            DaysPass(2);
            Assert.Equal(Week(STATE.CLAIMABLE, STATE.MISSED), States());
            Assert.True(DailyRewardController.ShouldRestore());

            // IAP and a short coin balance are both refused, and the missed day stays as it was.
            Assert.Contains("IAP", Rejection(DailyRewardController.Restore(CURRENCY.IAP)).Message);
            Assert.Contains("Not enough COINS", Rejection(DailyRewardController.Restore(CURRENCY.COINS)).Message);
            Assert.True(DailyRewardController.ShouldRestore());
            Assert.Equal(Week(STATE.CLAIMABLE, STATE.MISSED), States());

            Result(ShopController.UnlockShopProduct("coins", "coins_large"));
            // After paying for the restore the wallet shows 1000 coins, and day 2 becomes
            // claimable.
            Result(DailyRewardController.Restore(CURRENCY.COINS));
            Assert.Equal(1000, Balance(CURRENCY.COINS));
            Assert.Equal(Week(STATE.CLAIMABLE, STATE.CLAIMABLE), States());
            // Claim all returns both days' coins_small and marks both days claimed.
            Assert.Equal(new[] { "coins_small", "coins_small" }, Result(DailyRewardController.ClaimAll()).Select(p => p.ProductId));
            Assert.Equal(Week(STATE.CLAIMED, STATE.CLAIMED), States());
        }

        [Fact]
        public void ANewSeriesStartsOnceTheFinishedOneIsClaimed()
        {
            // Each pass reads the series and then moves a day, so all seven days are reached while
            // none is claimed.
            for (int day = 1; day <= 7; day++)
            {
                Result(DailyRewardController.Get());
                DaysPass(1);
            }
            Assert.All(States(), state => Assert.Equal(STATE.CLAIMABLE, state));
            Assert.True(DailyRewardController.ShouldClaim());
            // Claiming all seven includes the green skin. With nothing left, ShouldClaim is false
            // and a new series starts with day 1 claimable.
            Assert.Equal(7, Result(DailyRewardController.ClaimAll()).Count);
            Assert.False(DailyRewardController.ShouldClaim());
            Assert.True(Result(ShopSDK.GetProduct<ShopProduct>("skin", "green")).IsOwned);
            Assert.Equal(Week(STATE.CLAIMABLE), States());
        }

        [Fact]
        public void TheLoaderServesItsCacheUntilForceResetAndAsksAgainForOtherData()
        {
            string slug = CloudSettings.AppSlug;
            // Reads the premium restore price, reloading from the server only when forceReset is
            // set.
            int RestorePrice(bool forceReset) => Result(ApplicationController.GetOne(slug, forceReset: forceReset)).DailyReward.GetRestorePrice(CURRENCY.PREMIUM).Price;
            Assert.Equal(5, RestorePrice(false));
            var update = new JSONObject { { "module", "daily_reward" }, { "config", new JSONObject { { "restore_prices", new JSONObject { { "premium", 2 } } } } } };
            // The admin update sets the premium restore price to 2 on the server. The cached
            // answer still says 5 until a forced reload.
            Result(DataLoader.GetOne<JSONObjectClass>("/admin/application/module/update", data: update));
            Assert.Equal(5, RestorePrice(false));
            Assert.Equal(2, RestorePrice(true));

            // Two free chests are claimed. The answer to the second activation lists every owned
            // chest as activated.
            Result(ChestControllerOnline.ClaimFreeOne());
            Result(ChestControllerOnline.ClaimFreeOne());
            List<UserChest> mine = Result(ChestControllerOnline.GetMine());
            Result(ChestControllerOnline.ActivateOne(mine[0]));
            Assert.All(Result(ChestControllerOnline.ActivateOne(mine[1])), chest => Assert.True(chest.IsActivated));

            CloudServer.Stop();
            // With the server down, the cached price, now 2, is still served, but a forced reload
            // rejects with NETWORK_ERROR.
            Assert.Equal(2, RestorePrice(false));
            Assert.Equal(ERROR_STATUS.NETWORK_ERROR, Assert.IsType<AlreNorError>(Rejection(ApplicationController.GetOne(slug, forceReset: true))).Status);
        }

        [Fact]
        public void TheCloudsErrorsReachTheCallerWithTheirStatus()
        {
            Result(ChestControllerOnline.ClaimFreeOne());
            UserChest chest = Assert.Single(Result(ChestControllerOnline.GetMine()));
            // Claiming before activation is a BAD_REQUEST from the server, and its message reaches
            // the caller unchanged.
            AlreNorError early = Assert.IsType<AlreNorError>(Rejection(ChestControllerOnline.ClaimOne(chest)));
            Assert.Equal((ERROR_STATUS.BAD_REQUEST, "Chest activation time not over"), (early.Status, early.Message));
            Result(ChestControllerOnline.ActivateOne(chest));
            // Two accelerations with a token end the timer. Once the chest is claimed, a second
            // claim finds no chest and rejects with NOT_FOUND.
            Result(ChestControllerOnline.AccelerateOne(chest, "token"));
            Result(ChestControllerOnline.AccelerateOne(chest, "token"));
            Result(ChestControllerOnline.ClaimOne(chest));
            Assert.Equal(ERROR_STATUS.NOT_FOUND, Assert.IsType<AlreNorError>(Rejection(ChestControllerOnline.ClaimOne(chest))).Status);
        }

        [Fact]
        public void AScoreLawDrawsByWeightWithinTheLevelOfTheScore()
        {
            // Two score limits, 100 and 200, each with its own entries. Score 50 falls under 100,
            // and over 40 draws only Pattern2 comes out; the entry whose second value is 0 never
            // does. Score 100 already selects the second level, Pattern3, and score 200 gives
            // Pattern0.
            ScoreLaw law = NewScoreLaw(null, (100f, new[] { (1, 0), (2, 1) }), (200f, new[] { (3, 1) }));
            var picker = new DifficultyPicker();
            string Pick(float score) => Result(law.GetRandomPattern(picker, new Dictionary<string, object> { [PatternSpawnerManager.SCORE_KEY] = score })).name;
            Assert.All(Enumerable.Range(0, 40).Select(_ => Pick(50)), name => Assert.Equal("Pattern2", name));
            Assert.Equal("Pattern3", Pick(100));
            Assert.Equal("Pattern0", Pick(200));
        }
    }
}
