namespace Example
{
    /// <summary>The CrossPromoInterstitial and hub scenes (placeholder until the crosspromo developer writes it).</summary>
    public static class CrossPromoScenes
    {
        public static void Register()
        {
        }
    }
}
