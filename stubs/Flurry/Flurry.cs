// Stand-in for the Flurry Analytics plug-in (FlurryAnalytics): keeps the session and the events it is given in memory and logs them.
using System.Collections.Generic;
using UnityEngine;

namespace FlurryAnalytics
{
    /// <summary>What the game's analytics send events through.</summary>
    public interface IAnalytics
    {
        void StartSession(string iOSApiKey, string androidApiKey);

        void LogEvent(string eventName);

        void LogEvent(string eventName, Dictionary<string, string> parameters);
    }

    /// <summary>The Flurry agent: the events sent to it, kept in order.</summary>
    public sealed class Flurry : IAnalytics
    {
        private static readonly Flurry s_Instance = new Flurry();

        private readonly List<KeyValuePair<string, Dictionary<string, string>>> m_Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public static Flurry Instance
        {
            get { return s_Instance; }
        }

        public bool IsSessionStarted { get; private set; }

        /// <summary>Each event's name and parameters, in the order logged.</summary>
        public IList<KeyValuePair<string, Dictionary<string, string>>> Events
        {
            get { return m_Events.AsReadOnly(); }
        }

        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            IsSessionStarted = true;
            Debug.Log("Flurry: session started");
        }

        public void LogEvent(string eventName)
        {
            LogEvent(eventName, new Dictionary<string, string>());
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            m_Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, new Dictionary<string, string>(parameters)));
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            Debug.Log("Flurry: event " + eventName + " {" + string.Join(", ", pairs) + "}");
        }
    }

    /// <summary>The iOS-only settings of the Flurry agent.</summary>
    public static class FlurryIOS
    {
        /// <summary>Whether sessions continue while the app is in the background.</summary>
        public static bool BackgroundSessionEnabled { get; private set; }

        public static void SetBackgroundSessionEnabled(bool isEnabled)
        {
            BackgroundSessionEnabled = isEnabled;
            Debug.Log("Flurry: background sessions " + (isEnabled ? "enabled" : "disabled"));
        }
    }
}
