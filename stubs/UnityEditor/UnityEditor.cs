// Stand-in for Unity's editor (UnityEditor, UnityEditor.Callbacks, UnityEditor.iOS.Xcode), which can't
// run on these machines: only the members that the plugin's editor code and its start call, doing the
// editor's plain work here. The Unity project is the current folder; an asset file is JSON of the
// object's serialized fields and its type; what the inspector draws is printed as text lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MenuItemAttribute : Attribute
    {
        public readonly string menuItem;

        public MenuItemAttribute(string itemName)
        {
            menuItem = itemName;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomEditorAttribute : Attribute
    {
        internal readonly Type inspectedType;

        public CustomEditorAttribute(Type inspectedType)
        {
            this.inspectedType = inspectedType;
        }
    }

    public enum BuildTarget
    {
        iOS,
        Android
    }

    public enum MessageType
    {
        Info,
        Warning
    }

    public static class EditorPrefs
    {
        private static readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();

        /// <summary>
        /// Values live only in memory for this run; Unity's EditorPrefs persist across editor
        /// sessions.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue)
        {
            return Bools.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            Bools[key] = value;
        }
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        /// <summary>Called once after the editor has loaded; the host runs it.</summary>
        public static CallbackFunction delayCall;

        /// <summary>Runs the [MenuItem] method of that path.</summary>
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            var method = EditorTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttribute<MenuItemAttribute>()?.menuItem == menuItemPath);
            method?.Invoke(null, null);
            return method != null;
        }

        /// <summary>The types of the loaded assemblies that use the editor.</summary>
        internal static IEnumerable<Type> EditorTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == "UnityEditor"))
                .SelectMany(assembly => assembly.GetTypes());
        }
    }

    /// <summary>Asset files under the Unity project (the current folder); an asset's GUID is its path.</summary>
    public static class AssetDatabase
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        /// <summary>Finds the assets of a type, filter "t:TypeName".</summary>
        public static string[] FindAssets(string filter)
        {
            var typeName = filter.Substring("t:".Length);
            return !Directory.Exists("Assets")
                ? new string[0]
                : Directory.GetFiles("Assets", "*.asset", SearchOption.AllDirectories)
                    .Select(path => path.Replace('\\', '/'))
                    .Where(path => AssetFile.TypeName(path) == typeName)
                    .ToArray();
        }

        public static string GUIDToAssetPath(string guid)
        {
            return guid;
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            var key = Path.GetFullPath(assetPath);
            if (!Loaded.TryGetValue(key, out var asset) && File.Exists(key))
            {
                Loaded[key] = asset = AssetFile.Read(key);
            }

            return asset as T;
        }

        public static void CreateAsset(Object asset, string path)
        {
            Loaded[Path.GetFullPath(path)] = asset;
            AssetFile.Write(path, asset);
        }

        /// <summary>Writes every loaded asset back to its file.</summary>
        public static void SaveAssets()
        {
            foreach (var loaded in Loaded)
            {
                AssetFile.Write(loaded.Key, loaded.Value);
            }
        }

        /// <summary>Forgets the loaded assets, so that they are read again from their files.</summary>
        public static void Refresh()
        {
            Loaded.Clear();
        }

        public static bool IsValidFolder(string path)
        {
            return Directory.Exists(path);
        }

        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            var path = parentFolder + "/" + newFolderName;
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Selection
    {
        public static Object activeObject { get; set; }
    }

    public static class EditorGUIUtility
    {
        public static string systemCopyBuffer { get; set; }

        /// <summary>
        /// Unity highlights the object in the Project window; here the ping only prints the object.
        /// </summary>
        public static void PingObject(Object obj)
        {
            Console.WriteLine("Ping: " + obj);
        }
    }

    public static class EditorStyles
    {
        public static readonly GUIStyle boldLabel = new GUIStyle("boldLabel");
    }

    public static class EditorGUI
    {
        internal static int disabledDepth;

        public struct DisabledScope : IDisposable
        {
            private readonly bool disabled;

            public DisabledScope(bool disabled)
            {
                this.disabled = disabled;
                if (disabled)
                {
                    disabledDepth++;
                }
            }

            public void Dispose()
            {
                if (disabled)
                {
                    disabledDepth--;
                }
            }
        }
    }

    /// <summary>Prints each control as a text line, indented inside a group.</summary>
    public static class EditorGUILayout
    {
        private static int indent;

        public static void Space()
        {
            Console.WriteLine();
        }

        public static void BeginHorizontal()
        {
            indent++;
        }

        public static void EndHorizontal()
        {
            indent--;
        }

        public static void BeginVertical(string style)
        {
            Line($"<{style}>");
            indent++;
        }

        public static void EndVertical()
        {
            indent--;
        }

        public static void LabelField(string label, GUIStyle style)
        {
            Line($"{label} ({style.name})");
        }

        public static void HelpBox(string message, MessageType type)
        {
            Line($"{type}: {message}");
        }

        public static void PropertyField(SerializedProperty property, GUIContent label)
        {
            Line($"{label.text}: {property.value}{(EditorGUI.disabledDepth > 0 ? " (read-only)" : "")}");
        }

        public static void PropertyField(SerializedProperty property, bool includeChildren)
        {
            var value = property.value;
            if (!includeChildren || value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                PropertyField(property, new GUIContent(property.name));
                return;
            }

            Line(property.name);
            indent++;
            foreach (var field in AssetFile.SerializedFields(value.GetType()))
            {
                Line($"{field.Name}: {field.GetValue(value)}");
            }

            indent--;
        }

        private static void Line(string text)
        {
            Console.WriteLine(new string(' ', 2 * indent) + text);
        }
    }

    public abstract class Editor : ScriptableObject
    {
        public Object target { get; private set; }

        public SerializedObject serializedObject { get; private set; }

        public abstract void OnInspectorGUI();

        /// <summary>Makes the [CustomEditor] of the object's type for it.</summary>
        public static Editor CreateEditor(Object targetObject)
        {
            var type = EditorApplication.EditorTypes()
                .First(t => t.GetCustomAttribute<CustomEditorAttribute>()?.inspectedType == targetObject.GetType());
            var editor = (Editor)Activator.CreateInstance(type);
            editor.target = targetObject;
            editor.serializedObject = new SerializedObject(targetObject);
            return editor;
        }
    }

    /// <summary>The serialized fields of an object, read by Update and written back by ApplyModifiedProperties.</summary>
    public sealed class SerializedObject
    {
        private readonly Object target;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public SerializedObject(Object obj)
        {
            target = obj;
            Update();
        }

        public void Update()
        {
            foreach (var field in AssetFile.SerializedFields(target.GetType()))
            {
                Values[field.Name] = field.GetValue(target);
            }
        }

        public SerializedProperty FindProperty(string propertyPath)
        {
            return Values.ContainsKey(propertyPath) ? new SerializedProperty(this, propertyPath) : null;
        }

        public bool ApplyModifiedProperties()
        {
            var changed = false;
            foreach (var field in AssetFile.SerializedFields(target.GetType()))
            {
                if (!Equals(field.GetValue(target), Values[field.Name]))
                {
                    field.SetValue(target, Values[field.Name]);
                    changed = true;
                }
            }

            return changed;
        }
    }

    public sealed class SerializedProperty
    {
        private readonly SerializedObject owner;

        internal SerializedProperty(SerializedObject owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public string name { get; }

        public bool boolValue => (bool)value;

        internal object value => owner.Values[name];
    }
}

