/*
 * Lists seven banner size choices; their implicit values run from zero to six.
 */
namespace Talratro
{
    public enum AdSize
    {
        Banner320X50,
        Banner300X50,
        LargeBanner,
        MediumRectangle,
        FullSizeBanner,
        Leaderboard,
        VideoBanner
    }
}
