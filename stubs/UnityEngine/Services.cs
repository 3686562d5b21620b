// Stand-in for the engine's (Unity's) services: Debug (to standard output), Time, PlayerPrefs
// (a JSON file named by PLAYERPREFS_PATH), Application, Screen and Resources (views and sprites
// from the build output's Resources folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString());

        public static void LogError(object message) => Write(LogType.Error, message?.ToString());

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());

        static void Write(LogType type, string message)
        {
            var prefix = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
            Console.WriteLine(prefix + message);
            Application.Log(message, type);
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
        }
    }

    public static class PlayerPrefs
    {
        static string loadedPath;
        static JObject values = new JObject();

        static JObject Values()
        {
            var path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
            if (string.IsNullOrEmpty(path)) path = "playerprefs.json";
            if (path != loadedPath)
            {
                loadedPath = path;
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values()[key] is JValue v && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values()[key] is JValue v && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;

        public static bool HasKey(string key) => Values().ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, JToken value)
        {
            Values()[key] = value;
            // Writes the whole file on every change, where Unity keeps changes in memory until
            // Save is called or the player quits.
            Save();
        }

        public static void Save() => File.WriteAllText(loadedPath ?? "playerprefs.json", Values().ToString(Formatting.Indented));
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Passes an empty stack trace, where Unity supplies one.
        /// </summary>
        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>A desktop value unless a test sets another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                if (culture.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
                {
                    // Only Chinese and English are told apart here, so the many other languages
                    // Unity reports all come back as English.
                    return culture.Contains("TW") || culture.Contains("HK") || culture.Contains("Hant")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                return SystemLanguage.English;
            }
        }

        /// <summary>
        /// Only logs the address, where Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("open URL " + url);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;

        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The whole screen, where Unity reports the device's safe area, which is smaller on
        /// screens with notches.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size shows at once, where Unity applies it after the current frame.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// A view (Resources/path.json) as a template outside the scene, or a sprite
        /// (Resources/path.png); null when missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(Root, path);
                if (File.Exists(file + ".png")) asset = Sprite.FromPng(file + ".png");
                else if (File.Exists(file + ".json")) asset = Views.Build(JObject.Parse(File.ReadAllText(file + ".json")), Path.GetFileName(path), false);
                loaded[path] = asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent(typeof(T)) as T;
            return asset as T;
        }
    }

    /// <summary>Resets the scene-independent state of the stand-ins.</summary>
    static class Services
    {
        internal static event Action OnReset;

        internal static void Reset() => OnReset?.Invoke();
    }
}
