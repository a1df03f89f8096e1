/*
 * Stands in for a native SDK where no device implementation is loaded, such as in the editor or
 * when loading a device implementation fails. Each command only logs its arguments when the
 * settings log level is Debug, and otherwise does nothing. This class never raises an ad callback.
 * Status queries return fixed answers: the SDK reports initialized, while interstitial and
 * rewarded ads report not ready.
 */
using UnityEngine;

namespace Talratro
{
    /// <summary>
    /// TryCreate builds this type through Activator, which works here because the class has the
    /// implicit public parameterless constructor.
    /// </summary>
    public sealed class TalratroUnityPluginEditor : ITalratroPlatform
    {
        public void SetUnityReceiver(string gameObjectName = nameof(TalratroCallbacks))
        {
            // Reads TalratroSettings.Instance on each call. TalratroSdk's gate has already
            // returned early when settings are missing, so calls through it never get here without
            // settings.
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetUnityReceiver: {gameObjectName}");
        }

        public void Init(int accountId, int appId, bool shareGeoLocation, bool testMode, bool isCoppa)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] Init: {accountId}, appId={appId}, shareGeoLocation={shareGeoLocation}, testMode={testMode}, coppa={isCoppa}");
        }

        /// <summary>
        /// Always true, so code that waits for initialization moves on when this stub is in use.
        /// </summary>
        public bool IsSdkInitialized()
        {
            return true;
        }

        /// <summary>
        /// TalratroSdk.CreateBanner forwards only on iOS or Android, so this runs only when this
        /// stub is the fallback on a device. The auto-refresh interval is accepted but not logged.
        /// </summary>
        public void CreateBanner(string placementId, int widthPx, int heightPx, int placement, int autoRefreshSec = 60, bool video = false)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] CreateBanner: {placementId}, {widthPx}x{heightPx}, placement={placement}, video={video}");
        }

        public void DestroyBanner()
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log("[Talratro][Editor] DestroyBanner");
        }

        public void LoadInterstitial(string placementId, int adFormat)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] LoadInterstitial: {placementId}, format={adFormat}");
        }

        /// <summary>
        /// Fixed false, so game code that shows an interstitial only when one is ready never shows
        /// one with this stub.
        /// </summary>
        public bool IsInterstitialReady()
        {
            return false;
        }

        public void ShowInterstitial()
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log("[Talratro][Editor] ShowInterstitial");
        }

        public void LoadRewarded(string placementId)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] LoadRewarded: {placementId}");
        }

        /// <summary>
        /// Fixed false, like the interstitial readiness check.
        /// </summary>
        public bool IsRewardedReady()
        {
            return false;
        }

        public void ShowRewarded()
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log("[Talratro][Editor] ShowRewarded");
        }

        public void SetTestMode(bool testMode)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetTestMode: {testMode}");
        }

        public void ShareGeoLocation(bool shouldShare)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] ShareGeoLocation: {shouldShare}");
        }

        public void SetGlobalOrtbConfig(string targetingParams)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetGlobalOrtbConfig: {targetingParams}");
        }

        /// <summary>
        /// At Debug level the whole consent string is written to the log.
        /// </summary>
        public void SetGdprConsentString(string gdprConsentString)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetGdprConsentString: {gdprConsentString}");
        }

        public void SetSubjectToGdpr(bool gdprConsent)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetSubjectToGdpr: {gdprConsent}");
        }

        public void SetSubjectToCoppa(bool coppaConsent)
        {
            if (TalratroSettings.Instance.GetLogLevel == TalratroSettings.LogLevel.Debug)
                Debug.Log($"[Talratro][Editor] SetSubjectToCoppa: {coppaConsent}");
        }
    }
}
