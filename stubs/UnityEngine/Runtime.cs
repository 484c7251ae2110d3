// Stand-in for UnityEngine (Unity's engine): Time (frames of 1/60 s), Application (version from Directory.Build.props), Debug (to standard output).
using System;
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
        /// <summary>
        /// Each frame lasts a fixed 1/60 s times timeScale in this stub; Unity measures the real
        /// frame time.
        /// </summary>
        public static float deltaTime => FrameSeconds * timeScale;
        public static float fixedDeltaTime { get; set; } = FrameSeconds;
        public static float time => (float)Scaled;
        public static float realtimeSinceStartup => (float)Unscaled;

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
        /// <summary>
        /// These are fixed values in this stub; Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
        public static int targetFrameRate { get; set; } = -1;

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
            // This stub only sets a flag; Unity's Quit closes the player.
            QuitRequested = true;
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
        /// <summary>
        /// The context is ignored here; Unity's editor uses it to highlight the object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }
}
