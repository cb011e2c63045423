/*
 * Central access point for guns. It looks guns up in the weapon database and caches a per-gun
 * record of saved level and live ownership, keyed by lower-cased name. It resolves which gun is
 * equipped for each gun type or for the current mission, and handles upgrades, claiming and
 * equipping. It also registers call-to-action counters for upgradable guns and fills the cache for
 * every gun once save data is ready.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using GameClient.PersistentData;
using AssetBundles;

public class WeaponManager : FlowSingleton, ISingleton
{
    //------------------------------------------------------------
    public delegate void GunCallback(Gun gun);
    public bool debug;
    public GunCallback OnEquippedGun;

    //------------------------------------------------------------
    public static WeaponManager Instance;
    static GunCallback chf;
    //------------------------------------------------------------


    public bool LoadAllGunsOnAwake = true;
    /// <summary>
    /// Filled lazily by GetInfo and eagerly by LoadAllGuns; keys are lower-cased so lookups ignore
    /// case.
    /// </summary>
    Dictionary<string, GunInfo> gunInfo = new Dictionary<string, GunInfo>();
    
    /// <summary>
    /// Level is a snapshot read from SaveData that changes only on Refresh, while owned asks
    /// PlayerInventory on every read.
    /// </summary>
    public class GunInfo
    {
        public Gun gun;
        public int level;

        public GunInfo(Gun gun)
        {
            this.gun = gun;
            Refresh();
        }

        public bool owned
        {
            get
            {
                var inventory = PlayerInventory.Instance;
                return inventory.IsGunOwned(gun.name);
            }
        }

        public Gun.Stats GetStats()
        {
            return gun.GetStats(level);
        }

        public void Refresh()
        {
            level = SaveData.Instance.GetGun(gun.name);
        }

        public void Acquire()
        {
            PlayerInventory.Instance.AddGun(gun.name);
        }
    }

    WeaponDatabase weaponDb
    {
        get
        {
            return WeaponDatabase.Database();
        }
    }

    /// <summary>
    /// Outside a mission the sniper slot is used; otherwise the mission's required gun type decides
    /// which equipped gun is returned.
    /// </summary>
    public Gun CurrentMissionGun
    {
        get
        {
            var mission = MissionManager.Instance.CurrentMission;

            if (mission == null)
            {
                return equippedGun(Gun.GunType.Sniper);
            }
            else
            {
                return equippedGun(mission.RequiredGun);
            }
        }
    }
    public GunInfo CurrentMissionGunInfo
    {
        get
        {
            var mission = MissionManager.Instance.CurrentMission;

            if (mission == null)
            {
                return equippedGunInfo(Gun.GunType.Sniper);
            }
            else
            {
                return equippedGunInfo(mission.RequiredGun);
            }
        }
    }

    /// <summary>
    /// Drone guns come from one fixed database key instead of a saved choice; every other type
    /// reads the saved equipped name.
    /// </summary>
    string EquippedGunKey(Gun.GunType weaponType)
    {
        if (weaponType == Gun.GunType.Drone)
        {
            return "DroneGunData";
        }

        return SaveData.Instance.EquippedGun(weaponType);
    }

    public GunInfo equippedGunInfo(Gun.GunType weaponType)
    {
        var key = EquippedGunKey(weaponType);
        // The key must be non-null, since GetInfo lower-cases it; the result is null when the
        // database has no gun under that key.
        var gunInfo = GetInfo(key);
        
        return gunInfo;
    }

    public Gun equippedGun(Gun.GunType weaponType)
    {
        var key = EquippedGunKey(weaponType);

        if (string.IsNullOrEmpty(key))
        {
            return null;
        }

        // Unlike the info path, this looks the key up directly in the database, without the cache
        // or lower-casing.
        return this.weaponDb[key];
    }

    public Gun.Stats equippedGunStats(Gun.GunType weaponType)
    {
        var key = EquippedGunKey(weaponType);
        var info = GetInfo(key);
        return info.gun.GetStats(info.level);
    }

    public static Gun LoadGunResource(string gunName)
    {
        WeaponDatabase weaponDb = WeaponDatabase.Database();
        Gun gun = weaponDb[gunName];

        return gun;
    }

    /// <summary>
    /// Unloads customization data for every gun whose bundle is loaded, then reloads it only for
    /// the gun the current mission type uses and starts loading that gun's blueprint. Support
    /// assault and support shotgun missions use the equipped assault rifle and shotgun, drone
    /// missions use the drone gun, and any other type uses the sniper.
    /// </summary>
    public static void UnloadUnequippedCustomizationData()
    {
        WeaponDatabase weaponDb = WeaponDatabase.Database();

        foreach (Gun gun in weaponDb.AllGuns)
        {
            if (AssetBundleDatabase.Instance.IsLoaded(gun.Bundle, gun.BundleDatabaseKey))
            {
                gun.UnloadCustomizationData();
            }
        }

        MissionPackage.MissionType missionType = MissionManager.Instance.CurrentMissionType;
        string gunName = string.Empty;

        if (missionType == MissionPackage.MissionType.SupportAssault)
        {
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Assault);
            gun.LoadCustomizationData();
            gunName = gun.name;
        }

        else if (missionType == MissionPackage.MissionType.SupportShotgun)
        {
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Shotgun);
            gun.LoadCustomizationData();
            gunName = gun.name;
        }

        else if (missionType == MissionPackage.MissionType.Drone)
        {
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Drone);
            gun.LoadCustomizationData();
            gunName = gun.name;
        }

        else
        {
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
            gun.LoadCustomizationData();
            gunName = gun.name;
        }

        CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(gunName));
    }

    /// <summary>
    /// Only the first instance sets itself up; a later instance returns before registering
    /// anything, so callbacks and counters are not registered twice.
    /// </summary>
    protected override void Init()
    {
        if ((Instance != null) && (Instance != this))
        {
            return;
        }

        Instance = this;
        SingletonList.Add(Instance);

        SingletonHost.Instance.Subsume(gameObject, true);
        FlowManager.Register(OnFlowEvent, 0u);

        ConfigureCallsToAction();

        // Any received item whose card is a blueprint with a linked gun adds that gun to the
        // player inventory through ClaimGun.
        Inventory.OnReceivedNewItem += i =>
        {
            Blueprint blueprint = i.baseCard as Blueprint;
            if (blueprint != null)
            {
                Gun gun = blueprint.GetGun();
                if (gun != null)
                {
                    ClaimGun(gun.name);
                }
            }
        };
    }

    public void Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }

    private void ConfigureCallsToAction()
    {
        // Counts sniper rifles that are no higher than the cached highestTier, owned, held as a
        // card, and have enough cards for the next level. A level 3 gun needing 20 cards for level
        // 4 counts with 25 cards but not with 19.
        CallToActionManager.RegisterCounter("SniperRiflesWithUpgrades",
            () =>
            {
                int numSniperRifles = 0;

                foreach (var gunInfo in gunInfo.Values)
                {
                    Blueprint gunBP = gunInfo.gun.GetBluePrint();
                    Inventory.Item item = Inventory.GetCard(gunBP);

                    if (gunInfo.gun.Type == Gun.GunType.Sniper && gunInfo.gun.Tier <= SniperRemote.Client.RemoteApi.cache.highestTier && gunInfo.owned &&
                        item != null)
                    {
                        MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(item.baseCard, gunInfo.level + 1);
                        if (requirements != null && item.count >= requirements.cardsNeeded)
                        {
                            numSniperRifles++;
                        }
                    }
                }

                return numSniperRifles;
            }, "WeaponsWithUpgrades");

        // Applies the same test as the sniper counter to assault rifles; all three counters pass
        // the same WeaponsWithUpgrades key.
        CallToActionManager.RegisterCounter("AssaultRiflesWithUpgrades",
            () =>
            {
                int numAssaultRifles = 0;

                foreach (var gunInfo in gunInfo.Values)
                {
                    Blueprint gunBP = gunInfo.gun.GetBluePrint();
                    Inventory.Item item = Inventory.GetCard(gunBP);

                    // Like the sniper counter, null requirements for the next level count as no
                    // upgrade.
                    if (gunInfo.gun.Type == Gun.GunType.Assault && gunInfo.gun.Tier <= SniperRemote.Client.RemoteApi.cache.highestTier && gunInfo.owned &&
                        item != null && HasCardsForNextLevel(item, gunInfo.level))
                    {
                        numAssaultRifles++;
                    }
                }

                return numAssaultRifles;
            }, "WeaponsWithUpgrades");

        CallToActionManager.RegisterCounter("ShotgunsWithUpgrades",
            () =>
            {
                int numShotguns = 0;

                foreach (var gunInfo in gunInfo.Values)
                {
                    Blueprint gunBP = gunInfo.gun.GetBluePrint();
                    Inventory.Item item = Inventory.GetCard(gunBP);

                    if (gunInfo.gun.Type == Gun.GunType.Shotgun && gunInfo.gun.Tier <= SniperRemote.Client.RemoteApi.cache.highestTier && gunInfo.owned &&
                        item != null && HasCardsForNextLevel(item, gunInfo.level))
                    {
                        numShotguns++;
                    }
                }

                return numShotguns;
            }, "WeaponsWithUpgrades");

        // After a gun is equipped, the solo mission alerts for every region are refreshed for the
        // mission types that use its gun type. Sniper marks black ops and primary, assault and
        // shotgun mark their support missions, and any other type marks nothing.
        OnEquippedGun += gun =>
        {
            for (int i = 0; i < MissionManager.Instance.NumberOfRegions(); ++i)
            {
                var region = MissionManager.Instance.GetRegion(i);

                if (gun.Type == Gun.GunType.Sniper)
                {
                    CallToActionManager.SetAlertUpdated(CallToActionKeys.GetSoloMissionAvailableKey(region, MissionPackage.MissionType.BlackOps));
                    CallToActionManager.SetAlertUpdated(CallToActionKeys.GetSoloMissionAvailableKey(region, MissionPackage.MissionType.Primary));
                }
                else if (gun.Type == Gun.GunType.Assault)
                {
                    CallToActionManager.SetAlertUpdated(CallToActionKeys.GetSoloMissionAvailableKey(region, MissionPackage.MissionType.SupportAssault));
                }
                else if (gun.Type == Gun.GunType.Shotgun)
                {
                    CallToActionManager.SetAlertUpdated(CallToActionKeys.GetSoloMissionAvailableKey(region, MissionPackage.MissionType.SupportShotgun));
                }
            }
        };
    }

    /// <summary>
    /// A null requirement for level + 1 counts as not upgradable; otherwise the held count must be
    /// at least cardsNeeded, so 20 cards of 20 needed passes.
    /// </summary>
    private static bool HasCardsForNextLevel(Inventory.Item item, int level)
    {
        MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(item.baseCard, level + 1);
        return requirements != null && item.count >= requirements.cardsNeeded;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy();
    }

    /// <summary>
    /// The cache is filled only after save data is initialized, because building a GunInfo reads
    /// the gun's level from SaveData.
    /// </summary>
    protected void OnFlowEvent(FlowEvent onEvent)
    {
        if (onEvent == FlowEvent.OnSaveDataInitialized)
        {
            if (this.LoadAllGunsOnAwake == true)
            {
                this.LoadAllGuns();
            }
        }
    }

    public List<Gun> GetGunsOfType(Gun.GunType type)
    {
        return weaponDb[type];
    }

    public IEnumerable<Gun> GetAllGuns()
    {
        return weaponDb.AllGuns;
    }

    public bool IsGunOfTypeOwned(Gun.GunType type)
    {
        List<Gun> guns = GetGunsOfType(type);
        // Builds cache entries as a side effect; every gun of the type must resolve through
        // GetInfo.
        return guns.Any(g => GetInfo(g.name).owned);
    }

    public Gun GetGun(string name)
    {
        GunInfo info = GetInfo(name);
        if (info != null)
        {
            return info.gun;
        }

        return null;
    }

    /// <summary>
    /// Returns the first owned gun in database order, or null when no gun of that type is owned.
    /// </summary>
    public Gun GetOwnedGunOfTYpe(Gun.GunType type)
    {
        List<Gun> guns = GetGunsOfType(type);
        foreach (Gun gun in guns)
        {
            GunInfo gunInfo = GetInfo(gun.name);
            if (gunInfo.owned)
            {
                return gun;
            }
        }

        return null;
    }

    /// <summary>
    /// These lookups assume a known gun name, since they read fields of GetInfo's result without a
    /// null check.
    /// </summary>
    public Gun.Stats GetGunStats(string name)
    {
        GunInfo info = GetInfo(name);
        return info.gun.GetStats(info.level);
    }

    public bool IsGunOwned(string name)
    {
        GunInfo info = GetInfo(name);
        return info.owned;
    }

    public bool IsGunOwned(Gun g)
    {
        GunInfo info = GetInfo(g.name);
        return info.owned;
    }

    /// <summary>
    /// Compares references with the gun resolved from the saved equip key for its type.
    /// </summary>
    public bool IsGunEquipped(Gun g)
    {
        return (equippedGun(g.Type) == g);
    }

    public int GetGunLevel(string name)
    {
        GunInfo info = GetInfo(name);
        return info.level;
    }

    /// <summary>
    /// Ignores the cached level and returns the gun's maximum stats.
    /// </summary>
    public Gun.Stats GetFullyUpgradedGun(string name)
    {
        GunInfo info = GetInfo(name);
        return info.gun.MaxStats;
    }

    public void UpdateInfo()
    {
        foreach (var info in gunInfo.Values)
        {
            info.Refresh();
        }
    }

    public void UpdateGun(string name)
    {
        GunInfo info = GetInfo(name);
        info.Refresh();
    }

    /// <summary>
    /// Only re-reads the saved level; ownership is not changed here.
    /// </summary>
    public void PurchaseGun(Gun g)
    {
        GunInfo info = GetInfo(g.name);
        info.Refresh();
    }

    public void EquipGun(Gun gun)
    {
        // The choice is saved before listeners run, so handlers that ask for the equipped gun
        // already see the new one.
        SaveData.Instance.SetEquippedGun(gun.Type, gun.name);

        if (OnEquippedGun != null)
        {
            OnEquippedGun(gun);
        }
    }

    /// <summary>
    /// True only when the gun is below MaxLevel, a card exists, and both the card count and the
    /// player's cash meet the next level's requirements. Level 4 of a max of 5, needing 30 cards
    /// and 500 cash, passes with 30 cards and 500 cash.
    /// </summary>
    public bool CanUpgrade(string name)
    {
        GunInfo info = GetInfo(name);

        int newLevel = info.level;

        Inventory.Item card = Inventory.GetCard(info.gun.GetBluePrint());
        if (card == null)
        {
            return false;
        }

        MultiplayerDatabase.ItemLevelRequirements upgradeRequirements = MultiplayerDatabase.GetRequirements(card.baseCard, info.level + 1);

        if ((newLevel < info.gun.MaxLevel) && upgradeRequirements.cardsNeeded <= card.count &&
            upgradeRequirements.softCurrencyCost <= PlayerInventory.Instance.cash)
        {
            return true;
        }

        return false;
    }

    public bool UpgradeGun(string name)
    {
        GunInfo info = GetInfo(name);

        int newLevel = info.level;

        // Below MaxLevel, the next level's cards are taken from the blueprint card and the card
        // level is raised, so the analytics events report the new level.
        if (newLevel < info.gun.MaxLevel)
        {
            Inventory.Item card = Inventory.GetCard(info.gun.GetBluePrintName());
            MultiplayerDatabase.ItemLevelRequirements upgradeRequirements = MultiplayerDatabase.GetRequirements(info.gun.GetBluePrint(), info.level + 1);
            card.count -= upgradeRequirements.cardsNeeded;
            card.level++;

            //  Analytics Event for Card purchase
            GameClient.Analytics.AnalyticsManager.eventProcessor.OnCardSpent(card.level, card.baseCard.DeploymentName, card.baseCard.DeploymentName, upgradeRequirements.cardsNeeded.ToString());

            //  Analytics Event for Cash purchase
            GameClient.Analytics.AnalyticsManager.eventProcessor.OnCurrencySpent(card.baseCard.DeploymentName, card.level, upgradeRequirements.softCurrencyCost.ToString(), "Cash");

            PlayerInventory.Instance.UpgradeGunStat(name);
            PlayerProfile.Instance.AddXp(upgradeRequirements.xpReward);

            // Re-reads the level from SaveData after the upgrade calls, so the cached GunInfo
            // follows what they stored.
            UpdateGun(name);

            if (Header.Instance != null)
            {
                Header.Instance.RefreshValues();
            }

            return true;
        }

        return false;
    }

    public void ClaimGun(string gun)
    {
        GunInfo info = GetInfo(gun);
        info.Acquire();
    }

    /// <summary>
    /// Names are lower-cased for both the cache and the database lookup, so any casing of a name
    /// hits the same entry. An unknown name caches nothing and returns null, so a later call tries
    /// the database again.
    /// </summary>
    public GunInfo GetInfo(string name)
    {
        GunInfo gunInfo = null;

        name = name.ToLower();

        if (!this.gunInfo.TryGetValue(name, out gunInfo))
        {
            Gun gun = this.weaponDb[name];

            if (gun != null)
            {
                gunInfo = new GunInfo(gun);
                this.gunInfo.Add(name, gunInfo);
            }
        }

        return gunInfo;
    }

    /// <summary>
    /// Touches every gun so each one has a cache entry.
    /// </summary>
    void LoadAllGuns()
    {
        foreach (Gun g in weaponDb.AllGuns)
        {
            GetInfo(g.name);
        }
    }
}
