// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, PlayerPrefs (kept in a
// file under persistentDataPath), Resources (what the host registered), Input and Event (keys the
// host presses), QualitySettings, and the yield instructions coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>Raised with every message logged, for the host to read what the scripts report.</summary>
        public static event Action<string> Logged;

        static void Write(string message)
        {
            if (EngineHost.LogWriter != null) EngineHost.LogWriter.WriteLine(message);
            if (Logged != null) Logged(message);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }
    }

    public static class Application
    {
        /// <summary>
        /// Writable here so the host can choose the version, whereas Unity's Application.version is
        /// read-only.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static string installerName { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CyveTix", "Game");
        /// <summary>
        /// Unlike Unity, where this path is read-only, the host can set it, and every read creates
        /// the folder if it is missing.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = value; }
        }

        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "CyveTixGame", "Data");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "CyveTixGame", "StreamingAssets");

        /// <summary>
        /// Opens nothing and quits nothing: both only log the call, where Unity opens the link in
        /// the system browser and closes the player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Width, height and safeArea start as a full 1080 by 1920 screen and, unlike Unity's
        /// read-only values, can be set by the host.
        /// </summary>
        static int w = 1080, h = 1920;
        static Rect? safe;

        public static int width { get { return w; } set { w = value; } }
        public static int height { get { return h; } set { h = value; } }
        /// <summary>The whole screen unless the host sets a smaller one.</summary>
        public static Rect safeArea { get { return safe ?? new Rect(0, 0, w, h); } set { safe = value; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static int vSyncCount { get; set; } = 1;
        public static int level { get; private set; }
        /// <summary>
        /// Only records the index, whereas Unity also applies that level's settings, such as
        /// vSyncCount and antiAliasing, which stay unchanged here.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
    }

    /// <summary>Keys and values kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        try
                        {
                            foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                            {
                                JsonElement v = p.Value.GetProperty("v");
                                switch (p.Value.GetProperty("t").GetString())
                                {
                                    case "i": values[p.Name] = v.GetInt32(); break;
                                    case "f": values[p.Name] = v.GetSingle(); break;
                                    default: values[p.Name] = v.GetString(); break;
                                }
                            }
                        }
                        catch (Exception e) { Debug.LogError("PlayerPrefs: " + e.Message); }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Unity keeps changes in memory until Save is called or the application quits, while this
        /// stub saves each one at once.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Dictionary<string, object> file = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> p in Values)
                file[p.Key] = new Dictionary<string, object> { { "t", p.Value is int ? "i" : p.Value is float ? "f" : "s" }, { "v", p.Value } };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!EngineHost.resources.TryGetValue(path, out Object asset) || asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        /// <summary>
        /// Frees nothing, where Unity unloads the asset from memory, so the registered asset stays
        /// in place.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Finishes at once, where Unity's returns an operation that completes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    public enum KeyCode
    {
        Escape = 27, S = 115
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Used = 12
    }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public void Use() { type = EventType.Used; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone
        {
            get { return done; }
            internal set
            {
                if (done || !value) { done = value; return; }
                done = true;
                progress = 1f;
                if (completed != null) completed(this);
            }
        }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
    }
}
