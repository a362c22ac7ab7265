/*
 * Builds the current level when the scene starts and tracks level progress. The level index is
 * stored through DataSave, and every fourth level (indexes 3, 7, 11 and so on) also gets a
 * special-mode component. Awake copies the inspector overrides into static fields and loads the
 * coin prefab, levels and patterns from Resources. It then lays the level's patterns end to end
 * from the origin and fills their coin spawns. A won "victory" event advances the stored index for
 * the next load, and the static members let other code read or change progress without an
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Entities.LevelDesign;
using JetBrains.Annotations;
using LevelDesign.SpecialModes;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Tools.Extensions;
using NaughtyAttributes;
using UnityEngine;

namespace LevelDesign
{
    public class LevelBuilder : MonoBehaviour
    {
        /// <summary>
        /// Editor-only override: when set, every level counts as special and uses specialMode
        /// below.
        /// </summary>
        [SerializeField] private bool forceSpecialMode;
        
        /// <summary>
        /// Static copies of the inspector override, filled in Awake so the static properties can
        /// read them; they hold their defaults until an instance has woken.
        /// </summary>
        private static bool forceSpecialModeStatic;
        private static Mode specialModeStatic;
        
        [SerializeField, ShowIf(nameof(forceSpecialMode))]
        private Mode specialMode;

        [SerializeField] private Level testLevel;

        public const int SpecialLevelInterval = 4;

        /// <summary>
        /// True on the level right after a special one: index 4 follows special index 3, and 4 % 4
        /// == 0. The editor override makes it true whatever the index.
        /// </summary>
        public static bool WasSpecialLevel
        {
            get
            {
                if (Application.isEditor && forceSpecialModeStatic)
                {
                    return true;
                }
                
                return CurrentLevelIndex > 0 && CurrentLevelIndex % SpecialLevelInterval == 0;
            }
        }
        
        /// <summary>
        /// Special levels are indexes 3, 7, 11 and so on; for index 3, (3 + 1) % 4 == 0.
        /// </summary>
        public static bool IsSpecialLevel
        {
            get
            {
                if (Application.isEditor && forceSpecialModeStatic)
                {
                    return true;
                }
                
                return CurrentLevelIndex > 0 && (CurrentLevelIndex + 1) % SpecialLevelInterval == 0;
            }
        }

        /// <summary>
        /// Persisted under "current_level", reading 0 when nothing has been saved; only this class
        /// writes it.
        /// </summary>
        public static int CurrentLevelIndex
        {
            get => DataSave.Get("current_level", 0);
            private set => DataSave.Set("current_level", value);
        }

        /// <summary>
        /// Picks the mode for a special level. For index 3 the value passed to LoopElement is 3 / 4
        /// + 1 = 1, and for index 7 it is 2, so it steps once per group of four levels.
        /// </summary>
        public static Mode CurrentSpecialLevel
        {
            get
            {
                if (Application.isEditor && forceSpecialModeStatic)
                {
                    return specialModeStatic;
                }
                
                return (CurrentLevelIndex / SpecialLevelInterval + 1).LoopElement<Mode>();
            }
        }

        /// <summary>
        /// These lists and coinPrefab are filled by LoadResources and must be loaded before
        /// InstantiateLevel reads them.
        /// </summary>
        private List<Level> startLevels;
        private List<Level> randomLevels;
        private List<Pattern> allPatterns;

        private Coin coinPrefab;

        /// <summary>
        /// The statics are set first so that IsSpecialLevel and CurrentSpecialLevel see the
        /// override while the level is chosen, and resources load before the level is built from
        /// them.
        /// </summary>
        private void Awake()
        {
            forceSpecialModeStatic = forceSpecialMode;
            specialModeStatic = specialMode;
            
            LoadResources();
            InstantiateLevel();
            
            // Only a won victory advances the index; the new level is built the next time a
            // LevelBuilder wakes.
            EventListenerCenter.Default.SubscribeUntilDestroy("victory", gameObject, delegate(bool win)
            {
                if (win)
                {
                    CurrentLevelIndex++;   
                }
            });
        }

        /// <summary>
        /// Places each pattern so its start point meets the previous pattern's end point, with the
        /// first starting at the world origin. GetLevelContent yields lazily, so random pattern
        /// picks are interleaved with the coin-group picks made in SetupCoinGroups.
        /// </summary>
        private void InstantiateLevel()
        {
            Level currentLevel = GetCurrentLevel();

            Vector3 currentPoint = Vector3.zero;
            
            foreach (Pattern pattern in GetLevelContent(currentLevel))
            {
                Pattern instance = Instantiate(pattern);
                instance.SetStartPoint(currentPoint);
                
                SetupCoinGroups(instance);
                
                currentPoint = instance.GetEndPoint(); 
            }
        }

        /// <summary>
        /// Keeps one CoinGroup per distinct GroupTag, picked with RandomElement, and destroys the
        /// rest, then spawns a coin under every CoinSpawn of the kept groups. For example, groups
        /// tagged A, A and B keep one of the two A groups plus the B group, and the other A group
        /// is destroyed along with its spawns.
        /// </summary>
        private void SetupCoinGroups(Pattern patternInstance)
        {
            List<CoinGroup> coinGroups = patternInstance.GetComponentsInChildren<CoinGroup>().ToList();
            List<CoinGroup> enabledGroups = new List<CoinGroup>();

            HashSet<string> differentTags = new HashSet<string>(coinGroups.Select(g => g.GroupTag));

            foreach (var tag in differentTags)
            {
                List<CoinGroup> sameTagGroups = coinGroups.FindAll(g => g.GroupTag == tag).ToList();
                CoinGroup selectedGroup = sameTagGroups.RandomElement();

                enabledGroups.Add(selectedGroup);
                // Removing the kept group leaves coinGroups holding only the groups to destroy.
                coinGroups.Remove(selectedGroup);
            }
            
            coinGroups.ForEach(g => Destroy(g.gameObject));
            
            
            foreach (var enabledGroup in enabledGroups)
            {
                CoinSpawn[] spawns = enabledGroup.GetComponentsInChildren<CoinSpawn>();
                foreach (CoinSpawn spawn in spawns)
                {
                    Instantiate(coinPrefab, spawn.transform);
                }
            }
        }
        
        private void LoadResources()
        {
            coinPrefab = Resources.Load<Coin>("CoinPrefab");
            startLevels = Resources.LoadAll<Level>("Levels/StartLevels").ToList();
            randomLevels = Resources.LoadAll<Level>("Levels/RandomLevels").ToList();
            allPatterns = Resources.LoadAll<Pattern>("Patterns").ToList();
        }

        /// <summary>
        /// Seeds UnityEngine.Random with the level index, so later draws from it follow the same
        /// sequence for the same index. The first levels come in order from startLevels. Once the
        /// index reaches that list's count, a random level is picked instead; with three start
        /// levels, index 5 is random.
        /// </summary>
        private Level GetCurrentLevel()
        {
            int seed = CurrentLevelIndex;
            Random.InitState(seed);

            // Test level
            if (Application.isEditor && testLevel != null)
            {
                // Returns before any special mode is added, so a test level never runs with one.
                return testLevel;
            }
            
            // Reads the instance field, which matches the static copy made in Awake.
            if (Application.isEditor && forceSpecialMode)
            {
                MakeItSpecial(specialMode);
            }
            else if (IsSpecialLevel)
            {
                MakeItSpecial(CurrentSpecialLevel);
            }

            if (seed >= startLevels.Count)
            {
                return randomLevels.RandomElement();
            }
            
            return startLevels[seed];
        }

        /// <summary>
        /// Adds the mode's component on a new GameObject, so its Awake runs at once. A Mode with no
        /// ModeMap entry throws KeyNotFoundException.
        /// </summary>
        private void MakeItSpecial(Mode mode)
        {
            System.Type type = ModesUtils.ModeMap[mode];
            new GameObject("SpecialMode", type);
        }

        /// <summary>
        /// Yields the level's fixed patterns in order, then one random pattern of each difficulty
        /// listed in RandomPatternDifficulty.
        /// </summary>
        private IEnumerable<Pattern> GetLevelContent(Level currentLevel)
        {
            foreach (Pattern pattern in currentLevel.Content)
            {
                yield return pattern;
            }
            
            foreach (Difficulty difficulty in currentLevel.RandomPatternDifficulty)
            {
                yield return GetPatternByDifficulty(difficulty);
            }
        }


        private Pattern GetPatternByDifficulty(Difficulty difficulty)
        {
            List<Pattern> matchingPatterns = allPatterns.FindAll(p => p.Difficulty == difficulty);
            return matchingPatterns.RandomElement();
        }
        
        /// <summary>
        /// Inspector button that raises a won victory, which the Awake handler turns into an index
        /// increment.
        /// </summary>
        [Button("WinLevel"), UsedImplicitly]
        public void WinLevel() => EventListenerCenter.Default.Trigger("victory", true);

        /// <summary>
        /// Advances the index directly, without raising victory.
        /// </summary>
        public static void SkipLevel()
        {
            Debug.Log("Skipping level");
            CurrentLevelIndex++;
        }
        
        /// <summary>
        /// Stops at 0, the first level.
        /// </summary>
        public static void RewindLevel() => CurrentLevelIndex = System.Math.Max(0, CurrentLevelIndex - 1);
    }
}
