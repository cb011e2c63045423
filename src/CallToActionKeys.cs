/// <summary>
/// Defines the string keys that identify call-to-action alerts. The public constants are fixed
/// keys. The private prefixes are joined by plain concatenation with a region name, mission type or
/// index to give one key per item, and an enum argument contributes its member name. Example:
/// GetDelayedCrateAvailableKey(3) returns "DelayedCrateAvailable3". Two regions share a mission
/// crate key only if their Name values match.
/// </summary>
public static class CallToActionKeys
{
    public const string ChallengeCrateAvailable = "ClaimChallengeCrate";
    public const string BaseCrateAvailable = "ClaimBaseCrate";
    public const string NewRegionAvailable = "NewRegionAvailable";
    public const string ShopUpdated = "ShopUpdated";
    public const string UpgradeableWeapons = "WeaponsWithUpgrades";
    public const string UpgradeableUnits = "UnitsWithUpgrades";
    public const string UpgradeablePerks = "PerksWithUpgrades";
    public const string UpgradeableSniperRifles = "SniperRiflesWithUpgrades";
    public const string UpgradeableAssaultRifles = "AssaultRiflesWithUpgrades";
    public const string UpgradeableShotguns = "ShotgunsWithUpgrades";
    public const string SoloMissionAlerts = "SoloMissionAlerts";
    public const string PvPMissionAlerts = "PvPMissionAlerts";

    private const string RegionMissionCrate = "ClaimMissionCrate";
    private const string SoloMissionAvailable = "MissionAvailable";
    private const string DelayedCrateAvailable = "DelayedCrateAvailable";
    private const string UnlockedPvEPackage = "UnlockedMissionGate";

    public static string GetMissionCrateKey(RegionData region)
    {
        return string.Format("{0}{1}", RegionMissionCrate, region.Name);
    }

    public static string GetSoloMissionAvailableKey(RegionData region, MissionPackage.MissionType type)
    {
        return string.Format("{0}{1}{2}", SoloMissionAvailable, region.Name, type);
    }

    public static string GetDelayedCrateAvailableKey(int index)
    {
        return string.Format("{0}{1}", DelayedCrateAvailable, index);
    }

    public static string GetUnlockedPvEPackageKey(MissionPackage.MissionType type)
    {
        return string.Format("{0}{1}", UnlockedPvEPackage, type);
    }
}
