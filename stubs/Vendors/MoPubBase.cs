// Stand-in for the MoPub SDK's MoPubBase: only its banner size and position enums, which
// MoPubPlateformIds serializes and MoPubProvider prints when it shows a banner.
public class MoPubBase
{
    public enum BannerType
    {
        Size320x50,
        Size300x250,
    }

    public enum AdPosition
    {
        BottomCenter,
        TopCenter,
    }
}
