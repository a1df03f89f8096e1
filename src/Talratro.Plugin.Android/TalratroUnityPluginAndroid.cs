using UnityEngine;
using UnityEngine.Android;

/// <summary>
/// Talratro Ads implementation class to be used in Unity (Android).
/// This is a wrapper around the Talratro Android SDK interface.
/// </summary>
namespace Talratro
{
    public sealed class TalratroUnityPluginAndroid : ITalratroPlatform
    {
        /// <summary>
        /// Android bridge class instance to access SDK functions.
        /// </summary>
        static AndroidJavaObject _bridge;
        
        public TalratroUnityPluginAndroid()
        {
            // The field is static, so each new instance replaces the bridge for every instance.
            // Members called before any instance is constructed hit a null bridge.
            _bridge = new AndroidJavaClass("ai.talratro.android.plugin.TalratroPlugin").CallStatic<AndroidJavaObject>("getInstance");
        }
        
        /// <summary>
        /// Provide a Unity object name which will be receiving events from current game scene.
        /// </summary>
        /// <param name="gameObjectName">Name of the game object which receives events in current scene. Defaults to "TalratroCallbacks" if not provided.</param>
        public void SetUnityReceiver(string gameObjectName = "TalratroCallbacks")
        {
            // The name must match a GameObject in the loaded scene for events to arrive there.
            _bridge.Call("setUnityReceiver", gameObjectName);
        }
        
        /// <summary>
        /// Initializes the SDK for a given account, application, and privacy preferences if SDK is not previously initialized.
        /// </summary>
        /// <param name="accountId">Account (publisher) identifier</param>
        /// <param name="appId">Application identifier</param>
        /// <param name="shareGeoLocation">Whether GPS should be accessed to monetize better.</param>
        /// <param name="testMode">True to use test mode servers, False to use production servers.</param>
        /// <param name="isCoppa">Whether users being served need privacy preference of COPPA subjects.</param>
        public void Init(int accountId, int appId, bool shareGeoLocation, bool testMode, bool isCoppa)
        {
            // The ids cross as Java ints and the order must match initSDK's parameters.
            _bridge.Call("initSDK", accountId, appId, shareGeoLocation, testMode, isCoppa);
        }
        
        /// <summary>
        /// Determines if this SDK is already initialized.
        /// </summary>
        public bool IsSdkInitialized()
        {
            // The Java method name differs from this member's name ("isSdkReady"); the string must
            // match the Java side exactly, and the Java method must return a boolean for
            // Call<bool>.
            return _bridge.Call<bool>("isSdkReady");
        }
        
        /// <summary>
        /// Creates a banner ad of a given dimension at a given position on screen.
        /// </summary>
        /// <param name="placementId">Placement identifier for accessing banner ad</param>
        /// <param name="widthPx">Banner width in pixels</param>
        /// <param name="heightPx">Banner height in pixels</param>
        /// <param name="placement">Position on screen where banner should be placed from top-left corner.</param>
        /// <param name="autoRefreshSec">In seconds decides when banner should be automatically refreshed, set 0 to disable. Defaults to 60</param>
        /// <param name="video">Whether the preference is to serve media (video or audio) ads in the banner. Defaults to FALSE </param>
        public void CreateBanner(string placementId, int widthPx, int heightPx, int placement, int autoRefreshSec = 60, bool video = false)
        {
            // Arguments go by position, so this order and these types (four ints, a string first,
            // a bool last) must match the Java createBanner signature.
            _bridge.Call("createBanner", placementId, widthPx, heightPx, placement, autoRefreshSec, video);
        }

        /// <summary>
        /// Destroys the banner ad being displayed on screen.
        /// </summary>
        public void DestroyBanner()
        {
            _bridge.Call("destroyBanner");
        }

        /// <summary>
        /// Initiates load of interstitial ad for a given placement and video ad player size.
        /// </summary>
        /// <param name="placementId">Placement identifier for accessing interstitial</param>
        /// <param name="adFormat">1 for 300 x 250 sized player, 2 for 320 x 480 sized player</param>
        public void LoadInterstitial(string placementId, int adFormat)
        {
            _bridge.Call("loadInterstitial", placementId, adFormat);
        }
        
