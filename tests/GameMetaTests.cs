/*
 * Drives the meta-game around the races through scripted play: the skins shop, challenges and
 * their rotation, the welcome-back reward with its doubling ad, the roulette between races and the
 * special race modes. Play.Run sends text commands (load, wait, click, touch, away, screen) to the
 * running game and returns its output, which the tests search for on-screen texts. Scene state is
 * set up by writing DataSave keys and reloading scene 0, so each helper first saves a value and
 * then reloads. Private fields are set through Host.Set, and Dispose resets the static game and
 * no-fill state after every test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.MetaGame.Shop;
using Challenges;
using Example;
using Gameplay;
using Gameplay.Player;
using LevelDesign;
using UI.Shop;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Issue 6, jobs 5-9: skins, challenges, welcome back, between races, special modes.</summary>
    public class GameMetaTests : IDisposable
    {
        public void Dispose()
        {
            MoPubProvider.NoFill = false;
            Game.Stop();
        }

        /// <summary>
        /// Active objects are ordered first, so a hidden object of the same name loses to the one
        /// on screen; First throws when no object matches.
        /// </summary>
        static GameObject Find(string name) =>
            Host.SceneObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1).First(g => g.name == name || g.name == name + "(Clone)");

        static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>();

        /// <summary>
        /// Name of the first rival, used as a touch target for hits and finishes.
        /// </summary>
        static string Bot => Snowboarder.FindContenders()[0].name;

        /// <summary>
        /// Money is read as an int so it compares exactly with reward sums.
        /// </summary>
        static int Money => (int)UpgradeMenu.Money;

        /// <summary>Saves a challenge as the current one and starts the race scene again, which loads it.</summary>
        static Challenge Current(ChallengeType type, int goal, int progress = 0, int reward = 0, bool perRace = false, bool withoutDying = false)
        {
            // The description keeps a {0} placeholder for the goal, and perRace and withoutDying
            // map to the reset-on-start and no-death rules of a challenge.
            DataSave.Set("current_challenge", new Challenge
            {
                title = type.ToString(), description = "Goal {0}", type = type, goal = goal, maximumGoal = 99, currentProgress = progress,
                reward = reward, isResetOnRaceStart = perRace, isWithoutDying = withoutDying
            });
            // Reloading lets the challenge manager read the saved challenge; the returned object
            // is the live one whose progress the tests watch.
            Play.Run("load 0", "wait 0.6");
            return ChallengeManager.CurrentChallenge;
        }

        /// <summary>The player lands a double flip on the snow.</summary>
        static void Flip()
        {
            // A rotation of 720 degrees is two full turns, so touching the ground afterwards lands
            // a double flip.
            Host.Set(Snowboarder.Player().GetComponent<SnowboarderRotor>(), "totalRotation", 720f);
            Play.Run("touch Player Ground");
        }

        static void Level(int index)
        {
            // The level index is saved first so that the reload builds that level.
            DataSave.Set("current_level", index);
            Play.Run("load 0", "wait 0.6");
        }

        // Job 5
        [Fact]
        public void Skins_tab_lists_the_skins_in_order_and_an_owned_skin_replaces_the_player_and_is_saved()
        {
            Play.StartGame();
            // Only the red skin is owned; Pine stays locked, which the failed click below checks.
            ShopController.UnlockShopProduct("skin", "red");
            Play.Run("load 0", "wait 0.6");
            string shop = Play.Run("click ShopTab", "wait 2", "screen");
            // Each skin button prints its label, and the labels must come in this exact order.
            Assert.Equal(new[] { "Classic", "Red Flame", "Ice Blue", "Pine", "Golden", "Neon" },
                Regex.Matches(shop, @"SkinButton\(Clone\): (.+)").Select(m => m.Groups[1].Value));
            Assert.Same(Find<CameraAnchor>("ShopCameraAnchor"), Object.FindObjectOfType<GameCamera>().cameraAnchor);
            Assert.Contains("is not clickable", Play.Run("click Pine"));

            var before = Snowboarder.Player();
            Assert.Contains("clicked", Play.Run("click \"Red Flame\""));
            // The old player object is destroyed by the swap, so Unity's overloaded bool
            // conversion reads false.
            Assert.False(before);
            Assert.Equal(new Color(1, 0, 0), Snowboarder.Player().GetComponentInChildren<SkinnedMeshRenderer>().material.color);
            Assert.Equal("red", ShopMenu.CurrentSkin);
            // After a reload the red material still shows, so the chosen skin is read back from
            // the save.
            Play.Run("load 0", "wait 0.1");
            Assert.Equal(new Color(1, 0, 0), Snowboarder.Player().GetComponentInChildren<SkinnedMeshRenderer>().material.color);
        }

        [Fact]
        public void A_won_special_race_unlocks_the_next_skin_and_the_tab_swaps_between_the_two()
        {
            Play.StartGame();
            // Level 3 is a special race; a fall followed by Continue must not unlock anything.
            Level(3);
            Play.Run("click StartButton", "wait 0.5", "touch Player Obstacle", "wait 1", "click ContinueButton", "wait 0.6");
            Assert.Equal("default", ShopMenu.CurrentSkin);
            // Winning the special race unlocks the next skin, the red one, and equips it at once.
            Play.Run("click StartButton", "wait 2", "touch Player FinishLine", "wait 3", "click CollectButton", "wait 0.5", "click \"Next race\"", "wait 0.6");
            Assert.Equal("red", ShopMenu.CurrentSkin);
            Assert.Contains("ShopBadge: !", Play.Run("screen"));
            Assert.Contains("clicked", Play.Run("click ShopTab", "wait 1", "click Classic"));
            Assert.Equal("default", ShopMenu.CurrentSkin);
            // The skin chosen last in the tab is the one used at race start.
            Assert.Contains("skin played red", Play.Run("click \"Red Flame\"", "click UpgradeTab", "wait 1", "click StartButton"));
        }

        // Job 6
        [Fact]
        public void First_challenge_is_the_coin_one_its_completion_pops_up_and_the_next_pays_the_earning_price()
        {
            Play.StartGame();
            string tab = Play.Run("wait 0.6", "click ChallengeTab", "screen");
            Assert.Contains("ChallengeProgress/Title: Gold rush", tab);
            Assert.Contains("ChallengeProgress/Description: Collect 5 coins", tab);
            Assert.Contains("ChallengeProgress/Reward:  50", tab);
            Play.Run("click StartButton", "wait 0.2");
            // Five coins meet the goal of the first challenge; the wait lets each pickup register.
            for (int i = 0; i < 5; i++) Play.Run("touch Player Coin", "wait 1.2");
            string race = Play.Run("screen");
            Assert.Contains("InGameChallengePopup/Title: Gold rush", race);
            Assert.Contains("InGameChallengePopup/Progress: 5", race);
            // A completed challenge is cleared at once, even in the middle of a race.
            Assert.Null(ChallengeManager.CurrentChallenge);

            Play.Run("touch Player FinishLine", "wait 3", "click CollectButton", "wait 0.5", "click ContinueButton", "wait 0.5");
            Assert.Contains("ChallengeTab/ChallengeNotification/ChallengeBadge: !", Play.Run("screen"));
            string next = Play.Run("click ChallengeTab", "screen");
            Assert.Contains("ChallengeProgress/Reward:  50", next);
            // The next challenge pays 50 again but is not a coin challenge.
            Assert.DoesNotContain("Description: Collect", next);
        }

        [Fact]
        public void Flips_hits_and_coins_advance_only_a_challenge_of_their_type()
        {
            Play.StartGame();
            // Each pass lands one flip, one coin and one hit on a rival, so only the event
            // matching the challenge type brings progress to 1.
            foreach (var type in new[] { ChallengeType.Flip, ChallengeType.Hit, ChallengeType.CoinCollect })
            {
                var challenge = Current(type, 10);
                Play.Run("click StartButton", "wait 1.2");
                Flip();
                Play.Run("touch Player Coin", $"touch Player {Bot}", "wait 1");
                Assert.Equal(1, challenge.currentProgress);
                // The progress is also written back to the save at once.
                Assert.Equal(1, DataSave.Get<Challenge>("current_challenge").currentProgress);
            }
        }

        [Fact]
        public void Finishes_count_clean_races_and_first_places_and_a_fall_resets_a_no_death_challenge()
        {
            Play.StartGame();
            // A no-death challenge at 1 goes to 2 on a clean finish and back to 0 after a fall.
            var survivor = Current(ChallengeType.DontDie, 5, progress: 1, withoutDying: true);
            Play.Run("click StartButton", "wait 0.5", "touch Player FinishLine");
            Assert.Equal(2, survivor.currentProgress);
            Assert.Contains("FinishLineMenu/ChallengePopup/Progress: 2", Play.Run("wait 2", "send FinishLineMenu AnimationTrigger", "screen"));
            survivor = Current(ChallengeType.DontDie, 5, progress: 2, withoutDying: true);
            Play.Run("click StartButton", "wait 0.5", "touch Player Obstacle");
            Assert.Equal(0, survivor.currentProgress);
            Assert.Contains("FallMenu/ChallengePopup/Progress: 0", Play.Run("wait 2", "send FallMenu AnimationTrigger", "screen"));

            var champion = Current(ChallengeType.FinishFirst, 5);
            // The rival crosses the line first, so the player's finish does not count.
            Play.Run("click StartButton", "wait 0.5", $"touch {Bot} FinishLine", "touch Player FinishLine");
            Assert.Equal(0, champion.currentProgress);
            champion = Current(ChallengeType.FinishFirst, 5);
            Play.Run("click StartButton", "wait 0.5");
            // Moving the player 30 units ahead lets the player finish first.
            Snowboarder.Player().transform.position += Vector3.forward * 30;
            Play.Run("touch Player FinishLine");
            Assert.Equal(1, champion.currentProgress);
        }

        [Fact]
        public void A_single_race_challenge_restarts_when_loaded_and_at_the_start()
        {
            Play.StartGame();
            // Progress saved as 3 is reset to 0 when a per-race challenge is loaded, and again
            // when the race starts.
            var collector = Current(ChallengeType.CoinCollect, 8, progress: 3, perRace: true);
            Assert.Equal(0, collector.currentProgress);
            Play.Run("touch Player Coin");
            Assert.Equal(1, collector.currentProgress);
            Play.Run("click StartButton");
            Assert.Equal(0, collector.currentProgress);
        }

        [Fact]
        public void Completion_pays_and_notifies_then_the_least_and_longest_ago_completed_type_comes_with_a_harder_goal()
        {
            Play.StartGame();
            DataSave.Set("upgrade_Earning_level", 1);
            // Every type but Hit has 9 completions, and Flip is the one completed longest ago;
            // once Hit is completed it reaches 9 too, the counts tie, and the oldest completion
            // decides, which picks Flip.
            DataSave.Set("challenge_history", Enum.GetValues<ChallengeType>().Select(t => new
            {
                type = t, completionCount = t == ChallengeType.Hit ? 8 : 9, lastCompletion = new DateTime(t == ChallengeType.Flip ? 2020 : 2024, 1, 1)
            }).ToList());
            Current(ChallengeType.Hit, 2, progress: 1, reward: 70);
            int money = Money;
            // The rival touching the player counts as the second hit, which meets the goal and
            // pays the 70 reward.
            Play.Run("click StartButton", "wait 1.5", $"touch {Bot} Player", "wait 0.5");
            Assert.Equal(money + 70, Money);
            Assert.Contains("InGameChallengePopup/Progress: 2", Play.Run("screen"));
            Assert.Null(ChallengeManager.CurrentChallenge);
            // The completed challenge is removed from the save as well as from memory.
            Assert.False(DataSave.Exist("current_challenge"));

            Play.Run("load 0", "wait 0.6");
            Assert.True(Find<Text>("ChallengeBadge").enabled);
            var next = ChallengeManager.CurrentChallenge;
            // The expected goal and reward are the values for Flip at this earning level and
            // completion history.
            Assert.Equal((ChallengeType.Flip, 20, 549), (next.type, next.goal, next.reward));

            // Saving a challenge already at its goal makes the next load pay it and pick another
            // type.
            next.currentProgress = 20;
            DataSave.Set("current_challenge", next);
            money = Money;
            Play.Run("load 0", "wait 0.1");
            Assert.Equal(money + 549, Money);
            Assert.NotEqual(ChallengeType.Flip, ChallengeManager.CurrentChallenge.type);
        }

        // Job 7
        [Fact]
        public void Welcome_back_after_hours_away_offers_the_reward_and_its_double_through_an_ad()
        {
            Play.StartGame();
            // A fresh start shows no welcome-back screen.
            Assert.DoesNotContain("WelcomeBack", Play.Run("wait 0.6", "screen"));
            string screen = Play.Run("away 3", "wait 0.5", "screen");
            Assert.Contains("session time", screen);
            // Three units away pay $60, that is $20 per unit, and doubling offers $120.
            Assert.Contains("WelcomeBackAmount: $60", screen);
            Assert.Contains("DoublePrice: $120", screen);
            Play.Run("click WelcomeBackDoubleButton", "wait 0.5");
            Assert.Equal(120, Money);
            Assert.DoesNotContain("WelcomeBack", Play.Run("screen"));
            // A short absence after the payout opens no new screen.
            Assert.DoesNotContain("WelcomeBack", Play.Run("away 0.5", "wait 0.5", "screen"));
        }

        [Fact]
        public void Short_absences_do_not_add_up_and_long_ones_are_capped_and_collected()
        {
            Play.StartGame();
            // Two absences of 0.6 each stay under the threshold and are not added together.
            Assert.DoesNotContain("WelcomeBack", Play.Run("away 0.6", "away 0.6", "wait 0.2", "screen"));
            // Ten units would pay $200 at $20 each, but the reward is capped at $120.
            Assert.Contains("WelcomeBackAmount: $120", Play.Run("away 10", "wait 0.2", "screen"));
            Play.Run("click WelcomeBackCollectButton");
            Assert.Equal(120, Money);
            Assert.DoesNotContain("WelcomeBack", Play.Run("screen"));
        }

        [Fact]
        public void A_failed_ad_still_pays_the_base_reward_and_closes_the_screen()
        {
            Play.StartGame();
            // With no ad fill, the double button still pays the base 40 and closes the screen.
            Play.Run("away 2", "wait 0.5", "nofill");
            Play.Run("click WelcomeBackDoubleButton", "wait 0.5");
            Assert.Equal(40, Money);
            Assert.DoesNotContain("WelcomeBack", Play.Run("screen"));

            // An ad whose load never answers times out: the base reward is paid and the screen closes.
            Play.Run("nofill off", "away 2", "wait 0.5");
            // Empty ad ids leave the ad load unanswered, so the ad timeout applies.
            Host.Set(MoPubProvider.Instance, "androidIds", new MoPubPlateformIds());
            Play.Run("click WelcomeBackDoubleButton", $"wait {AdsCenter.TimeOutSecond + 1}");
            // The second base reward of 40 is added to the first: 40 + 40 = 80.
            Assert.Equal(80, Money);
            Assert.DoesNotContain("WelcomeBack", Play.Run("screen"));
        }

        // Job 8
        [Fact]
        public void After_a_win_the_progression_steps_on_and_the_roulette_lands_on_the_coming_mode_then_a_new_race()
        {
            Play.StartGame();
            Play.Run("wait 0.6", "click StartButton", "wait 0.5", "touch Player FinishLine", "wait 3", "click CollectButton", "wait 0.5");
            // One win moves the progression animator to index 1 without pausing time.
            Assert.Equal(1, Find<Animator>("MetaGameProgression").GetInteger("index"));
            Assert.Equal(1f, Time.timeScale);
            // Spinning shows the coming special mode, Moon Gravity.
            Assert.Contains("NextSpecial: Moon Gravity", Play.Run("send MetaGameProgression SpinRoulette", "screen"));
            var roulette = Find<Animator>("Roulette");
            Assert.True(roulette.GetCurrentAnimatorStateInfo(0).IsName("Start"));
            // Maps each roulette frame name to the sprite of its icon; the winning frame holds the
            // moon and the four others show other icons.
            var icons = Find("cadres").GetComponentsInChildren<Image>().ToDictionary(i => i.transform.parent.name, i => i.sprite.name);
            Assert.Equal("MoonIcon", icons["cadre3BgWin"]);
            Assert.Equal(4, icons.Values.Count(n => n != "MoonIcon"));
            Play.Run("wait 5");
            Assert.True(roulette.GetCurrentAnimatorStateInfo(0).IsName("End"));

            // Leaving the roulette loads a new race on level index 1.
            Assert.Contains("TAP TO RACE", Play.Run("send Roulette GoToGameScene", "wait 0.5", "screen"));
            Assert.Equal(1, LevelBuilder.CurrentLevelIndex);
        }

        [Fact]
        public void Before_a_special_race_the_banner_hides_and_a_tap_stops_the_roulette()
        {
            Play.StartGame();
            DataSave.Set("current_level", 3);
            Play.Run("load Progression", "wait 0.2");
            // Level 3 sets the progression index to 3, and before a special race the roulette
            // banner is hidden.
            Assert.Equal(3, Find<Animator>("MetaGameProgression").GetInteger("index"));
            Assert.False(Find("RouletteBanner").activeSelf);
            var roulette = Find<Animator>("Roulette");
            // Pressing and releasing the screen stops the spin at once and jumps to the End state.
            Play.Run("click SpinButton", "press 0 0", "release", "wait 0.1");
            Assert.True(roulette.GetCurrentAnimatorStateInfo(0).IsName("End"));
            // A stopped roulette cannot be spun again.
            Assert.Contains("SpinButton is not clickable", Play.Run("click SpinButton"));
        }

        // Job 9
        [Fact]
        public void Each_special_mode_changes_the_race_as_its_code_says()
        {
            Play.StartGame();
            Level(3);
            // Moon gravity is a fifth of the normal -9.81 and comes with the space skybox.
            Assert.Equal(-9.81f / 5, Physics.gravity.y, 3);
            Assert.Equal("SpaceSky", RenderSettings.skybox.name);

            Level(7);
            // Gravity is back to normal after leaving the moon level, and level 7 raises every
            // racer's booster speed to 50 and disables the landing boost.
            Assert.Equal(-9.81f, Physics.gravity.y, 3);
            Assert.All(Object.FindObjectsOfType<Snowboarder>(), s => Assert.Equal(50, s.boosterSpeedBoost));
            Assert.False(Snowboarder.Player().GetComponent<SnowboarderRotor>().isLandBoostEnabled);

            Level(11);
            // Level 11 raises the camera anchor to 5 and turns every stickman's animator layer 2
            // fully on.
            Assert.Equal(5, Snowboarder.Player().GetComponentInChildren<CameraAnchor>().transform.localPosition.y);
            Assert.All(Object.FindObjectsOfType<Stickman>(), s => Assert.Equal(1, s.GetComponent<Animator>().GetLayerWeight(2)));

            Level(15);
            var player = Snowboarder.Player();
            var camera = Object.FindObjectOfType<GameCamera>();
            // Level 15 puts the camera in the head with a 110 field of view and no player
            // rotation; after the start, camera smoothing is off and the body mesh is hidden.
            Assert.Equal("HeadMesh", player.GetComponentInChildren<CameraAnchor>().transform.parent.name);
            Assert.Equal((110f, 0f), (camera.maxFov, player.GetComponent<SnowboarderRotor>().rotationSpeed));
            Play.Run("click StartButton", "wait 0.6");
            Assert.Equal(0, camera.positionSmoothing);
            Assert.False(player.GetComponentInChildren<SkinnedMeshRenderer>().enabled);

            Level(19);
            // Level 19 makes the player four times larger, keeps it 6 above the ground and lets it
            // pass through obstacles.
            Assert.Equal(Vector3.one * 4, Snowboarder.Player().transform.localScale);
            Assert.Equal(6, Snowboarder.Player().minDistanceFromGround);
            Assert.True(Physics.GetIgnoreLayerCollision(Assets.PlayerLayer, Assets.ObstacleLayer));
        }

        [Fact]
        public void Moon_pulls_near_coins_and_giant_smashes_near_obstacles_both_undone_after_the_race()
        {
            Play.StartGame();
            Level(3);
            var player = Snowboarder.Player().transform;
            // The two coins farthest from the player are taken; one is placed 30 ahead and turned
            // around, the other is left where it is.
            var coins = Object.FindObjectsOfType<Coin>().Select(c => c.transform).OrderBy(c => Vector3.Distance(c.position, player.position)).ToList();
            var (near, far) = (coins[^2], coins[^1]);
            near.position = player.position + Vector3.forward * 30;
            near.rotation = Quaternion.Euler(0, 180, 0);
            var farPosition = far.position;
            Play.Run("wait 0.1");
            // Within 0.1 s the near coin is pulled from 30 to between 15 and 25 away, while the
            // far coin does not move.
            Assert.InRange(Vector3.Distance(near.position, player.position), 15, 25);
            Assert.Equal(farPosition, far.position);

            Level(19);
            Assert.Equal(-9.81f, Physics.gravity.y, 3);
            var obstacle = Find("Obstacle");
            obstacle.transform.position = Snowboarder.Player().transform.position + Vector3.forward * 4;
            Play.Run("wait 0.1");
            // An obstacle 4 ahead of the giant is destroyed and leaves an impact effect scaled to
            // 2.
            Assert.False(obstacle);
            Assert.Equal(Vector3.one * 2, Find("ImpactFx").transform.localScale);
            Level(4);
            // On a normal level the player collides with obstacles again.
            Assert.False(Physics.GetIgnoreLayerCollision(Assets.PlayerLayer, Assets.ObstacleLayer));
        }
    }
}
