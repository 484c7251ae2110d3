// Stand-in for UnityEngine (Unity's engine): Time (frames of 1/60 s), Application (version from Directory.Build.props), Debug (to standard output), PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;
        static double Scaled;
        static double Unscaled;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => FrameSeconds * timeScale;
        public static float unscaledDeltaTime => FrameSeconds;
        public static float fixedDeltaTime { get; set; } = FrameSeconds;
        public static float fixedUnscaledDeltaTime => FrameSeconds;
        public static float time => (float)Scaled;
        public static float unscaledTime => (float)Unscaled;
        public static float realtimeSinceStartup => (float)Unscaled;
        public static float timeSinceLevelLoad => (float)Scaled;
        public static int frameCount => Engine.FrameCount;

        internal static void Advance()
        {
            Scaled += deltaTime;
            Unscaled += FrameSeconds;
        }

        internal static void Reset()
        {
            Scaled = 0;
            Unscaled = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        internal static bool QuitRequested;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /** HOLO_DATA_DIR, else a folder under the user's home. */
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("HOLO_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".projectholo");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /** Every line the game logs, also kept for the tests. */
        public static event Action<LogType, string> LogWritten;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string line = type == LogType.Log ? text : type + ": " + text;
            Console.WriteLine(line);
            LogWritten?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        public static void Break()
        {
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) ? (float)v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) ? (string)v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void Save()
        {
        }
    }
}
