/*
 * Runs each public TalratroSdk call once on the iPhone platform and checks, through the printed
 * [TalratroiOS] lines, that every call reaches the native iOS entry points with the expected
 * arguments. The settings enable only iOS, give it its own app id and placement ids, and turn on
 * geo-location sharing, so the values below come from iOSData rather than from the Android
 * section.
 */
using UnityEngine;
using Xunit;

namespace Talratro.Tests
{
    public class IosTests : UnityProject
    {
        [Fact]
        public void EveryCallReachesTheNativeSdkOnIPhone()
        {
            var log = Start(RuntimePlatform.IPhonePlayer, """
                "accountId": 11, "enableIOS": true, "shareGeoLocation": true,
                "iOSData": { "appId": 33, "bannerPlacementId": "banner-i", "interstitialPlacementId": "inter-i", "rewardedPlacementId": "reward-i" }
                """);
            log += Output(() =>
            {
                TalratroSdk.Init();
                Assert.True(TalratroSdk.IsSdkInitialized());
                TalratroSdk.CreateBanner(size: AdSize.LargeBanner, placement: BannerPlacement.BottomCenter);
                TalratroSdk.DestroyBanner();
                TalratroSdk.LoadInterstitial();
                Assert.True(TalratroSdk.IsInterstitialReady());
                TalratroSdk.ShowInterstitial();
                // Showing uses up the loaded interstitial, so readiness must go back to false.
                Assert.False(TalratroSdk.IsInterstitialReady());
                TalratroSdk.LoadRewarded();
                Assert.True(TalratroSdk.IsRewardedReady());
                TalratroSdk.ShowRewarded();
                TalratroSdk.SetTestMode(true);
                TalratroSdk.ShareGeoLocation(false);
                TalratroSdk.SetGlobalOrtbConfig("{\"genre\":\"puzzle\"}");
                TalratroSdk.SetGdprConsentString(null);
                TalratroSdk.SetSubjectToGdpr(true);
                TalratroSdk.SetSubjectToCoppa(true);
            });

            // Init gets account 11, iOS app id 33 and its three flags as 1 or 0, where the leading
            // 1 is the shareGeoLocation true from settings. LargeBanner becomes 300 by 100 with
            // the default 60-second refresh, booleans such as SetTestMode(true) arrive as 1, and
            // the null consent string prints as empty.
            AssertLines(log,
                "Log: [Talratro] Selected platform implementation: Talratro.TalratroUnityPluginiOS",
                "[TalratroiOS] TalratroInit(11, 33, 1, 0, 0)",
                "[TalratroiOS] TalratroCreateBanner(banner-i, 300, 100, 18, 60, 0)",
                "[TalratroiOS] TalratroDestroyBanner()",
                "[TalratroiOS] TalratroLoadInterstitial(inter-i, 2)",
                "[TalratroiOS] TalratroShowInterstitial()",
                "[TalratroiOS] TalratroLoadRewarded(reward-i)",
                "[TalratroiOS] TalratroShowRewarded()",
                "[TalratroiOS] TalratroSetTestMode(1)",
                "[TalratroiOS] TalratroShareGeoLocation(0)",
                "[TalratroiOS] TalratroSetGlobalOrtbConfig({\"genre\":\"puzzle\"})",
                "[TalratroiOS] TalratroSetGdprConsentString()",
                "[TalratroiOS] TalratroSetSubjectToGdpr(1)",
                "[TalratroiOS] TalratroSetSubjectToCoppa(1)");
        }
    }
}
