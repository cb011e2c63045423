/*
 * Drives the client's boot sequence and serves as a static event bus for flow events. Start runs
 * as one long coroutine, with each stage waiting on the one before it. It waits for localization
 * and network reachability, optionally checks a geo-fence, starts the online manager, fetches the
 * server and asset bundle URLs, initializes the bundle manager, logs in, downloads the initial
 * bundles, creates the weapon database and save data, settles pending purchases and finally loads
 * the front end. Stages are announced through TriggerEventOnce, which records each event so
 * WaitForFlowEvent and late subscribers can see that it already happened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameClient;
using GameClient.Flow;
using GameClient.UI;
using GameClient.Utils;
using HFXOnline.Core;
using HfxLocalization;
using static HFXOnline.Houston.DataModel.StoreData;
using GameClient.Localization;
using GameClient.Online;
using GameClient.Online.Controllers;
using GameClient.Online.Services;
using GameClient.Store;
using GameClient.Analytics;
using SniperRemote.Client;
using AssetBundles;
using GameClient.ServerData;
using HfxCore;

/// <summary>
/// Most of the state here is static, so it outlives this instance and must be reset through
/// OnReboot before a reboot.
/// </summary>
public class FlowManager : MonoBehaviour
{
    public delegate void OnFlowEvent( FlowEvent onEvent );
    /// <summary>
    /// OnFailGameService sets Failed, and FailCheckGameService puts it back to Started when it
    /// schedules a retry.
    /// </summary>
    private enum EGameServiceState
    {
        NotStarted,
        Started,
        Failed
    }

    /// <summary>
    /// Its OnBundleAwarded does nothing; an instance is handed to StoreDataContext when pending
    /// purchases are completed at boot.
    /// </summary>
    internal class KludgeResponder : IStorePurchaseResponder
    {
        public void OnBundleAwarded( StoreBundle bundleAward, StoreBundle bundleCost ) {}
    }

    /// <summary>
    /// One registration; RegisteredEntries keeps these in ascending priority order.
    /// </summary>
    private class FlowEntry
    {
        public OnFlowEvent onEvent;
        public uint priority;
    }

    /// <summary>
    /// These are the bounds, in seconds, of the random wait FailCheckGameService takes before it
    /// re-initializes the online manager. For example, a draw of 9.3 waits 9.3 seconds.
    /// </summary>
    private const float k_MinRetryDelay = 5.0f;
    private const float k_MaxRetryDelay = 15.0f;

    /// <summary>
    /// Awake can only set this to true; nothing shown resets it to false.
    /// </summary>
    static public bool is43AspectRatio = false;
    /// <summary>
    /// Reboot sets this to true, and Start clears it.
    /// </summary>
    static public bool Rebooting = false;
    private bool Offline;
    /// <summary>
    /// This list is the source of truth from which RebuildOnEvent recreates the OnEvent multicast
    /// after every change.
    /// </summary>
    static private List<FlowEntry> RegisteredEntries = new List<FlowEntry>();
    static private event OnFlowEvent OnEvent;

    /// <summary>
    /// Stays null until the first TriggerEventOnce call creates it.
    /// </summary>
    static private List<FlowEvent> RunOnceEvents = null;

    /// <summary>
    /// Awake sets this to true when the active scene is not one of the boot or menu scenes it
    /// recognises, and OnReboot clears it.
    /// </summary>
    public static bool BootFromMission = false;
    /// <summary>
    /// When true, Start ends by loading the front end.
    /// </summary>
    private bool FrontEnd = true;
    /// <summary>
    /// True only when launched from the Boot scene; it gates the geo-fence check, the install event
    /// and the privacy policy prompt.
    /// </summary>
    private bool FromBoot;

    /// <summary>
    /// Passed to helpers that need to run coroutines, such as the reachability checker and the
    /// bundle URL fetcher.
    /// </summary>
    private PrivateCoroutineStarter m_coroutineStarter;
    
    [Tooltip("If set to true, Bundle Cache will be cleared before loading the app.")]
    public bool CleanCacheAtBoot = false;

    [Tooltip("If set to true, bundles will be downloaded from streaming assets. Only used for production.")]
    public bool UseLocalBundles = false;
    /// <summary>
    /// A static copy of UseLocalBundles, made in Awake, so code without a reference to this
    /// component can read it.
    /// </summary>
    public static bool LocalBundles = false;
    


    private EGameServiceState m_GameServicestate = EGameServiceState.NotStarted;
    /// <summary>
    /// Starts at 1 and grows with each retry; it appears only in stuck-task reports.
    /// </summary>
    private int m_Retry = 1;

    private bool m_GeoFenced = false;


    /// <summary>
    /// Rounds width divided by height to two decimals and flags anything under 1.6. For example,
    /// 1024x768 gives 1.33 and is flagged, 1920x1080 gives 1.78 and is not, and a 16:10 screen at
    /// exactly 1.6 is not flagged either.
    /// </summary>
    private void isDevice43AspectRatio() {
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;
        currentAspectRatio = (float)System.Math.Round(currentAspectRatio, 2);
        if(currentAspectRatio < 1.6f) {
            is43AspectRatio = true;
        }
    }

    /*! This method is invoked before rebootting the game so that static callbacks registered
        all across the codebase are cleared before reboot.
    */
    static public void OnReboot()
    {
        BootFromMission = false;
        // Clearing the multicast alone would not last, since the next Register rebuilds it from
        // RegisteredEntries, which is why that list is cleared below as well.
        OnEvent = null;
        // Back to the state before any event has fired, which HasEventBeenTriggered and
        // TriggerEventOnce already handle.
        RunOnceEvents = null;
        RegisteredEntries.Clear();
        CallToActionManager.Clear();
        Inventory.OnReboot();
    }

    /// <summary>
    /// Delivers the event to current subscribers without recording it, so it can fire repeatedly
    /// and HasEventBeenTriggered will not report it.
    /// </summary>
    static public void TriggerEvent( FlowEvent onEvent )
    {
        if ( OnEvent != null )
        {
            OnEvent( onEvent );
        }
    }

    /// <summary>
    /// The event is recorded before it is invoked, so a callback that triggers the same event again
    /// does nothing. Later calls for an already recorded event are ignored, even if new subscribers
    /// have registered since.
    /// </summary>
    static public void TriggerEventOnce( FlowEvent onEvent )
    {
        if ( RunOnceEvents == null )
        {
            RunOnceEvents = new List<FlowEvent>();
        }

        if ( RunOnceEvents.Contains( onEvent ) == false )
        {
            RunOnceEvents.Add( onEvent );
            if ( OnEvent != null )
            {
                OnEvent( onEvent );
            }
        }
    }

    /// <summary>
    /// Registered callbacks get every flow event, lower priorities first, in registration order
    /// within a priority.
    /// </summary>
    static public void Register( OnFlowEvent callback, uint priority = 0 )
    {
        // FindLastIndex finds the last entry whose priority is at or below the new one, so the new
        // entry lands after all equal priorities. With priorities [0,0,5], a new 0 goes at index
        // 1+1=2, before the 5. If no entry qualifies, -1+1 puts it at the front.
        int index = RegisteredEntries.FindLastIndex( entry => entry.priority <= priority ) + 1;
        RegisteredEntries.Insert( index, new FlowEntry { onEvent = callback, priority = priority } );
        RebuildOnEvent();
    }

    static public void Unregister( OnFlowEvent callback )
    {
        // Removes only the last matching entry, so a callback registered twice needs two calls.
        // Delegate equality compares target and method, so a new delegate for the same instance
        // method still matches.
        int index = RegisteredEntries.FindLastIndex( entry => entry.onEvent == callback );
        if ( index >= 0 )
        {
            RegisteredEntries.RemoveAt( index );
            RebuildOnEvent();
        }
    }

    static private void RebuildOnEvent()
    {
        OnEvent = null;
        // Combining in list order makes the multicast invoke callbacks in priority order.
        foreach ( FlowEntry entry in RegisteredEntries )
        {
            OnEvent += entry.onEvent;
        }
    }

    /// <summary>
    /// Sees only events fired through TriggerEventOnce, not through TriggerEvent.
    /// </summary>
    static public bool HasEventBeenTriggered( FlowEvent onEvent )
    {
        return RunOnceEvents != null && RunOnceEvents.Contains( onEvent );
    }

    void Awake()
    {
        isDevice43AspectRatio();
        LocalBundles = UseLocalBundles;
        SingletonHost.Instance.Subsume( gameObject, true );

        m_coroutineStarter = new PrivateCoroutineStarter( this );

        // The active scene at launch decides the mode: Boot is a full boot, the menu scenes go to
        // the front end without the boot-only steps, and any other scene counts as starting inside
        // a mission.
        var sceneName = SceneManager.GetActiveScene().name;
        if ( sceneName == "Boot" )
        {
            Offline = false;
            FrontEnd = true;
            BootFromMission = false;
            FromBoot = true;
        }
        else if ( sceneName == "FrontEnd" || sceneName == "Base" || sceneName == "Blank" )
        {
            Offline = false;
            FrontEnd = true;
            BootFromMission = false;
            FromBoot = false;
        }
        else
        {
            Offline = false;
            FrontEnd = false;
            BootFromMission = true;
            FromBoot = false;
        }

        ShaderDefines.DefineKeywords();
    }

    /// <summary>
    /// Runs the manager's own init request, then yields each frame until its hash list is ready. If
    /// Initialize returns null, nothing is awaited, and Start detects the failure through
    /// IsInitialized.
    /// </summary>
    protected IEnumerator InitializeAssetBundleManager()
    {
        var request = AssetBundleManager.Initialize();

        if ( request != null )
        {
            yield return StartCoroutine( request );

            while( !AssetBundleManager.HashListInitialized )
            {
                yield return 0;
            }
        }
    }

    static public void JumpToMission( MissionPackage.MissionType type )
    {
        // Training mode is set before the mission package is selected and the level is loaded.
        MultiplayerManager.TrainingMode = true;
        MissionManager.Instance.SelectMissionPackage( type );
        var mission = MissionManager.Instance.CurrentMission;
        var title = MissionManager.Instance.CurrentMission.Title;
        var briefing = MissionManager.Instance.CurrentMission.Briefing;
        LoadingScreen.SetMissionScreen( title, briefing );
        AudioManager.Instance.StopSound("Menu Music");
        LoadingScreen.LoadMissionLevel( mission, true );
    }

    /// <summary>
    /// Initial OTA bundle download procedure.  Must be done prior to switching to frontend.
    /// </summary>
    private IEnumerator UpdateInitialPayloadBundles()
    {
        LoadingScreen.SetLoadingMessage("Checking for update", -1);

        // NOTE - these bundle/resource strings need to match *exactly* what the build scripts
        //  produce, including the lower-casing done for bundle names.
        int tier = RemoteApi.cache.tier;
        string bundle = "database_pvp";
        string resource = "Assets/Resources/InitialPayload/database_pvp/_TierDatabase.asset";
        AssetBundleDatabase.Instance.LoadAsset(bundle, resource, AssetBundleDatabase.Type.ScriptableObject);
        // Polls each frame until the tier database asset is loaded. While the bundle is still
        // downloading it shows the percentage. On an error it shows the popup and then either
        // requests the asset again or reboots and ends this coroutine, as GetError's retry flag
        // decides.
        while (!AssetBundleDatabase.Instance.IsLoaded(bundle, resource))
        {
            StuckTask.ReportKeyed(this, "FlowManager: Waiting for downloading initial bundles (" + bundle + ").", 50, 30);

            if (!AssetBundleManager.IsAssetBundleDownloaded(bundle))
            {
                float progress = AssetBundleManager.GetFullDownloadProgress(bundle);
                LoadingScreen.SetLoadingMessage("Preparing update (" + (int)(progress * 100) + "%)", progress);
                string error;
                bool retry;
                if (AssetBundleManager.GetError(bundle, out error, out retry))
                {
                    yield return ShowDownloadError(error);

                    if (retry)
                    {
                        AssetBundleDatabase.Instance.LoadAsset(bundle, resource, AssetBundleDatabase.Type.ScriptableObject);
                    }
                    else
                    {
                        Reboot();
                        yield break;
                    }
                }
            }

            yield return 0;
        }

        // Holds pairs of bundle name then scene name, for the current tier and the one below it.
        // The loop further down consumes two entries at a time.
        List<string> mapBundles = new List<string>();
        bundle = TierDatabase.Main.GetTierData(tier).MissionData.Bundle;
        if (string.IsNullOrEmpty(bundle) == false
            && AssetBundleManager.IsAssetBundleDownloaded(bundle) == false)
        {
            mapBundles.Add(bundle);
            mapBundles.Add(TierDatabase.Main.GetTierData(tier).MissionData.Scene);
        }
        bundle = TierDatabase.Main.GetTierData(tier-1).MissionData.Bundle;
        if (string.IsNullOrEmpty(bundle) == false
            && AssetBundleManager.IsAssetBundleDownloaded(bundle) == false)
        {
            mapBundles.Add(bundle);
            mapBundles.Add(TierDatabase.Main.GetTierData(tier-1).MissionData.Scene);
        }

        float currentWeight = 0;
        float sceneWeight = 3;
        float bundleWeight = 1;
        // Progress is weighted at 1 per out-of-date bundle, 3 per map scene (halved because each
        // map takes two entries) and 2 for the gun if it gets added. For example, 4 out-of-date
        // bundles and both maps missing give 4*1 + 4*0.5*3 = 10.
        float maxWeight = AssetBundleManager.OutOfDateBundles.Count * bundleWeight + mapBundles.Count * 0.5f * sceneWeight;

        float gunWeight = 2;
        bundle = "database_guns";
        resource = "Assets/Resources/InitialPayload/Guns/Stats/_GunDatabase.asset";
        AssetBundleDatabase.Instance.LoadAsset(bundle, resource, AssetBundleDatabase.Type.ScriptableObject);
        // Same wait-and-retry loop as for the tier database, but without a progress message.
        while (!AssetBundleDatabase.Instance.IsLoaded(bundle, resource))
        {
            StuckTask.ReportKeyed(this, "FlowManager: Waiting for downloading initial bundles (" + bundle + ").", 50, 30);

            if (!AssetBundleManager.IsAssetBundleDownloaded(bundle))
            {
                string error;
                bool retry;
                if (AssetBundleManager.GetError(bundle, out error, out retry))
                {
                    yield return ShowDownloadError(error);

                    if (retry)
                    {
                        AssetBundleDatabase.Instance.LoadAsset(bundle, resource, AssetBundleDatabase.Type.ScriptableObject);
                    }
                    else
                    {
                        Reboot();
                        yield break;
                    }
                }
            }

            yield return 0;
        }

        string gunName = RemoteApi.cache.equippedGuns.EquippedSniperRifleName;
        if (!string.IsNullOrEmpty(gunName))
        {
            WeaponDatabase wd = WeaponDatabase.Database();
            wd.Init();
            Gun g = wd[gunName];

            // The gun weight counts only when its bundle is missing. For example, with maxWeight
            // 12, currentWeight 0 and progress 0.5, pct is 0.5*2/12 ≈ 0.083, shown as 8%.
            if (!AssetBundleManager.IsAssetBundleDownloaded(g.Bundle))
            {
                maxWeight += gunWeight;
                g.LoadCustomizationData();
                while (!AssetBundleDatabase.Instance.IsLoaded(g.Bundle, g.BundleDatabaseKey))
                {
                    yield return 0;
                    StuckTask.ReportKeyed(this, "FlowManager: Waiting for downloading initial bundles (" + g.Bundle + ").", 50, 30);

                    var progress = AssetBundleManager.GetFullDownloadProgress(g.Bundle);
                    var pct = currentWeight/maxWeight+(progress*gunWeight/maxWeight);
                    LoadingScreen.SetLoadingMessage("Updating resources ("+(int)(pct*100)+"%)", pct);

                    string error;
                    bool retry;
                    if (AssetBundleManager.GetError(g.Bundle, out error, out retry))
                    {
                        yield return ShowDownloadError(error);

                        if (retry)
                        {
                            g.LoadCustomizationData();
                        }
                        else
                        {
                            Reboot();
                            yield break;
                        }
                    }
                }

                currentWeight += gunWeight;
            }
        }

        // What remains is 3 per pending map plus 1 per out-of-date bundle. When that is zero, both
        // loops below are skipped.
        if (maxWeight-currentWeight>0)
        {
            while (mapBundles.Count>0)
            {
                bundle = mapBundles[0];
                // Loads the map scene from its bundle, then waits until the bundle is in memory
                // rather than on IsLoaded.
                AssetBundleDatabase.Instance.LoadAsset(bundle, mapBundles[1], AssetBundleDatabase.Type.Scene, false, true);
                while (!AssetBundleManager.IsAssetBundleLoadedInMemory(bundle))
                {
                    StuckTask.ReportKeyed(this, "FlowManager: Waiting for downloading initial bundles (" + bundle + ").", 50, 30);

                    var progress = AssetBundleManager.GetFullDownloadProgress(bundle);
                    var pct = currentWeight/maxWeight+(progress*sceneWeight/maxWeight);
                    LoadingScreen.SetLoadingMessage("Updating resources ("+(int)(pct*100)+"%)", pct);

                    string error;
                    bool retry;
                    if (AssetBundleManager.GetError(bundle, out error, out retry))
                    {
                        yield return ShowDownloadError(error);

                        if (retry)
                        {
                            AssetBundleDatabase.Instance.LoadAsset(bundle, mapBundles[1], AssetBundleDatabase.Type.Scene, false, true);
                        }
                        else
                        {
                            Reboot();
                            yield break;
                        }
                    }

                    yield return 0;
                }

                // Drops the bundle name and its scene name together, which keeps the pairs
                // aligned.
                mapBundles.RemoveAt(0);
                mapBundles.RemoveAt(0);
                currentWeight += sceneWeight;
            }

            // The count is read once, before the loop starts.
            int outOfDateBundleCount = AssetBundleManager.OutOfDateBundles.Count;
            for ( int i = 0; i < outOfDateBundleCount; ++i )
            {
                bundle = AssetBundleManager.OutOfDateBundles[i];

                AssetBundleDatabase.Instance.LoadAsset(bundle, string.Empty, AssetBundleDatabase.Type.ScriptableObject);
                while ( !AssetBundleManager.IsAssetBundleLoadedInMemory( bundle ) )
                {
                    StuckTask.ReportKeyed( this, "FlowManager: Waiting for downloading initial bundles (" + bundle + ").",50, 30 );

                    var progress = AssetBundleManager.GetFullDownloadProgress(bundle);                    
                    var pct = currentWeight/maxWeight+(progress*bundleWeight/maxWeight);
                    LoadingScreen.SetLoadingMessage("Updating resources ("+(int)(pct*100)+"%)", pct);

                    string error;
                    bool retry;
                    if (AssetBundleManager.GetError(bundle, out error, out retry))
                    {
                        yield return ShowDownloadError(error);

                        if (retry)
                        {
                            AssetBundleDatabase.Instance.LoadAsset(bundle, string.Empty, AssetBundleDatabase.Type.ScriptableObject);
                        }
                        else
                        {
                            Reboot();
                            yield break;
                        }
                    }

                    yield return 0;
                }

                currentWeight += bundleWeight;

                // Loaded bundles are cleared after each one has been counted, before the next is
                // requested.
                AssetBundleManager.UnloadAllBundlesInternal();
                AssetBundleDatabase.Instance.UnloadAllBundles( false );
            }
        }
    }

    /// <summary>
    /// Sets m_GeoFenced only when the request succeeds with status 200 and a particular response
    /// header equals "NOK", ignoring case. A network error, any other status or a missing header
    /// leaves it false, and boot continues.
    /// </summary>
    public IEnumerator CheckGeoFence()
    {
        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get("http://gamecfg.example/profile/?productid=702&portal=All"))
        {
            yield return request.Send();

            if (!request.isError &&
                request.responseCode == 200 )
            {
                string fenceVal = request.GetResponseHeader("Valdemex-CA");
                if (fenceVal != null && string.Compare(fenceVal, "NOK", System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    m_GeoFenced = true;
                }
            }
        }
    }

    IEnumerator Start()
    {
        Rebooting = false;
        // Keeps the screen awake during boot.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        LoadingScreen.SetLoadingMessage( "Booting...", -1 );
        TriggerEventOnce(FlowEvent.OnBoot);

        // clean bundle cache
        if (CleanCacheAtBoot)
        {
            LoadingScreen.SetLoadingMessage( "Cleaning cache...", -1 );
            Caching.CleanCache();
        }

        //Explicitly wait for any boot-time localization to be loaded.
        while ( !LocalizationLoader.IsAnyLocalizationLoaded() )
        {
            StuckTask.ReportKeyed( this, "FlowManager: Waiting for boot-time localization.", 50, 30 );
            yield return null;
        }

        //Check internet availability BEFORE trying to load anything else, basically wait until we have some
        //kind of Internet connection later than Wi-Fi Only.
        var reachabilityChecker = new NetworkReachabilityChecker(m_coroutineStarter);
        // Repeats the user prompt until reachability is acceptable, with a short real-time wait
        // between failed checks.
        while ( !reachabilityChecker.HasAcceptableReachability() )
        {
            yield return reachabilityChecker.PromptUserToFixReachability();
            //Just hang here until we have a valid reachability, don't completely freeze the Editor.
            if ( !reachabilityChecker.HasAcceptableReachability() )
            {
                yield return new WaitForSecondsRealtime( 0.5f );
            }
        }

        StuckTask.AnnounceKeyed( this, "FlowManager: Init HfxOnlineManager", 30 );
        LoadingScreen.SetLoadingMessage( "Connecting...", -1 );

		// The geo-fence check runs only from the Boot scene. If the device is fenced,
		// ShowRegionInvalidityError never completes, so boot stops here.
		if(FromBoot)
		{
			yield return StartCoroutine(CheckGeoFence());
			if (m_GeoFenced)
			{
                yield return ShowRegionInvalidityError();
			}
		}


        // The state is set before Init so that a failure reported through the fail callback is not
        // overwritten afterwards.
        m_GameServicestate = EGameServiceState.Started;
        var onlineManager = HfxOnlineManager.Create();
        onlineManager.Init( callback:null, failcallback:OnFailGameService);
        
        // FailCheckGameService runs every frame while waiting, and after a random delay it
        // re-initializes the online manager if the last attempt failed.
        yield return WaitForFlowEvent
        ( 
            FlowEvent.OnGameEnvironmentInitialized, 
            FailCheckGameService
        );

        // get the service url
        IGameEnvironmentService gameEnvironmentService = onlineManager.controller.GetServiceInterface<IGameEnvironmentService>();
        string gameServerUrl = null;
        // Without a game environment the URL stays null, which leads to the fatal error below.
        if (gameEnvironmentService.HaveGameEnvironment())
        {
            var fetcher = new GameServerUrlFetcher(this, gameEnvironmentService);
            while (!fetcher.isReady)
            {
                StuckTask.ReportKeyed( this, "FlowManager: Waiting for game server URL.", 50, 30 );
                yield return null;
            }
            gameServerUrl = fetcher.gameServerUrl;
        }
        if (gameServerUrl == null)
        {
            // ShowFatalError never finishes, so nothing after this runs when the server URL is
            // missing.
            yield return ShowFatalError(LocalizationSelector.stringTable[1265]);
        }
        StuckTask.Announce("Server URL: " + gameServerUrl);

        // check service status
        string serverStatusMessage;
        var serverStatus = gameEnvironmentService.GetServerStatus(out serverStatusMessage);
        if (serverStatus == ServerStatus.Down)
        {
            yield return ShowFatalError(serverStatusMessage);
        }
        // A required client update blocks boot for good: the popup is shown again each time it
        // closes, and its button opens the store page.
        if (serverStatus == ServerStatus.ClientUpdate)
        {
            while ( true )
            {
                ShadowNetPopups.Instance.ShowContinuablePopup( serverStatusMessage, GameClient.UI.ErrorPopup.ContinuablePopup.EButtonConfiguration.ContinueButton,
                    () => { Application.OpenURL("https://play.google.com/store/apps/details?id=com.valdemex.snipe"); } );

                while ( ShadowNetPopups.Instance.IsShowingPopup )
                {
                    yield return null;
                }
            }
        }

        // get some metadata for client
        AssetBundleURLFetcher.FetchURL(m_coroutineStarter, gameEnvironmentService);

        // Waits for the fetch to be announced. Whether a URL was actually found is checked
        // separately through haveUrl.
        yield return WaitForFlowEvent( FlowEvent.OnAssetBundleUrlFetched );

        if (!AssetBundleURLFetcher.haveUrl)
        {
            yield return ShowFatalError(LocalizationSelector.stringTable[1266]);
        }
        
        StuckTask.Announce(string.Format("Asset Bundle URL: {0}.", 
            AssetBundleManager.AssetBundleURL ?? "<null>"));

        NotificationManager.Init();

        var skipManifest = false;
        // Retries until the bundle manager reports it is initialized. After each failure it
        // destroys the AssetBundleManager child of SingletonHost before the next attempt.
        while (!skipManifest && !AssetBundleManager.IsInitialized())
        {
            StuckTask.AnnounceKeyed( this, "FlowManager: InitializeAssetBundleManager", 30 );
            yield return InitializeAssetBundleManager();

            if (!AssetBundleManager.IsInitialized())
            {
                LoadingScreen.SetLoadingMessage("Update failed, attempting to reconnect...", -1 );
                Destroy( SingletonHost.Instance.transform.FindChild("AssetBundleManager").gameObject );
                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return new WaitForSeconds(0.1f);

        LoadingScreen.SetLoadingMessage( "Initializing...", -1 );
        // The server data handlers are registered before login starts.
        EconomyDatabaseServerData.RegisterDataOrIntializeFromSource();
        PlayerServerData.RegisterDataOrIntializeFromSource();
        CardServerDataList.RegisterDataOrIntializeFromSource();
        MissionServerDataList.RegisterDataOrIntializeFromSource();
        GunServerDataList.RegisterDataOrIntializeFromSource();
        CrateServerDataList.RegisterDataOrIntializeFromSource();
        TierDatabaseServerDataList.RegisterDataOrIntializeFromSource();
        PhotonServerData.RegisterInitHandler();
        
        StuckTask.AnnounceKeyed( this, "FlowManager: init LoginManager", 30 );
        LoginManager loginMgr = SingletonHost.Instance.SubsumeOrAdd<LoginManager>(null);
        loginMgr.Init(gameServerUrl);
        while(!loginMgr.IsDone)
        {
            StuckTask.ReportKeyed( this, "FlowManager: Waiting for LoginManager.Init", 500, 30 );
            yield return null;
        }
        StuckTask.AnnounceKeyed( this, "FlowManager: login complete", 30 );

        // Subscribers waiting for login are released only after LoginManager reports that it is
        // done.
        TriggerEventOnce(FlowEvent.OnShadowNetLoginComplete);

        if (!skipManifest)
        {
            yield return StartCoroutine(UpdateInitialPayloadBundles());
        }

        StuckTask.AnnounceKeyed( this, "FlowMananger: Waiting for downloading pvp maps.", 30 );
        TriggerEventOnce(FlowEvent.OnLoadInitialBundles);
        // Completion is tracked per flow event: the database reports when everything requested for
        // OnLoadInitialBundles has loaded.
        while (!AssetBundleDatabase.Instance.IsLoaded(FlowEvent.OnLoadInitialBundles))
        {
            StuckTask.ReportKeyed( this, "FlowMananger: Waiting for initial bundles.", 50, 30 );
            yield return null;
        }
        TriggerEventOnce(FlowEvent.OnDoneLoadingInitialBundles);

        StuckTask.AnnounceKeyed( this, "FlowManager: Init WeaponDatabase", 30 );
        WeaponDatabase wd = WeaponDatabase.Database();
        wd.Init(); //Must be done before SaveData
        TriggerEventOnce(FlowEvent.OnWeaponDatabaseInitialized);

        StuckTask.AnnounceKeyed( this, "FlowManager: Init SaveData", 30 );
        SaveData.Create();

		// Waits without a fail check, so a stall here only produces stuck-task reports.
		yield return WaitForFlowEvent( FlowEvent.OnSaveDataInitialized );
        StuckTask.AnnounceKeyed( this, "FlowManager: Init AnalyticsManager", 30 );

        // This has to be called here, after the user ID has been established but before analytics events are
        // raised.  Can't hook OnShadowNetLoginComplete
        AnalyticsManager.Init(LoginManager.Instance.userId, SaveData.Instance);
        AnalyticsManager.eventProcessor.StartSession();

        TriggerEventOnce(FlowEvent.OnPostBoot);

        // The flag is set only after the install bundles have loaded, so a boot interrupted before
        // then raises OnInstall again next time.
        if (FromBoot && !SaveData.Instance.OnInstallEventCalled)
        {
            TriggerEventOnce(FlowEvent.OnInstall);

            while (!AssetBundleDatabase.Instance.IsLoaded(FlowEvent.OnInstall))
            {
                StuckTask.ReportKeyed(this, "FlowManager: Waiting for installation bundles.", 50, 30);
                yield return null;
            }

            SaveData.Instance.OnInstallEventCalled = true;
        }

        // Hides the loading screen while the privacy popup is up and waits until the popup
        // deactivates itself.
        if (FromBoot && !SaveData.Instance.PrivacyPolicy)
        {
            LoadingScreen loadingScreen = GameObject.FindObjectOfType<LoadingScreen>();
            loadingScreen.gameObject.SetActive(false);
            PrivacyPolicyPopup.Instance.gameObject.SetActive(true);
            PrivacyPolicyPopup.Instance.LocalizeText();
            
            while (PrivacyPolicyPopup.Instance.gameObject.activeInHierarchy)
            {
                yield return null;
            }
            loadingScreen.gameObject.SetActive(true);
        }

        // Unless Offline is set, boot does not continue until the online manager has finished
        // initializing.
        if (!Offline)
        {
            while (!HfxOnlineManager.IsInitialized)
            {
                StuckTask.ReportKeyed( this, "FlowManager: Waiting for online controller init.", 50, 30 );
                yield return null;
            }
        }
		
		// Pending in-app purchases are settled before the front end is loaded.
		yield return StartCoroutine( FinishPendingTransactions() );

        if (FrontEnd)
        {
            LoadingScreen.SetLoadingMessage( string.Empty, -1 );
            LoadingScreen.LoadFrontEnd();
            yield break;
        }
    }

    /// <summary>
    /// Never finishes: the popup is shown again each time it closes, so boot stays blocked for
    /// good.
    /// </summary>
    private IEnumerator ShowRegionInvalidityError()
    {
        var awfulPopup = ShadowNetPopups.Instance; // “Awful”, as in “awfully bad”, NOT as in “awfully good”.
        while (true)
        {
            awfulPopup.ShowFatalError( LocalizationSelector.stringTable[1766] );
            
            while( awfulPopup.IsShowingPopup )
            {
                yield return null;
            }

            //Just hang here forever. The intended behavior is that this prevents any subsequent communication from taking place.
            //The user is supposed to kill the app, no matter what, because we won't give them anything else to press.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    private void ExitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Lets code without its own MonoBehaviour run a coroutine on this object.
    /// </summary>
    public void ExecuteCoroutine( IEnumerator routine )
    {
        StartCoroutine( routine );
    }

    void OnFailGameService()
    {
        m_GameServicestate = EGameServiceState.Failed;
    }

    /// <summary>
    /// Does nothing unless the last init attempt failed. In that case it marks the state Started
    /// first, so the next frame does not schedule a second retry while this delay runs.
    /// </summary>
    IEnumerator FailCheckGameService( FlowEvent flowEvent )
    {
        if (m_GameServicestate == EGameServiceState.Failed)
        {
            m_GameServicestate = EGameServiceState.Started;

            //Delay a bit before retrying.
            var delay = Random.Range(k_MinRetryDelay, k_MaxRetryDelay);
            yield return new WaitForSeconds(delay);

            string msg = "Waiting for " + flowEvent.ToString();
            StuckTask.ReportKeyed( this, msg + " retry " + m_Retry, 50, 30 );
            m_Retry ++;
            HfxOnlineManager.Instance.Init( callback:null, failcallback:OnFailGameService );
        }
    }

    /// <summary>
    /// Polls once per frame until TriggerEventOnce has recorded the event. With a failCheck, it
    /// awaits that routine each frame instead of reporting a stall.
    /// </summary>
    IEnumerator WaitForFlowEvent( FlowEvent flowEvent, System.Func<FlowEvent,IEnumerator> failCheck=null )
    {
        string msg = "Waiting for " + flowEvent.ToString();
        while( !HasEventBeenTriggered(flowEvent) )
        {
            if (failCheck != null)
            {
                yield return failCheck( flowEvent );
            }
            else
            {
                StuckTask.ReportKeyed( this, msg, 50, 30 );
            }
            yield return null;
        }
    }

    /// <summary>
    /// By default this is code 6002 with a Retry button. A message containing "404 Not Found"
    /// becomes 6001 with a Reboot button. Submission builds show localized text, and other builds
    /// show the raw message. Whether to retry or reboot is decided by the caller, not by this
    /// popup.
    /// </summary>
    static public IEnumerator ShowDownloadError(string message)
    {
        var popup = ShadowNetPopups.Instance;
        int code = 6002;
        string error = TextLocalizationHelper.ExpandLocPlaceholders("$[1548: no connection]");
        string button = "Retry";

        if( message.Contains("404 Not Found") )
        {
            code = 6001;
            error = TextLocalizationHelper.ExpandLocPlaceholders("$[1539: missing bundle]");
            button = "Reboot";
        }

        popup.ShowShadowNetError( code, (BuildInfo.Instance.buildConfig != "Submission") ? message : error, button );
        while( popup.IsShowingPopup )
        {
            yield return null;
        }
    }

    private IEnumerator ShowFatalError( string message )
    {
        ShadowNetPopups awfulPopup = ShadowNetPopups.Instance; // “Awful”, as in “awfully bad”, NOT as in “awfully good”.
        while ( true )
        {
            awfulPopup.ShowFatalError( message ?? "Fatal error" );

            while ( awfulPopup.IsShowingPopup )
            {
                yield return null;
            }

            //Just hang here forever. The intended behavior is that this prevents any subsequent communication from taking place.
            //The user is supposed to kill the app, no matter what, because we won't give them anything else to press.
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    /// <summary>
    /// Sets the flag, turns off the blocking spinner and creates a new object carrying
    /// RebootGameObject.
    /// </summary>
    static public void Reboot()
    {
        Rebooting = true;
        BlockingAsyncTaskPopup.Instance.EnableSpinner = false;
        var go = new GameObject();
        go.AddComponent<RebootGameObject>();
    }

    /// <summary>
    /// Created on first need and then reused across calls.
    /// </summary>
    static internal KludgeResponder kludgeResponder;

    /// <summary>
    /// Handles each incomplete purchase in turn. It waits out pending server cancellations, skips
    /// any purchase that finished with an error, and for the rest builds a PrimaryTrade carrying
    /// the product id and waits for StoreDataContext to complete it. Nothing happens if the service
    /// returns null or an empty list.
    /// </summary>
    private IEnumerator FinishPendingTransactions()
    {
		IOnlineController onlineController = HfxOnlineManager.Instance.controller;
		IInAppPurchaseService iapService = onlineController.GetServiceInterface<IInAppPurchaseService>();
		List<IPurchaseOperation> incompletePurchaseOperations = iapService.GetIncompleteTransactions();
		if ((incompletePurchaseOperations != null) && (incompletePurchaseOperations.Count > 0))
		{
            if (kludgeResponder == null)
            {
                kludgeResponder = new KludgeResponder();
            }

            StuckTask.ReportKeyed( this, "FlowManager: trying to complete in-app purchases.",50,30 );
            StoreDataContext dc = new StoreDataContext(onlineController.GetStoreData(), onlineController.GetNow(), kludgeResponder);

            foreach (IPurchaseOperation op in incompletePurchaseOperations)
			{
                while (op.operationState == EOperationState.awaitingServerCancellation)
                {
                    StuckTask.ReportKeyed(this, "FlowManager: waiting for server cancellation of purchase.", 50, 30);
                    yield return null;
                }

                if ((op.operationState == EOperationState.finished) && (op.errorMessage != null))
                {
                    continue;
                }
                PrimaryTrade underConstructionTrade = new PrimaryTrade();
				underConstructionTrade.id = 666;
				underConstructionTrade.productId = op.productId;
				yield return StartCoroutine(dc.WaitForPurchase(op, underConstructionTrade, success => OnTransactionCompleted(success, op)));
			}
		}

    }

    private void OnTransactionCompleted(bool wasSuccess, IPurchaseOperation op)
    {
    }
}
