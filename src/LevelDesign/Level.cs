using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LevelDesign
{
    [CreateAssetMenu]
    public class Level : ScriptableObject
    {
        /// <summary>
        /// When true, FixedComposition gives the course section order instead of
        /// DifficultyComposition.
        /// </summary>
        public bool HasFixedComposition;

        public List<Entities.LevelDesign.Difficulty> DifficultyComposition;

        public List<Pattern> FixedComposition;
    }
}
