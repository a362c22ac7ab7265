namespace Challenges
{
    /// <summary>
    /// What a challenge counts; ChallengeManager advances the current challenge on the matching event.
    /// </summary>
    public enum ChallengeType
    {
        Flip,
        Hit,
        CoinCollect,
        DontDie,
        FinishFirst
    }
}
