// Stand-in for the Talratro Android SDK's Java class ai.talratro.android.plugin.TalratroPlugin, an ad
// service that can't run here: the methods the plugin's Android bridge calls. Each prints the call,
// keeps the state that the queries answer and sends the receiver the Unity messages the call leads to.
using System;
using UnityEngine;

namespace ai.talratro.android.plugin
{
    public sealed class TalratroPlugin
    {
        private static readonly TalratroPlugin Instance = new TalratroPlugin();
        private string receiver;
        private bool sdkReady;
        private bool interstitialReady;
        private string rewardedPlacementId;

        public static TalratroPlugin getInstance()
        {
            return Instance;
        }

        public void setUnityReceiver(string gameObjectName)
        {
            Print(nameof(setUnityReceiver), gameObjectName);
            receiver = gameObjectName;
        }

        public void initSDK(int accountId, int appId, bool shareGeoLocation, bool testMode, bool isCoppa)
        {
            Print(nameof(initSDK), accountId, appId, shareGeoLocation, testMode, isCoppa);
            sdkReady = true;
            Send("OnSdkInitialized");
        }

        public bool isSdkReady()
        {
            Print(nameof(isSdkReady));
            return sdkReady;
        }

        public void createBanner(string placementId, int width, int height, int gravity, int autoRefreshSec, bool video)
        {
            Print(nameof(createBanner), placementId, width, height, gravity, autoRefreshSec, video);
            Send("OnBannerLoaded");
            Send("OnBannerDisplayed");
        }

        public void destroyBanner()
        {
            Print(nameof(destroyBanner));
            Send("OnBannerDestroyed");
        }

        public void loadInterstitial(string placementId, int adFormat)
        {
            Print(nameof(loadInterstitial), placementId, adFormat);
            interstitialReady = true;
            Send("OnInterstitialLoaded");
        }

        public bool isInterstitialReady()
        {
            Print(nameof(isInterstitialReady));
            return interstitialReady;
        }

        public void showInterstitial()
        {
            Print(nameof(showInterstitial));
            if (!interstitialReady)
            {
                Send("OnInterstitialShowError", "No interstitial is loaded.");
                return;
            }

            interstitialReady = false;
            Send("OnInterstitialDisplayed");
            Send("OnInterstitialClosed");
        }

        public void loadRewarded(string placementId)
        {
            Print(nameof(loadRewarded), placementId);
            rewardedPlacementId = placementId;
            Send("RewardAdLoaded");
        }

        public bool isRewardReady()
        {
            Print(nameof(isRewardReady));
            return rewardedPlacementId != null;
        }

        public void showRewarded()
        {
            Print(nameof(showRewarded));
            if (rewardedPlacementId == null)
            {
                Send("RewardAdShowError", "No rewarded ad is loaded.");
                return;
            }

            Send("RewardAdDisplayed");
            Send("RewardAdReward", $"{{\"count\":1,\"type\":\"reward\",\"ext\":\"{rewardedPlacementId}\"}}");
            Send("RewardAdClosed");
            rewardedPlacementId = null;
        }

        public void setTestMode(bool testMode)
        {
            Print(nameof(setTestMode), testMode);
        }

        public void shareGeoLocation(bool shouldShare)
        {
            Print(nameof(shareGeoLocation), shouldShare);
        }

        public void setGlobalOrtbConfig(string targetingParams)
        {
            Print(nameof(setGlobalOrtbConfig), targetingParams);
        }

        public void setGDPRConsentString(string gdprConsentString)
        {
            Print(nameof(setGDPRConsentString), gdprConsentString);
        }

        public void setSubjectToGDPR(bool gdprConsent)
        {
            Print(nameof(setSubjectToGDPR), gdprConsent);
        }

        public void setSubjectToCOPPA(bool coppaConsent)
        {
            Print(nameof(setSubjectToCOPPA), coppaConsent);
        }

        private static void Print(string method, params object[] args)
        {
            Console.WriteLine($"[TalratroPlugin] {method}({string.Join(", ", args)})");
        }

        /// <summary>UnitySendMessage: the message goes to the receiver's GameObject.</summary>
        private void Send(string method, string message = "")
        {
            GameObject.Find(receiver)?.SendMessage(method, message);
        }
    }
}
