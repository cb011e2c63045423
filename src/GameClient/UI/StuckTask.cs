/*
 * Collects progress reports from code that may be looping or waiting, and shows the ones that
 * repeat too often, or are announced directly, on an on-screen panel. The static Report and
 * Announce methods compile to nothing unless ENABLE_STUCKTASK is defined, and they do nothing
 * until Awake has set the single instance. All of them funnel into _Report, which counts calls per
 * key in m_iterationDict; once a count reaches its threshold, _Report adds or refreshes a timed
 * entry in m_displayDict. FixedUpdate periodically counts those entries down, drops expired ones,
 * rebuilds the panel text, and forgets iteration counts for keys that have stopped reporting.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameClient.UI
{
    public class StuckTask : MonoBehaviour, ISingleton
    {
        /// <summary>
        /// Step size for all countdowns: each FixedUpdate pass that does work subtracts this from
        /// the display and stale counters, then skips this many following calls unless something
        /// was dirtied.
        /// </summary>
        private const int k_cycleResolution = 10;
        private const int k_defaultDisplayCycles = 30;
        private const int k_defaultStuckIterations = 50;

        /// <summary>
        /// A key's iteration count is forgotten once its stale counter would reach this value; with
        /// a step of 10, that happens on the 18th working pass with no report for that key.
        /// </summary>
        private const int k_staleIterationCycles = 180;

        private const int k_displayListCapacity = 5;

        /// <summary>
        /// Per-key running count of reports plus the last message text; a changed message restarts
        /// the count at 1.
        /// </summary>
        private class MessageInfo
        {
            public int m_iterationCount;
            public int m_staleCycles;
            public string m_message;

            public MessageInfo(int iterationCount, int staleCycles, string message)
            {
                m_iterationCount = iterationCount;
                m_staleCycles = staleCycles;
                m_message = message;
            }
        }

        private struct DisplayInfo
        {
            public object m_key;
            public int m_cyclesRemaining;
            public string m_displayMessage;
            public string m_originMessage;
            public DisplayInfo(object key, int cyclesRemaining, string displayMessage, string originMessage)
            {
                m_key = key;
                m_cyclesRemaining = cyclesRemaining;
                m_displayMessage = displayMessage;
                m_originMessage = originMessage;
            }
        }

        [System.Diagnostics.Conditional("ENABLE_STUCKTASK")]
        public static void Report(string message, int stuckIterations = k_defaultStuckIterations, int displayCycles = k_defaultDisplayCycles)
        {
            if (Instance)
            {
                Instance._Report(null, message, stuckIterations, displayCycles);
            }
        }

        [System.Diagnostics.Conditional("ENABLE_STUCKTASK")]
        public static void ReportKeyed(object key, string message, int stuckIterations = k_defaultStuckIterations, int displayCycles = k_defaultDisplayCycles)
        {
            if (Instance)
            {
                Instance._Report(key, message, stuckIterations, displayCycles);
            }
        }

        /// <summary>
        /// Announcements pass a threshold of 0, so the first call already displays, and no "Slow or
        /// stuck" prefix is added.
        /// </summary>
        [System.Diagnostics.Conditional("ENABLE_STUCKTASK")]
        public static void Announce(string message, int displayCycles = k_defaultDisplayCycles)
        {
            if (Instance)
            {
                Instance._Report(null, message, 0, displayCycles);
            }
        }

        [System.Diagnostics.Conditional("ENABLE_STUCKTASK")]
        public static void AnnounceKeyed(object key, string message, int displayCycles = k_defaultDisplayCycles)
        {
            if (Instance)
            {
                Instance._Report(key, message, 0, displayCycles);
            }
        }

        private void _Report(object key, string msg, int stuckIterations, int displayCycles)
        {
            // With no key, the message text itself is the key, so identical texts share one
            // counter.
            key = key ?? msg;

            MessageInfo info;
            if(!m_iterationDict.TryGetValue(key, out info))
            {
                info = new MessageInfo(0, 0, msg);
                m_iterationDict[key] = info;
            }
            else if (string.CompareOrdinal(info.m_message, msg) != 0)
            {
                info.m_iterationCount = 0;
                info.m_message = msg;
            }

            info.m_iterationCount++;
            info.m_staleCycles = 0;

            // Example: Report("x") with the default threshold of 50 displays on its 50th call
            // within the stale window; calls 1 to 49 only count.
            if (info.m_iterationCount >= stuckIterations)
            {
                int index = m_displayDict.FindIndex(di => object.ReferenceEquals(di.m_key, key));
                bool addEntry = index < 0;
                bool newMsg = !addEntry && string.CompareOrdinal(msg, m_displayDict[index].m_originMessage) != 0;

                string finalMessage = msg;
                if (addEntry || newMsg)
                {
                    if (stuckIterations > 0)
                    {
                        finalMessage = "Slow or stuck: " + msg;
                    }
                }

                if (addEntry)
                {
                    m_displayDict.Add(new DisplayInfo(key, displayCycles, finalMessage, msg));
                    m_dirtied = true;
                }
                else
                {
                    if (newMsg)
                    {
                        m_dirtied = true;
                    }
                    // Refreshing an existing entry restarts its countdown from displayCycles and
                    // keeps its place in the list; the panel text is only rebuilt when m_dirtied
                    // is set or some entry expires.
                    m_displayDict[index] = new DisplayInfo(key, displayCycles, finalMessage, msg);
                }
            }
        }

        private static StuckTask Instance { get; set; }

        [SerializeField, Tooltip("Panel to activate when there is information to display; must have a child object with a Text field.")]
        private GameObject m_panel = null;

        private Dictionary<object, MessageInfo> m_iterationDict;
        private List<DisplayInfo> m_displayDict;
        private UnityEngine.UI.Text m_textField;
        private bool m_dirtied;
        private int m_skipCycles;

        private void Awake()
        {
            // Only one instance may exist; a second Awake throws before touching any state.
            if (Instance != null)
            {
                throw new System.InvalidOperationException();
            }
            Instance = this;
            SingletonList.Add(Instance);

            // The text field is taken from the panel's first child, so that child must carry a
            // Text component.
            if (m_panel != null)
            {
                m_textField = m_panel.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>();
            }
            SetText(string.Empty);

            m_iterationDict = new Dictionary<object, MessageInfo>();
            m_displayDict = new List<DisplayInfo>(k_displayListCapacity);
        }

        /// <summary>
        /// Clears the static instance, after which all Report and Announce calls are ignored until
        /// another instance wakes.
        /// </summary>
        public void Destroy()
        {
            SingletonList.Remove(Instance);
            Instance = null;
        }

        private void FixedUpdate()
        {
            // A report that dirties the display cuts the skip short, so new entries appear on the
            // next fixed step.
            if(!m_dirtied && m_skipCycles > 0)
            {
                m_skipCycles--;
                return;
            }
            m_skipCycles = k_cycleResolution;

            if (m_displayDict.Count > 0)
            {
                bool doRemove = false;
                int i = 0;
                while (i < m_displayDict.Count)
                {
                    DisplayInfo di = m_displayDict[i];
                    int cyclesRemaining = di.m_cyclesRemaining;
                    // Example: displayCycles 30 counts 30, 20, 10, 0 over three passes, and the
                    // entry is removed on the fourth, when it is no longer above zero.
                    if (cyclesRemaining > 0)
                    {
                        m_displayDict[i] = new DisplayInfo(di.m_key, cyclesRemaining - k_cycleResolution, di.m_displayMessage, di.m_originMessage);
                        i++;
                    }
                    else
                    {
                        // RemoveAt shifts later entries down, so i is not advanced here.
                        m_displayDict.RemoveAt(i);
                        doRemove = true;
                    }
                }

                if(doRemove || m_dirtied)
                {
                    StringBuilder sb = new StringBuilder();
                    // Walks backwards so the most recently added entry becomes the top line.
                    for (i = m_displayDict.Count; i-- > 0 ; )
                    {
                        if (sb.Length > 0)
                        {
                            sb.AppendLine();
                        }
                        sb.Append(m_displayDict[i].m_displayMessage);
                    }

                    // An empty list hides the panel as well as clearing its text.
                    SetPanelActive(sb.Length > 0);
                    SetText(sb.ToString());
                    m_dirtied = false;
                }
            }

            if(m_iterationDict.Count > 0)
            {
                // Survivors are copied into a new dictionary because entries cannot be removed
                // from m_iterationDict while enumerating it.
                Dictionary<object, MessageInfo> newIterDict = new Dictionary<object, MessageInfo>(m_iterationDict.Count);
                foreach (var item in m_iterationDict)
                {
                    int cycles = item.Value.m_staleCycles + k_cycleResolution;
                    if (cycles < k_staleIterationCycles)
                    {
                        newIterDict.Add(item.Key, item.Value);
                        item.Value.m_staleCycles = cycles;
                    }
                }
                m_iterationDict = newIterDict;
            }
        }

        private void SetPanelActive(bool value)
        {
            if (m_panel != null)
            {
                m_panel.SetActive(value);
            }
        }

        private void SetText(string text)
        {
            if (m_textField != null)
            {
                m_textField.text = text;
            }
        }
    }
}