namespace UnityEditor.Callbacks
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PostProcessBuildAttribute : Attribute
    {
        public readonly int callbackOrder;

        public PostProcessBuildAttribute(int callbackOrder)
        {
            this.callbackOrder = callbackOrder;
        }
    }
}

namespace UnityEditor.iOS.Xcode
{
    /// <summary>Keeps the project's text, finds the targets by name in it and prints each build property set.</summary>
    public class PBXProject
    {
        private string text;

        public static string GetPBXProjectPath(string buildPath)
        {
            return Path.Combine(buildPath, "Unity-iPhone.xcodeproj", "project.pbxproj");
        }

        public void ReadFromString(string src)
        {
            text = src;
        }

        public string WriteToString()
        {
            return text;
        }

        public string GetUnityMainTargetGuid()
        {
            return TargetGuid("Unity-iPhone");
        }

        public string GetUnityFrameworkTargetGuid()
        {
            return TargetGuid("UnityFramework");
        }

        /// <summary>
        /// Unity edits the project text; here the call is only printed, so WriteToString returns
        /// the text exactly as it was read.
        /// </summary>
        public void SetBuildProperty(string targetGuid, string name, string value)
        {
            Console.WriteLine($"Xcode: {targetGuid} {name} = {value}");
        }

        /// <summary>
        /// Like SetBuildProperty, this only prints and leaves the project text unchanged.
        /// </summary>
        public void UpdateBuildProperty(string targetGuid, string name, IEnumerable<string> addValues, IEnumerable<string> removeValues)
        {
            Console.WriteLine($"Xcode: {targetGuid} {name} += {string.Join(" ", addValues)} -= {string.Join(" ", removeValues)}");
        }

        private string TargetGuid(string name)
        {
            return Regex.Match(text, @"([0-9A-F]{24}) /\* " + name + @" \*/ = \{\s*isa = PBXNativeTarget;").Groups[1].Value;
        }
    }
}
