/*
 * Exposes the static API the game calls and puts every call through the same gate before
 * forwarding it to the platform implementation stored in _platform. EnsureSettingsAndPlatform
 * first loads TalratroSettings, then requires the current platform to be enabled, and only then
 * requires a platform to have been set. A failure in either of the first two checks logs and
 * returns early, while a missing platform throws. When the caller passes null, placement ids
 * default to the running platform's values in TalratroSettings, and banner sizes and positions are
 * turned into pixel sizes and native position values here. TalratroSettings is the
 * ScriptableObject holding credentials, per-platform ids and flags, loaded once from Resources and
 * cached.
 */
using UnityEngine;

namespace Talratro
{
    /// <summary>
    /// Public Talratro API for Unity. This class only provides static facade methods and forwards work
    /// to a platform implementation selected by <see cref="TalratroUnityPlugin"/> during startup.
    /// </summary>
    public static class TalratroSdk
    {
        /// <summary>
        /// Null until TalratroUnityPlugin.Initialize calls SetPlatform; every forwarding method
        /// reads it.
        /// </summary>
        private static ITalratroPlatform _platform;

        internal static void SetPlatform(ITalratroPlatform platform)
        {
            // Rejecting null here means later code only has to check whether SetPlatform was ever
            // called.
            _platform = platform ?? throw new System.ArgumentNullException(nameof(platform));
        }

        /// <summary>
        /// Unlike the settings checks, this throws instead of logging, so calling before setup
        /// surfaces as an exception rather than a silent no-op.
        /// </summary>
        private static void EnsurePlatform()
        {
            if (_platform == null)
            {
                throw new System.InvalidOperationException(
                    "TalratroSdk.SetPlatform(...) was not called before using TalratroSdk.");
            }
        }

        /// <summary>
        /// Returns null when no TalratroSettings asset is found at the Resources path.
        /// </summary>
        private static TalratroSettings GetSettingsOrLogError()
        {
            var settings = TalratroSettings.Instance;
            if (settings == null)
            {
                Debug.LogError("[Talratro] Required TalratroSettings is missing.");
                return null;
            }

            return settings;
        }

        /// <summary>
        /// Only iOS and Android are gated by flags; the editor and every other platform count as
        /// enabled, so the editor stub can still be reached.
        /// </summary>
        private static bool IsCurrentPlatformEnabled(TalratroSettings settings)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return settings.IOSEnabled;

                case RuntimePlatform.Android:
                    return settings.AndroidEnabled;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Logs a warning that names the disabled platform, so each blocked call leaves a trace in
        /// the log.
        /// </summary>
        private static bool ValidateCurrentPlatformEnabled(TalratroSettings settings)
        {
            if (IsCurrentPlatformEnabled(settings))
            {
                return true;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    Debug.LogWarning("[Talratro] iOS is disabled in TalratroSettings.");
                    return false;

                case RuntimePlatform.Android:
                    Debug.LogWarning("[Talratro] Android is disabled in TalratroSettings.");
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// The order matters. On a device whose platform is disabled, Initialize returns without
        /// setting a platform, and this check returns false at the enable test before
        /// EnsurePlatform can throw.
        /// </summary>
        private static bool EnsureSettingsAndPlatform(out TalratroSettings settings)
        {
            settings = GetSettingsOrLogError();
            if (settings == null)
            {
                return false;
            }

            if (!ValidateCurrentPlatformEnabled(settings))
            {
                return false;
            }

            EnsurePlatform();
            return true;
        }

        private static void LogMissingPlacementId()
        {
            Debug.LogError("[Talratro] Placement id is required.");
        }

        /// <summary>
        /// Runs the gate before validating the name, so with settings missing or the platform
        /// disabled, even an empty name is not reported.
        /// </summary>
        internal static void SetUnityReceiver(string gameObjectName = nameof(TalratroCallbacks))
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(gameObjectName))
            {
                Debug.LogError("[Talratro] Callback receiver GameObject name is required.");
                return;
            }

            _platform.SetUnityReceiver(gameObjectName);
        }

