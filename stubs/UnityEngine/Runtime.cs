// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, Input and
// Handheld. Time moves only when Engine.Step runs a frame. Debug writes to standard output.
// Application finds the project's Assets folder; the phone's screen, sticks and vibrator are plain
// values a host or a test sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;
        static float s_Time, s_Unscaled;
        static int s_FrameCount;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime => s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float time => s_Time;
        public static float unscaledTime => s_Unscaled;
        public static float realtimeSinceStartup => s_Unscaled;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => s_FrameCount;

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            unscaledDeltaTime = dt;
            s_Unscaled += dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace = "")
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + message);
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
            Application.RaiseLog(message, stackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void RaiseLog(string c, string s, LogType t) => logMessageReceived?.Invoke(c, s, t);

        /// <summary>A phone build: the game takes its asset bundles as it does on a phone.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;

        static string s_DataPath;
        /// <summary>The project's Assets folder: the nearest one above the program, or $UNITY_ASSETS.</summary>
        public static string dataPath
        {
            get
            {
                if (s_DataPath != null) return s_DataPath;
                string env = Environment.GetEnvironmentVariable("UNITY_ASSETS");
                if (!string.IsNullOrEmpty(env)) return s_DataPath = Path.GetFullPath(env);
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                            return s_DataPath = Path.Combine(dir.FullName, "Assets");
                throw new DirectoryNotFoundException("No Assets folder above " + AppContext.BaseDirectory);
            }
        }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>Where PlayerPrefs are kept: $UNITY_PERSISTENT_DATA, else the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
                if (!string.IsNullOrEmpty(env)) return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "BlackHole");
            }
        }

        public static void Quit() => quitting?.Invoke();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>The phone's sticks: a host or a test sets an axis, the game reads it.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0;
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = Mathf.Clamp(value, -1, 1);
    }

    /// <summary>The phone's vibrator: counts how often it was asked to buzz.</summary>
    public static class Handheld
    {
        public static int vibrations { get; private set; }
        public static void Vibrate() => vibrations++;
    }
}
