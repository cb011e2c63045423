/*
 * Reads named values from an IKeyValueStore and parses them with SaveData's TryParse helpers,
 * returning the caller's fallback when parsing fails. Each getter does one store read per call and
 * records whether it succeeded in m_WasLastGetOk.
 */
namespace GameClient.PersistentData
{
    using System;

    public class SaveDataGetter : IGetData
    {
        private IKeyValueStore m_keyValueStorage;
        /// <summary>
        /// Every getter sets this to the outcome of its own read, so each call overwrites the
        /// previous result.
        /// </summary>
        private bool m_WasLastGetOk;

        public SaveDataGetter(IKeyValueStore keyValueStorage)
        {
            this.m_keyValueStorage = keyValueStorage;
            this.m_WasLastGetOk = false;
        }

        public bool GetBool(string name, bool fallback)
        {
            bool parsedValue;
            string storedText = this.m_keyValueStorage.GetValue(name);
            this.m_WasLastGetOk = SaveData.TryParseBool(storedText, out parsedValue);
            return !this.m_WasLastGetOk ? fallback : parsedValue;
        }

        public DateTime GetDate(string name, DateTime fallback)
        {
            DateTime time;
            string storedText = this.m_keyValueStorage.GetValue(name);
            this.m_WasLastGetOk = SaveData.TryParseDate(storedText, out time);
            return !this.m_WasLastGetOk ? fallback : time;
        }

        public float GetFloat(string name, float fallback)
        {
            float parsedValue;
            string storedText = this.m_keyValueStorage.GetValue(name);
            this.m_WasLastGetOk = SaveData.TryParseFloat(storedText, out parsedValue);
            return !this.m_WasLastGetOk ? fallback : parsedValue;
        }

        public int GetInt(string name, int fallback)
        {
            int parsedValue;
            string storedText = this.m_keyValueStorage.GetValue(name);
            this.m_WasLastGetOk = SaveData.TryParseInt(storedText, out parsedValue);
            return !this.m_WasLastGetOk ? fallback : parsedValue;
        }

        public string GetString(string name, string fallback = null)
        {
            string storedText = this.m_keyValueStorage.GetValue(name);
            // Strings are not parsed: any non-null stored text counts as success, including an
            // empty one.
            this.m_WasLastGetOk = storedText != null;
            return !this.m_WasLastGetOk ? fallback : storedText;
        }
    }
}
