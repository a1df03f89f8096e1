/*
 * Interstitial formats to load, with implicit values Banner 0, Video 1 and All 2.
 */
namespace Talratro
{
    public enum InterstitialAdFormat
    {
        Banner,
        Video,
        All
    }
}
