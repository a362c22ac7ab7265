/*
 * Tracks one current challenge, advances it from gameplay events, pays its reward on completion,
 * and saves both the challenge and a per-type completion history through DataSave. Awake loads
 * saved state first, then makes sure a challenge is running, then subscribes the handlers that
 * call ProgressChallenge or reset progress. A completion raises "on_challenge_completed", logs the
 * completion, collects the reward through the UpgradeMenu, clears the challenge and sets the
 * static flag that the notification reads. The history decides the next challenge type and scales
 * its goal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Challenges;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using NaughtyAttributes;
using UI.InGame;
using UI.Upgrade;
using UnityEngine;

namespace Challenges
{
    public class ChallengeManager : MonoBehaviour
    {
        /// <summary>
        /// Set on each completion and cleared by ChallengeNotification when it is disabled.
        /// </summary>
        public static bool hasChallengeCompletionNotification = false;

        /// <summary>
        /// Pool of challenge assets; GetNewChallenge hands out these same instances and writes goal
        /// and reward into them, and the first pick needs index 2 to exist.
        /// </summary>
        [SerializeField] private List<Challenge> challenges;
        private const string PlayerPrefKey = "current_challenge";
        /// <summary>
        /// Within this class it is replaced only by loading or by EnsureChallengeInProgress, so
        /// after a completion it stays null until the next Awake.
        /// </summary>
        public static Challenge CurrentChallenge;
        private UpgradeMenu upgradeMenu;

        private static List<ChallengeCompletionLog> challengeCompletionHistory = new ();

        private void Awake()
        {
            // Must run first, because the UpgradeMenu and history it loads are used by the
            // completion and selection steps below.
            LoadSavedData();
            EnsureChallengeInProgress();

            var eventListener = EventListenerCenter.Default;

            eventListener.SubscribeUntilDestroy<int>("flip", gameObject, i => ProgressChallenge(ChallengeType.Flip));
            eventListener.SubscribeUntilDestroy<bool>("contender_hit", gameObject, b => ProgressChallenge(ChallengeType.Hit));
            eventListener.SubscribeUntilDestroy<bool>("coin_collect", gameObject, b => ProgressChallenge(ChallengeType.CoinCollect));
            // Three separate "victory" handlers: a false flag resets no-death progress, a true
            // flag advances DontDie, and a leading player advances FinishFirst whatever the flag.
            eventListener.SubscribeUntilDestroy<bool>("victory", gameObject, isPastFinishLine =>
            {
                if (!isPastFinishLine) ResetProgress();
            });
            eventListener.SubscribeUntilDestroy<bool>("victory", gameObject, isPastFinishLine =>
            {
                if (isPastFinishLine) ProgressChallenge(ChallengeType.DontDie);
            });
            eventListener.SubscribeUntilDestroy<bool>("victory", gameObject, isPastFinishLine =>
            {
                if (RankIndicator.IsPlayerLeading()) ProgressChallenge(ChallengeType.FinishFirst);
            });
            // Zeroes race-scoped progress in memory only; nothing is saved here.
            eventListener.SubscribeUntilDestroy<bool>("gamestart", gameObject, b =>
            {
                if (CurrentChallenge != null && CurrentChallenge.isResetOnRaceStart)
                {
                    CurrentChallenge.currentProgress = 0;
                }
            });
        }

        private void LoadSavedData()
        {
            upgradeMenu = FindObjectOfType<UpgradeMenu>();

            LoadCurrentChallenge();
            challengeCompletionHistory = DataSave.Get<List<ChallengeCompletionLog>>("challenge_history", new());
        }

        private void EnsureChallengeInProgress()
        {
            // A saved challenge that is already at its goal is completed and rewarded here, which
            // nulls it so the block below picks a new one.
            if (IsCurrentChallengeCompleted())
            {
                OnCurrentChallengeCompleted();
            }

            if (CurrentChallenge == null)
            {
                CurrentChallenge = GetNewChallenge();
                SaveCurrentChallenge();
            }

            if (CurrentChallenge.isResetOnRaceStart)
            {
                CurrentChallenge.currentProgress = 0;
            }
        }

        private static bool IsCurrentChallengeCompleted()
        {
            return CurrentChallenge != null && CurrentChallenge.IsCompleted();
        }

        /// <summary>
        /// The Button attribute lets this run from the inspector. The event fires before
        /// CurrentChallenge is nulled, so listeners receive the completed challenge, and the save
        /// then clears the stored key.
        /// </summary>
        [Button("Complete current challenge")]
        private void OnCurrentChallengeCompleted()
        {
            EventListenerCenter.Default.Trigger("on_challenge_completed", CurrentChallenge);
            RecordChallengeCompletion(CurrentChallenge);
            upgradeMenu.Collect(CurrentChallenge.reward);
            CurrentChallenge = null;
            SaveCurrentChallenge();
            hasChallengeCompletionNotification = true;
        }

        /// <summary>
        /// If exactly one log of the same type exists, that log is updated in place; otherwise a
        /// new log with count 1 is appended. The whole list is saved each time.
        /// </summary>
        private static void RecordChallengeCompletion(Challenge completedChallenge)
        {
            var typeLogs = challengeCompletionHistory.FindAll(c => c.type == completedChallenge.type);

            if (typeLogs.Count == 1)
            {
                typeLogs[0].completionCount++;
                typeLogs[0].lastCompletion = DateTime.UtcNow;
            }
            else
            {
                var challengeCompletion = new ChallengeCompletionLog
                {
                    type = completedChallenge.type,
                    completionCount = 1,
                    lastCompletion = DateTime.UtcNow
                };
                challengeCompletionHistory.Add(challengeCompletion);
            }

            DataSave.Set("challenge_history", challengeCompletionHistory);
        }

        /// <summary>
        /// With an empty history the pick is always pool index 2. Later picks take the chosen type,
        /// a scaled goal unless the challenge resets each race, and a reward equal to the current
        /// Earning upgrade price.
        /// </summary>
        private Challenge GetNewChallenge()
        {
            if (challengeCompletionHistory.Count == 0)
            {
                challenges[2].reward = upgradeMenu.GetUpgradePrice(UpgradeMenu.Upgrade.Earning);
                return challenges[2];
            }

            ChallengeType nextType = GetNextChallengeType();

            Challenge challenge = GetChallengeWithType(nextType);
            if (!challenge.isResetOnRaceStart)
            {
                challenge.goal = GetChallengeGoal(challenge);
            }
            
            challenge.reward = upgradeMenu.GetUpgradePrice(UpgradeMenu.Upgrade.Earning);

            return challenge;
        }

        /// <summary>
        /// Adds one step per past completion of the type and caps the result at maximumGoal: goal
        /// 10, step 5 and 3 completions give 25, and a maximum of 20 yields 20.
        /// </summary>
        private static int GetChallengeGoal(Challenge challenge)
        {
            int completionCount = challengeCompletionHistory.Find(c => c.type == challenge.type)?.completionCount ?? 0;
            int goal = challenge.goal + completionCount * challenge.challengeStep;

            return Mathf.Min(goal, challenge.maximumGoal);
        }

        /// <summary>
        /// Types that have never been completed are picked at random first. Once every type has a
        /// log, the lowest completion count wins, and ties go to the oldest lastCompletion: with
        /// Flip at 2, and Hit and CoinCollect at 1 where Hit was completed earlier, Hit is chosen.
        /// </summary>
        private ChallengeType GetNextChallengeType()
        {
            var historicalTypes = challengeCompletionHistory.Select(c => c.type).ToList();
            var allChallengeTypes = EnumUtils.GetValues<ChallengeType>().ToList();
            var unperformedTypes = allChallengeTypes.Where(t => !historicalTypes.Contains(t)).ToList();

            if (unperformedTypes.Count > 0)
            {
                return unperformedTypes.GetRandomElement();
            }

            int minCompletionCount = challengeCompletionHistory.Min(c => c.completionCount);
            var leastCompleted = challengeCompletionHistory.Where(c => c.completionCount == minCompletionCount).ToList();

            if (leastCompleted.Count > 1)
            {
                leastCompleted.Sort((c1, c2) => DateTime.Compare(c1.lastCompletion, c2.lastCompletion));
            }

            return leastCompleted[0].type;
        }


        private Challenge GetChallengeWithType(ChallengeType type)
        {
            return challenges.FindAll(c => c.type == type).ToList().RandomElement();
        }

        private void ProgressChallenge(ChallengeType type)
        {
            // Events for other types are ignored, as are all events when no challenge is running.
            if (CurrentChallenge == null || CurrentChallenge.type != type) return;
            ProgressCurrentChallenge();
        }

        private void ProgressCurrentChallenge()
        {
            // Saving comes after the completion check, so a finished challenge clears the stored
            // key instead of storing its final count.
            CurrentChallenge.currentProgress++;

            if (CurrentChallenge.IsCompleted())
            {
                OnCurrentChallengeCompleted();
            }

            SaveCurrentChallenge();
        }

        private void ResetProgress()
        {
            // Only challenges flagged isWithoutDying lose their progress when the player does not
            // pass the finish line.
            if (CurrentChallenge is { isWithoutDying: true })
            {
                CurrentChallenge.currentProgress = 0;
                SaveCurrentChallenge();
            }
        }

        /// <summary>
        /// A null challenge clears the key, so the next load finds nothing and Awake picks a new
        /// one.
        /// </summary>
        private static void SaveCurrentChallenge()
        {
            if (CurrentChallenge == null)
            {
                DataSave.Clear(PlayerPrefKey);
            }
            else
            {
                DataSave.Set(PlayerPrefKey, CurrentChallenge);
            }
        }

        private static void LoadCurrentChallenge()
        {
            if (DataSave.Exist(PlayerPrefKey))
            {
                CurrentChallenge = DataSave.Get<Challenge>(PlayerPrefKey);
            }
        }

        /// <summary>
        /// Serializable so DataSave can store the history list; lastCompletion is in UTC and breaks
        /// ties in GetNextChallengeType.
        /// </summary>
        [Serializable]
        private class ChallengeCompletionLog
        {
            public ChallengeType type;
            public int completionCount;
            public DateTime lastCompletion;
        }
    }
}
