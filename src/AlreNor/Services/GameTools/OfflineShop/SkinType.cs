namespace AlreNor.Services.GameTools.OfflineShop
{
    /// <summary>
    /// How a skin is unlocked. The values match PlayerCell's locked modes; a skin of type None gets
    /// no cell.
    /// </summary>
    public enum SkinType
    {
        None = -1,
        Basic = 0,
        Rewarded,
        Social,
        Premium,
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        Custom5,
        Custom6,
        Custom7,
        Custom8,
        Custom9
    }
}
