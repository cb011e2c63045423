// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings kept in playerprefs.json in the persistent data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Preferences stored between sessions.</summary>
    public static class PlayerPrefs
    {
        private const string k_FileName = "playerprefs.json";

        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, k_FileName); }
        }

        private static Store Current
        {
            get
            {
                if (s_Store == null)
                {
                    Reload();
                }
                return s_Store;
            }
        }

        /// <summary>Reads the file again (EngineLoop.Reset and Configure).</summary>
        internal static void Reload()
        {
            s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        private static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store));
        }

        private static void Forget(string key)
        {
            Current.ints.Remove(key);
            Current.floats.Remove(key);
            Current.strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return Current.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Forget(key);
            s_Store.ints[key] = value;
            // The file is rewritten on every set, while Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            Forget(key);
            s_Store.floats[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Forget(key);
            s_Store.strings[key] = value;
            Write();
        }
    }
}
