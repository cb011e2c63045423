/// <summary>
/// Named application flow events running from boot and bundle loading through save data, front end,
/// missions and online login to PvP start; OnBoot is zero.
/// </summary>
public enum FlowEvent
{
    OnBoot,
    OnLoadInitialBundles,
    OnPostBoot,
    OnSaveDataInitialized,
    OnSaveDataCreated,
    OnFrontEnd,
    OnHfxOnlineManagerInitialized,
    OnMenuTransition,
    OnSniperInitialized,
    OnLoadMission,
    OnLeaveFrontEnd,
    OnInstall,
    OnMissionIntroStart,
    OnMissionIntroComplete,
    OnGunSpawned,
    OnVantagePointDisplayed,
    OnGameEnvironmentInitialized,
    OnAssetBundleUrlFetched,
    OnShadowNetLoginComplete,
    OnDoneLoadingInitialBundles,
    OnWeaponDatabaseInitialized,
    OnPVPGameStarted
}
