namespace AlreNor.Services.MetaGame.Chest
{
    /// <summary>
    /// Where the player's chests are cached, offline and online alike.
    /// </summary>
    public static class ChestController
    {
        public const string CACHE_KEY = "USER_CHESTS";
    }
}
