// Stand-in for Unity's engine services and built-in components: Time, Application, Screen, Input,
// PlayerPrefs (a file under Application.persistentDataPath), Debug, Resources (the project's Resources
// folder), assets, renderers, camera, audio, animation, physics colliders, scenes and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset() { deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string identifier => Environment.GetEnvironmentVariable("GAME_BUNDLE_ID") ?? "com.example.motorbike";
        static string _dataPath;

        /// <summary>The save folder: GAME_DATA_DIR when set, else ./savedata; Host.SetDataPath overrides it.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = _dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "savedata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void SetDataPath(string dir) { _dataPath = dir; }

        /// <summary>Opens a page (the store, say): only logged here.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// These stay at 1280x720 until code assigns them. Unity's Screen.width and height are
        /// read-only and report the real display.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { None, Escape, Space, Return, LeftArrow, RightArrow, UpArrow, DownArrow }

    /// <summary>Keys pressed by the program playing the device: Press makes the key down for the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _next = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();
        public static void Press(KeyCode key) => _next.Add(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        internal static void NextFrame() { _down.Clear(); _down.UnionWith(_next); _next.Clear(); }
        internal static void Clear() { _down.Clear(); _next.Clear(); }
    }

    /// <summary>PlayerPrefs kept in playerprefs.txt under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string _file;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (_values == null || file != _file)
                {
                    _file = file;
                    _values = File.Exists(file)
                        ? File.ReadAllLines(file).Where(l => l.Contains('\t')).ToDictionary(l => Unescape(l.Substring(0, l.IndexOf('\t'))), l => Unescape(l.Substring(l.IndexOf('\t') + 1)))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllLines(_file ?? Path.Combine(Application.persistentDataPath, "playerprefs.txt"), Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        internal static void Reload() { _values = null; }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
    }

    /// <summary>The log: kept in memory (Debug.lines) and printed when UNITY_LOG is set.</summary>
    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        static readonly bool _echo = Environment.GetEnvironmentVariable("UNITY_LOG") != null;

        public static void Log(object message)
        {
            lines.Add(message + "");
            // Past 2000 lines the oldest 1000 are dropped, so at most 2000 stay. Unity keeps no
            // such list and writes to its console and log file.
            if (lines.Count > 2000) lines.RemoveRange(0, 1000);
            if (_echo) Console.WriteLine("[log] " + message);
        }
        public static void LogWarning(object message) => Log("warning: " + message);
    }

    /// <summary>Loads from the project's Resources folder; missing art comes back as a blank placeholder.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (_cache.TryGetValue(key, out Object cached)) return cached;
            Object result;
            string prefab = Path.Combine(root, path + ".prefab");
            if (type == typeof(TextAsset))
            {
                string dir = Path.GetDirectoryName(Path.Combine(root, path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".prefab")) : null;
                result = file == null ? null : new TextAsset(File.ReadAllText(file)) { name = path };
            }
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                Host.buildingAsset = true;
                // A missing prefab gives a new empty object named after the path, so a component
                // type other than Transform then gets null from GetComponent. Unity's
                // Resources.Load returns null for any missing path.
                GameObject go = File.Exists(prefab) ? Host.LoadPrefab(path, File.ReadAllLines(prefab)) : new GameObject(path);
                Host.buildingAsset = false;
                result = type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.GetComponent(type);
            }
            else result = Host.Asset(type, path);
            return _cache[key] = result;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string property, Color value) => _colors[property] = value;
        public Color GetColor(string property) => _colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetTexture(string property, Texture value) => _textures[property] = value;
        public Texture GetTexture(string property) => _textures.TryGetValue(property, out Texture t) ? t : null;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material { name = "material" } };
        /// <summary>
        /// Returns the first array entry itself. Unity's Renderer.material makes a copy of the
        /// material for this renderer on first access.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main
        {
            get
            {
                // A disabled Camera still qualifies here. Unity's Camera.main takes only an
                // enabled camera tagged MainCamera.
                GameObject g = Host.LiveObjects().FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null);
                return g?.GetComponent<Camera>();
            }
        }

        /// <summary>A pinhole projection onto a Screen.width x Screen.height screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 rel = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Math.Max(rel.z, 0.01f);
            float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + rel.x / z * f, Screen.height / 2f + rel.y / z * f, rel.z);
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop;
        public bool isPlaying;
        /// <summary>
        /// Only sets isPlaying, which stays true until Stop even when loop is false. Unity plays
        /// the clip and clears isPlaying when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always returns true and plays nothing. Unity returns false when the Animation has no
        /// clip of that name.
        /// </summary>
        public bool Play(string name) => true;
    }

    public class Rigidbody : Component { }

    /// <summary>An axis-aligned box at the object's position; overlaps start trigger contacts.</summary>
    public class Collider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Defaults to true here. Unity colliders start with isTrigger false.
        /// </summary>
        public bool isTrigger = true;

        internal bool Overlaps(Collider o)
        {
            Vector3 a = transform.position + center, b = o.transform.position + o.center;
            Vector3 ha = Vector3.Scale(size, transform.lossyScale) / 2, hb = Vector3.Scale(o.size, o.transform.lossyScale) / 2;
            return Math.Abs(a.x - b.x) <= Math.Abs(ha.x) + Math.Abs(hb.x)
                && Math.Abs(a.y - b.y) <= Math.Abs(ha.y) + Math.Abs(hb.y)
                && Math.Abs(a.z - b.z) <= Math.Abs(ha.z) + Math.Abs(hb.z);
        }
    }
    public class BoxCollider : Collider { }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class WaitForSeconds { public readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The type argument is dropped, so AddComponent adds no required component here. Unity adds
    /// the required component along with the one requested.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>A Java class on Android; there is no Android VM here, so calls do nothing.</summary>
    public class AndroidJavaObject
    {
        readonly string _className;
        public AndroidJavaObject(string className, params object[] args) { _className = className; }
        public void CallStatic(string methodName, params object[] args) => Debug.Log("AndroidJavaObject " + _className + "." + methodName + " (no Android VM)");
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Scenes are built by the builders registered with Host.RegisterScene; a load happens at the next frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
    }
}
