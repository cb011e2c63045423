using UnityEngine;
using System.Collections.Generic;

/*
    The JSON structure of the gun. Anything the end user can see/purchase that falls outside of the scope of menu_data.json
    should be contained here. Also includes various properties of the gun that can't be set in the inspector (but that actually
    vary from gun to gun).
*/
[System.Serializable]
public class GunServerData
{
    // File path of the gun data. Built like this for ease of modification.
    public static string JSONResourcePath = "json/guns.json";
	/// <summary>
	/// Path of the same gun file on the server, relative to the server's data root.
	/// </summary>
	public static string JSONRelativeServerPath = "app_data/guns.json";
    public static string JSONPath
    {
        // Resolves under the project's Assets folder, so this path only points at the packaged
        // resource while running in the editor.
        get { return Application.dataPath + "/Resources/" + JSONResourcePath; }
    }

    // Gun type (and the json name of it's gun data)
    public string GunName;

    // Gun rarity - affects the rarity frame on items
    public ItemRarity Rarity;

    // Delays
    [Tooltip("Time necessary to rebolt the gun + zoom back in (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIReboltDelay;					
    [Tooltip("Time necessary to reload the gun + zoom back in (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIReloadDelay;					
    [Tooltip("Time necessary to add an additional shell in the shotgun (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIShellLoopDelay;				

    // Gun upgrades
    [Tooltip("JSON perk names")]
    public List<string> Perks;					       // Json names of the persks
    [Tooltip("perk data")]
    public List<Gun.PerkInfo> PerkData;

    [Tooltip("Gun stats for each level")]
    public List<Gun.Stats> Upgrades;                   // Each range/fire rate/damage upgrade

    // Shooting
    [Tooltip("Hold trigger to shoot multiple times")]
    public bool Automatic;						       // When true, holding down the trigger will continually fire the weapon.

    // Reloads
    [Tooltip("Use a bolt or similar animation between shots")]
    public bool Bolt;                                  // True when the gun needs to be reloaded with a Bolt animation after every shot
    [Tooltip("Needs to zoom out while playing the bolt animation")]
    public bool ZoomOutDuringBolt;                     // True when zoom needs to be restored after a bolt.

    // Zooming
    [Tooltip("Zoomed value (lowest zoom distance, lower number means better zoom).")]
    public float MinZoom;						       // Determines how zoomed in you can get

    [Tooltip("Zoom speed.")]
    public float ZoomSpeed;						       // How fast we zoom in/out.

    // Sensitivity
    [Tooltip("LookSpeed values are modified by this ratio on mobile (conversion mouse -> touchpad).")]
    public float TouchpadSensitivity;			       // Conversion from mouse movement -> touchpad movement
	
	// Recoil
	[Tooltip("Gun jerking motion when you shoot (in pixels - set to between 50% and 100% of defined value upwards, and 0-50% of defined value to either side).")]
	public float RecoilStrength;					   // Strength of recoil on the gun. 50-100% is the vertical kick up (using given value), 0-50% is the left or right kick (using given value).
	[Tooltip("Speed at which gun returns to center position (in pixels/second).")]
	public float RecoilRecovery;				       // Speed of the gun recovery after the recoil, in pixels per seconds.

    /// <summary>
    /// Creates the JSON data from the values of the given gun.
    /// </summary>
    public GunServerData(Gun g)
    {
        GunName = g.JsonName;
        // Rarity is read from the gun's blueprint rather than from the gun itself.
        Rarity = g.GetBluePrint().rarity;

        // Perks and PerkData are filled in the same loop, so index i in both lists always refers
        // to the same perk.
        Perks = new List<string>();
        PerkData = new List<Gun.PerkInfo>();
        for (int i = 0; i < g.perks.Count; i++)
        {
            // The PerkInfo entries are added by reference from the gun's list.
            PerkData.Add(g.perks[i]);
            Perks.Add(g.perks[i].perk.JsonName);
        }

        // Upgrades holds the gun's own stats list, not a copy, so changes to one show up in the
        // other.
        Upgrades = g.m_Stats;

        // Every remaining field maps one to one onto the gun field of the same name.
        UIReboltDelay = g.UIReboltDelay;
        UIReloadDelay = g.UIReloadDelay;
        UIShellLoopDelay = g.UIShellLoopDelay;
        Automatic = g.Automatic;
        Bolt = g.Bolt;
        ZoomOutDuringBolt = g.ZoomOutDuringBolt;
        MinZoom = g.MinZoom;
        ZoomSpeed = g.ZoomSpeed;
        TouchpadSensitivity = g.TouchpadSensitivity;
        RecoilStrength = g.RecoilStrength;
        RecoilRecovery = g.RecoilRecovery;
    }

    /// <summary>
    /// Parameterless constructor needed so JSON deserializers can create the object.
    /// </summary>
    public GunServerData()
    {
    }
}
