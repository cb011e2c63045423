// Stand-in for the Unity engine's Application: an Android player whose paths come from EngineLoop.Configure, with the log callback the host listens to.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    /// <summary>Access to application run-time data.</summary>
    public static class Application
    {
        private static string s_StreamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");

        /// <summary>Raised for every message Debug logs.</summary>
        public static event LogCallback logMessageReceived;

        internal static void Configure(string streamingAssetsPath, string persistentDataPath)
        {
            s_StreamingAssetsPath = Path.GetFullPath(streamingAssetsPath);
            s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(s_PersistentDataPath);
        }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = logMessageReceived;
            if (callback != null)
            {
                callback(condition, stackTrace, type);
            }
        }

        public static bool isPlaying
        {
            // Always true in this stub; Unity gives false in the editor outside play mode.
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string streamingAssetsPath
        {
            get { return s_StreamingAssetsPath; }
        }

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
        }

        /// <summary>The folder that holds the streaming assets.</summary>
        public static string dataPath
        {
            get { return Path.GetDirectoryName(s_StreamingAssetsPath); }
        }

        /// <summary>The package name of this build (a neutral one: no store package is installed here).</summary>
        public static string bundleIdentifier
        {
            get { return "com.example.game"; }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed at local-area reachability, whereas Unity reports the device's current
            // connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English here; Unity reports the device's language setting.
            get { return SystemLanguage.English; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address through Debug.Log; Unity hands it to the system to open.
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>Asks the player to quit; the host reads EngineLoop.quitRequested.</summary>
        public static void Quit()
        {
            EngineLoop.quitRequested = true;
        }
    }
}
