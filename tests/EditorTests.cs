/*
 * Drives the plugin's editor code inside the test Unity project and checks the files it leaves and
 * the log it prints. The tests cover the settings bootstrap, which creates a settings asset or
 * reuses an existing one, the settings inspector and the Tools menu, the import step that deletes
 * a conflicting Android library and a build cache and then runs the resolver, and the Xcode
 * post-build step. Most tests capture output through Output, so the expected strings carry this
 * Unity's Log:, Warning: and Info: prefixes.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Talratro.Editor;
using UnityEditor;
using UnityEditor.iOS.Xcode;
using UnityEngine;
using Xunit;

namespace Talratro.Tests
{
    public class EditorTests : UnityProject
    {
        [Fact]
        public void BootstrapMakesTheSettingsAssetThatThePlayerReads()
        {
            var settings = TalratroSettingsBootstrap.EnsureSettingsAssetExists();

            Assert.True(File.Exists(SettingsPath));
            // The asset is created with plugin version 1.0.0, and TalratroSettings.Instance, the
            // player-side lookup, must then find that same newly written asset.
            Assert.Equal("1.0.0", settings.PluginVersion);
            Assert.Equal("1.0.0", TalratroSettings.Instance.PluginVersion);
        }

        [Fact]
        public void BootstrapReturnsTheExistingAssetAndWarnsOfSeveral()
        {
            // Two assets are written, 77 at the standard Resources path and 78 elsewhere. The
            // bootstrap must return the standard one, leave its file unchanged byte for byte, and
            // warn about the second.
            WriteSettings("\"accountId\": 77");
            var before = File.ReadAllText(SettingsPath);
            WriteSettings("\"accountId\": 78", "Assets/Other/TalratroSettings.asset");
            TalratroSettings settings = null;

            var log = Output(() => settings = TalratroSettingsBootstrap.EnsureSettingsAssetExists());

            Assert.Equal(77, settings.AccountId);
            Assert.Equal(before, File.ReadAllText(SettingsPath));
            Assert.Contains("Warning: [Talratro] Multiple TalratroSettings assets found. Keep only one.", log);
        }

        [Fact]
        public void InspectorDrawsTheSettingsAndCopiesTheDocumentationLink()
        {
            WriteSettings(AndroidSettings + ", \"testMode\": true");
            var settings = AssetDatabase.LoadAssetAtPath<TalratroSettings>(SettingsPath);
            // Names the button that the next inspector draw treats as clicked. It is cleared right
            // after, because the UnityProject constructor does not reset this static, and a
            // leftover value would click the button again in later tests.
            GUILayout.clicked = "Copy Documentation Link";

            var log = Output(() => UnityEditor.Editor.CreateEditor(settings).OnInspectorGUI());
            GUILayout.clicked = null;

            // Android fields are drawn because enableAndroid is true, and iOS shows only a
            // disabled notice. Because testMode is true, the shipping warning appears, and the
            // click puts the docs link on the clipboard.
            AssertLines(log,
                "pluginVersion: 1.0.0 (read-only)",
                "accountId: 11",
                "Enable Android: True",
                "Android Settings",
                "bannerPlacementId: banner-a",
                "Info: iOS Settings is disabled.",
                "Warning: Test Mode is enabled. Disable it before shipping your app to production.");
            Assert.Equal("https://docs.example/unity-plugin/", EditorGUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void MenusSelectTheSettingsAssetAndOpenTheDocumentation()
        {
            var log = Output(() =>
            {
                // Both menu paths must exist and run. No asset is written before this test, so the
                // Settings item must also create the asset before it selects it.
                Assert.True(EditorApplication.ExecuteMenuItem("Tools/Talratro/Settings"));
                Assert.True(EditorApplication.ExecuteMenuItem("Tools/Talratro/Documentation"));
            });

            Assert.IsType<TalratroSettings>(Selection.activeObject);
            Assert.True(File.Exists(SettingsPath));
            Assert.Contains("Open URL: https://docs.example/unity-plugin/", log);
        }

        [Fact]
        public void ImportCleanUpDeletesTheConflictingLibraryAndTheCacheAndRunsTheResolver()
        {
            // Sets up the Android plugins folder with the conflicting library, its .meta file and
            // an unrelated other.aar, and adds a build cache under Library/Bee/Android.
            Directory.CreateDirectory("Assets/Plugins/Android");
            Directory.CreateDirectory("Library/Bee/Android/Intermediate");
            foreach (var file in new[] { "ai-talratro-sdk-exo-extn-1.0.aar", "ai-talratro-sdk-exo-extn-1.0.aar.meta", "other.aar" })
            {
                File.WriteAllText("Assets/Plugins/Android/" + file, "");
            }

            var log = Output(() =>
            {
                // The static constructor is expected to queue the clean-up on
                // EditorApplication.delayCall. The test takes that delegate, clears the static
                // field so nothing stays queued for later tests, and then calls the delegate once.
                RuntimeHelpers.RunClassConstructor(typeof(TalratroAutoResolve).TypeHandle);
                var delayCall = EditorApplication.delayCall;
                EditorApplication.delayCall = null;
                delayCall();
            });

            // Only the conflicting .aar and its .meta go, and other.aar stays. The whole
            // Library/Bee/Android tree is removed, not just the Intermediate folder made above.
            Assert.Equal(new[] { "Assets/Plugins/Android/other.aar" }, Directory.GetFiles("Assets/Plugins/Android"));
            Assert.False(Directory.Exists("Library/Bee/Android"));
            AssertLines(log, "[Android Resolver]", "Log: [Talratro] Android Resolver invoked (v1.0.0 Import Setup).");
        }

        [Fact]
        public void XcodePostProcessRemovesTheDuplicateShellScriptAndSetsTheBuildPropertiesOnIosOnly()
        {
            // Unity-iPhone lists shell script C1… twice and GameAssembly lists B1… once. The
            // DUPLICATE marker is where a second B1… line gets spliced in.
            const string project = """
                /* Begin PBXNativeTarget section */
                		1D6058900D05DD3D006BFB54 /* Unity-iPhone */ = {
                			isa = PBXNativeTarget;
                			buildPhases = (
                				1D60588D0D05DD3D006BFB54 /* Resources */,
                				C1E1E1E1E1E1E1E1E1E1E1E1 /* ShellScript */,
                				C1E1E1E1E1E1E1E1E1E1E1E1 /* ShellScript */,
                			);
                		};
                		9D25AB9C213FB47800354C27 /* UnityFramework */ = {
                			isa = PBXNativeTarget;
                		};
                		A0A0A0A0A0A0A0A0A0A0A0A0 /* GameAssembly */ = {
                			isa = PBXNativeTarget;
                			buildPhases = (
                				B1B1B1B1B1B1B1B1B1B1B1B1 /* ShellScript */,
                				D2D2D2D2D2D2D2D2D2D2D2D2 /* Sources */,DUPLICATE
                			);
                		};
                /* End PBXNativeTarget section */
                """;
            var path = PBXProject.GetPBXProjectPath("build");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The marker is replaced by a newline and a second B1… reference, so GameAssembly's
            // build phases hold that script twice.
            File.WriteAllText(path, project.Replace("DUPLICATE", "\n\t\t\t\tB1B1B1B1B1B1B1B1B1B1B1B1 /* ShellScript */,"));
            var before = File.ReadAllText(path);

            // An Android build must leave the project file unchanged and print nothing.
            var androidLog = Output(() => TalratroXcodeSetup.OnPostProcessBuild(BuildTarget.Android, "build"));
            Assert.Equal(before, File.ReadAllText(path));
            Assert.Empty(androidLog);

            var log = Output(() => TalratroXcodeSetup.OnPostProcessBuild(BuildTarget.iOS, "build"));

            // After the iOS pass, the file equals the template with the marker simply removed.
            // GameAssembly keeps one B1… line and Unity-iPhone's repeated C1… is left alone, so
            // for this input only the GameAssembly target is de-duplicated.
            Assert.Equal(project.Replace("DUPLICATE", ""), File.ReadAllText(path));
            // Module and bitcode settings are expected on both the Unity-iPhone and UnityFramework
            // targets, and the run-path addition on Unity-iPhone. AssertLines checks only that
            // these lines are present, not their order or that nothing else was printed.
            AssertLines(log,
                "Xcode: 1D6058900D05DD3D006BFB54 CLANG_ENABLE_MODULES = YES",
                "Xcode: 9D25AB9C213FB47800354C27 CLANG_ENABLE_MODULES = YES",
                "Xcode: 1D6058900D05DD3D006BFB54 ENABLE_BITCODE = NO",
                "Xcode: 9D25AB9C213FB47800354C27 ENABLE_BITCODE = NO",
                "Xcode: 1D6058900D05DD3D006BFB54 LD_RUNPATH_SEARCH_PATHS += @executable_path/Frameworks",
                "Log: [Talratro] Removed duplicate GameAssembly shell script references from Xcode project.");
        }
    }
}
