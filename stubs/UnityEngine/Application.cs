// Stand-in of the Unity engine (not Unity's code): Application, Time, Debug and PlayerPrefs.
// Paths lie under the run folder that Player.Start sets, persistentDataPath in an Android device's
// shape; PlayerPrefs are kept in a file there; the clock advances only with the frames that Player runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath => Path.Combine(Player.RunFolder, "storage/emulated/0/Android/data", identifier, "files").Replace('\\', '/');
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets").Replace('\\', '/').TrimEnd('/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static RuntimePlatform platform => Player.Platform;
        public static NetworkReachability internetReachability => Player.Reachability;
        /// <summary>
        /// Always true in this stub, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// A fixed identifier here; Unity takes it from the build's player settings.
        /// </summary>
        public static string identifier => "com.melnetia.app";

        /// <summary>
        /// Only records the address in Player.OpenedUrls and logs it, unlike Unity, which hands it
        /// to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Player.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL " + url);
        }
        /// <summary>
        /// Only sets Player.QuitRequested and logs; Unity closes a running player.
        /// </summary>
        public static void Quit()
        {
            Player.QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        /// <summary>Where the console log goes; null keeps it quiet.</summary>
        public static TextWriter Console { get; set; } = System.Console.Out;

        static void Write(LogType type, object message, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console?.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context is ignored in this stub; Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath, each value with its kind (s, i or f).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath) Reload();
                return values;
            }
        }
        internal static void Reload()
        {
            loadedFrom = FilePath;
            values = File.Exists(loadedFrom)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                : new Dictionary<string, string>();
        }
        /// <summary>
        /// Every set writes the file at once, unlike Unity, which writes to disk on Save or when
        /// the application quits.
        /// </summary>
        static void Set(string key, char kind, string value)
        {
            Values[key] = kind + ":" + value;
            Save();
        }
        static string Get(string key, char kind) =>
            Values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null;

        public static void SetString(string key, string value) => Set(key, 's', value);
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
