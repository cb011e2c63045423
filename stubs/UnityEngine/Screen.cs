// Stand-in for the Unity engine's Screen, SleepTimeout and SystemInfo: a 1920x1080 screen, and device facts read from this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>Display information.</summary>
    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static int s_SleepTimeout = SleepTimeout.SystemSetting;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static float dpi
        {
            get { return 160f; }
        }

        public static int sleepTimeout
        {
            get { return s_SleepTimeout; }
            set { s_SleepTimeout = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Facts about the device, read from the machine the player runs on.</summary>
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>MHz; not known here.</summary>
        public static int processorFrequency
        {
            get { return 0; }
        }

        /// <summary>MB of memory available to the process.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
