namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// The currencies of the shop; a category of the cloud names its currency in lower case.
    /// </summary>
    public enum CURRENCY
    {
        NONE,
        COINS,
        PREMIUM,
        IAP
    }
}
