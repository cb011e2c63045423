// Stand-in for the Unity engine's Time: a fixed step of 1/30 s per frame, so runs repeat exactly; timeScale scales game time.
namespace UnityEngine
{
    /// <summary>Time information of the frame loop.</summary>
    public static class Time
    {
        internal const float k_FrameStep = 1f / 30f;

        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_FixedTime;
        private static double s_LevelLoadTime;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;
        private static int s_FrameCount;

        /// <summary>True while FixedUpdate runs: time and deltaTime then report the fixed step.</summary>
        internal static bool s_InFixedStep;

        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : k_FrameStep * s_TimeScale; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_Time - s_LevelLoadTime); }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float fixedTime
        {
            get { return (float)s_FixedTime; }
        }

        /// <summary>A fixed step is due while fixed time has not caught up with game time.</summary>
        internal static bool FixedStepDue()
        {
            return s_FixedTime <= s_Time;
        }

        internal static void AdvanceFixed()
        {
            s_FixedTime += s_FixedDeltaTime;
        }

        internal static void Advance()
        {
            s_Time += k_FrameStep * s_TimeScale;
            s_UnscaledTime += k_FrameStep;
            s_FrameCount++;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = s_Time;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_LevelLoadTime = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }
    }
}
