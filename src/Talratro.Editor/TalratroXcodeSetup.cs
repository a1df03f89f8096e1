/*
 * Runs after an iOS build to adjust the generated Xcode project. It loads the pbxproj through
 * PBXProject, enables Clang modules and disables bitcode on both Unity targets, and adds a runpath
 * and a framework search path to the main target before saving. It then rereads the saved file as
 * plain text and removes repeated ShellScript phase references from the GameAssembly target's
 * buildPhases list. The file is rewritten only when an entry was actually dropped.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEditor.Callbacks;
using UnityEditor.iOS.Xcode;
using UnityEngine;

namespace Talratro.Editor
{
    public static class TalratroXcodeSetup
    {
        /// <summary>
        /// Unity runs PostProcessBuild callbacks in ascending order, so this callback runs after
        /// any that use a lower number.
        /// </summary>
        [PostProcessBuild(100)]
        public static void OnPostProcessBuild(BuildTarget target, string path)
        {
            if (target != BuildTarget.iOS) return;

            string projPath = PBXProject.GetPBXProjectPath(path);
            var proj = new PBXProject();
            proj.ReadFromString(File.ReadAllText(projPath));

            string mainTarget      = proj.GetUnityMainTargetGuid();
            string frameworkTarget = proj.GetUnityFrameworkTargetGuid();

            Debug.Log("[Talratro] Configuring Xcode build settings...");

            proj.SetBuildProperty(mainTarget,      "CLANG_ENABLE_MODULES",      "YES");
            proj.SetBuildProperty(frameworkTarget, "CLANG_ENABLE_MODULES",      "YES");
            proj.SetBuildProperty(mainTarget,      "ENABLE_BITCODE",            "NO");
            proj.SetBuildProperty(frameworkTarget, "ENABLE_BITCODE",            "NO");

            // The empty array means no existing values are removed, so this entry is added
            // alongside whatever runpaths the project already has.
            proj.UpdateBuildProperty(mainTarget, "LD_RUNPATH_SEARCH_PATHS",
                new[] { "@executable_path/Frameworks" },
                System.Array.Empty<string>());

            proj.UpdateBuildProperty(mainTarget, "FRAMEWORK_SEARCH_PATHS",
                new[] { "$(PROJECT_DIR)/Frameworks/**" },
                System.Array.Empty<string>());

            // The project is saved before the text pass because that pass reads the file again
            // from disk.
            File.WriteAllText(projPath, proj.WriteToString());

            if (RemoveDuplicateGameAssemblyShellScriptReferences(projPath))
            {
                Debug.Log("[Talratro] Removed duplicate GameAssembly shell script references from Xcode project.");
            }

            Debug.Log("[Talratro] Xcode setup complete.");
        }

        private static bool RemoveDuplicateGameAssemblyShellScriptReferences(string projPath)
        {
            string pbx = File.ReadAllText(projPath);
            string updated = DeduplicateGameAssemblyBuildPhases(pbx, out bool changed);

            if (!changed)
            {
                return false;
            }

            File.WriteAllText(projPath, updated);
            return true;
        }

        private static string DeduplicateGameAssemblyBuildPhases(string pbx, out bool changed)
        {
            changed = false;
            // Group 1 matches from a 24-hex-digit object ID commented GameAssembly up to
            // "buildPhases = (". Group 2 is the list body and group 3 is the closing ");". The s
            // option lets the lazy .*? parts cross line breaks.
            var gameAssemblyRegex = new Regex(
                @"(?ms)(\b[A-F0-9]{24}\b /\* GameAssembly \*/ = \{.*?buildPhases = \()(.*?)(\s*\);)",
                RegexOptions.Multiline);

            // Only the first GameAssembly object found is processed.
            Match match = gameAssemblyRegex.Match(pbx);
            if (!match.Success)
            {
                return pbx;
            }

            string phasesBody = match.Groups[2].Value;
            string dedupedPhasesBody = DeduplicateShellScriptPhaseEntries(phasesBody, out bool phasesChanged);
            if (!phasesChanged)
            {
                return pbx;
            }

            changed = true;
            // Only group 2 is replaced, so the text before and after the list stays untouched.
            return pbx.Substring(0, match.Groups[2].Index) +
                   dedupedPhasesBody +
                   pbx.Substring(match.Groups[2].Index + match.Groups[2].Length);
        }

        private static string DeduplicateShellScriptPhaseEntries(string phasesBody, out bool changed)
        {
            changed = false;
            var lines = phasesBody.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            var seenShellScriptPhaseIds = new HashSet<string>();
            var keptLines = new List<string>(lines.Length);

            foreach (string line in lines)
            {
                // Lines without a ShellScript reference are kept as they are.
                Match shellScriptMatch = Regex.Match(line, @"\b([A-F0-9]{24})\b\s*/\*\s*ShellScript\s*\*/");
                if (!shellScriptMatch.Success)
                {
                    keptLines.Add(line);
                    continue;
                }

                string phaseId = shellScriptMatch.Groups[1].Value;
                // HashSet.Add returns false for an ID that was already seen. If the same ID is
                // listed twice, the first line is kept and the second is dropped.
                if (!seenShellScriptPhaseIds.Add(phaseId))
                {
                    changed = true;
                    continue;
                }

                keptLines.Add(line);
            }

            // The kept lines are rejoined with "\n", whatever separator the body originally used.
            return string.Join("\n", keptLines);
        }
    }
}
