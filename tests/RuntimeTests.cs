/*
 * Exercises the runtime plugin on the Android and editor platforms. The tests check which bridge
 * Start selects, how settings and arguments turn into calls on the Android SDK class, and how
 * native Unity messages come back to the registered listeners. Each test starts the player with
 * written settings and can register a Recorder as the all-in-one listener. It then compares the
 * printed [TalratroPlugin] lines and the recorded callback calls.
 */
using System;
using UnityEngine;
using UnityEngine.Android;
using Xunit;

namespace Talratro.Tests
{
    public class RuntimeTests : UnityProject
    {
        /// <summary>
        /// Registers one Recorder proxy as the listener for every callback interface and returns
        /// it, so the test can read the calls it logged.
        /// </summary>
        private static Recorder Listen()
        {
            TalratroCallbacks.Instance.SetCallbacks(Recorder.Listen<ITalratroCallbacks>(out var recorder));
            return recorder;
        }

        [Theory]
        [InlineData(RuntimePlatform.LinuxEditor, "Talratro.TalratroUnityPluginEditor")]
        [InlineData(RuntimePlatform.Android, "Talratro.TalratroUnityPluginAndroid")]
        public void StartHandsThePlatformsBridgeToTheSdk(RuntimePlatform platform, string bridge)
        {
            // With the same Android settings, the editor platform gets the editor bridge and the
            // Android player gets the Android one.
            var log = Start(platform, AndroidSettings);

            Assert.Contains("Log: [Talratro] Selected platform implementation: " + bridge, log);
        }

        [Fact]
        public void StartWithBothPlatformsDisabledLogsTheErrorAndHandsNothing()
        {
            // No platform is enabled, so Start logs an error and leaves no platform set, and later
            // calls such as IsSdkInitialized throw InvalidOperationException.
            var log = Start(RuntimePlatform.LinuxEditor, "\"accountId\": 11");

            Assert.Contains("Error: [Talratro] Android and iOS are both disabled in TalratroSettings.", log);
            Assert.Throws<InvalidOperationException>(() => TalratroSdk.IsSdkInitialized());
        }

        [Fact]
        public void AndroidDisabledStopsTheStartAndEachCallWithTheWarning()
        {
            // Only iOS is enabled, but the player runs on Android.
            var log = Start(RuntimePlatform.Android, "\"accountId\": 11, \"enableIOS\": true");
            log += Output(() =>
            {
                TalratroSdk.Init();
                TalratroSdk.CreateBanner("banner");
                TalratroSdk.LoadInterstitial("interstitial");
                TalratroSdk.ShowRewarded();
                TalratroSdk.SetTestMode(true);
            });

            Assert.Contains("Warning: [Talratro] Android build detected, but Android is disabled in TalratroSettings.", log);
            // Five calls give five warnings. The start-time warning ("Android build detected, but
            // …") is worded differently, so it does not match this exact line and is not counted.
            Assert.Equal(5, Count(log, "Warning: [Talratro] Android is disabled in TalratroSettings."));
            Assert.DoesNotContain("[TalratroPlugin]", log);
        }

        [Fact]
        public void InitReachesTheSdkWithTheAccountAndAppId()
        {
            // With this setup initSDK must get account 11 and Android app id 22, followed by
            // shareGeoLocation false (left unset), testMode true and isCoppa true, in that order.
            Start(RuntimePlatform.Android, AndroidSettings + ", \"testMode\": true, \"isCoppa\": true");
            var callbacks = Listen();

            var log = Output(TalratroSdk.Init);

            Assert.Contains("[TalratroPlugin] initSDK(11, 22, False, True, True)", log);
            Assert.True(TalratroSdk.IsSdkInitialized());
            Assert.Equal(new[] { "OnSdkInitialized()" }, callbacks.Calls);
        }

        [Theory]
        [InlineData(0, 22)]
        [InlineData(11, 0)]
        public void InitWithoutAccountOrAppIdLogsTheError(int accountId, int appId)
        {
            Start(RuntimePlatform.Android, $"\"accountId\": {accountId}, \"enableAndroid\": true, \"androidData\": {{ \"appId\": {appId} }}");

            var log = Output(TalratroSdk.Init);

            Assert.Contains("Error: [Talratro] Invalid account id or app id for current platform.", log);
            Assert.DoesNotContain("initSDK", log);
        }

