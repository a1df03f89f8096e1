/*
 * Forwards the ITalratroPlatform calls on iOS to native functions through P/Invoke, one thin
 * wrapper per native entry point. The class keeps no state, so readiness, loaded ads and consent
 * settings are held entirely on the native side. Nothing in C# enforces call order. Each wrapper
 * passes its arguments through unchanged, except the two string setters, which replace null.
 */
using System.Runtime.InteropServices;

namespace Talratro
{
public sealed class TalratroUnityPluginiOS : ITalratroPlatform
{
    /// <summary>
    /// "__Internal" tells Unity's P/Invoke to resolve these symbols inside the app binary, where
    /// iOS plugin code is statically linked, instead of loading a separate library.
    /// </summary>
    private const string IOS_DLL = "__Internal";

    /* ---------- SDK ---------- */

    [DllImport(IOS_DLL)] private static extern void TalratroSetUnityReceiver(string name);
    /// <summary>
    /// Booleans here use default P/Invoke marshaling as a four-byte integer, so the native
    /// signatures must accept that width.
    /// </summary>
    [DllImport(IOS_DLL)] private static extern void TalratroInit(int accountId,int appId,bool shareGeoLocation,bool testMode,bool isCoppa);

    /// <summary>
    /// The default name applies only when the caller omits the argument, and any given name goes to
    /// native code as is.
    /// </summary>
    public void SetUnityReceiver(string gameObjectName = "TalratroCallbacks")
    {
        TalratroSetUnityReceiver(gameObjectName);
    }
    public void Init(int accountId,int appId,bool shareGeoLocation,bool testMode,bool isCoppa)
        => TalratroInit(accountId,appId,shareGeoLocation,testMode,isCoppa);
    [DllImport(IOS_DLL)] private static extern bool TalratroIsSdkInitialized();
    public bool IsSdkInitialized() => TalratroIsSdkInitialized();

    /* ---------- Banner ---------- */
    [DllImport(IOS_DLL)] private static extern void TalratroCreateBanner(string configId,int width,int height,int placement,int autoRefresh,bool video);
    [DllImport(IOS_DLL)] private static extern void TalratroDestroyBanner();
    /// <summary>
    /// The public parameter names differ from the native ones, but the values pass in the same
    /// order without range checks. When omitted, autoRefreshSec arrives as 60 and video as false.
    /// </summary>
    public void CreateBanner(string placementId,int widthPx,int heightPx,int placement,int autoRefreshSec=60,bool video=false)
        => TalratroCreateBanner(placementId,widthPx,heightPx,placement,autoRefreshSec,video);
    public void DestroyBanner() => TalratroDestroyBanner();

    /* ---------- Interstitial ---------- */
    [DllImport(IOS_DLL)] private static extern void TalratroLoadInterstitial(string configId, int adFormatCode);
    [DllImport(IOS_DLL)] private static extern bool TalratroIsInterstitialReady();
    [DllImport(IOS_DLL)] private static extern void TalratroShowInterstitial();
    public void LoadInterstitial(string placementId, int adFormat) => TalratroLoadInterstitial(placementId, adFormat);
    public bool IsInterstitialReady() => TalratroIsInterstitialReady();
    /// <summary>
    /// Showing does not consult IsInterstitialReady here, so callers must check readiness first.
    /// The rewarded trio below works the same way.
    /// </summary>
    public void ShowInterstitial() => TalratroShowInterstitial();

    /* ---------- Rewarded ---------- */
    [DllImport(IOS_DLL)] private static extern void TalratroLoadRewarded(string configId);
    [DllImport(IOS_DLL)] private static extern bool TalratroIsRewardedReady();
    [DllImport(IOS_DLL)] private static extern void TalratroShowRewarded();
    public void LoadRewarded(string placementId) => TalratroLoadRewarded(placementId);
    public bool IsRewardedReady() => TalratroIsRewardedReady();
    public void ShowRewarded() => TalratroShowRewarded();

    /* ---------- Consent & targeting ---------- */
    [DllImport(IOS_DLL)] private static extern void TalratroSetTestMode(bool testMode);
    [DllImport(IOS_DLL)] private static extern void TalratroShareGeoLocation(bool shouldShare);
    [DllImport(IOS_DLL)] private static extern void TalratroSetGlobalOrtbConfig(string targetingParams);
    [DllImport(IOS_DLL)] private static extern void TalratroSetGdprConsentString(string gdprConsentString);
    [DllImport(IOS_DLL)] private static extern void TalratroSetSubjectToGdpr(bool gdprConsent);
    [DllImport(IOS_DLL)] private static extern void TalratroSetSubjectToCoppa(bool coppaConsent);

    /// <summary>
    /// These give a separate path for the same test-mode and geolocation flags that Init receives.
    /// </summary>
    public void SetTestMode(bool testMode) => TalratroSetTestMode(testMode);
    public void ShareGeoLocation(bool shouldShare) => TalratroShareGeoLocation(shouldShare);
    /// <summary>
    /// Null becomes an empty string, so native code gets a valid empty string rather than a null
    /// pointer. The GDPR consent string is treated the same way.
    /// </summary>
    public void SetGlobalOrtbConfig(string targetingParams) => TalratroSetGlobalOrtbConfig(targetingParams ?? string.Empty);
    public void SetGdprConsentString(string gdprConsentString) => TalratroSetGdprConsentString(gdprConsentString ?? string.Empty);
    public void SetSubjectToGdpr(bool gdprConsent) => TalratroSetSubjectToGdpr(gdprConsent);
    public void SetSubjectToCoppa(bool coppaConsent) => TalratroSetSubjectToCoppa(coppaConsent);
}
}
