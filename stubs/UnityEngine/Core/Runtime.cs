// Stand-in for UnityEngine's Time, Screen, QualitySettings, SystemInfo, Application, PlayerPrefs and Debug
// (part of the engine stand-in, see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Simulated clock: each StandInHost.Frame advances it by the frame's delta time.
    public static class Time
    {
        static double s_Time, s_UnscaledTime, s_Realtime, s_FixedAccum;
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static int s_FrameCount;
        internal static bool s_InFixedStep;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Realtime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale { get; set; }

        public static float fixedDeltaTime { get; set; }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = s_FixedAccum = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_UnscaledTime += dt;
            // Unity's realtimeSinceStartup follows the wall clock; here it advances only by the
            // simulated dt, so it always equals unscaledTime.
            s_Realtime += dt;
            // Unity caps deltaTime at Time.maximumDeltaTime (a third of a second by default), but
            // this stub does not: a frame with dt 1 at timeScale 1 gives deltaTime 1, while the
            // fixed-step accumulator still grows by only 1/3.
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
            s_FixedAccum += Math.Min(dt, 1f / 3f) * timeScale;
        }

        internal static bool TakeFixedStep()
        {
            s_InFixedStep = fixedDeltaTime > 0f && s_FixedAccum >= fixedDeltaTime;
            if (s_InFixedStep)
            {
                s_FixedAccum -= fixedDeltaTime;
            }
            return s_InFixedStep;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int s_Width, s_Height;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }

        public static float dpi
        {
            // Fixed at 96 in this stub; Unity reports the device's dpi, or 0 when it cannot
            // determine it.
            get { return 96f; }
        }

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            s_Width = 1920;
            s_Height = 1080;
            fullScreen = true;
            sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size applies at once here; in Unity a resolution switch happens only when
            // the current frame finishes.
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int maxQueuedFrames { get; set; }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }

    public static class Application
    {
        static string s_DataPath, s_PersistentDataPath;
        internal static bool s_QuitRequested;

        // UNITY_DATA_PATH, else the folder Assets found upwards from the current directory or this assembly.
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    s_DataPath = FindDataPath();
                }
                return s_DataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        // UNITY_PERSISTENT_DATA_PATH, else $HOME/.config/unity3d/LordeTra (created).
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.CurrentDirectory, ".config/unity3d/LordeTra");
                    }
                    Directory.CreateDirectory(p);
                    s_PersistentDataPath = p.TrimEnd('/');
                }
                return s_PersistentDataPath;
            }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        static string FindDataPath()
        {
            string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (!string.IsNullOrEmpty(env))
            {
                return Path.GetFullPath(env).TrimEnd('/');
            }
            foreach (string start in new[] { Environment.CurrentDirectory, Path.GetDirectoryName(typeof(Application).Assembly.Location) })
            {
                for (string dir = start; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
                {
                    string candidate = Path.Combine(dir, "Assets");
                    if (Directory.Exists(Path.Combine(candidate, "Resources")))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Environment.CurrentDirectory, "Assets");
        }

        internal static void Reset()
        {
            s_DataPath = s_PersistentDataPath = null;
            s_QuitRequested = false;
        }

        // The host reads StandInHost.QuitRequested and ends the run.
        public static void Quit()
        {
            PlayerPrefs.Save();
            s_QuitRequested = true;
        }

        // No browser here: the request is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.json: {"strings":{...},"ints":{...},"floats":{...}}.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        JsonObject root = Json.Parse(File.ReadAllText(FilePath)) as JsonObject;
                        if (root != null)
                        {
                            Read(root.Get("strings"), v => Convert.ToString(v));
                            Read(root.Get("ints"), v => Convert.ToInt32(v));
                            Read(root.Get("floats"), v => Convert.ToSingle(v));
                        }
                    }
                }
                return s_Values;
            }
        }

        static void Read(object section, Func<object, object> convert)
        {
            JsonObject o = section as JsonObject;
            if (o != null)
            {
                foreach (KeyValuePair<string, object> kv in o)
                {
                    s_Values[kv.Key] = convert(kv.Value);
                }
            }
        }

        internal static void Reset()
        {
            s_Values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            JsonObject strings = new JsonObject(), ints = new JsonObject(), floats = new JsonObject();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                (kv.Value is string ? strings : kv.Value is int ? ints : floats).Add(kv.Key, kv.Value);
            }
            JsonObject root = new JsonObject();
            root.Add("strings", strings);
            root.Add("ints", ints);
            root.Add("floats", floats);
            File.WriteAllText(FilePath, Json.Write(root, true), Encoding.UTF8);
        }
    }

    // Everything goes to standard output; warnings, errors and exceptions are prefixed.
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        // Lines are drawn only in the editor's scene view: nothing to do here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
