using System.Collections.Generic;
using UnityEngine;


public class DeviceQualitySettings : ScriptableObject
{
    //iOS devices and settings
    [HideInInspector]
    public int numberIOSDevices;
    [HideInInspector]
    public List<DeviceQuality> iOSQualitySettings;


    //android devices and settings
    [HideInInspector]
    public int numberAndroidDevices;
    [HideInInspector]
    public List<string> androidModels;
    [HideInInspector]
    public List<DeviceQuality> androidQualitySettings;

    //Target Frequency in GHz
    [Tooltip("Target Frequency in GHz")]
    public float targetCPUFrequency = 2.3f;

    //4 cores for Moto X, S4 and other qualifying devices
    [Tooltip("Target number of cores")]
    public int targetCPUCores = 4;

    /// <summary>
    /// Devices at or below this many megabytes cannot be ranked High.
    /// </summary>
    [Tooltip("Target amount of available RAM in MB")]
    public int RAMThreshold = 1000;
}
