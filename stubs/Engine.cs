// Stand-in for the Unity engine: time, input, logging, randomness, PlayerPrefs, scenes and settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Every frame here lasts exactly 1/60 s scaled by timeScale, where Unity measures the real
        /// frame time.
        /// </summary>
        public static float deltaTime => World.inFixedStep ? fixedDeltaTime : FrameTime * timeScale;
        public static float time => (float)World.time;
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, LeftShift, UpArrow, DownArrow, LeftArrow, RightArrow, A, D, E, G, H, S, W
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _before = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            _down = held.Except(_before).ToHashSet();
            _before = held.ToHashSet();
        }

        // A key let go between two frames.
        internal static void Release(KeyCode key)
        {
            held.Remove(key);
            _before.Remove(key);
        }

        internal static void Reset()
        {
            held.Clear();
            _before.Clear();
            _down.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static bool GetButtonDown(string button) => button == "Jump" ? GetKeyDown(KeyCode.Space) : throw new ArgumentException($"Input Button {button} is not setup.");

        // The axes as Unity's default input settings define them.
        public static float GetAxisRaw(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                default: throw new ArgumentException($"Input Axis {axis} is not setup.");
            }
        }

        private static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;
    }

    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message)
        {
            errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }
        public static void LogException(Exception e) => LogError(e);
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();
        public static void InitState(int seed) => _random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// The top end is never returned here, since NextDouble stays below 1, unlike Unity's float
        /// Range, which includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }

    // Typed keys; a key read with another type than it was stored with gives the default. Kept in a file when one is set.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private static string _file;

        internal static void UseFile(string path)
        {
            _file = path;
            Values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var parts in File.ReadAllLines(path).Select(l => l.Split('\t', 3)))
                Values[parts[1]] = parts[0] == "i" ? int.Parse(parts[2]) : parts[0] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // The whole file is rewritten on every set here, where Unity writes PlayerPrefs to
            // disk on Save or on quit.
            if (_file != null)
                File.WriteAllLines(_file, Values.Select(p => $"{(p.Value is int ? "i" : p.Value is float ? "f" : "s")}\t{p.Key}\t{Convert.ToString(p.Value, CultureInfo.InvariantCulture)}"));
        }

        private static T Get<T>(string key, T fallback) => Values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool quitRequested;
        /// <summary>
        /// This only raises the flag that Host.Step and Program's input loop check, where a built
        /// Unity player closes.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class QualitySettings
    {
        private static int _level = 3;
        public static int vSyncCount = 1;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = Math.Clamp(index, 0, names.Length - 1);
        public static void IncreaseLevel() => SetQualityLevel(_level + 1);
    }

    public static class Gizmos
    {
        public static readonly List<(Vector3 from, Vector3 to)> lines = new List<(Vector3, Vector3)>();
        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to));
    }

    public struct LayerMask
    {
        // Layer names are set by the host; 0 is Default.
        internal static readonly List<string> Names = new List<string> { "Default" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Names.IndexOf(layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame, as in Unity.
        public static void LoadScene(string sceneName) => World.sceneToLoad = sceneName;
        public static Scene GetActiveScene() => new Scene { name = World.activeScene };
    }
}
