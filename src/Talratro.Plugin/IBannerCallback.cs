/*
 * Receives banner events from load through to destruction; only a failure carries a message, as a
 * string.
 */
namespace Talratro
{
    public interface IBannerCallback
    {
        void OnBannerLoaded();
        void OnBannerDisplayed();
        void OnBannerClicked();
        void OnBannerClosed();
        void OnBannerFailed(string error);
        void OnBannerDestroyed();
    }
}