        [Fact]
        public void BannerGetsItsSizeGravityAndDefaultPlacementIdAndIsDestroyed()
        {
            Start(RuntimePlatform.Android, AndroidSettings);
            var callbacks = Listen();

            var log = Output(() =>
            {
                // With only a size and a placement given, the id comes from settings (banner-a),
                // the refresh defaults to 60 s, and BottomCenter becomes Android gravity 81, which
                // is BOTTOM 80 | CENTER_HORIZONTAL 1.
                TalratroSdk.CreateBanner(size: AdSize.MediumRectangle, placement: BannerPlacement.BottomCenter);
                TalratroSdk.CreateBanner(size: AdSize.VideoBanner, autoRefreshSec: 30, video: true);
                TalratroSdk.CreateBanner("mine");
                TalratroSdk.DestroyBanner();
            });

            // The second call has video true, so it switches to bannerVideoPlacementId video-a and
            // keeps its 30 s refresh; with no placement given, gravity is 48 (TOP). With only an
            // id, the size defaults to 320x50.
            AssertLines(log,
                "[TalratroPlugin] createBanner(banner-a, 300, 250, 81, 60, False)",
                "[TalratroPlugin] createBanner(video-a, 300, 250, 48, 30, True)",
                "[TalratroPlugin] createBanner(mine, 320, 50, 48, 60, False)",
                "[TalratroPlugin] destroyBanner()");
            Assert.Contains("OnBannerLoaded()", callbacks.Calls);
            // The destroy callback must be the last call recorded.
            Assert.Equal("OnBannerDestroyed()", callbacks.Calls[^1]);
        }

        [Fact]
        public void PlacementFlagsBecomeAndroidGravityAndSizesBecomePixels()
        {
            Start(RuntimePlatform.Android, AndroidSettings);

            var log = Output(() =>
            {
                TalratroSdk.CreateBanner("p", AdSize.Banner300X50, BannerPlacement.TopLeft);
                TalratroSdk.CreateBanner("p", AdSize.LargeBanner, BannerPlacement.CenterVertical);
                TalratroSdk.CreateBanner("p", AdSize.FullSizeBanner, BannerPlacement.Fill);
                TalratroSdk.CreateBanner("p", AdSize.Leaderboard, BannerPlacement.Bottom | BannerPlacement.Right);
            });

            // TopLeft is TOP 48 | LEFT 3 = 51, CenterVertical is 16 and Fill is 119, and Bottom |
            // Right gives 80 | 5 = 85. The sizes map to 300x100 for LargeBanner, 468x60 for
            // FullSizeBanner and 728x90 for Leaderboard.
            AssertLines(log,
                "createBanner(p, 300, 50, 51, 60, False)",
                "createBanner(p, 300, 100, 16, 60, False)",
                "createBanner(p, 468, 60, 119, 60, False)",
                "createBanner(p, 728, 90, 85, 60, False)");
        }

        [Fact]
        public void MissingPlacementIdStopsTheCallWithTheError()
        {
            // The banner id is present but empty, and the interstitial and rewarded ids are
            // absent. Each of the three argument-less loads must log the error and never reach the
            // SDK class.
            Start(RuntimePlatform.Android, "\"accountId\": 11, \"enableAndroid\": true, \"androidData\": { \"appId\": 22, \"bannerPlacementId\": \"\" }");

            var log = Output(() =>
            {
                TalratroSdk.CreateBanner();
                TalratroSdk.LoadInterstitial();
                TalratroSdk.LoadRewarded();
            });

            Assert.Equal(3, Count(log, "Error: [Talratro] Placement id is required."));
            Assert.DoesNotContain("[TalratroPlugin]", log);
        }

        [Fact]
        public void InterstitialLoadsIsReadyAndShows()
        {
            Start(RuntimePlatform.Android, AndroidSettings);
            var callbacks = Listen();

            var log = Output(() => TalratroSdk.LoadInterstitial(adFormat: InterstitialAdFormat.Video));
            Assert.True(TalratroSdk.IsInterstitialReady());
            log += Output(TalratroSdk.ShowInterstitial);

            // InterstitialAdFormat.Video reaches the SDK as format 1.
            AssertLines(log, "[TalratroPlugin] loadInterstitial(inter-a, 1)", "[TalratroPlugin] showInterstitial()");
            // The show consumed the load, so a second show would need a new load.
            Assert.False(TalratroSdk.IsInterstitialReady());
            Assert.Equal(new[] { "OnInterstitialLoaded()", "OnInterstitialDisplayed()", "OnInterstitialClosed()" }, callbacks.Calls);
        }