        /// <summary>
        /// Determines if interstitial is ready to be displayed.
        /// </summary>
        public bool IsInterstitialReady()
        {
            return _bridge.Call<bool>("isInterstitialReady");
        }

        /// <summary>
        /// Displays interstitial on screen once it's loaded.
        /// </summary>
        public void ShowInterstitial()
        {
            _bridge.Call("showInterstitial");
        }

        /// <summary>
        /// Initiates load of rewarded video ad for a given placement.
        /// </summary>
        /// <param name="placementId">Placement identifier for accessing rewarded video ad</param>
        public void LoadRewarded(string placementId)
        {
            _bridge.Call("loadRewarded", placementId);
        }
        
        /// <summary>
        /// Determines if rewarded ad is ready to be displayed.
        /// </summary>
        public bool IsRewardedReady()
        {
            // The Java name is "isRewardReady", not "isRewardedReady".
            return _bridge.Call<bool>("isRewardReady");
        }

        /// <summary>
        /// Displays rewarded video ad on screen once it's loaded.
        /// </summary>
        public void ShowRewarded()
        {
            _bridge.Call("showRewarded");
        }
        
        /// <summary>
        /// Toggles test mode setting.
        /// </summary>
        /// <param name="testMode">Whether to be sending requests to test servers</param>
        public void SetTestMode(bool testMode)
        {
            _bridge.Call("setTestMode", testMode);
        }

        /// <summary>
        /// Shares users' current location approximation with publisher to serve applicable ads.
        /// </summary>
        /// <param name="shouldShare">Whether ad server requests should include location info i.e. cc, country and city</param>
        public void ShareGeoLocation(bool shouldShare)
        {
            // The SDK is told first; the permission prompt below is asynchronous, so the SDK may
            // get the flag before the user answers or even after a denial.
            _bridge.Call("shareGeoLocation", shouldShare);
            // Passing false only updates the SDK flag; a permission already granted is left as it
            // is.
            if (shouldShare)
            {
                const string locPermission = "android.permission.ACCESS_COARSE_LOCATION";
                // Prompts only when the permission is not yet held, so repeated calls with true do
                // not show the dialog again.
                if(!Permission.HasUserAuthorizedPermission(locPermission))
                    Permission.RequestUserPermission(locPermission);
            }
        }
        
        /// <summary>
        /// Key/Value pairs to provide publisher required OpenRTB provider technical information
        /// </summary>
        /// <param name="targetingParams">OpenRTB provider parameters</param>
        public void SetGlobalOrtbConfig(string targetingParams)
        {
            // Null is sent as an empty string, so the Java side never receives a null here.
            _bridge.Call("setGlobalOrtbConfig", targetingParams ?? string.Empty);
        }
        
        /// <summary>
        /// GDPR consent string if obtained from the user
        /// </summary>
        /// <param name="gdprConsentString">Consent code obtained from user</param>
        public void SetGdprConsentString(string gdprConsentString)
        {
            // Null becomes an empty string, as in SetGlobalOrtbConfig.
            _bridge.Call("setGDPRConsentString", gdprConsentString ?? string.Empty);
        }
        
        /// <summary>
        /// Whether user if GDPR subject or not
        /// </summary>
        /// <param name="gdprConsent">Provide TRUE if user is from European region otherwise FALSE</param>
        public void SetSubjectToGdpr(bool gdprConsent)
        {
            // Method names are case sensitive; "GDPR" and "COPPA" are upper case on the Java side.
            _bridge.Call("setSubjectToGDPR", gdprConsent);
        }
        
        /// <summary>
        /// Whether user is COPPA subject or not
        /// </summary>
        /// <param name="coppaConsent">Provide TRUE if user is COPPA subject otherwise FALSE</param>
        public void SetSubjectToCoppa(bool coppaConsent)
        {
            _bridge.Call("setSubjectToCOPPA", coppaConsent);
        }
    }
}
