/*
 * Picks a pattern by turning a score into a difficulty. The score comes from the parameters, or
 * from the debug score when debug is active. The first difficulty level whose MaxValue is above
 * the score is chosen. That level then draws a difficulty by weight and passes it, with any
 * position parameter, on to the pattern picker.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    [Serializable]
    public class ScoreLaw : ISpawnLaw
    {
        [SerializeField] internal List<ProbabilitiesDefinition> DifficultyLevels;

        [SerializeField] internal DebugProbability DebugProbability;

        public IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters)
        {
            // A missing score is an error only when debug mode is off. With debug on, the debug
            // score is used instead.
            if (!DebugProbability.IsActive && !parameters.ContainsKey(PatternSpawnerManager.SCORE_KEY))
            {
                return Promise<PatternController>.Rejected(new SystemException("No " + PatternSpawnerManager.SCORE_KEY + " founded in parameters."));
            }

            // Unboxing with (float) needs the stored value to be a boxed float; any other numeric
            // type throws InvalidCastException.
            var score = parameters.ContainsKey(PatternSpawnerManager.SCORE_KEY) ? (float) parameters[PatternSpawnerManager.SCORE_KEY] : 0f;
            if (DebugProbability.IsActive)
            {
                score = DebugProbability.DebugScore;
            }

            var difficulty = GetRandomDifficulty(score);
            var difficultyParams = new Dictionary<string, object> {{PatternSpawnerManager.DIFFICULTY_KEY, difficulty}};
            
            // Only difficulty and, if given, position are forwarded; any other parameters are
            // dropped.
            if (parameters.ContainsKey(PatternSpawnerManager.POSITION_KEY))
            {
                difficultyParams.Add(PatternSpawnerManager.POSITION_KEY, parameters[PatternSpawnerManager.POSITION_KEY]);
            }
            
            return patternPicker.GetRandomPattern(difficultyParams);
        }

        internal int GetRandomDifficulty(float score)
        {
            // With a single level the score is ignored.
            if (DifficultyLevels.Count == 1) return DifficultyLevels[0].GetRandomDifficulty();

            // Levels are checked in list order, so they must be sorted by ascending MaxValue. For
            // example, with maxima 100 and 500, a score of 250 uses the second level. A score of
            // 500 or more matches none and gives difficulty 0.
            foreach (var level in DifficultyLevels)
            {
                if (score < level.MaxValue) return level.GetRandomDifficulty();
            }

            return 0;
        }
    }

    [Serializable]
    internal class ProbabilitiesDefinition
    {
        [SerializeField] internal float MaxValue;

        [SerializeField] internal List<ProbabiltyDefinition> Probabilities;

        /// <summary>
        /// If the weights add up to zero, the loop below finds nothing and the method returns 0.
        /// </summary>
        internal int GetRandomDifficulty()
        {
            var totalProbability = 0;
            foreach (var probability in Probabilities)
            {
                totalProbability += probability.Weight;
            }

            // The integer Random.Range excludes its upper bound, so rand is in 1..total inclusive.
            // With weights 2 and 3 (total 5), rand 1–2 picks the first entry and 3–5 the second.
            var rand = Random.Range(1, totalProbability + 1);
            foreach (var probability in Probabilities)
            {
                rand -= probability.Weight;
                if (rand <= 0) return probability.Difficulty;
            }

            return 0;
        }
    }
    
    [Serializable]
    internal class ProbabiltyDefinition
    {
        [SerializeField] internal int Difficulty;

        [SerializeField] internal int Weight;
    }

    [Serializable]
    internal class DebugProbability
    {
        [SerializeField] internal bool IsActive;

        [SerializeField] internal float DebugScore;
    }
}
