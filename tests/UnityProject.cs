/*
 * Gives every plugin test the same starting point. Each test instance moves the process into a new
 * temporary project folder and clears the plugin's static singletons. It also provides helpers to
 * write the settings asset, start the player and capture everything written to standard output.
 * The current directory and those statics are process-wide, so parallel test runs are switched off
 * for the whole assembly. Recorder is a DispatchProxy listener that turns each callback into a
 * text line for assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talratro.Tests
{
    /// <summary>Each test runs in a new Unity project folder, with the plugin's static state anew.</summary>
    public abstract class UnityProject : IDisposable
    {
        protected const string SettingsPath = "Assets/Talratro/Resources/TalratroSettings.asset";

        /// <summary>
        /// There is no iOS section and enableIOS is unset, so only Android is on. Tests expect the
        /// ids 11 and 22 and the -a placement ids in the printed calls.
        /// </summary>
        protected const string AndroidSettings = """
            "accountId": 11, "enableAndroid": true,
            "androidData": { "appId": 22, "bannerPlacementId": "banner-a", "bannerVideoPlacementId": "video-a",
                             "interstitialPlacementId": "inter-a", "rewardedPlacementId": "reward-a" }
            """;

        /// <summary>
        /// Captured before the constructor changes directory, so Dispose can return there. Without
        /// that, the next test would record a deleted folder as its previous one.
        /// </summary>
        private readonly string previousFolder = Directory.GetCurrentDirectory();
        private readonly string folder = Directory.CreateTempSubdirectory("unity-project").FullName;

        protected UnityProject()
        {
            Directory.SetCurrentDirectory(folder);
            Assembly.Load("Talratro.Editor"); // Unity has the project's editor code loaded.
            UnityEditor.AssetDatabase.Refresh(); // and forgets the assets of the project it had open before.
            // The fields are looked up by name. If _instance or _platform is renamed, GetField
            // returns null and this constructor throws before any test runs.
            var callbacks = typeof(TalratroCallbacks).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
            if (callbacks.GetValue(null) is TalratroCallbacks previous)
            {
                // The old receiver GameObject is destroyed, so a later
                // GameObject.Find("TalratroCallbacks") finds the new one.
                UnityEngine.Object.Destroy(previous.gameObject);
            }

            callbacks.SetValue(null, null);
            typeof(TalratroSettings).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(TalratroSdk).GetField("_platform", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(folder, true);
        }

        /// <summary>Writes a settings asset with these fields, as the user edits it.</summary>
        protected static void WriteSettings(string fields, string path = SettingsPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The fields are spliced in raw, so callers pass comma-separated JSON members without
            // braces. For example, "\"accountId\": 77" gives { "$type": …, "accountId": 77 }.
            File.WriteAllText(path, "{ \"$type\": \"Talratro.TalratroSettings, Talratro.Plugin\", " + fields + " }");
        }

        /// <summary>Starts the player on the platform with these settings, as Unity does; returns the log.</summary>
        protected static string Start(RuntimePlatform platform, string settings)
        {
            WriteSettings(settings);
            // The settings are on disk and the platform is set before Initialize runs, because the
            // selected bridge and the warnings depend on both.
            Application.platform = platform;
            return Output(TalratroUnityPlugin.Initialize);
        }

        /// <summary>What the action prints to standard output, the native stand-in's included.</summary>
        protected static string Output(Action action)
        {
            var path = Path.GetTempFileName();
            // Keeps a duplicate of descriptor 1, so the real standard output can be put back
            // afterwards.
            var saved = dup(1);
            var console = Console.Out;
            using (var file = File.OpenWrite(path))
            {
                // Points descriptor 1 at the temp file, so anything writing to it, Console
                // included, lands there. Console gets a new writer on the redirected stream with
                // AutoFlush, so nothing is still buffered when the descriptor is switched back.
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                try
                {
                    action();
                }
                finally
                {
                    // This runs even if the action throws, so a failing test does not leave later
                    // output going into the file.
                    Console.SetOut(console);
                    dup2(saved, 1);
                    close(saved);
                }
            }

            // Read only after the using block has closed the file.
            var output = File.ReadAllText(path);
            File.Delete(path);
            return output;
        }

        protected static int Count(string log, string line)
        {
            // Escaping makes the brackets and dots in lines such as "[Talratro] …" match
            // literally. Matches are counted without overlap.
            return Regex.Matches(log, Regex.Escape(line)).Count;
        }

        protected static void AssertLines(string log, params string[] lines)
        {
            // Checks only that each line occurs somewhere in the log, in any order.
            Assert.All(lines, line => Assert.Contains(line, log));
        }

        /// <summary>
        /// POSIX descriptor calls bound from the C library named libc.
        /// </summary>
        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int close(int fd);
    }

    /// <summary>A listener of any callback interface that records each call.</summary>
    public class Recorder : DispatchProxy
    {
        public readonly List<string> Calls = new();

        public static T Listen<T>(out Recorder recorder)
        {
            // Create returns a generated type that derives from Recorder and implements T, so the
            // cast through object gives the same object as both the listener and the recorder.
            var listener = Create<T, Recorder>();
            recorder = (Recorder)(object)listener;
            return listener;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // A Reward argument is written as count, type and ext, for example "5 gems level-2",
            // and other arguments use their ToString. Returning null fits the void callback
            // methods.
            var values = args.Select(arg => arg is Reward reward ? $"{reward.count} {reward.type} {reward.ext}" : arg);
            Calls.Add($"{method.Name}({string.Join(", ", values)})");
            return null;
        }
    }
}
