// Stand-in for the MAT (MobileAppTracking) SDK's MATBinding, MATEvent and MATItem: keeps the settings, sessions and events it is given in memory and logs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MATSDK
{
    public static class MATBinding
    {
        private static readonly List<MATEvent> s_Events = new List<MATEvent>();

        public static string AdvertiserId { get; private set; }

        public static string PackageName { get; private set; }

        public static bool DebugMode { get; private set; }

        public static bool AllowDuplicates { get; private set; }

        public static bool AutomatesIapEventMeasurement { get; private set; }

        public static int SessionCount { get; private set; }

        /// <summary>The events measured, in order.</summary>
        public static IList<MATEvent> Events
        {
            get { return s_Events.AsReadOnly(); }
        }

        /// <summary>
        /// The conversion key is ignored and no tracker is started, unlike the MAT SDK, which
        /// starts measuring with both keys.
        /// </summary>
        public static void Init(string advertiserId, string conversionKey)
        {
            AdvertiserId = advertiserId;
            Debug.Log("MAT: init, advertiser " + advertiserId);
        }

        public static void SetPackageName(string packageName)
        {
            PackageName = packageName;
        }

        public static void SetDebugMode(bool debug)
        {
            DebugMode = debug;
        }

        public static void SetAllowDuplicates(bool allowDuplicates)
        {
            AllowDuplicates = allowDuplicates;
        }

        public static void AutomateIapEventMeasurement(bool automate)
        {
            AutomatesIapEventMeasurement = automate;
        }

        /// <summary>Results would go to a delegate object; nothing is sent, so none come.</summary>
        public static void SetDelegate(bool enable)
        {
        }

        public static void MeasureSession()
        {
            SessionCount++;
            Debug.Log("MAT: session " + SessionCount);
        }

        /// <summary>
        /// The event is kept in memory and logged, not sent to the MAT servers as the SDK does.
        /// </summary>
        public static void MeasureEvent(MATEvent tuneEvent)
        {
            s_Events.Add(tuneEvent);
            Debug.Log("MAT: event " + tuneEvent.name + ", revenue " + tuneEvent.revenue + " " + tuneEvent.currencyCode + ", " + (tuneEvent.eventItems == null ? 0 : tuneEvent.eventItems.Length) + " items");
        }
    }

    public class MATEvent
    {
        public string name;
        public double? revenue;
        public string currencyCode;
        public DateTime? date1;
        public DateTime? date2;
        public int? quantity;
        public MATItem[] eventItems;

        public MATEvent(string name)
        {
            this.name = name;
        }
    }

    public struct MATItem
    {
        public string name;
        public double? unitPrice;
        public int? quantity;
        public double? revenue;
    }
}
