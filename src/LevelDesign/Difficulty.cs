namespace Entities.LevelDesign
{
    /// <summary>
    /// Difficulty of a pattern; a level's DifficultyComposition lists one per random pattern, and
    /// Finish picks a pattern holding the finish line, so a random level lists it last.
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        Finish
    }
}
