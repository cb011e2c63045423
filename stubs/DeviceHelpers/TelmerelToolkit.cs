// Replacement for the device toolkit plug-in behind TelmerelToolkit: gives a unique id for this machine, made once and kept in the persistent data folder.
using System;
using System.IO;
using UnityEngine;

public class TelmerelToolkit
{
    const string k_DeviceIdFileName = "device_unique_id";

    static TelmerelToolkit s_Instance;

    /// <summary>The toolkit.</summary>
    public static TelmerelToolkit instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TelmerelToolkit();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// This machine's unique id: read from the persistent data folder, or made (a new GUID) and
    /// written there the first time.
    /// </summary>
    public string valdemexDeviceUniqueId()
    {
        string path = Path.Combine(Application.persistentDataPath, k_DeviceIdFileName);
        if (File.Exists(path))
        {
            string id = File.ReadAllText(path).Trim();
            if (id.Length > 0)
            {
                return id;
            }
        }

        string newId = Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, newId);
        return newId;
    }
}
