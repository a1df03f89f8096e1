// Stand-in for Unity's engine (UnityEngine, UnityEngine.Android), which can't run on these machines:
// only the members that the plugin and its start call, each doing the engine's plain work here.
// Logs go to standard output; the Unity project is the current folder; assets are JSON files
// of their serialized fields and their type (Newtonsoft.Json does the JSON work).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

[assembly: InternalsVisibleTo("UnityEditor")]

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxEditor,
        IPhonePlayer,
        Android
    }

    public enum RuntimeInitializeLoadType
    {
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    public sealed class SpaceAttribute : Attribute
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("Log: " + message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        /// <summary>The platform the game runs on; the host sets it.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxEditor;

        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class Object
    {
        internal bool dontDestroyOnLoad;

        public string name { get; set; }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.Live.SelectMany(gameObject => gameObject.Components).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only GameObjects are removed, immediately; a component passed here is ignored, while
        /// Unity destroys components too and defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject.Live.Remove(obj as GameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            target.dontDestroyOnLoad = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Live.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Live.FirstOrDefault(gameObject => gameObject.name == name);
        }

        /// <summary>Adds the component and calls its Awake, as Unity does.</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            Components.Add(component);
            Method(typeof(T), "Awake")?.Invoke(component, null);
            return component;
        }

        /// <summary>Calls the method of that name, public or not, on each component of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            var received = false;
            foreach (var component in Components.ToArray())
            {
                var method = Method(component.GetType(), methodName);
                if (method != null)
                {
                    method.Invoke(component, new[] { value });
                    received = true;
                }
            }

            if (!received)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }

        private static MethodInfo Method(Type type, string name)
        {
            return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }

    public static class Resources
    {
        /// <summary>Reads the asset at that path below any Assets/**/Resources folder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!Directory.Exists("Assets"))
            {
                return null;
            }

            var file = Directory.GetDirectories("Assets", "Resources", SearchOption.AllDirectories)
                .Select(folder => Path.Combine(folder, path + ".asset"))
                .FirstOrDefault(File.Exists);
            return file == null ? null : AssetFile.Read(file) as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, AssetFile.Fields);
        }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public string name;

        public GUIStyle(string name)
        {
            this.name = name;
        }
    }

    public static class GUILayout
    {
        /// <summary>The label of the button that the user clicks; the host sets it.</summary>
        public static string clicked;

        public static bool Button(string text)
        {
            Console.WriteLine($"[{text}]");
            return text == clicked;
        }
    }

    /// <summary>Unity's serialization: public fields and [SerializeField] ones; an asset file holds them and the type.</summary>
    internal static class AssetFile
    {
        internal static readonly JsonSerializerSettings Fields = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver()
        };

        private static readonly JsonSerializerSettings Typed = new JsonSerializerSettings
        {
            ContractResolver = Fields.ContractResolver,
            TypeNameHandling = TypeNameHandling.Auto,
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            Formatting = Formatting.Indented
        };

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(field => field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField)));
        }

        internal static Object Read(string path)
        {
            return JsonConvert.DeserializeObject<Object>(File.ReadAllText(path), Typed);
        }

        internal static void Write(string path, Object asset)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(asset, typeof(Object), Typed));
        }

        /// <summary>The short name of the asset's type, as "t:" filters name it.</summary>
        internal static string TypeName(string path)
        {
            var type = (string)JObject.Parse(File.ReadAllText(path))["$type"];
            return type?.Split(',')[0].Split('.').Last();
        }

        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    /// <summary>A Java object; each Java class stands as a C# class of the same full name in an
    /// assembly named after its package, as an .aar ships its package.</summary>
    public class AndroidJavaObject
    {
        private readonly Type type;
        private readonly object instance;

        internal AndroidJavaObject(Type type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        /// <summary>
        /// Calls go through reflection to a C# class standing in for the Java class; a missing
        /// method raises MissingMethodException instead of Unity's Java exception.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, false, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(methodName, false, args));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(methodName, true, args));
        }

        private object Invoke(string methodName, bool isStatic, object[] args)
        {
            var method = type.GetMethods().FirstOrDefault(m =>
                m.Name == methodName && m.IsStatic == isStatic && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException($"java.lang.NoSuchMethodError: no method {methodName} with {args.Length} arguments in {type.FullName}");
            }

            return method.Invoke(isStatic ? null : instance, args);
        }

        private static T Result<T>(object result)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(result.GetType(), result) : (T)result;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The assembly name is the class name up to its last dot, so "com.example.Sdk" is looked
        /// up in assembly "com.example"; a missing type throws.
        /// </summary>
        public AndroidJavaClass(string className)
            : base(Type.GetType($"{className}, {className.Substring(0, className.LastIndexOf('.'))}", true), null)
        {
        }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        private static readonly HashSet<string> Granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return Granted.Contains(permission);
        }

        /// <summary>Asks the user, who grants it.</summary>
        public static void RequestUserPermission(string permission)
        {
            Console.WriteLine("Permission requested: " + permission);
            Granted.Add(permission);
        }
    }
}
