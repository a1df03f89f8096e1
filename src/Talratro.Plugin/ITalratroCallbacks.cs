/*
 * Joins the init, banner, banner-video, interstitial and rewarded callback interfaces into one
 * listener type.
 */
namespace Talratro
{
    public interface ITalratroCallbacks :
        ISdkInitCallback,
        IBannerCallback,
        IBannerVideoCallback,
        IInterstitialCallback,
        IRewardedCallback
    {
    }
}