        [Fact]
        public void RewardedLoadsIsReadyAndShowsTheReward()
        {
            Start(RuntimePlatform.Android, AndroidSettings);
            var callbacks = Listen();

            var log = Output(() => TalratroSdk.LoadRewarded());
            Assert.True(TalratroSdk.IsRewardedReady());
            log += Output(TalratroSdk.ShowRewarded);

            AssertLines(log, "[TalratroPlugin] loadRewarded(reward-a)", "[TalratroPlugin] showRewarded()");
            Assert.False(TalratroSdk.IsRewardedReady());
            // The reward arrives as JSON with count 1, type reward and the placement id as ext.
            // The Recorder prints only a parsed Reward as "count type ext", so this line proves
            // the JSON became a Reward.
            Assert.Contains("RewardAdReward(1 reward reward-a)", callbacks.Calls);
        }

        [Fact]
        public void PrivacyAndTargetingReachTheSdkAndGeoLocationAsksForThePermission()
        {
            Start(RuntimePlatform.Android, AndroidSettings);

            var log = Output(() =>
            {
                TalratroSdk.SetTestMode(true);
                TalratroSdk.ShareGeoLocation(true);
                // A null config is still passed through and prints as an empty argument.
                TalratroSdk.SetGlobalOrtbConfig(null);
                TalratroSdk.SetGdprConsentString("consent");
                TalratroSdk.SetSubjectToGdpr(true);
                TalratroSdk.SetSubjectToCoppa(false);
            });

            AssertLines(log,
                "[TalratroPlugin] setTestMode(True)",
                "[TalratroPlugin] shareGeoLocation(True)",
                "[TalratroPlugin] setGlobalOrtbConfig()",
                "[TalratroPlugin] setGDPRConsentString(consent)",
                "[TalratroPlugin] setSubjectToGDPR(True)",
                "[TalratroPlugin] setSubjectToCOPPA(False)");
            // Turning geo-location sharing on is expected to request the coarse location
            // permission, and the test expects that permission to be granted afterwards.
            Assert.True(Permission.HasUserAuthorizedPermission("android.permission.ACCESS_COARSE_LOCATION"));
        }

        [Fact]
        public void CallbacksReachTheTypedAndTheAllInOneListenersWithTheParsedReward()
        {
            Start(RuntimePlatform.Android, AndroidSettings);
            var all = Recorder.Listen<ITalratroCallbacks>(out var allCalls);

            // Getting the instance and setting the callbacks is expected to register the
            // GameObject named TalratroCallbacks as the SDK's message receiver.
            var log = Output(() => TalratroCallbacks.Instance.SetCallbacks(all));
            // This banner-only listener is added after the all-in-one one, and both must still get
            // banner messages.
            TalratroCallbacks.Instance.SetBannerCallbacks(Recorder.Listen<IBannerCallback>(out var bannerCalls));
            var receiver = GameObject.Find("TalratroCallbacks");
            // The messages go straight to the receiver GameObject with raw string payloads, in the
            // same way the SDK class's Send delivers them. The reward payload is JSON.
            Output(() =>
            {
                receiver.SendMessage("OnBannerFailed", "no fill");
                receiver.SendMessage("RewardAdReward", "{\"count\":5,\"type\":\"gems\",\"ext\":\"level-2\"}");
            });

            Assert.Contains("[TalratroPlugin] setUnityReceiver(TalratroCallbacks)", log);
            // Instance must be the one TalratroCallbacks component found in the scene.
            Assert.Same(TalratroCallbacks.Instance, UnityEngine.Object.FindObjectOfType<TalratroCallbacks>());
            Assert.Equal(new[] { "OnBannerFailed(no fill)" }, bannerCalls.Calls);
            // The banner listener sees only the banner call, while the all-in-one listener sees
            // both, with the reward JSON parsed into count 5, type gems and ext level-2.
            Assert.Equal(new[] { "OnBannerFailed(no fill)", "RewardAdReward(5 gems level-2)" }, allCalls.Calls);
        }
    }
}
