/*
 * Makes sure a TalratroSettings asset exists at a fixed path under a Resources folder, creating
 * the asset and its folders when it is missing. It runs on every editor load and is also called by
 * the settings menu item, which uses the asset it returns.
 */
using UnityEditor;
using UnityEngine;

namespace Talratro.Editor
{
    [InitializeOnLoad]
    public static class TalratroSettingsBootstrap
    {
        private const string ResourcesFolder = "Assets/Talratro/Resources";
        private const string AssetPath = ResourcesFolder + "/TalratroSettings.asset";

        static TalratroSettingsBootstrap()
        {
            EnsureSettingsAssetExists();
        }

        public static TalratroSettings EnsureSettingsAssetExists()
        {
            // The type filter searches the whole project. Extra copies are only reported, never
            // removed or merged.
            string[] guids = AssetDatabase.FindAssets("t:TalratroSettings");
            if (guids.Length > 1)
            {
                Debug.LogWarning("[Talratro] Multiple TalratroSettings assets found. Keep only one.");
                foreach (var guid in guids)
                {
                    string path = AssetDatabase.GUIDToAssetPath(guid);
                    Debug.Log($"[Talratro] Found settings asset at: {path}");
                }
            }

            // Only this exact path is checked. A settings asset stored anywhere else is ignored,
            // and a new one is still created here.
            TalratroSettings settings = AssetDatabase.LoadAssetAtPath<TalratroSettings>(AssetPath);
            if (settings != null)
            {
                return settings;
            }

            // The parent folder is created before the child because CreateFolder needs its parent
            // to exist already.
            EnsureFolder("Assets/Talratro");
            EnsureFolder(ResourcesFolder);

            settings = ScriptableObject.CreateInstance<TalratroSettings>();
            AssetDatabase.CreateAsset(settings, AssetPath);
            // SaveAssets writes the new asset to disk, and Refresh updates the project view to
            // show it.
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();

            Debug.Log("[Talratro] Created default settings asset at: Assets/Talratro/Resources/TalratroSettings.asset");
            return settings;
        }

        /// <summary>
        /// Creates each missing folder along the path, one level at a time. For
        /// "Assets/Talratro/Resources", it checks "Assets/Talratro" and then
        /// "Assets/Talratro/Resources", creating each one under the folder before it.
        /// </summary>
        private static void EnsureFolder(string folderPath)
        {
            if (AssetDatabase.IsValidFolder(folderPath))
            {
                return;
            }

            string[] parts = folderPath.Split('/');
            string current = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                string next = current + "/" + parts[i];
                if (!AssetDatabase.IsValidFolder(next))
                {
                    AssetDatabase.CreateFolder(current, parts[i]);
                }

                current = next;
            }
        }
    }
}
