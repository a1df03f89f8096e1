/*
 * Receives rewarded ad events; the granted reward arrives as a Reward object, while failures and
 * show errors carry strings.
 */
namespace Talratro
{
    public interface IRewardedCallback
    {
        void RewardAdLoaded();
        void RewardAdDisplayed();
        void RewardAdFailed(string errorMsg);
        void RewardAdClicked();
        void RewardAdClosed();
        void RewardAdReward(Reward reward);
        void RewardAdShowError(string errorMsg);
    }
}
