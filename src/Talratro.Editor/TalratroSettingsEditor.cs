/*
 * Draws a custom Inspector for TalratroSettings that looks up serialized fields by name and shows
 * them in a fixed order. Each platform's data appears only while its enable toggle is on, and a
 * warning appears while test mode is on. A separate menu class selects the settings asset,
 * creating it through the bootstrap if needed, and opens the documentation link. Field names that
 * cannot be found are skipped, or shown as help boxes in the platform sections.
 */
namespace Talratro.Editor
{
    using UnityEditor;
    using UnityEngine;

    [CustomEditor(typeof(TalratroSettings))]
    public class TalratroSettingsEditor : Editor
    {
        public override void OnInspectorGUI()
        {
            // Update loads the current values before any drawing, and ApplyModifiedProperties at
            // the end writes the edits back. Drawing must stay between these two calls.
            serializedObject.Update();

            DrawReadOnly("pluginVersion");
            DrawDocumentationButtons();

            EditorGUILayout.Space();

            DrawEditable("accountId");

            EditorGUILayout.Space();

            DrawPlatformSection("enableAndroid", "androidData", "Enable Android", "Android Settings");
            DrawPlatformSection("enableIOS", "iOSData", "Enable iOS", "iOS Settings");

            EditorGUILayout.Space();

            DrawEditable("testMode");
            // Placed right after the testMode field, so it reads the value that toggle already
            // holds during the same pass.
            DrawTestModeWarning();
            DrawEditable("shareGeoLocation");
            DrawEditable("isCoppa");

            serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// A missing enable field hides the whole section. A missing data field shows a warning
        /// only while the section is enabled.
        /// </summary>
        private void DrawPlatformSection(string enablePropertyName, string dataPropertyName, string toggleLabel, string sectionLabel)
        {
            SerializedProperty enableProp = serializedObject.FindProperty(enablePropertyName);
            SerializedProperty dataProp = serializedObject.FindProperty(dataPropertyName);

            if (enableProp == null)
            {
                EditorGUILayout.HelpBox($"Property '{enablePropertyName}' was not found on TalratroSettings.", MessageType.Warning);
                return;
            }

            EditorGUILayout.PropertyField(enableProp, new GUIContent(toggleLabel));

            // Turning a platform off only hides its data. The stored values remain in the asset.
            if (enableProp.boolValue)
            {
                if (dataProp != null)
                {
                    EditorGUILayout.BeginVertical("box");
                    EditorGUILayout.LabelField(sectionLabel, EditorStyles.boldLabel);
                    // Passing true draws all nested fields of the data object.
                    EditorGUILayout.PropertyField(dataProp, true);
                    EditorGUILayout.EndVertical();
                }
                else
                {
                    EditorGUILayout.HelpBox($"Property '{dataPropertyName}' was not found on TalratroSettings.", MessageType.Warning);
                }
            }
            else
            {
                EditorGUILayout.HelpBox($"{sectionLabel} is disabled.", MessageType.Info);
            }

            EditorGUILayout.Space();
        }

        private void DrawTestModeWarning()
        {
            SerializedProperty testModeProp = serializedObject.FindProperty("testMode");
            if (testModeProp != null && testModeProp.boolValue)
            {
                EditorGUILayout.HelpBox("Test Mode is enabled. Disable it before shipping your app to production.", MessageType.Warning);
            }
        }

        /// <summary>
        /// Both buttons read DocumentationUrl from the target object, not from a serialized
        /// property. They do nothing when the URL is null, empty or whitespace.
        /// </summary>
        private void DrawDocumentationButtons()
        {
            EditorGUILayout.BeginHorizontal();

            if (GUILayout.Button("Open Documentation"))
            {
                var settings = target as TalratroSettings;
                if (settings != null && !string.IsNullOrWhiteSpace(settings.DocumentationUrl))
                {
                    Application.OpenURL(settings.DocumentationUrl);
                }
            }

            if (GUILayout.Button("Copy Documentation Link"))
            {
                var settings = target as TalratroSettings;
                if (settings != null && !string.IsNullOrWhiteSpace(settings.DocumentationUrl))
                {
                    EditorGUIUtility.systemCopyBuffer = settings.DocumentationUrl;
                    Debug.Log("[Talratro] Documentation link copied to clipboard.");
                }
            }

            EditorGUILayout.EndHorizontal();
        }

        private void DrawReadOnly(string propertyName)
        {
            SerializedProperty prop = serializedObject.FindProperty(propertyName);
            if (prop == null)
            {
                return;
            }

            // DisabledScope greys the field out, so it is shown but cannot be edited.
            using (new EditorGUI.DisabledScope(true))
            {
                EditorGUILayout.PropertyField(prop, true);
            }
        }

        /// <summary>
        /// A name that cannot be found draws nothing and gives no warning.
        /// </summary>
        private void DrawEditable(string propertyName)
        {
            SerializedProperty prop = serializedObject.FindProperty(propertyName);
            if (prop != null)
            {
                EditorGUILayout.PropertyField(prop, true);
            }
        }
    }

    public static class TalratroSettingsMenu
    {
        [MenuItem("Tools/Talratro/Settings")]
        public static void OpenSettings()
        {
            // Creates the asset if it is missing, then selects it so it opens in the Inspector and
            // pings it in the Project window.
            TalratroSettings settings = TalratroSettingsBootstrap.EnsureSettingsAssetExists();
            Selection.activeObject = settings;
            EditorGUIUtility.PingObject(settings);
        }

        [MenuItem("Tools/Talratro/Documentation")]
        public static void OpenDocumentation()
        {
            TalratroSettings settings = TalratroSettings.Instance;
            // Logs a warning instead of opening anything when there is no instance or its URL is
            // blank.
            if (settings != null && !string.IsNullOrWhiteSpace(settings.DocumentationUrl))
            {
                Application.OpenURL(settings.DocumentationUrl);
            }
            else
            {
                Debug.LogWarning("[Talratro] Documentation URL is not available.");
            }
        }
    }
}
