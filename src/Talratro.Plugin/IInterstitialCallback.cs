/*
 * Receives interstitial ad events; a failure and a show error come through separate methods, each
 * with a message string.
 */
namespace Talratro
{
    public interface IInterstitialCallback
    {
        void OnInterstitialLoaded();
        void OnInterstitialDisplayed();
        void OnInterstitialFailed(string error);
        void OnInterstitialShowError(string errorMessage);
        void OnInterstitialClicked();
        void OnInterstitialClosed();
    }
}
