/*
 * Describes one gun as a bundle-loadable asset: tuning values and sound names set in the
 * inspector, plus per-level Stats and perk lists pulled from server data matched by JsonName.
 * ServerData, Perks and Tier are computed on first read and cached, and RefreshServerData drops
 * the first two so the next read rebuilds them from the current server lists. GetStats, MaxLevel
 * and MaxStats index ServerData.Upgrades, while GetCurrentPerk and GetNextPerk walk the serialized
 * perks list, whose levels Init renumbers. Customization data and the blueprint card are loaded
 * through AssetBundleDatabase, and WeaponCustomizationData returns null until that load has
 * finished.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

using System;
using AssetBundles;

public class Gun : AssetBundleScriptableObject
{
    /// <summary>
    /// Level index a gun starts at; GunData declares the same value separately.
    /// </summary>
    public const int k_StartingLevel = 0;

    [TooltipAttribute("Referenced name in the JSON file, what will be displayed in the excel sheet")]
    public string JsonName;
	
	[TooltipAttribute("Localization string to use for displaying this gun's name")]
	public string LocalizedNameTemplate;

    [TooltipAttribute("Gun Type")]
    public GunType Type;

    /// <summary>
    /// Sniper through Drone take 0 to 3, and GetTypeString uses that value to index GunTypeStrings,
    /// which lists names in the same order; None is pinned at 4.
    /// </summary>
    public enum GunType
    {
        Sniper = 0,
        Assault,
        Shotgun,
        Drone,

        None = 4
    }

    public static string[] GunTypeStrings = new string[]
    {
        "Sniper Rifle",
        "Assault Rifle",
        "Shotgun",
        "Drone",
    };

    /// <summary>
    /// One level's stats as stored in ServerData.Upgrades; each instance caches its own display
    /// strings.
    /// </summary>
    [Serializable]
    public class Stats
    {
        public string Name;

        public float Damage;
        public float Accuracy;
        public float Zoom;
        public int Mag;
        public float Reload;
        public float FireRate; 

        [HideInInspector]
        public float Spread;

        [HideInInspector]
        public int Bullets;
        
        [HideInInspector]
        public float WeaponCameraOffset;

        public EUpgradeAnimationType AnimationType;

        /// <summary>
        /// Filled on first read and never cleared, so changing Reload or FireRate afterwards leaves
        /// the old text in place.
        /// </summary>
        private string _reloadString;
        private string _fireRateString;


        /// <summary>
        /// Divides Damage by FireRate, which FireRateString treats as seconds per shot: Damage 40
        /// with FireRate 0.5 gives 80. A FireRate of zero or below returns Damage unchanged instead
        /// of dividing.
        /// </summary>
        public float DPS
        {
            get
            {
                return FireRate > 0 ? Damage/FireRate : Damage;
            }
        }

        public string ReloadString
        {
            get
            {
                if (string.IsNullOrEmpty(_reloadString))
                {
                    _reloadString = string.Format("{0} sec", Reload);
                }
                return _reloadString;
            }
        }

        public string FireRateString
        {
            get
            {
                if (string.IsNullOrEmpty(_fireRateString))
                {
                    // FireRate 0.25 gives 4 shots per second, shown as "4.00 / sec".
                    float rps = 1/FireRate;
                    _fireRateString = string.Format("{0:F2} / sec", rps);
                }

                return _fireRateString;
            }
        }

        /// <summary>
        /// Returns a fresh default instance: numbers are zero, Name is null, and AnimationType is
        /// 0, which is Muzzle because None is -1.
        /// </summary>
        public static Stats Zero()
        {
            Stats stats = new Stats();

            return stats;
        }

        [Serializable]
        public struct MuzzleFlashData
        {
            public Texture2D muzzleFlashTexture;
            public Mesh muzzleFlashMesh;
        }

        [Serializable]
        public struct ScopeReticuleData
        {
            public GameObject Reticule;
            public Material MaterialOverride;
            public GameObject Glint;
            public RuntimeAnimatorController AnimController;
        }
    }

    /// <summary>
    /// None is -1, so Muzzle through Magazine take 0 to 3 and a default-initialized value is
    /// Muzzle.
    /// </summary>
    public enum EUpgradeAnimationType
    {
        None = -1,
        Muzzle,
        Stock,
        Scope,
        Magazine
    }

	[TooltipAttribute("If not null, weapon is reloading at 1 bullet per loop, in which case the reload time is the reload loop")]
	public GameObject ShellObject;

	[TooltipAttribute("- JSON - Hold trigger to shoot multiple times")]
    public bool Automatic;

    [TooltipAttribute("- JSON - LookSpeed values are modified by this ratio on mobile (conversion mouse -> touchpad).")]
    public float TouchpadSensitivity = 0.333f;

    [TooltipAttribute("- JSON - Use a bolt or similar animation between shots")]
    public bool Bolt;

    [TooltipAttribute("- JSON - Needs to zoom out while playing the bolt animation")]
    public bool ZoomOutDuringBolt;

    [TooltipAttribute("- JSON - Time necessary to rebolt the gun + zoom back in (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIReboltDelay = 0.86667f;

    [TooltipAttribute("- JSON - Time necessary to reload the gun + zoom back in (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIReloadDelay = 4.86667f;

    [TooltipAttribute("- JSON - Time necessary to add an additional shell in the shotgun (calculated + logged if running a mission with asset bundle SIMULATION MODE on)")]
    public float UIShellLoopDelay = 0.7f;

    [TooltipAttribute("- JSON - Zoomed value (lowest zoom distance, lower number means better zoom).")]
    public float MinZoom = 1.5f;
    
    [TooltipAttribute("- JSON - Zoom speed.")]
    public float ZoomSpeed = 5;

    [TooltipAttribute("- JSON - Gun jerking motion when you shoot (in pixels - set to between 50% and 100% of defined value upwards, and 0-50% of defined value to either side).")]
    public float RecoilStrength;

    [TooltipAttribute("- JSON - Speed at which gun returns to center position (in pixels/second).")]
    public float RecoilRecovery;

    /// <summary>
    /// Returned by GetBluePrint; the static blueprint helpers use its name to find the card in the
    /// "cards" bundle.
    /// </summary>
    [TooltipAttribute("Blueprint required to unlock and upgrade the gun")]
    [SerializeField]
    private Blueprint gunBlueprint;
	
	// used to keep the same list and reference across different calls to force computation only once
    private List<PerkInfo> _GunPerks = null;
	
    [TooltipAttribute("- JSON DO NOT USE - Perks that are unlocked on this gun")]
    public List<PerkInfo> perks = new List<PerkInfo>();
	
    /// <summary>
    /// Built once from ServerData: each PerkData entry is paired by index with the name at the same
    /// index of ServerData.Perks, then matched against the MultiplayerDatabase gun perks by
    /// JsonName. The list holds the same PerkInfo objects as PerkData, so setting perk and level
    /// here also changes the server data entries.
    /// </summary>
    public List<PerkInfo> Perks
    {
        get
        {
            if (_GunPerks == null)
            {
                // _GunPerks is emptied when the product catalog is refreshed
                _GunPerks = new List<PerkInfo>();

                for (int i = 0; i < ServerData.PerkData.Count; i++)
                {
                    _GunPerks.Add(ServerData.PerkData[i]);
                    string perkName = ServerData.Perks[i];

                    for (int j = 0; j < MultiplayerDatabase.instance.gunPerks.Count; j++)
                    {
                        if (MultiplayerDatabase.instance.gunPerks[j].JsonName == perkName)
                        {
                            // The as cast leaves perk null when the match is not a GunPerk; when
                            // several database entries share the name, the last one wins.
                            _GunPerks[i].perk = MultiplayerDatabase.instance.gunPerks[j] as GunPerk;
                            // level is the perk's position in the server list, not a count of
                            // upgrades.
                            _GunPerks[i].level = i;
                        }
                    }
                }
            }

            return _GunPerks;
        }
    }

    [TooltipAttribute("- JSON - Gun stats for each level")]
    [SerializeField]
    [FormerlySerializedAs("Stats")]
    public List<Stats> m_Stats;

    public Texture3D ColorCorrectionOverride;

    /// <summary>
    /// Filled once from TierDatabase on first read; RefreshServerData does not reset it.
    /// </summary>
    private int? _tier = null;

    public int Tier
    {
        get
        {
            if (!_tier.HasValue) 
            {
                _tier = TierDatabase.Main.GetTierRequirement (this);
            }

            return _tier.Value;
        }
    }
    
    /// <summary>
    /// Highest valid index into ServerData.Upgrades: five upgrades give 4, and with none it is -1.
    /// </summary>
    public int MaxLevel
    {
        get
        {
            return ServerData.Upgrades.Count - 1;
        }
    }

    public Stats MaxStats
    {
        get
        {
            return ServerData.Upgrades[MaxLevel];
        }
    }
    
    private GunServerData ServerDataEntry = null;

    /// <summary>
    /// Call after the server lists change; the next read of ServerData or Perks rebuilds from
    /// current data.
    /// </summary>
    public void RefreshServerData()
    {
        ServerDataEntry = null;
        _GunPerks = null;
    }

    /// <summary>
    /// Looks up the entry whose GunName equals JsonName. If none matches, Find yields null and
    /// nothing is cached, so each later read searches again.
    /// </summary>
    public GunServerData ServerData
    {
        get
        {
            if (ServerDataEntry == null)
            {
                ServerDataEntry = GunServerDataList.Instance.Data.Find(item => item.GunName == JsonName);
            }

            return ServerDataEntry;
        }
    }

    /// <summary>
    /// Sniper (0) gives "Sniper Rifle", Drone (3) gives "Drone".
    /// </summary>
    public string GetTypeString()
    {
        return Gun.GunTypeStrings[(int)Type];
    }
    
    [TooltipAttribute("Gun Bundle")]
    public string Bundle;

    #region OldStayHere?
    [TooltipAttribute("Normal Gunshot Sound")]
	public string FireSound;
    public string ShellDropSound;
    public string ReverbTailSound;
    public string BulletHitSound;

    public string MagOutSound;
    public string MagInSound;
    public string PouchOutSound;

    public string BoltCycleSound;
    public string BoltInSound;
    public string BoltOutSound;

    public string PumpActionSound;
	public string PumpActionScopedSound;

    public string ReloadInSound;
    public string ReloadLoopSound;
    public string ReloadOutSound;

    #endregion

    /// <summary>
    /// Returns the asset that LoadCustomizationData registered under BundleDatabaseKey, or null
    /// while it is not loaded, so callers must load first and handle null.
    /// </summary>
    public CustomizationData WeaponCustomizationData
    {
        get
        {
            if (AssetBundleDatabase.Instance.IsLoaded(this.Bundle, this.BundleDatabaseKey))
            {
                return (CustomizationData)AssetBundleDatabase.Instance.Get(this.Bundle, this.BundleDatabaseKey);
            }

            return null;
        }
    }

    /// <summary>
    /// HACK - these do not require downloads
    /// </summary>
    public static string GetBluePrintName(string gunName)
    {
        // Uses the blueprint asset's name when WeaponManager knows the gun; otherwise builds the
        // name by convention, so "Rifle" gives "RifleBlueprint".
        Gun gun = WeaponManager.Instance.GetGun(gunName);
        if (gun != null)
        {
            return gun.GetBluePrint().name;
        }

        return gunName + "Blueprint";
    }
    
    /// <summary>
    /// HACK - these do not require downloads
    /// </summary>
    public static System.Collections.IEnumerator LoadBluePrintInMemory(string gunName)
    {
        Gun gun = WeaponManager.Instance.GetGun(gunName);
        Blueprint blueprint = gun.GetBluePrint();
        string blueprintName = blueprint.name;

        // Requests the blueprint from the "cards" bundle only when it is not already loaded, then
        // yields once per frame until it is, and finally yields whatever LoadDeploymentPicture
        // returns.
        if (!AssetBundleDatabase.Instance.IsLoaded("cards", blueprintName))
        {
            AssetBundleDatabase.Instance.LoadAsset("cards", blueprintName, AssetBundleDatabase.Type.ScriptableObject, false, false, string.Empty);
            while (!AssetBundleDatabase.Instance.IsLoaded("cards", blueprintName))
            {
                yield return 0;
            }
        }

        yield return blueprint.LoadDeploymentPicture(null,  null);
    }

    public string GetBluePrintName()
    {
        return gunBlueprint.name;
    }
    
    public Blueprint GetBluePrint()
    {
        return gunBlueprint;
    }

    /// <summary>
    /// Bundle "rifle" gives "rifle_CustomizationData"; loading, unloading and
    /// WeaponCustomizationData all use this key.
    /// </summary>
    public string BundleDatabaseKey { get { return this.Bundle + "_CustomizationData"; } }

    public void LoadCustomizationData()
    {
        if (!AssetBundleDatabase.Instance.IsLoaded(this.Bundle, this.BundleDatabaseKey))
        {
            // Loads the asset named CustomizationData from this gun's bundle but registers it
            // under BundleDatabaseKey, which is the key IsLoaded and Get check.
            AssetBundleDatabase.Instance.LoadAsset(this.Bundle, "CustomizationData", AssetBundleDatabase.Type.ScriptableObject, false, false, this.BundleDatabaseKey);
        }
    }

    public void UnloadCustomizationData()
    {
        if (AssetBundleDatabase.Instance.IsLoaded(this.Bundle, this.BundleDatabaseKey))
        {
            // Unloads the whole bundle, not just the customization asset.
            AssetBundleDatabase.Instance.UnloadBundle(this.Bundle, true);
        }
    }
    
    /// <summary>
    /// Clears the server caches and numbers the serialized perks by position, so afterwards
    /// perks[i].level equals i.
    /// </summary>
    public void Init()
    {
        RefreshServerData();
        for (int i = 0; i < perks.Count; i++)
        {
            perks[i].level = i;
        }
    }

    public string GetLocalizedName()
	{
		// Expands placeholders in LocalizedNameTemplate; an empty or null result falls back to the
		// asset's own name.
		string locName = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(this.LocalizedNameTemplate, 0, int.MaxValue);
		if(string.IsNullOrEmpty(locName))
		{
			return base.name;
		}
		return locName;
	}
    
    /// <summary>
    /// Returns the index of the first server perk that needs more upgrades than upgradeCount, or
    /// Perks.Count when none does: with upgradesNeeded 0, 2, 5 and upgradeCount 3 it returns 2.
    /// Unlike the two methods below, it reads Perks, not the serialized perks list.
    /// </summary>
    public int GetPerkLevel(int upgradeCount)
    {
        for (int i = 0; i < Perks.Count; i++)
        {
            PerkInfo perk = Perks[i];
            if (perk.upgradesNeeded > upgradeCount)
            {
                return i;
            }
        }

        return Perks.Count;
    }

    /// <summary>
    /// Keeps the last entry before the first non-null one needing more than level: with 0, 2, 5 and
    /// level 3 it returns the second. A null entry does not stop the walk and is itself kept, and
    /// null comes back when the first entry already needs more.
    /// </summary>
    public PerkInfo GetCurrentPerk(int level)
    {
        PerkInfo ret = null;

        for (int i = 0; i < perks.Count; i++)
        {
            if (perks[i] != null && perks[i].upgradesNeeded > level)
            {
                break;
            }
            else
            {
                ret = perks[i];
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the first non-null perk needing more than level, the third one for 0, 2, 5 and level
    /// 3, or null once every perk is reached.
    /// </summary>
    public PerkInfo GetNextPerk(int level)
    {
        PerkInfo ret = null;

        for (int i = 0; i < perks.Count; i++)
        {
            if (perks[i] != null && perks[i].upgradesNeeded > level)
            {
                ret = perks[i];
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// With three upgrades, level 7 becomes 2 and -1 becomes 0. When Upgrades is empty the clamp
    /// bounds invert, so the count check returns Stats.Zero before any index is used.
    /// </summary>
    public Stats GetStats(int level)
    {
        // clamp stat level
        level = Mathf.Clamp(level, 0, ServerData.Upgrades.Count - 1);
        
        if (ServerData.Upgrades.Count <= 0)
        {
            return Stats.Zero();
        }

        return ServerData.Upgrades[level];
    }

    /// <summary>
    /// level is NonSerialized, so it is not saved with the asset and is set at runtime by Init or
    /// the Perks getter.
    /// </summary>
    [Serializable]
    public class PerkInfo
    {
		public int upgradesNeeded;
        public GunPerk perk;
        [System.NonSerialized]
        public int level;
    }
}
