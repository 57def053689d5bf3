// Stand-in for the Unity engine's value types and services: Time, Mathf, Random, vectors, Color,
// Rect, Debug, Application, GUI, the attributes, PlayerPrefs (kept in a file) and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Math.Clamp((value - a) / (b - a), 0f, 1f);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);
        public static float value => (float)_random.NextDouble();
        /// <summary>
        /// The draw scales a double below 1, so max is reached only through float rounding. Unity's
        /// float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x;
        public float xMax => x + width;
        public float yMin => y;
        public float yMax => y + height;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        /// <summary>
        /// Warnings go to standard output, while Log, LogError and LogException go to standard
        /// error. Unity sends all of them to its console and log.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The stand-in plays the part of an iPhone, the platform on which the game restores purchases.</summary>
        public static RuntimePlatform platform => RuntimePlatform.IPhonePlayer;
    }

    public static class GUI
    {
        public static int depth { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    /// <summary>Saved preferences in a JSON file: UNITY_PLAYERPREFS_FILE, else PlayerPrefs.json in the working folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _path;

        private static Dictionary<string, string> Values
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
                if (_values == null || path != _path)
                {
                    _path = path;
                    _values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        private static void Save() => File.WriteAllText(_path, JsonSerializer.Serialize(_values));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : "";
        /// <summary>
        /// An int is stored as its decimal text, so GetInt also parses a numeric string set with
        /// SetString. Unity keeps int and string values apart.
        /// </summary>
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : 0;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each change rewrites the whole file at once. Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static string _active = "";

        /// <summary>Raised once a scene is built: after its objects' Awake and OnEnable, before their Start.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>For the host: the code that builds a scene, as the scene file would.</summary>
        public static void RegisterScene(string name, Action build) => Builders[name] = build;

        public static Scene GetActiveScene() => new Scene { name = _active };

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        /// <summary>The load is carried out at the start of the next frame: every object but the kept ones goes, then the scene is built.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            // An unregistered scene name throws KeyNotFoundException here at the call. Unity logs
            // an error instead.
            var build = Builders[sceneName];
            PlayerLoop.PendingSceneLoad = () =>
            {
                PlayerLoop.PendingSceneLoad = null;
                foreach (var root in PlayerLoop.RootObjects)
                    if (!root.KeepOnLoad) PlayerLoop.DestroyNow(root);
                _active = sceneName;
                build();
                sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
                operation.isDone = true;
            };
            return operation;
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
