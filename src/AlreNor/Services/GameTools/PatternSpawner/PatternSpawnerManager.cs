using System.Collections.Generic;
using RSG;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    /// <summary>
    /// The keys of the parameters handed from the spawner to its law and from the law to its picker.
    /// </summary>
    public static class PatternSpawnerManager
    {
        public const string SCORE_KEY = "score";
        public const string DIFFICULTY_KEY = "difficulty";
        public const string POSITION_KEY = "position";
    }

    /// <summary>
    /// Chooses what the next pattern should be (e.g. a difficulty by score) and asks the picker.
    /// </summary>
    public interface ISpawnLaw
    {
        IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters);
    }

    /// <summary>
    /// Gives a pattern matching the parameters a law chose.
    /// </summary>
    public interface IPatternPicker
    {
        IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters);
    }
}
