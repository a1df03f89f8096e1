// The start: does Unity's part in a Unity project folder (editor load, menus, inspector, iOS
// post-process, player start), then runs one short game script on the plugin's public API.
// dotnet run --project example -- <unity-project-folder> <RuntimePlatform> [<ios-build-folder>]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Talratro;
using UnityEditor;
using UnityEditor.Callbacks;
using UnityEngine;

// Runs the plugin's editor and runtime code in the order Unity would, then plays the game script.
// It first gathers every type and static method from the DLLs next to the executable. Static state
// passes results from step to step: EditorApplication.delayCall, Selection.activeObject and
// Application.platform. So the inspector draws whatever the Settings menu item left selected, and
// the platform must be set before the runtime-initialize methods run. Failures in any step before
// Game.Run stop the program, because only the game script is wrapped in a catch.
Directory.SetCurrentDirectory(args[0]);
// Assembly.Load takes a simple name here, so each DLL's file name must match its assembly name;
// GetTypes throws if any type in an assembly cannot be loaded.
var types = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
    .Select(dll => Assembly.Load(Path.GetFileNameWithoutExtension(dll)))
    .SelectMany(assembly => assembly.GetTypes())
    .ToArray();
// Non-public methods are included because attribute-marked callbacks are often private.
var methods = types
    .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
    .ToArray();

// The editor loads the project.
foreach (var type in types.Where(type => type.IsDefined(typeof(InitializeOnLoadAttribute))))
{
    // RunClassConstructor runs each static constructor at most once, which is what
    // [InitializeOnLoad] triggers.
    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
}

// The delegate is taken and cleared before it is invoked, so handlers that add themselves to
// delayCall again are not run a second time in this session.
var delayCall = EditorApplication.delayCall;
EditorApplication.delayCall = null;
delayCall?.Invoke();

EditorApplication.ExecuteMenuItem("Tools/Talratro/Settings");
// Selection.activeObject must be non-null here, because CreateEditor calls GetType on it.
Editor.CreateEditor(Selection.activeObject).OnInspectorGUI();
EditorApplication.ExecuteMenuItem("Tools/Talratro/Documentation");

// The third argument is the iOS build folder; every [PostProcessBuild] method must take
// (BuildTarget, string). The methods run in reflection order, whatever their callbackOrder is.
if (args.Length > 2)
{
    foreach (var method in methods.Where(method => method.IsDefined(typeof(PostProcessBuildAttribute))))
    {
        method.Invoke(null, new object[] { BuildTarget.iOS, args[2] });
    }
}

// The player starts on the platform.
Application.platform = Enum.Parse<RuntimePlatform>(args[1]);
foreach (var method in methods.Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
{
    method.Invoke(null, null);
}

try
{
    Game.Run();
}
catch (Exception e)
{
    Debug.LogError(e);
}

/// <summary>The game script.</summary>
internal static class Game
{
    public static void Run()
    {
        // The listener is registered before Init so that callbacks raised during initialization
        // already have a receiver.
        TalratroCallbacks.Instance.SetCallbacks(new PrintingListener());
        TalratroSdk.Init();
        Debug.Log("[Game] SDK initialized: " + TalratroSdk.IsSdkInitialized());

        TalratroSdk.CreateBanner(size: AdSize.Banner320X50, placement: BannerPlacement.BottomCenter);

        TalratroSdk.LoadInterstitial();
        // The ad is shown only if it reports ready right after the load call; if loading finishes
        // later, Show is skipped.
        if (TalratroSdk.IsInterstitialReady())
        {
            TalratroSdk.ShowInterstitial();
        }

        TalratroSdk.LoadRewarded();
        if (TalratroSdk.IsRewardedReady())
        {
            TalratroSdk.ShowRewarded();
        }

        TalratroSdk.SetTestMode(true);
        TalratroSdk.ShareGeoLocation(true);
        TalratroSdk.SetGlobalOrtbConfig("{\"genre\":\"puzzle\"}");
        TalratroSdk.SetGdprConsentString("CONSENT-STRING");
        TalratroSdk.SetSubjectToGdpr(true);
        TalratroSdk.SetSubjectToCoppa(false);
        TalratroSdk.DestroyBanner();
    }
}

/// <summary>Prints each callback of the SDK.</summary>
internal sealed class PrintingListener : ITalratroCallbacks
{
    public void OnSdkInitialized() => Print("OnSdkInitialized");
    public void OnSdkInitializedWithWarning(string warning) => Print("OnSdkInitializedWithWarning: " + warning);
    public void OnSdkFailed(string error) => Print("OnSdkFailed: " + error);
    public void OnBannerLoaded() => Print("OnBannerLoaded");
    public void OnBannerDisplayed() => Print("OnBannerDisplayed");
    public void OnBannerClicked() => Print("OnBannerClicked");
    public void OnBannerClosed() => Print("OnBannerClosed");
    public void OnBannerFailed(string error) => Print("OnBannerFailed: " + error);
    public void OnBannerDestroyed() => Print("OnBannerDestroyed");
    public void BannerVideoCompleted() => Print("BannerVideoCompleted");
    public void BannerVideoPaused() => Print("BannerVideoPaused");
    public void BannerVideoResumed() => Print("BannerVideoResumed");
    public void BannerVideoUnMuted() => Print("BannerVideoUnMuted");
    public void BannerVideoMuted() => Print("BannerVideoMuted");
    public void OnInterstitialLoaded() => Print("OnInterstitialLoaded");
    public void OnInterstitialDisplayed() => Print("OnInterstitialDisplayed");
    public void OnInterstitialFailed(string error) => Print("OnInterstitialFailed: " + error);
    public void OnInterstitialShowError(string errorMessage) => Print("OnInterstitialShowError: " + errorMessage);
    public void OnInterstitialClicked() => Print("OnInterstitialClicked");
    public void OnInterstitialClosed() => Print("OnInterstitialClosed");
    public void RewardAdLoaded() => Print("RewardAdLoaded");
    public void RewardAdDisplayed() => Print("RewardAdDisplayed");
    public void RewardAdFailed(string errorMsg) => Print("RewardAdFailed: " + errorMsg);
    public void RewardAdClicked() => Print("RewardAdClicked");
    public void RewardAdClosed() => Print("RewardAdClosed");
    public void RewardAdReward(Reward reward) => Print($"RewardAdReward: {reward.count} {reward.type} ({reward.ext})");
    public void RewardAdShowError(string errorMsg) => Print("RewardAdShowError: " + errorMsg);

    /// <summary>
    /// The "[Game]" prefix separates the game's lines from the plugin's own log lines.
    /// </summary>
    private static void Print(string callback) => Debug.Log("[Game] " + callback);
}
