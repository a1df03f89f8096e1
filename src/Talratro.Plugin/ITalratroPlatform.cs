namespace Talratro
{
    public interface ITalratroPlatform
    {
        /// <summary>
        /// The default name is compiled into each caller, so changing it here only reaches callers
        /// once they are rebuilt.
        /// </summary>
        void SetUnityReceiver(string gameObjectName = "TalratroCallbacks");
        void Init(int accountId, int appId, bool shareGeoLocation, bool testMode, bool isCoppa);
        bool IsSdkInitialized();

        /// <summary>
        /// Takes raw ints rather than AdSize, so callers pass width and height as explicit numbers.
        /// </summary>
        void CreateBanner(
            string placementId,
            int width,
            int height,
            int placement,
            int autoRefreshSec,
            bool video
        );
        void DestroyBanner();

        /// <summary>
        /// adFormat is a plain int; InterstitialAdFormat members convert to 0, 1 and 2 in
        /// declaration order.
        /// </summary>
        void LoadInterstitial(string placementId, int adFormat);
        bool IsInterstitialReady();
        void ShowInterstitial();

        void LoadRewarded(string placementId);
        bool IsRewardedReady();
        void ShowRewarded();

        // Function used for testing SDK, Use this function to get test ads
        void SetTestMode(bool testMode);

        void ShareGeoLocation(bool shouldShare);

        // Use this function to set your custom ORTB parameters. These parameters are used for targeting your ad to specific audiences.
        void SetGlobalOrtbConfig(string targetingParams);

        // Use this function to set your GDPR consent sting. This string is used to obtain your users’ consent to the processing of their person data according to General Data Protection Regulation (GDPR) regulations.
        void SetGdprConsentString(string gdprConsentString);

        // Use this function to set consent for GDPR. This consent is used to obtain your users’ consent to the processing of their person data according to General Data Protection Regulation (GDPR) regulations.
        void SetSubjectToGdpr(bool gdprConsent);

        //  Use this function to set consent for COPPA. This consent is used to protect your users’ data.
        void SetSubjectToCoppa(bool coppaConsent);
    }
}
