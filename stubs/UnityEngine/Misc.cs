// Stand-in for the rest of the Unity engine's scripting API that the project calls: Debug, Application,
// Resources and the asset types (blank placeholders that carry their name), ScriptableObject, Input and KeyCode,
// the Inspector attributes, and SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the log goes (the player's log file in Unity); standard error by default, null for none.</summary>
        public static TextWriter logWriter = Console.Error;

        static void Write(string kind, object message)
        {
            logWriter?.WriteLine(kind + message);
        }

        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context argument is ignored here. In Unity it ties the message to that object so the
        /// Editor can highlight it.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor,
        WebGLPlayer
    }

    public static class Application
    {
        /// <summary>Set by the host example, as the Unity player's build settings would.</summary>
        public static string productName { get; set; } = "Product";
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// This is fixed at LinuxPlayer whatever the machine, and isMobilePlatform below is always
        /// false. Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        public static string dataPath => AppContext.BaseDirectory;

        /// <summary>UNITY_PERSISTENT_DATA_PATH when set, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This only raises the flag that PlayerLoop.Run checks before each frame. Unity shuts the
        /// player down instead.
        /// </summary>
        public static void Quit() => PlayerLoop.quitRequested = true;

        /// <summary>The stand-in has no browser: it prints the address.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.scenes.ContainsKey(levelName);
    }

    public static class Resources
    {
        /// <summary>The Resources folder beside the program.</summary>
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path)
        {
            foreach (string extension in new[] { ".json", ".txt", "" })
            {
                string file = Path.Combine(folder, path + extension);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path);
                if (file == null) return null;
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, new JsonSerializerSettings { ContractResolver = new UnityFieldResolver() });
                asset.name = assetName;
                return asset;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = assetName };
            }
            // Art that the project lacks: a blank placeholder that carries its name.
            Object placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = assetName;
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(folder, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)))
                .Distinct().Select(Load<T>).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// This does nothing but hand back an operation. Unity frees the assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>
    /// Reads an asset's JSON as Unity's serializer does: public and [SerializeField] fields only, and objects made
    /// without calling a constructor that takes arguments.
    /// </summary>
    public class UnityFieldResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
        {
            return ObjectCopier.SerializedFields(objectType).Cast<System.Reflection.MemberInfo>().ToList();
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = property.Writable = true;
            return property;
        }

        protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type objectType)
        {
            Newtonsoft.Json.Serialization.JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
            {
                contract.OverrideCreator = null;
                contract.DefaultCreatorNonPublic = false;
                contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
            }
            return contract;
        }
    }

    /// <summary>Reads and writes an asset placeholder as its name string.</summary>
    public class AssetNameConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.String) return null;
            Object asset = (Object)Activator.CreateInstance(objectType, true);
            asset.name = (string)reader.Value;
            return asset;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is Object asset && asset != null) writer.WriteValue(asset.name);
            else writer.WriteNull();
        }
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect => new Rect(0, 0, 100, 100);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class Texture : Object
    {
        public int width = 100;
        public int height = 100;
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class Texture2D : Texture { }

    [JsonConverter(typeof(AssetNameConverter))]
    public class AudioClip : Object
    {
        public float length = 1f;
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; color = source.color; shader = source.shader; }

        [NonSerialized] Dictionary<string, object> properties = new Dictionary<string, object>();
        /// <summary>
        /// This is always true, where Unity answers whether the material's shader has that
        /// property. The values set below are only stored in a dictionary.
        /// </summary>
        public bool HasProperty(string property) => true;
        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class Shader : Object
    {
        /// <summary>
        /// This never gives null. Unity's Shader.Find returns null for a name it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only runs the type's parameterless constructor. Unity's CreateInstance also calls
        /// Awake and OnEnable on the new object.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        KeypadEnter, Mouse0, Mouse1
    }

    /// <summary>Keys come from the host's typed `key` command: a pressed key is down and held for one frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Stand-in: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            pressed = new HashSet<KeyCode>();
            down = new HashSet<KeyCode>();
        }

        public static bool GetKey(KeyCode key) => down.Contains(key);
        /// <summary>
        /// GetKey and GetKeyDown answer alike here, so GetKey is true for one frame only. In Unity
        /// it stays true for as long as the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    #region Attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
        public RequireComponent(Type type, Type type2, Type type3) { types = new[] { type, type2, type3 }; }
    }

    #endregion
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>Scenes are builder actions that the host registers by name; loading one clears the current scene.</summary>
    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active = new Scene { name = "Main", buildIndex = 0 };

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // Unity finishes LoadScene in the next frame. Here the scene's builder runs at once,
            // within this call.
            foreach (GameObject root in PlayerLoop.RootObjects()) Object.Destroy(root);
            active = new Scene { name = sceneName, buildIndex = scenes.Keys.ToList().IndexOf(sceneName) };
            if (scenes.TryGetValue(sceneName, out Action build)) build();
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(scenes.Keys.ElementAtOrDefault(sceneBuildIndex) ?? sceneBuildIndex.ToString());

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The scene argument is ignored and every root object is destroyed. Unity unloads only
            // the objects of the given scene.
            foreach (GameObject root in PlayerLoop.RootObjects()) Object.Destroy(root);
            return new AsyncOperation();
        }
    }
}
