// Stand-in for Unity's runtime services (UnityEngine): time, input, screen, application, logging,
// attributes, resources, player prefs, JSON, scene loading, XR settings and WWW over real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Members are numbered from zero in order, so their integer values differ from Unity's,
        /// where Backspace is 8 and A is 97; casts between KeyCode and int or char give other
        /// results here.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, BackQuote,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0
    }

    /// <summary>Input as the host delivers it: keys pressed this frame, keys held, the pointer.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }

        /// <summary>Host: the key goes down this frame and stays held until released.</summary>
        public static void Press(KeyCode key)
        {
            Held.Add(key);
            Down.Add(key);
        }

        public static void Release(KeyCode key) { Held.Remove(key); }

        internal static void EndFrame() { Down.Clear(); }

        internal static void Reset()
        {
            Held.Clear();
            Down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable here, unlike Unity, where they are read-only and come from
        /// the display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, Android, IPhonePlayer, WebGLPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Points into the temporary folder and can be set, unlike Unity, where this path is
        /// read-only and chosen per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "welmelin-data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url)
        {
            // Records and logs the address without opening anything, while Unity hands it to the
            // system browser or handler.
            OpenedUrls.Add(url);
            Debug.Log("Opening URL " + url);
        }

        public static void Quit() { Host.ApplicationQuit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log(message?.ToString()); }

        public static void LogError(object message)
        {
            Host.Errors.Add(message?.ToString());
            Host.Log("Error: " + message);
        }

        public static void LogException(Exception exception) { LogError(exception); }
        /// <summary>
        /// Both draw methods have empty bodies, unlike Unity, where they draw lines in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type Type;
        public RequireComponent(Type type) { Type = type; }
    }

    /// <summary>Assets the host registers by path, and ScriptableObjects read from JSON under Resources/.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Register(string path, Object asset) { Assets[path] = asset; }

        public static T Load<T>(string path) where T : Object
        {
            if (Assets.TryGetValue(path, out var asset))
                return asset as T;
            var file = Path.Combine(Root, path + ".json");
            // Besides assets registered by the host, only ScriptableObject types load, from a
            // .json file under Root; Unity instead loads assets of any type from Resources folders
            // in the build.
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file))
                return null;
            var loaded = (T)Activator.CreateInstance(typeof(T), true);
            loaded.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), loaded);
            return (T)(Assets[path] = loaded);
        }

        /// <summary>Every object of the type: in the scene (inactive too) and among the assets.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Engine.Objects.Where(g => !g.Destroyed).SelectMany(g => g.Components).Cast<Object>()
                .Concat(Engine.Objects.Where(g => !g.Destroyed)).Concat(Assets.Values)
                .Where(type.IsInstanceOfType).Distinct().ToList();
            var array = Array.CreateInstance(type, found.Count);
            for (var i = 0; i < found.Count; i++)
                array.SetValue(found[i], i);
            return (Object[])array;
        }

        internal static void Clear() { Assets.Clear(); }
    }

    /// <summary>Kept in a JSON file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        private static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(File_) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(File_)) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Each SetInt reads, changes and rewrites the whole file at once, while Unity keeps
        /// changes in memory and writes them on Save or on quitting.
        /// </summary>
        private static void Write(string key, string value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(File_, JsonConvert.SerializeObject(all));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Read().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Write(key, value.ToString()); }
    }

    /// <summary>Handed on to Newtonsoft.Json over the fields Unity serializes.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                // GetFields does not return private fields declared in base classes, so a base
                // class's private [SerializeField] field is left out here, though Unity's
                // JsonUtility serializes it.
                return objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    .Cast<System.Reflection.MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, Settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, Settings); }
    }

    /// <summary>A real HTTP request, done in the background; a coroutine waits for isDone.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly HttpRequestMessage _message;
        private readonly System.Threading.Tasks.Task<(string text, string error)> _request;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = _message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
                message.Content = new ByteArrayContent(postData);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (header.Key == "Content-Type" && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                else
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (message.Content != null && message.Content.Headers.ContentType == null)
                message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            _request = Send(message);
        }

        private static async System.Threading.Tasks.Task<(string, string)> Send(HttpRequestMessage message)
        {
            try
            {
                var response = await Client.SendAsync(message);
                var body = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode ? (body, null) : (body, $"{(int)response.StatusCode} {response.ReasonPhrase}");
            }
            catch (Exception e)
            {
                return (string.Empty, "Cannot connect to destination host: " + e.Message);
            }
        }

        public bool isDone { get { return _request.IsCompleted; } }
        public string text { get { return _request.Result.text; } }
        public string error { get { return _request.Result.error; } }

        public void Dispose() { _message.Dispose(); }
    }

    public class WWWForm
    {
        private readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value) { _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Loads the scenes whose builders the host registered, at the end of the frame.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static string _pending;
        private static LoadSceneMode _pendingMode;
        private static Scene _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host: the objects of a scene, made when it is loaded.</summary>
        public static void Register(string name, Action build) { Builders[name] = build; }

        public static Scene GetActiveScene() { return _active; }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            _pending = sceneName;
            _pendingMode = mode;
        }

        /// <summary>Host: loads a scene at once (the first scene of a run).</summary>
        public static void Open(string sceneName)
        {
            _pending = sceneName;
            LoadPending();
        }

        internal static void LoadPending()
        {
            if (_pending == null)
                return;
            var name = _pending;
            _pending = null;
            var mode = _pendingMode;
            _pendingMode = LoadSceneMode.Single;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.Live().Where(g => g.transform.parent == null && !g.Persistent))
                    Object.Destroy(go);
                Engine.FlushDestroyed();
                _active = new Scene { name = name };
            }
            Host.Load(Builders[name]);
            sceneLoaded?.Invoke(new Scene { name = name }, mode);
        }

        internal static void Clear()
        {
            Builders.Clear();
            _pending = null;
            _active = new Scene();
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }

    public enum UserPresenceState { Unsupported = -1, NotPresent = 0, Present = 1, Unknown = 2 }

    /// <summary>The headset: the host sets whether it is worn.</summary>
    public static class XRDevice
    {
        public static UserPresenceState userPresence { get; set; } = UserPresenceState.Unknown;
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Present so that the namespace the scripts import exists; nothing in it is called.</summary>
    public static class NetworkingNamespace
    {
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Present so that the namespace the scripts import exists; nothing in it is called.</summary>
    public static class SerializationNamespace
    {
    }
}
