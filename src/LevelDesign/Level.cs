/*
 * Asset describing a level either as a fixed list of patterns or as a list of difficulties for
 * random patterns. HasFixedComposition picks which one applies, and the other accessor returns a
 * new empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LevelDesign
{
    [CreateAssetMenu]
    public class Level : ScriptableObject
    {
        public bool HasFixedComposition;

        public List<Entities.LevelDesign.Difficulty> DifficultyComposition;

        public List<Pattern> FixedComposition;

        public List<Pattern> Content => HasFixedComposition ? FixedComposition : new List<Pattern>();

        public List<Entities.LevelDesign.Difficulty> RandomPatternDifficulty =>
            HasFixedComposition ? new List<Entities.LevelDesign.Difficulty>() : DifficultyComposition;
    }
}
