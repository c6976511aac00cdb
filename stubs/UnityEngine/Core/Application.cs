// Stand-in for the Unity engine's Application (UnityEngine): paths beside the build (persistentDataPath from the
// GAME_PERSISTENT_DATA_PATH environment variable, else ~/.local/share/KnightsGame, read at each access), always
// playing, English system language, logMessageReceived raised by Debug. internetReachability is a plain value that
// tests may set (NotReachable by default: no network here).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "KnightsGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string dataPath => AppContext.BaseDirectory;

        public static string productName => "KnightsGame";

        public static bool isPlaying => true;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) =>
            logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void Reset() => internetReachability = NetworkReachability.NotReachable;
    }
}
