using System.Collections.Generic;

namespace GameClient.Analytics
{
    /// <summary>
    /// One analytics event: its name and the parameters added to it, sent to the analytics sink
    /// in one go.
    /// </summary>
    internal class EventData
    {
        private readonly string m_name;
        private readonly Dictionary<string, string> m_parameters = new Dictionary<string, string>();

        public EventData(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// A parameter added twice keeps the later value.
        /// </summary>
        public void AddParameter(string name, string value)
        {
            m_parameters[name] = value;
        }

        /// <summary>
        /// Without a sink (a dummy processor) the event goes nowhere.
        /// </summary>
        public void Send(FlurryAnalytics.IAnalytics analytics)
        {
            if (analytics != null)
            {
                analytics.LogEvent(m_name, m_parameters);
            }
        }
    }
}
