namespace GameClient.Analytics
{
    /// <summary>
    /// Holds the session's value store and event processor from Init, once the user is known,
    /// until Destroy at reboot. Events go to the Flurry agent.
    /// </summary>
    internal static class AnalyticsManager
    {
        public static ValueStore valueStore { get; private set; }

        public static EventProcessor eventProcessor { get; private set; }

        public static void Init(string userId, SaveData saveData)
        {
            valueStore = new ValueStore();
            eventProcessor = new EventProcessor(new ParameterEvaluator(valueStore, saveData), FlurryAnalytics.Flurry.Instance);
        }

        public static void Destroy()
        {
            valueStore = null;
            eventProcessor = null;
        }
    }
}
