namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// Ad formats of the cross-promotion; CrossPromotionController maps each to its server name and
    /// media size.
    /// </summary>
    public enum CROSSPROMOTION_TYPE
    {
        POPUP,
        HUB_FEATURE,
        VIDEO_SQUARE_404_434,
        VIDEO_INTERSTITIAL_320_570,
        BANNER_728_90,
    }
}