        /// <summary>
        /// In the editor GetAppId returns 0, so Init logs the invalid-id error and never reaches
        /// the platform there. On Android or iOS both AccountId and the platform's appId must be
        /// positive.
        /// </summary>
        public static void Init()
        {
            if (!EnsureSettingsAndPlatform(out var settings))
            {
                return;
            }

            // Debug is the most verbose level, and this message appears only at that level.
            if (settings.GetLogLevel == TalratroSettings.LogLevel.Debug)
            {
                Debug.Log("[Talratro] Initializing SDK with TalratroSettings credentials.");
            }

            if (settings.AccountId <= 0 || settings.GetAppId() <= 0)
            {
                Debug.LogError("[Talratro] Invalid account id or app id for current platform.");
                return;
            }

            // Credentials and flags come from the settings asset; the runtime setters further down
            // do not change these stored values.
            _platform.Init(
                settings.AccountId,
                settings.GetAppId(),
                settings.ShareGeoLocation,
                settings.TestMode,
                settings.IsCoppa);
        }

        public static bool IsSdkInitialized()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return false;
            }

            return _platform.IsSdkInitialized();
        }

        /// <summary>
        /// Sizes and positions are converted here only on iOS and Android; on other platforms the
        /// call logs and returns without reaching the platform implementation.
        /// </summary>
        public static void CreateBanner(
            string placementId = null,
            AdSize size = AdSize.Banner320X50,
            BannerPlacement placement = BannerPlacement.Top,
            int autoRefreshSec = 60,
            bool video = false)
        {
            if (!EnsureSettingsAndPlatform(out var settings))
            {
                return;
            }

            // Only null triggers the fallback to settings. An empty string from the caller skips
            // it and is then rejected as missing.
            if (placementId == null)
            {
                placementId = video
                    ? settings.GetBannerVideoPlacementId()
                    : settings.GetBannerPlacementId();
            }

            if (string.IsNullOrEmpty(placementId))
            {
                LogMissingPlacementId();
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                {
                    // iOS receives the BannerPlacement value cast to int as-is, so the enum's
                    // numeric values are what arrives there.
                    var adSize = GetAdSize(size);
                    _platform.CreateBanner(
                        placementId,
                        adSize.x,
                        adSize.y,
                        (int)placement,
                        autoRefreshSec,
                        video);
                    break;
                }

                case RuntimePlatform.Android:
                {
                    // Android receives Gravity bits instead. For example, Bottom plus
                    // CenterHorizontal becomes 80 | 1 = 81.
                    var gravity = GetAndroidGravity(placement);
                    var adSize = GetAdSize(size);
                    _platform.CreateBanner(
                        placementId,
                        adSize.x,
                        adSize.y,
                        gravity,
                        autoRefreshSec,
                        video);
                    break;
                }

                default:
                    // Logged without consulting the log level, and no platform call is made.
                    Debug.Log("[Talratro] CreateBanner called on unsupported platform: " + Application.platform);
                    break;
            }
        }

        public static void DestroyBanner()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.DestroyBanner();
        }

        /// <summary>
        /// The interstitial format enum is passed as its integer value; placement ids follow the
        /// same null and empty rules as CreateBanner.
        /// </summary>
        public static void LoadInterstitial(
            string placementId = null,
            InterstitialAdFormat adFormat = InterstitialAdFormat.All)
        {
            if (!EnsureSettingsAndPlatform(out var settings))
            {
                return;
            }

            if (placementId == null)
            {
                placementId = settings.GetInterstitialPlacementId();
            }

            if (string.IsNullOrEmpty(placementId))
            {
                LogMissingPlacementId();
                return;
            }

            _platform.LoadInterstitial(placementId, (int)adFormat);
        }

        /// <summary>
        /// A false result can mean either not ready or blocked by the gate; the two cases are not
        /// distinguished.
        /// </summary>
        public static bool IsInterstitialReady()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return false;
            }

            return _platform.IsInterstitialReady();
        }

        public static void ShowInterstitial()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.ShowInterstitial();
        }

        /// <summary>
        /// A null placementId falls back to the rewarded id for the running platform; an empty one
        /// is rejected.
        /// </summary>
        public static void LoadRewarded(string placementId = null)
        {
            if (!EnsureSettingsAndPlatform(out var settings))
            {
                return;
            }

            if (placementId == null)
            {
                placementId = settings.GetRewardedPlacementId();
            }

            if (string.IsNullOrEmpty(placementId))
            {
                LogMissingPlacementId();
                return;
            }

            _platform.LoadRewarded(placementId);
        }

        public static bool IsRewardedReady()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return false;
            }

            return _platform.IsRewardedReady();
        }

        public static void ShowRewarded()
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.ShowRewarded();
        }

        /// <summary>
        /// This and the consent and targeting setters below forward their argument directly and
        /// leave the TalratroSettings asset unchanged.
        /// </summary>
        public static void SetTestMode(bool testMode)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.SetTestMode(testMode);
        }

        public static void ShareGeoLocation(bool shouldShare)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.ShareGeoLocation(shouldShare);
        }

        /// <summary>
        /// The targeting string is passed through with no validation here.
        /// </summary>
        public static void SetGlobalOrtbConfig(string targetingParams)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.SetGlobalOrtbConfig(targetingParams);
        }

        public static void SetGdprConsentString(string gdprConsentString)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.SetGdprConsentString(gdprConsentString);
        }

        public static void SetSubjectToGdpr(bool gdprConsent)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.SetSubjectToGdpr(gdprConsent);
        }

        public static void SetSubjectToCoppa(bool coppaConsent)
        {
            if (!EnsureSettingsAndPlatform(out _))
            {
                return;
            }

            _platform.SetSubjectToCoppa(coppaConsent);
        }

        /// <summary>
        /// Each BannerPlacement flag that is set ORs in its Gravity constant, so Top plus Left
        /// gives 48 | 3 = 51, and no flags set gives 0.
        /// </summary>
        private static int GetAndroidGravity(BannerPlacement placement)
        {
            var gravity = 0;

            if (placement.HasFlag(BannerPlacement.Top))
            {
                gravity |= 48; // Gravity.TOP
            }

            if (placement.HasFlag(BannerPlacement.Bottom))
            {
                gravity |= 80; // Gravity.BOTTOM
            }

            if (placement.HasFlag(BannerPlacement.Left))
            {
                gravity |= 3; // Gravity.LEFT
            }

            if (placement.HasFlag(BannerPlacement.Right))
            {
                gravity |= 5; // Gravity.RIGHT
            }

            if (placement.HasFlag(BannerPlacement.CenterHorizontal))
            {
                gravity |= 1; // Gravity.CENTER_HORIZONTAL
            }

            if (placement.HasFlag(BannerPlacement.CenterVertical))
            {
                gravity |= 16; // Gravity.CENTER_VERTICAL
            }

            return gravity;
        }

        /// <summary>
        /// Returns width in x and height in y, which CreateBanner passes as pixel width and height.
        /// VideoBanner shares the 300x250 size of MediumRectangle. Any value outside the listed
        /// cases logs an error and falls back to 320x50.
        /// </summary>
        private static Vector2Int GetAdSize(AdSize size)
        {
            switch (size)
            {
                case AdSize.Banner320X50:
                    return new Vector2Int(320, 50);

                case AdSize.Banner300X50:
                    return new Vector2Int(300, 50);

                case AdSize.MediumRectangle:
                    return new Vector2Int(300, 250);

                case AdSize.VideoBanner:
                    return new Vector2Int(300, 250);

                case AdSize.LargeBanner:
                    return new Vector2Int(300, 100);

                case AdSize.FullSizeBanner:
                    return new Vector2Int(468, 60);

                case AdSize.Leaderboard:
                    return new Vector2Int(728, 90);

                default:
                    Debug.LogError($"[Talratro] Invalid banner size {size}, defaulting to 320x50.");
                    return new Vector2Int(320, 50);
            }
        }
    }

    /// <summary>
    /// Runtime settings stored in Resources/TalratroSettings.
    /// </summary>
    public class TalratroSettings : ScriptableObject
    {
        /// <summary>
        /// Resources.Load resolves this path relative to a Resources folder, so the asset must be
        /// named TalratroSettings and sit directly inside one.
        /// </summary>
        private const string ResourcePath = nameof(TalratroSettings);
        private static TalratroSettings _instance;

        /// <summary>
        /// Of these levels, only Debug is tested in the code here; Info and Error suppress the same
        /// debug messages.
        /// </summary>
        public enum LogLevel
        {
            Debug,
            Info,
            Error
        }

        [SerializeField] private string pluginVersion = "1.0.0";
        [SerializeField] [Header("Credentials:")] [Tooltip("Your Talratro account Id")]
        private int accountId;

        /// <summary>
        /// Both flags default to false, and Initialize refuses to set a platform when both are
        /// false, so a new asset must enable at least one.
        /// </summary>
        [SerializeField] private bool enableAndroid = false;
        [SerializeField] private bool enableIOS = false;

        /// <summary>
        /// One Data block per platform; each getter picks a block by Application.platform.
        /// </summary>
        [SerializeField] private Data androidData;
        [SerializeField] private Data iOSData;

        [Space]
        [SerializeField] [Header("Global Settings:")] [Tooltip("You have to uncheck it before uploading it to market.")]
        private bool testMode;

        [SerializeField] [Tooltip("Allow users to share locations for better targeting")]
        private bool shareGeoLocation;

        [SerializeField] [Tooltip("Check if your app target is children")]
        private bool isCoppa;

        [SerializeField] [Tooltip("Log level")]
        private LogLevel logLevel;

        /// <summary>
        /// Only a successful load is cached. If the asset is missing, the null is not stored, so
        /// each access tries Resources.Load again.
        /// </summary>
        public static TalratroSettings Instance =>
            _instance ?? (_instance = Resources.Load<TalratroSettings>(ResourcePath));

        public string PluginVersion => pluginVersion;

        public string DocumentationUrl => "https://docs.example/unity-plugin/";
        public int AccountId => accountId;
        public bool AndroidEnabled => enableAndroid;
        public bool IOSEnabled => enableIOS;
        public bool TestMode => testMode;
        public bool ShareGeoLocation => shareGeoLocation;
        public bool IsCoppa => isCoppa;

        /// <summary>
        /// Platforms other than Android and iOS, including the editor, get 0, which Init rejects as
        /// an invalid id.
        /// </summary>
        public int GetAppId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return androidData != null ? androidData.appId : 0;
            }

            return Application.platform == RuntimePlatform.IPhonePlayer && iOSData != null ? iOSData.appId : 0;
        }

        /// <summary>
        /// These placement getters return null outside Android and iOS or when that platform's Data
        /// is null; callers then report a missing placement id.
        /// </summary>
        public string GetBannerPlacementId()
        {
            if (Application.platform == RuntimePlatform.Android && androidData != null)
            {
                return androidData.bannerPlacementId;
            }

            return Application.platform == RuntimePlatform.IPhonePlayer && iOSData != null
                ? iOSData.bannerPlacementId
                : null;
        }

        public string GetBannerVideoPlacementId()
        {
            if (Application.platform == RuntimePlatform.Android && androidData != null)
            {
                return androidData.bannerVideoPlacementId;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer && iOSData != null)
            {
                return iOSData.bannerVideoPlacementId;
            }

            return null;
        }

        public string GetInterstitialPlacementId()
        {
            if (Application.platform == RuntimePlatform.Android && androidData != null)
            {
                return androidData.interstitialPlacementId;
            }

            return Application.platform == RuntimePlatform.IPhonePlayer && iOSData != null
                ? iOSData.interstitialPlacementId
                : null;
        }

        public string GetRewardedPlacementId()
        {
            if (Application.platform == RuntimePlatform.Android && androidData != null)
            {
                return androidData.rewardedPlacementId;
            }

            return Application.platform == RuntimePlatform.IPhonePlayer && iOSData != null
                ? iOSData.rewardedPlacementId
                : null;
        }

        public LogLevel GetLogLevel => logLevel;

        public override string ToString()
        {
            return
                $"[{accountId}, android: {androidData}, iOS: {iOSData}  Log Level: {logLevel}]";
        }

        /// <summary>
        /// Serializable, so Unity stores each Data inline in the settings asset and the inspector
        /// edits its public fields.
        /// </summary>
        [System.Serializable]
        private class Data
        {
            [Tooltip("Your App Id")]
            public int appId;

            [Tooltip("Banner placement Id")]
            public string bannerPlacementId;

            [Tooltip("Banner video placement Id")]
            public string bannerVideoPlacementId;

            [Tooltip("Interstitial placement Id")]
            public string interstitialPlacementId;

            [Tooltip("Rewarded placement Id")]
            public string rewardedPlacementId;

            public override string ToString()
            {
                return
                    $"[AppId: {appId}, interstitialPlacementId: {interstitialPlacementId}  rewardedPlacementId: {rewardedPlacementId}, bannerPlacementId: {bannerPlacementId}]";
            }
        }
    }
}
