/*
 * Runs a one-time Android setup the first time the editor loads with this version in a given
 * project folder. On load it checks a flag in EditorPrefs and, if the flag is unset, schedules the
 * setup for later. The setup first sets the flag, then deletes matching AAR files and the Android
 * build cache. It then calls the Android dependency resolver through reflection when that resolver
 * is present.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace Talratro.Editor
{
    [InitializeOnLoad]
    public static class TalratroAutoResolve
    {
        /// <summary>
        /// Part of ResolveKey as well as the log text, so changing this value makes the setup run
        /// once more in each project.
        /// </summary>
        private const string PluginVersion = "1.0.0";
        
        /// <summary>
        /// Builds the EditorPrefs key that marks the setup as done, for example
        /// "Talratro_Deps_1.0.0_" followed by the hash of the data path.
        /// </summary>
        private static string ResolveKey
        {
            get
            {
                // Salt by data path so multiple project copies don't share the same key if opened in same machine scope.
                return $"Talratro_Deps_{PluginVersion}_{UnityEngine.Application.dataPath.GetHashCode()}";
            }
        }

        /// <summary>
        /// InitializeOnLoad runs this after every script reload, so the flag check keeps the setup
        /// from running again once it has completed.
        /// </summary>
        static TalratroAutoResolve()
        {
            if (!EditorPrefs.GetBool(ResolveKey, false))
            {
                // delayCall postpones the work until the editor has finished loading, before any
                // file or AssetDatabase calls are made.
                EditorApplication.delayCall += RunOneTimeSetup;
            }
        }

        private static void RunOneTimeSetup()
        {
            // The flag is saved before any work starts, so if a step below fails, the setup is not
            // retried on the next load.
            EditorPrefs.SetBool(ResolveKey, true);

            Debug.Log($"[Talratro] Plugin updated to v{PluginVersion}. Performing cleanup and resolution...");

            // Step 1: Clean up conflicting artifacts
            CleanupConflictingArtifacts();

            // Step 2: Run Android Resolver if installed
            TryRunAndroidResolve("v1.0.0 Import Setup");
        }

        /// <summary>
        /// Each deletion is wrapped on its own, so one locked file only logs a warning and the
        /// remaining files are still processed.
        /// </summary>
        private static void CleanupConflictingArtifacts()
        {
            bool deletedAnyAAR = false;
            string androidPluginsPath = "Assets/Plugins/Android";
            
            // 1. Delete conflicting AAR files in Assets/Plugins/Android
            if (Directory.Exists(androidPluginsPath))
            {
                // Searches only the top level of the folder for .aar files whose names contain
                // this text.
                string[] aars = Directory.GetFiles(androidPluginsPath, "*ai-talratro-sdk-exo-extn*.aar");
                foreach (var aarPath in aars)
                {
                    try
                    {
                        File.Delete(aarPath);
                        // Deletes the matching .meta file as well, so Unity is not left holding
                        // metadata for an asset that no longer exists.
                        if (File.Exists(aarPath + ".meta"))
                        {
                            File.Delete(aarPath + ".meta");
                        }
                        Debug.Log($"[Talratro] Automatically deleted conflicting library: {aarPath}");
                        deletedAnyAAR = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning($"[Talratro] Could not delete old library {aarPath}: {ex.Message}");
                    }
                }
            }

            // 2. Clear internal Android Build Cache (this resolves duplicate file copy error)
            string beeAndroidCache = "Library/Bee/Android";
            if (Directory.Exists(beeAndroidCache))
            {
                try
                {
                    // The delete is recursive and removes the whole cache tree, which is rebuilt
                    // on the next Android build.
                    Directory.Delete(beeAndroidCache, true);
                    Debug.Log("[Talratro] Cleared internal Android build cache (Library/Bee/Android) to ensure clean build.");
                }
                catch (Exception ex)
                {
                    Debug.LogWarning($"[Talratro] Could not clear Bee cache (safe to ignore): {ex.Message}");
                }
            }

            // Only the AAR deletions touch Assets, so a refresh is needed only in that case. The
            // Library cache lies outside the asset database.
            if (deletedAnyAAR)
            {
                AssetDatabase.Refresh();
            }
        }

        /// <summary>
        /// Uses reflection so the package compiles without a reference to the resolver assembly.
        /// Type.GetType returns null when that assembly is not loaded.
        /// </summary>
        private static void TryRunAndroidResolve(string reason)
        {
            try
            {
                // Google Jar Resolver (EDM4U for Android) Integration via Reflection.
                var edm4uType = Type.GetType("GooglePlayServices.PlayServicesResolver, Google.JarResolver");
                if (edm4uType == null)
                {
                    Debug.LogWarning("[Talratro] EDM4U (Android) not found. Android dependencies may not be resolved.");
                    return;
                }

                // Looks up a public static method with no parameters, which is why Invoke is
                // passed null for both the instance and the arguments.
                var menuResolve = edm4uType.GetMethod("MenuResolve", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                menuResolve?.Invoke(null, null);
                Debug.Log($"[Talratro] Android Resolver invoked ({reason}).");
            }
            catch (Exception ex)
            {
                // Any error here, including an exception thrown inside the invoked method, is
                // logged as a warning instead of stopping the editor.
                Debug.LogWarning($"[Talratro] Failed to invoke Android Resolver: {ex.Message}");
            }
        }
    }
}
