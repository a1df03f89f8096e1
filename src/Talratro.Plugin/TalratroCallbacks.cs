/*
 * Routes ad-lifecycle events, which arrive as string messages on a Unity GameObject that persists
 * across scene loads, to listener objects that the game registers. Instance finds or creates the
 * single component, and Awake hands its GameObject's name to TalratroSdk so the platform layer
 * knows where to deliver events. Each event handler forwards first to the listener registered for
 * that ad kind and then to the catch-all listener, skipping whichever is null. Registering a
 * listener of a kind replaces the previous one of that kind.
 */
using UnityEngine;

namespace Talratro
{
    public sealed class TalratroCallbacks : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton, set either by Awake or by the Instance getter; Unity's overloaded null
        /// check makes a destroyed component read as null, so it gets replaced.
        /// </summary>
        private static TalratroCallbacks _instance;
        public static TalratroCallbacks Instance
        {
            // Lookup order is the cached field, then a component already in a loaded scene, then a
            // new GameObject. AddComponent runs Awake at once on an active object, so Awake has
            // already set _instance to the same component before the assignment below.
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = FindObjectOfType<TalratroCallbacks>();
                if (_instance != null)
                {
                    return _instance;
                }

                // Named after the class, which matches the default gameObjectName of
                // TalratroSdk.SetUnityReceiver.
                var obj = new GameObject("TalratroCallbacks");
                _instance = obj.AddComponent<TalratroCallbacks>();
                return _instance;
            }
        }

        // Callback interfaces
        private ISdkInitCallback SdkInitCallbacks { get; set; }
        /// <summary>
        /// Each slot holds at most one listener; passing null to its setter clears it, and every
        /// handler null-checks with ?. before calling.
        /// </summary>
        private IBannerCallback BannerCallbacks { get; set; }
        private IBannerVideoCallback BannerVideoCallbacks { get; set; }
        private IInterstitialCallback InterstitialCallbacks { get; set; }
        private IRewardedCallback RewardedCallbacks { get; set; }

        // Listener that receives every callback type.
        private ITalratroCallbacks AllTalratroCallbacks { get; set; }

        /// <summary>
        /// A second instance destroys its whole GameObject, so only the first receiver survives.
        /// _instance is set before SetUnityReceiver runs. That call goes through TalratroSdk's
        /// gate, which throws if no platform was set, and TalratroUnityPlugin.Initialize normally
        /// sets one before any scene loads.
        /// </summary>
        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            // Passes the real GameObject name rather than a constant, so a receiver placed in a
            // scene under another name is still the one registered.
            TalratroSdk.SetUnityReceiver(gameObject.name);
            // Keeps the receiver alive across scene changes, so events still have a target after a
            // new scene loads.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// The catch-all listener is called after the per-kind listener in every handler below, so
        /// when both are set it sees each event second.
        /// </summary>
        public void SetCallbacks(ITalratroCallbacks callbacks)
        {
            AllTalratroCallbacks = callbacks;
        }

        public void SetInitCallbacks(ISdkInitCallback callback)
        {
            SdkInitCallbacks = callback;
        }

        public void SetBannerCallbacks(IBannerCallback callback)
        {
            BannerCallbacks = callback;
        }

        public void SetBannerVideoCallbacks(IBannerVideoCallback callback)
        {
            BannerVideoCallbacks = callback;
        }

        public void SetInterstitialCallbacks(IInterstitialCallback callback)
        {
            InterstitialCallbacks = callback;
        }

        public void SetRewardedCallbacks(IRewardedCallback callback)
        {
            RewardedCallbacks = callback;
        }

        /// <summary>
        /// Each handler takes one string because that is the signature Unity's by-name message
        /// dispatch requires; handlers with no use for the payload ignore it.
        /// </summary>
        private void OnSdkInitialized(string msg)
        {
            SdkInitCallbacks?.OnSdkInitialized();
            AllTalratroCallbacks?.OnSdkInitialized();
        }

        private void OnSdkFailed(string error)
        {
            SdkInitCallbacks?.OnSdkFailed(error);
            AllTalratroCallbacks?.OnSdkFailed(error);
        }

        private void OnSdkInitializedWithWarning(string warning)
        {
            SdkInitCallbacks?.OnSdkInitializedWithWarning(warning);
            AllTalratroCallbacks?.OnSdkInitializedWithWarning(warning);
        }

        /// <summary>
        /// Banner handlers drop the cfg payload and call parameterless listener methods.
        /// </summary>
        private void OnBannerLoaded(string cfg)
        {
            BannerCallbacks?.OnBannerLoaded();
            AllTalratroCallbacks?.OnBannerLoaded();
        }

        private void OnBannerDisplayed(string cfg)
        {
            BannerCallbacks?.OnBannerDisplayed();
            AllTalratroCallbacks?.OnBannerDisplayed();
        }

        private void OnBannerClicked(string cfg)
        {
            BannerCallbacks?.OnBannerClicked();
            AllTalratroCallbacks?.OnBannerClicked();
        }

        private void OnBannerClosed(string cfg)
        {
            BannerCallbacks?.OnBannerClosed();
            AllTalratroCallbacks?.OnBannerClosed();
        }

        /// <summary>
        /// Error text is forwarded unchanged to both listeners.
        /// </summary>
        private void OnBannerFailed(string error)
        {
            BannerCallbacks?.OnBannerFailed(error);
            AllTalratroCallbacks?.OnBannerFailed(error);
        }

        private void OnBannerDestroyed(string msg)
        {
            BannerCallbacks?.OnBannerDestroyed();
            AllTalratroCallbacks?.OnBannerDestroyed();
        }

        /// <summary>
        /// Banner video events go to their own listener slot, separate from BannerCallbacks.
        /// </summary>
        private void BannerVideoCompleted(string cfg)
        {
            BannerVideoCallbacks?.BannerVideoCompleted();
            AllTalratroCallbacks?.BannerVideoCompleted();
        }

        private void BannerVideoPaused(string cfg)
        {
            BannerVideoCallbacks?.BannerVideoPaused();
            AllTalratroCallbacks?.BannerVideoPaused();
        }

        private void BannerVideoResumed(string cfg)
        {
            BannerVideoCallbacks?.BannerVideoResumed();
            AllTalratroCallbacks?.BannerVideoResumed();
        }

        private void BannerVideoUnMuted(string cfg)
        {
            BannerVideoCallbacks?.BannerVideoUnMuted();
            AllTalratroCallbacks?.BannerVideoUnMuted();
        }

        private void BannerVideoMuted(string cfg)
        {
            BannerVideoCallbacks?.BannerVideoMuted();
            AllTalratroCallbacks?.BannerVideoMuted();
        }

        /// <summary>
        /// Interstitial handlers follow the same per-kind-then-catch-all order.
        /// </summary>
        private void OnInterstitialLoaded(string cfg)
        {
            InterstitialCallbacks?.OnInterstitialLoaded();
            AllTalratroCallbacks?.OnInterstitialLoaded();
        }

        private void OnInterstitialDisplayed(string cfg)
        {
            InterstitialCallbacks?.OnInterstitialDisplayed();
            AllTalratroCallbacks?.OnInterstitialDisplayed();
        }

        private void OnInterstitialFailed(string error)
        {
            InterstitialCallbacks?.OnInterstitialFailed(error);
            AllTalratroCallbacks?.OnInterstitialFailed(error);
        }

        /// <summary>
        /// A show error is a separate event from a load failure and maps to its own listener
        /// method.
        /// </summary>
        private void OnInterstitialShowError(string error)
        {
            InterstitialCallbacks?.OnInterstitialShowError(error);
            AllTalratroCallbacks?.OnInterstitialShowError(error);
        }

        private void OnInterstitialClicked(string cfg)
        {
            InterstitialCallbacks?.OnInterstitialClicked();
            AllTalratroCallbacks?.OnInterstitialClicked();
        }

        private void OnInterstitialClosed(string cfg)
        {
            InterstitialCallbacks?.OnInterstitialClosed();
            AllTalratroCallbacks?.OnInterstitialClosed();
        }

        /// <summary>
        /// Rewarded handlers follow the same pattern, with RewardedCallbacks as the per-kind slot.
        /// </summary>
        private void RewardAdLoaded(string cfg)
        {
            RewardedCallbacks?.RewardAdLoaded();
            AllTalratroCallbacks?.RewardAdLoaded();
        }

        private void RewardAdDisplayed(string cfg)
        {
            RewardedCallbacks?.RewardAdDisplayed();
            AllTalratroCallbacks?.RewardAdDisplayed();
        }

        private void RewardAdFailed(string error)
        {
            RewardedCallbacks?.RewardAdFailed(error);
            AllTalratroCallbacks?.RewardAdFailed(error);
        }

        private void RewardAdShowError(string error)
        {
            RewardedCallbacks?.RewardAdShowError(error);
            AllTalratroCallbacks?.RewardAdShowError(error);
        }

        private void RewardAdClicked(string cfg)
        {
            RewardedCallbacks?.RewardAdClicked();
            AllTalratroCallbacks?.RewardAdClicked();
        }

        private void RewardAdClosed(string cfg)
        {
            RewardedCallbacks?.RewardAdClosed();
            AllTalratroCallbacks?.RewardAdClosed();
        }

        /// <summary>
        /// JsonUtility maps JSON fields onto Reward by name, and any missing field keeps its
        /// default. Malformed JSON throws before either listener is called. Both listeners receive
        /// the same Reward object, so a change made by the first is visible to the second.
        /// </summary>
        private void RewardAdReward(string rewardJson)
        {
            // Logged on every reward, whatever log level the settings hold.
            Debug.Log("[Talratro] Reward data: " + rewardJson);

            var reward = JsonUtility.FromJson<Reward>(rewardJson);
            RewardedCallbacks?.RewardAdReward(reward);
            AllTalratroCallbacks?.RewardAdReward(reward);
        }
    }
}
