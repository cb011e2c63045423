// Replacement for the maker's HfxLocalization StringTable: the loaded strings of the current language, looked up by numeric id.
using System.Collections.Generic;

namespace HfxLocalization
{
    /// <summary>
    /// Strings by numeric id. Loaders hand entries in with AddItems; they become visible to
    /// lookups when FinishAdding is called. A later entry with the same id replaces an earlier one.
    /// </summary>
    public class StringTable
    {
        readonly Dictionary<int, string> m_Strings = new Dictionary<int, string>();
        readonly List<KeyValuePair<int, string>> m_Pending = new List<KeyValuePair<int, string>>();

        /// <summary>The string with this id, or null when the table has none.</summary>
        public string this[int id]
        {
            get
            {
                string text;
                m_Strings.TryGetValue(id, out text);
                return text;
            }
        }

        /// <summary>Queues entries; they are looked up only after FinishAdding.</summary>
        public void AddItems(IEnumerable<KeyValuePair<int, string>> items)
        {
            m_Pending.AddRange(items);
        }

        /// <summary>Moves the queued entries into the table.</summary>
        public void FinishAdding()
        {
            foreach (KeyValuePair<int, string> item in m_Pending)
            {
                m_Strings[item.Key] = item.Value;
            }
            m_Pending.Clear();
        }

        /// <summary>Drops every entry, queued or added.</summary>
        public void Clear()
        {
            m_Strings.Clear();
            m_Pending.Clear();
        }
    }
}
