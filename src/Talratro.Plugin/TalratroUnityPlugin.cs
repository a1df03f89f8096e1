/*
 * Chooses and installs the platform implementation at startup, before the first scene loads.
 * Initialize checks that settings exist and that the enable flags allow the running platform.
 * CreatePlatform then chooses a type name by platform, and TryCreate loads it by assembly and type
 * name through reflection. When nothing can be created, the editor stub is built directly, and the
 * chosen implementation is handed to TalratroSdk.SetPlatform.
 */
using System.Linq;
using UnityEngine;

namespace Talratro
{
    /// <summary>
    /// Public entry point for the Talratro Unity plugin.
    /// </summary>
    public static class TalratroUnityPlugin
    {
        /// <summary>
        /// BeforeSceneLoad runs ahead of any scene object's Awake, so the platform is set before a
        /// scene-placed TalratroCallbacks calls SetUnityReceiver.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            var settings = TalratroSettings.Instance;
            if (settings == null)
            {
                Debug.LogError("[Talratro] Required TalratroSettings is missing.");
                return;
            }

            Debug.Log($"[Talratro] Initialize on platform: {Application.platform}");

            // With both flags off, no platform is set. Outside Android and iOS, TalratroSdk's
            // enable check passes, so later TalratroSdk calls reach EnsurePlatform and throw
            // InvalidOperationException.
            if (!settings.AndroidEnabled && !settings.IOSEnabled)
            {
                Debug.LogError("[Talratro] Android and iOS are both disabled in TalratroSettings. At least one platform should be enabled.");
                return;
            }

            // Returning here leaves TalratroSdk without a platform, but its enable check stops
            // calls on this platform before EnsurePlatform would throw.
            if (Application.platform == RuntimePlatform.Android && !settings.AndroidEnabled)
            {
                Debug.LogWarning("[Talratro] Android build detected, but Android is disabled in TalratroSettings.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer && !settings.IOSEnabled)
            {
                Debug.LogWarning("[Talratro] iOS build detected, but iOS is disabled in TalratroSettings.");
                return;
            }

            var platform = CreatePlatform(settings);
            if (platform == null)
            {
                // The fallback is constructed directly, so it cannot fail the way a reflection
                // lookup can.
                Debug.LogError("[Talratro] Failed to create platform implementation. Falling back to editor stub.");
                platform = new TalratroUnityPluginEditor();
            }

            TalratroSdk.SetPlatform(platform);
            Debug.Log("[Talratro] Selected platform implementation: " + platform.GetType().FullName);
        }

        /// <summary>
        /// Disabled platforms, other platforms and failed device loads all fall through to loading
        /// the editor stub by reflection; that load can also return null, which Initialize handles.
        /// </summary>
        private static ITalratroPlatform CreatePlatform(TalratroSettings settings)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    if (settings.AndroidEnabled)
                    {
                        var androidPlatform = TryCreate(
                            "Talratro.TalratroUnityPluginAndroid",
                            "Talratro.Plugin.Android");
                        if (androidPlatform != null)
                        {
                            return androidPlatform;
                        }
                    }
                    break;

                case RuntimePlatform.IPhonePlayer:
                    if (settings.IOSEnabled)
                    {
                        var iosPlatform = TryCreate(
                            "Talratro.TalratroUnityPluginiOS",
                            "Talratro.Plugin.iOS");
                        if (iosPlatform != null)
                        {
                            return iosPlatform;
                        }
                    }
                    break;
            }

            return TryCreate(
                "Talratro.TalratroUnityPluginEditor",
                "Talratro.Plugin");
        }

        /// <summary>
        /// The assembly-qualified lookup comes first. If it fails, the loaded assemblies are
        /// searched for an exact ordinal name match, and the type is looked up inside the match.
        /// Each failure logs a warning and returns null, and any exception thrown by the lookup or
        /// by the constructor is caught the same way.
        /// </summary>
        private static ITalratroPlatform TryCreate(string typeFullName, string assemblyName)
        {
            try
            {
                var type = System.Type.GetType($"{typeFullName}, {assemblyName}", false);
                if (type == null)
                {
                    var assembly = System.AppDomain.CurrentDomain.GetAssemblies()
                        .FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, System.StringComparison.Ordinal));

                    if (assembly == null)
                    {
                        // The warning lists every loaded assembly name in sorted order, so a
                        // misnamed or stripped assembly can be spotted in the log.
                        Debug.LogWarning($"[Talratro] Assembly '{assemblyName}' is not loaded. " +
                                         $"Loaded assemblies: {string.Join(", ", System.AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).OrderBy(n => n))}");
                        return null;
                    }

                    type = assembly.GetType(typeFullName, false);
                }

                if (type == null)
                {
                    Debug.LogWarning($"[Talratro] Type '{typeFullName}' was not found in assembly '{assemblyName}'.");
                    return null;
                }

                if (!typeof(ITalratroPlatform).IsAssignableFrom(type))
                {
                    Debug.LogWarning($"[Talratro] Type '{typeFullName}' does not implement ITalratroPlatform.");
                    return null;
                }

                // Activator.CreateInstance needs a public parameterless constructor; without one
                // it throws, and the catch below turns that into a null result.
                var instance = System.Activator.CreateInstance(type) as ITalratroPlatform;
                if (instance == null)
                {
                    Debug.LogWarning($"[Talratro] Could not instantiate '{typeFullName}'. Ensure it has a public parameterless constructor.");
                    return null;
                }

                return instance;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"[Talratro] Could not create '{typeFullName}' from assembly '{assemblyName}': {e}");
                return null;
            }
        }
    }
}
