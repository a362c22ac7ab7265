/*
 * Drives the example game through typed commands and checks the scene that results. Each test
 * starts a fresh game with Play.StartGame, steps simulated time with "wait", feeds touches,
 * presses and clicks, and reads state back from active scene objects, Text components, DataSave
 * and static properties. The helpers find objects by name, step time until a condition holds, and
 * rebuild a level after writing its saved index. The constructor seeds Unity's random generator,
 * and Dispose stops the game and clears the ad no-fill switch that some tests set before they
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Ads;
using Example;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using LevelDesign.SpecialModes;
using UI.GameOver;
using UI.InGame;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Issue 6, jobs 1–4: the level, the race, its end and the upgrades, played through the example's race scene.</summary>
    public class RaceTests : IDisposable
    {
        /// <summary>
        /// A fixed seed makes the game's random choices repeat from run to run, and xUnit builds a
        /// new instance for each test, so every test starts from the same seed.
        /// </summary>
        public RaceTests() => UnityEngine.Random.InitState(7);

        public void Dispose()
        {
            // Play.NewProcess leaves NoFill alone, so a test that set it would make the next
            // test's rewarded ads fail unless it is cleared here.
            MoPubProvider.NoFill = false;
            Game.Stop();
        }

        /// <summary>
        /// Only active objects count, and a name matches as written or with the "(Clone)" suffix
        /// that Unity gives instantiated prefabs; First throws when nothing matches, so a missing
        /// object fails the test at once.
        /// </summary>
        static GameObject Find(string name) => Host.SceneObjects().Where(g => g.activeInHierarchy).First(g => g.name == name || g.name == name + "(Clone)");
        /// <summary>
        /// Unlike Find, this needs the exact name, so a "(Clone)" copy does not count as shown; it
        /// returns false instead of throwing.
        /// </summary>
        static bool Shown(string name) => Host.SceneObjects().Any(g => g.activeInHierarchy && g.name == name);
        static string Text(string name) => Find(name).GetComponent<Text>().text;
        static Snowboarder Player => Snowboarder.Player();
        static float Z(Component c) => c.transform.position.z;
        static Vector3 Velocity(Component c) => c.GetComponent<Rigidbody>().velocity;
        static int Level => LevelBuilder.CurrentLevelIndex;
        static float Money => UpgradeMenu.Money;

        static void RunUntil(Func<bool> done)
        {
            // Steps at most 1500 ticks of 0.03 s, which is 45 s of game time, and stops as soon as
            // the condition holds; the assert fails the test if it never did.
            for (int i = 0; i < 1500 && !done(); i++) Play.Run("wait 0.03");
            Assert.True(done());
        }

        static void SetLevel(int index)
        {
            // Writing the index alone does not change the scene; the "load 0" reload is what
            // rebuilds the level from it.
            DataSave.Set("current_level", index);
            Play.Run("load 0");
        }

        static void StartRace() => Play.Run("wait 0.6", "click StartButton");

        /// <summary>
        /// Names come in track order by z, with "(Clone)" stripped so they compare with prefab
        /// names.
        /// </summary>
        static string[] Patterns() => Object.FindObjectsOfType<Pattern>().OrderBy(Z).Select(p => p.name.Replace("(Clone)", "")).ToArray();

        [Fact]
        public void Job1_the_level_for_the_saved_index_is_built_with_its_coins_and_special_mode()
        {
            Play.StartGame();
            // Level 0 on a fresh device puts its patterns at z 0, 100 and 220, so EasySlope spans
            // 100 m and EasyJump 120 m before the finish.
            Assert.Equal(new[] { "EasySlope", "EasyJump", "Finish" }, Patterns());
            Assert.Equal(new[] { 0f, 100f, 220f }, Object.FindObjectsOfType<Pattern>().Select(Z).OrderBy(z => z));
            // Single throws if two coin groups in a pattern share a GroupTag, so this checks both
            // that tags are unique and that each group holds five coins.
            foreach (var pattern in Object.FindObjectsOfType<Pattern>())
            foreach (var tag in pattern.GetComponentsInChildren<CoinGroup>().GroupBy(g => g.GroupTag))
                Assert.Equal(5, tag.Single().GetComponentsInChildren<CollectibleCoin>().Length);
            // The counter reads 4 at level 0 and 3 at level 1, counting down to the special level
            // 3 and including it.
            Assert.Equal("4", Text("RacesLeft"));
            Assert.False(Shown("SpecialRace"));
            Assert.Equal("DaySky", RenderSettings.skybox.name);

            SetLevel(1);
            Assert.Equal(new[] { "EasySlope", "MediumSlalom", "Finish" }, Patterns());
            Assert.Equal("3", Text("RacesLeft"));

            SetLevel(3);
            var random = Patterns();
            // Each coin group is keyed by name plus z and the keys are sorted, so the comparison
            // ignores the order in which the scene returns them.
            var coins = Object.FindObjectsOfType<CoinGroup>().Select(g => g.name + Z(g)).OrderBy(n => n).ToList();
            Assert.Contains(string.Join(",", Object.FindObjectsOfType<Pattern>().OrderBy(Z).Select(p => p.Difficulty)),
                new[] { "Easy,Medium,Hard,Finish", "Medium,Hard,Hard,Finish" });
            // Loading the same special index a second time must give the same random patterns and
            // coins.
            SetLevel(3);
            Assert.Equal(random, Patterns());
            Assert.Equal(coins, Object.FindObjectsOfType<CoinGroup>().Select(g => g.name + Z(g)).OrderBy(n => n));
            // Level 3 is Moon Gravity, so the regular-race panel hides and the name, banner, sky
            // and Earth object come from that mode.
            Assert.NotNull(Object.FindObjectOfType<MoonGravityMode>());
            Assert.False(Shown("RegularRace"));
            Assert.Equal("Moon Gravity", Text("SpecialRaceName"));
            Assert.Equal("MoonBanner", Find("SpecialModeBanner").GetComponent<Image>().overrideSprite.name);
            Assert.Equal("SpaceSky", RenderSettings.skybox.name);
            Assert.True(Find("Earth").activeSelf);

            // A pattern whose prefab sits off the origin still starts where the one before it ends.
            Resources.Load<GameObject>("Patterns/EasyJump").transform.position = new Vector3(3, 2, 5);
            // With the EasyJump prefab's root moved to (3, 2, 5), the patterns must still sit at z
            // 0, 100 and 220.
            SetLevel(0);
            Assert.Equal(new[] { 0f, 100f, 220f }, Object.FindObjectsOfType<Pattern>().Select(Z).OrderBy(z => z));
        }

        [Fact]
        public void Job2_a_race_steers_collects_boosts_falls_under_the_following_camera_and_ends_on_an_obstacle()
        {
            Play.StartGame();
            Play.Run("wait 3");
            StartRace();
            // The fog eases over 3 s from the race start, from 400 toward the weather's 80 to 300.
            Play.Run("wait 1");
            // A linear third of the way from 400 would give 293 toward 80 and 367 toward 300, both
            // inside the 280 to 370 range checked here.
            Assert.InRange(RenderSettings.fogEndDistance, 280, 370);
            Assert.True(Player.IsRacing && Snowboarder.FindContenders().All(b => b.IsRacing));
            // A 40 px drag to the right, held for 0.5 s, must steer the player past x 0.3.
            Play.Run("press 540 900", "drag 580 900", "wait 0.5", "release");
            Assert.True(Player.transform.position.x > 0.3f);
            Assert.Contains("CoinWonText: +1", Play.Run("touch Player Coin", "wait 0.6", "screen"));
            Play.Run("touch Player Booster");
            // The booster puts the forward speed at 30, checked to one decimal place.
            Assert.Equal(30, Velocity(Player).z, 1);
            Assert.Contains("FailText: FAIL!", Play.Run("touch Player/Head Ground", "screen"));
            // A head hitting the ground shows FAIL and cuts the speed to 22.
            Assert.Equal(22, Velocity(Player).z, 1);
            // The following camera stays 5 to 15 m behind the player along z.
            Assert.InRange(Z(Player) - Object.FindObjectOfType<GameCamera>().transform.position.z, 5, 15);
            Play.Run("touch Player Obstacle");
            Assert.True(Player.IsDead && Shown("FallMenu"));
        }

        [Fact]
        public void Job3_the_end_menus_show_rank_earning_and_photo_and_their_buttons_go_where_they_say()
        {
            Play.StartGame();
            StartRace();
            // Level 0's race is left to run with no steering until the finish menu appears.
            RunUntil(() => Shown("FinishLineMenu"));
            // Second behind the bot with the highest minimum speed: level 0's reward 20 times 5.
            Assert.Equal(2, Object.FindObjectOfType<FinishLineMenu>().Rank);
            Assert.Equal("$100", Text("Earning"));
            Assert.IsType<RenderTexture>(Find("Photo").GetComponent<RawImage>().texture);
            Play.Run("click LootBoxButton", "wait 0.1");
            Assert.True(Shown("LootBoxTitle"));
            // Taking the loot box moves on to level 1 but pays nothing, so money stays at 0.
            Assert.Equal((1, 0f), (Level, Money));

            Play.Run("click BackButton", "wait 0.1");
            StartRace();
            RunUntil(() => Shown("FinishLineMenu"));
            Play.Run("click CollectButton", "wait 0.1");
            // Collecting after the level 1 race advances to level 2 and pays out, bringing money
            // to 124.
            Assert.Equal((2, 124f), (Level, Money));
            Assert.True(Shown("MetaGameProgression"));

            Play.Run("click \"Next race\"", "wait 0.1");
            StartRace();
            // A loss on the regular level 2 followed by Continue goes back to the start menu
            // without changing level or money.
            Play.Run("wait 2", "touch Player Obstacle", "click ContinueButton", "wait 0.1");
            Assert.True(Shown("StartMenu"));
            Assert.Equal((2, 124f), (Level, Money));

            // Level 3 is special: collecting after its loss pays and skips it.
            SetLevel(3);
            StartRace();
            Play.Run("wait 2", "touch Player Obstacle", "click CollectButton", "wait 0.1");
            Assert.Equal(4, Level);
            Assert.True(Money > 124f && Shown("StartMenu"));
        }

        [Fact]
        public void Job4_upgrades_change_price_level_value_and_money_then_apply_at_the_start()
        {
            Play.StartGame();
            // With 120 to spend, the Speed and Boost upgrades at 50 each are affordable.
            DataSave.Set("money", 120);
            Play.Run("load 0");
            // The first-time tutorial shows (it stays enabled only then) and is saved as played.
            Assert.True(Object.FindObjectOfType<UpgradeMenu>().GetComponent<UI.TutorialTrigger>().enabled);
            Assert.True(DataSave.Get("IsTutorialPlayed", false));
            // The badge stays off until the shop tab is opened.
            Assert.False(Find("UpgradeBadge").GetComponent<Text>().enabled);
            Play.Run("click ShopTab");
            Assert.Contains("UpgradeBadge: !", Play.Run("screen"));

            // A surplus tab without a window of its own leaves the open tab as it is.
            Object.Instantiate(Find("ChallengeTab"), Find("ChallengeTab").transform.parent);
            // The upgrade tab is open, and the badge does not show there, so a clean dump with no
            // badge means the surplus tab left it open.
            string surplus = Play.Run("click UpgradeTab", "click ChallengeTab(Clone)", "screen");
            Assert.DoesNotContain("Error", surplus);
            Assert.DoesNotContain("UpgradeBadge", surplus);
            Play.Run("click SpeedUpgradeButton");
            // Money falls from 120 to 70, so Speed level 1 cost 50; the next level's price text
            // has a leading space.
            Assert.Equal(("$70", " 549", "LVL 2", "61.2 km/h"), (Text("Money"), Text("SpeedPrice"), Text("SpeedLevel"), Text("SpeedValue")));
            Play.Run("click BoostUpgradeButton");
            // Boost also costs 50 (70 to 20), which leaves too little for the Earning upgrade.
            Assert.Equal(("$20", "LVL 2", "2.1 s"), (Text("Money"), Text("BoostLevel"), Text("BoostValue")));
            // Earning costs 50: after a second the button offers a rewarded ad for a free level.
            Assert.False(Find("EarningUpgradeButton").GetComponent<Button>().interactable);
            // Lets the one second pass after which the unaffordable Earning button turns to a
            // rewarded ad.
            Play.Run("wait 1.1");
            Assert.Contains("Rewarded shown", Play.Run("click EarningUpgradeButton"));
            // The ad grants Earning level 2 while money stays at $20.
            Assert.Equal(("$20", "LVL 2", "1.0x"), (Text("Money"), Text("EarningLevel"), Text("EarningValue")));

            StartRace();
            Assert.Equal(25.3f, Player.ForwardMaximumSpeed, 3);
            // BoosterDuration is private, so it is read by reflection; 2.08 s is the Boost level 2
            // value shown as "2.1 s".
            Assert.Equal(2.08f, (float)typeof(Snowboarder).GetField("BoosterDuration", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Player), 3);
            Play.Run("wait 2", "touch Player Obstacle");
            // The earning after this loss is 20 times the progress times 1.04, the Earning level 2
            // factor shown as "1.0x", truncated to whole dollars.
            Assert.Equal($"${(int)(20 * RaceProgressIndicator.CurrentProgress * 1.04f)}", Text("Earning"));
            Play.Run("load 0");
            // The tutorial was saved as played, so it stays off on a later load.
            Assert.False(Object.FindObjectOfType<UpgradeMenu>().GetComponent<UI.TutorialTrigger>().enabled);
        }

        [Fact]
        public void Special_races_come_every_fourth_race_cycling_the_modes_and_the_look_changes_every_six()
        {
            Play.StartGame();
            var specials = new List<string>();
            for (int i = 0; i < 24; i++)
            {
                // LevelBuilder is read right after each write, with no reload in between.
                DataSave.Set("current_level", i);
                if (LevelBuilder.IsSpecialLevel) specials.Add(LevelBuilder.CurrentSpecialLevel + "@" + i);
            }
            // Special levels fall on 3, 7, 11 and so on, one in every four, cycling five modes
            // before Moon comes back at 23.
            Assert.Equal(new[] { "Moon@3", "MegaJump@7", "BigHead@11", "GoPro@15", "Big@19", "Moon@23" }, specials);
            SetLevel(6);
            Assert.Equal("SunsetSky", RenderSettings.skybox.name);
            // Levels 0 to 5 use DaySky, and level 6 starts the next look with SunsetSky and a red
            // start label.
            Assert.Equal(new Color(1, 0, 0), Find("StartLabel").GetComponent<Text>().color);
            // A special race keeps the cycle's look unless its mode has its own.
            SetLevel(7);
            Assert.Equal(("SunsetSky", "Mega Jump"), (RenderSettings.skybox.name, Text("SpecialRaceName")));
            SetLevel(11);
            // Level 11 is still in the 6 to 11 block, so the night sky and cyan label come from
            // its BigHead mode rather than from the cycle.
            Assert.Equal("NightSky", RenderSettings.skybox.name);
            Assert.Equal(new Color(0, 1, 1), Find("StartLabel").GetComponent<Text>().color);
        }

        [Fact]
        public void The_rank_puts_finished_riders_first_then_living_ones_further_down_and_the_crown_goes_to_the_first()
        {
            Play.StartGame();
            // Within the snap distance of its place half a metre above the leader's slot, the crown snaps there.
            var crown = Object.FindObjectOfType<Crown>().transform;
            var place = Player.GetComponentInChildren<CrownSlot>().transform.position + Vector3.up * 0.5f;
            // Put 0.9 m above its place, the crown is within snap distance and lands on the place
            // within one 0.03 s tick.
            crown.position = place + Vector3.up * 0.9f;
            Play.Run("wait 0.03");
            Assert.Equal(place.y, crown.position.y, 3);
            StartRace();
            Play.Run("wait 1");
            var bots = Snowboarder.FindContenders().OrderBy(Z).ToList();
            // Ahead counts living bots in front of the player, leaving out the rearmost bot, which
            // is sent over the finish next and is ranked ahead of the player as a finisher.
            int Ahead() => Snowboarder.FindContenders().Count(b => !b.IsDead && b != bots[0] && Z(b) > Z(Player));
            Assert.Equal(1 + Ahead(), RankIndicator.PlayerRank);
            // Once the rearmost bot crosses the finish, it ranks first and wears the crown, and
            // the player drops one place to 2 plus the living bots ahead.
            Play.Run($"touch {bots[0].name} FinishLine", "wait 1");
            Assert.Same(bots[0], RankIndicator.GetFirst());
            Assert.Equal(bots[0].GetComponentInChildren<CrownSlot>().transform.position.x, Object.FindObjectOfType<Crown>().transform.position.x, 0.5);
            Assert.Equal(2 + Ahead(), RankIndicator.PlayerRank);
            var leader = bots.Last();
            // Hitting the front bot kills it, and the rank expected on finishing is taken only
            // after that, so the dead rider no longer counts.
            Play.Run($"touch Player {leader.name}");
            Assert.True(leader.IsDead);
            int expected = 2 + Ahead();
            Play.Run("touch Player FinishLine");
            Assert.Equal(expected, Object.FindObjectOfType<FinishLineMenu>().Rank);
            Assert.Same(bots[0], RankIndicator.GetFirst());
        }

        [Fact]
        public void Bots_feelers_take_them_aside_of_an_obstacle_and_pull_them_toward_a_booster()
        {
            Play.StartGame();
            // Sorting by x before the start makes bots[0] the bot at x -8 and the last one the bot
            // at x 6.
            var bots = Snowboarder.FindContenders().OrderBy(b => b.transform.position.x).ToList();
            StartRace();
            // The first bot starts at x -8, 12 m behind an obstacle at x -8; the last at x 6, and the
            // first booster lies at x 0, z 50.
            RunUntil(() => Z(bots[0]) > 15);
            // Being more than 2 m off x -8 shows the bot steered aside of the obstacle.
            Assert.True(Mathf.Abs(bots[0].transform.position.x + 8) > 2);
            RunUntil(() => Z(bots[^1]) > 40);
            // Starting at x 6, the last bot has drifted toward the booster at x 0 and is now below
            // x 4.
            Assert.True(bots[^1].transform.position.x < 4);
        }

        [Fact]
        public void The_bots_are_kept_near_the_player_until_the_last_fifth_and_leaving_the_track_loses_once()
        {
            Play.StartGame();
            StartRace();
            Play.Run("wait 1");
            var bots = Snowboarder.FindContenders().OrderBy(Z).ToList();
            // The rearmost bot is moved 60 m behind the player and the third bot 40 m ahead.
            bots[0].transform.position = new Vector3(0, 0.1f, Z(Player) - 60);
            bots[2].transform.position = new Vector3(5, 0.1f, Z(Player) + 40);
            Play.Run("wait 0.1");
            // Within 0.1 s the rear bot is put back 8 to 12 m behind the player, running at about
            // 30 to close in, while the bot ahead slows to about 20.
            Assert.InRange(Z(bots[0]) - Z(Player), -12, -8);
            Assert.InRange(bots[0].ForwardMaximumSpeed, 27.5f, 32.5f);
            Assert.InRange(bots[2].ForwardMaximumSpeed, 17.5f, 22.5f);
            RunUntil(() => RaceProgressIndicator.CurrentProgress > 0.8f);
            bots[0].transform.position = new Vector3(0, 0.1f, Z(Player) - 60);
            Play.Run("wait 0.1");
            // Past 80 percent of the race nothing pulls the bots back, so the bot moved 60 m
            // behind stays more than 50 m back.
            Assert.True(Z(Player) - Z(bots[0]) > 50);

            // A 31 m sideways shift takes the player off the track; skipping after the loss moves
            // on to level 1 exactly.
            Player.transform.position += Vector3.right * 31;
            Play.Run("wait 0.5", "click SkipButton", "wait 0.1");
            Assert.Equal(1, Level);
        }

        [Fact]
        public void Contacts_kill_only_as_the_rules_say_and_a_head_fall_voids_the_finish_for_a_second()
        {
            Play.StartGame();
            StartRace();
            Play.Run("wait 1");
            var bots = Snowboarder.FindContenders().OrderBy(Z).ToList();
            var ahead = bots.Last();
            Assert.True(Z(ahead) > Z(Player) && Z(bots[0]) < Z(Player));
            // The front bot survives the obstacle, and the contact between two bots leaves both
            // alive.
            Play.Run($"touch {ahead.name} Obstacle", $"touch {bots[1].name} {ahead.name}");
            Assert.False(ahead.IsDead || bots[1].IsDead);
            // The rearmost bot, behind the player, dies on the same kind of obstacle contact.
            Play.Run($"touch {bots[0].name} Obstacle");
            Assert.True(bots[0].IsDead);
            // A dead bot comes back behind the player.
            RunUntil(() => Snowboarder.FindContenders().Any(b => b.name == bots[0].name && b != bots[0] && b));
            Play.Run("wait 0.1");
            var back = Snowboarder.FindContenders().First(b => b.name == bots[0].name);
            Assert.InRange(Z(back) - Z(Player), -12, -8);
            // ...and is kept near the player like the others.
            back.transform.position = new Vector3(0, 0.1f, Z(Player) - 60);
            Play.Run("wait 0.1");
            Assert.InRange(Z(back) - Z(Player), -12, -8);

            // A finish touched 0.5 s after the head fall does not count; one touched 1.1 s after
            // it does.
            Play.Run("touch Player/Head Ground", "wait 0.5", "touch Player FinishLine");
            Assert.False(Shown("FinishLineMenu"));
            Play.Run("wait 0.6", "touch Player FinishLine");
            Assert.True(Shown("FinishLineMenu"));
        }

        [Theory]
        [InlineData(true, 1.5, false, "FLIP BOOST x2")]
        [InlineData(true, 0.15, false, null)]
        [InlineData(true, 0.8, true, null)]
        [InlineData(false, 0.8, false, null)]
        public void Flips_count_whole_turns_held_after_a_loop_jump_and_need_a_clean_landing(bool ramp, double hold, bool headFall, string boost)
        {
            Play.StartGame();
            StartRace();
            // The player rides until just past z 149, where the jump is expected.
            RunUntil(() => Z(Player) > 149);
            if (ramp) Play.Run("touch Player Ramp");
            // Invariant formatting writes the hold as "1.5" under any culture, so the command
            // parser reads the same number.
            Play.Run("press 540 900", FormattableString.Invariant($"wait {hold}"), "release");
            if (headFall) Play.Run("touch Player/Head Ground");
            Play.Run("touch Player Landing");
            // Only a ramp jump held for 1.5 s boosts; a 0.15 s hold is too short, a head fall
            // voids the flip, and a hold with no ramp gives nothing.
            Assert.Equal(boost, Shown("FlipBoostFx") ? Text("FlipBoostText") : null);
            Assert.Equal(boost != null, Velocity(Player).z > 25);
        }

        [Fact]
        public void Earnings_scale_with_progress_until_90_percent_with_the_rank_on_a_win_and_with_the_earning_upgrade()
        {
            Play.StartGame();
            var menu = Object.FindObjectOfType<UpgradeMenu>();
            // At level 0 a loss pays 20 times progress, with 90 percent paid as a full race (0.5
            // gives 10, 0.9 gives 20) and the rank ignored; a win pays 20 times 10, 5, 2 or 1 for
            // ranks 1 to 4.
            Assert.Equal(new[] { 10, 20, 10, 200, 100, 40, 20 }, new[]
            {
                menu.ComputeEarning(0.5f, 4, false), menu.ComputeEarning(0.9f, 4, false), menu.ComputeEarning(0.5f, 1, false),
                menu.ComputeEarning(1, 1, true), menu.ComputeEarning(1, 2, true), menu.ComputeEarning(1, 3, true), menu.ComputeEarning(1, 4, true)
            });
            DataSave.Set("upgrade_Earning_level", 5);
            DataSave.Set("current_level", 10);
            // Earning level 5 together with saved level 10 raises a rank 1 win to 816.
            Assert.Equal(816, menu.ComputeEarning(1, 1, true));
        }

        [Fact]
        public void An_upgrade_stays_rewarded_once_unaffordable_a_failed_ad_gives_nothing_and_the_tutorial_needs_speed()
        {
            // NoFill is set before the start so every rewarded ad fails.
            MoPubProvider.NoFill = true;
            Play.StartGame();
            Play.Run("wait 1.1", "click SpeedUpgradeButton");
            Assert.Equal("LVL 1", Text("SpeedLevel"));
            // With no money, the Speed button offers an ad; the failed ad gives no level, and the
            // button goes non-interactable.
            Assert.False(Find("SpeedUpgradeButton").GetComponent<Button>().interactable);
            MoPubProvider.NoFill = false;
            Object.FindObjectOfType<UpgradeMenu>().Collect(1000);
            Play.Run("click SpeedUpgradeButton");
            // Once unaffordable, the button stays in its rewarded form, so even with 1000 the
            // click gives a free level and money is unchanged.
            Assert.Equal(("LVL 2", "$1,000"), (Text("SpeedLevel"), Text("Money")));

            // Speed now costs 549: with 100 the tutorial waits, while the badge shows for the affordable Boost.
            DataSave.Set("money", 100);
            DataSave.Set("IsTutorialPlayed", false);
            Play.Run("load 0", "click ShopTab");
            Assert.False(Object.FindObjectOfType<UpgradeMenu>().GetComponent<UI.TutorialTrigger>().enabled);
            Assert.Contains("UpgradeBadge: !", Play.Run("screen"));
            // 40 is below Boost's price of 50 as well, so the badge goes within 0.1 s.
            DataSave.Set("money", 40);
            Assert.DoesNotContain("UpgradeBadge", Play.Run("wait 0.1", "screen"));
        }
    }
}
