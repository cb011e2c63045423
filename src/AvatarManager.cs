/*
 * Builds and shows the front-end 3D avatar. It loads the avatar database from an asset bundle,
 * spawns a male or female skeleton, loads each body-part livery from bundles, skins those meshes
 * onto the skeleton, attaches the equipped sniper rifle and photographs the result with a snapshot
 * camera. Rebuilds run through m_requests while locked is set: LateUpdate advances them one step
 * per frame, then skins every part at once and queues a closing transition. Visibility follows the
 * UI triggers under "Canvases". The shared frame counter m_fCount paces visibility, snapshot and
 * first-snapshot checks, so a reset of it in one method delays the others.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using SniperRemote.Dtos;
using SniperRemote.Client;


public class AvatarManager : MonoBehaviour, ISingleton
{
    private const string k_WeaponUpColor = "_RimUpColor";
    private const string k_WeaponDownColor = "_RimDownColor";


    /// <summary>
    /// Asset path of the avatar database inside the "avatardatabase" bundle; LoadAvatarDatabase
    /// both loads and fetches it under this key.
    /// </summary>
    public const string DatabasePath = "Assets/Resources/InitialPayload/AvatarDatabase.asset";

    /// <summary>
    /// Set by ActivateAvatar and cleared by Destroy, so it is null before activation and after this
    /// component is destroyed.
    /// </summary>
    public static AvatarManager Instance;
    public Camera avatarCam;
    public float reflectionProbeIntensity = 1.0f;
    public float blurAmount = 1.5f;
    /// <summary>
    /// Applied to avatarCam by SetCamera each time the camera is reset.
    /// </summary>
    public float cameraFOV;
    public float minClip = 0.3f;
    public float maxClip = 10.0f;


    [Range(1, 4)]
    public int quality = 2;
    [Range(0f, 0.007f)]
    public float blurRadius = 0.007f;
    [Range(0f, 10f)]
    public float multiplier = 1.5f;
    [Range(0f, 1f)]
    public float minRange = 0.5f;
    [Range(0f, 1f)]
    public float maxRange = 1f;
    [Range(0f, 2f)]
    public float lightValue = 1.8f;

    /// <summary>
    /// EvaluateQuality overwrites this with the light root for the current device quality;
    /// Initialize activates whichever root it holds.
    /// </summary>
    public GameObject avatarLightsRoot;
    public GameObject UltraQualityLights;
    public GameObject HighQualityLights;
    public GameObject MediumQualityLights;
    public GameObject LowQualityLights;
    public ReflectionProbe frontendReflectionProbe;
    public WeaponPostEffect avatarCamPostEffects;
    public AvatarDatabase ad;
    public AvatarInfo[] avatars;
    /// <summary>
    /// The player's appearance. The Swap methods edit it in place and then rebuild the avatar;
    /// SaveAvatarData sends it to the server.
    /// </summary>
    public AvatarSaveData m_avatarData;
    public AvatarSaveData m_opponentData;
    private AvatarHelper m_playerAvatarHelper;
    private AvatarHelper m_opponentAvatarHelper;

    

    public GameObject maleAvatarPrefab;
    public GameObject femaleAvatarPrefab;
    /// <summary>
    /// Root of the spawned player skeleton; SpawnSkeleton destroys and replaces it through a ref
    /// parameter on every respawn.
    /// </summary>
    private GameObject m_CurrentSkeleton;
    private GameObject m_OpponentSkeleton;
    public Transform playerSpawnPoint;
    public Transform opponentSpawnPoint;

    /// <summary>
    /// Set while a rebuild is in progress. SpawnAvatar and SpawnAvatarFromData set it, the Swap
    /// methods and RequestVisibilityEvaluation do nothing while it is set, and LateUpdate clears it
    /// once m_requests is empty.
    /// </summary>
    public bool locked;

    /// <summary>
    /// Every helper that SpawnSkeleton accepted; Terminate destroys their game objects and clears
    /// the list.
    /// </summary>
    private List<AvatarHelper> avatarHelpers = new List<AvatarHelper>();

    /// <summary>
    /// One entry per livery loaded by LoadBodyPart, used to unload those bundles later;
    /// FlushAllAvatarBundles empties it before each respawn.
    /// </summary>
    private List<AvatarBundleInfo> m_bundleInfos = new List<AvatarBundleInfo>();

    /// <summary>
    /// Suffix that LoadBodyPart appends to bundle names; EvaluateQuality picks it from device
    /// quality and clears it unless m_useVariation is set.
    /// </summary>
    private string m_bundleLOD = ".lod_0";
    /// <summary>
    /// Shared frame counter. EvaluateVisibility counts frames with no active trigger, and the
    /// snapshot checks wait until it exceeds 1. SpawnSkeleton, ShowAvatar and
    /// PlaceAvatarForSnapShot reset it to 0.
    /// </summary>
    private int m_fCount;
    /// <summary>
    /// Bundle count above which EvaluateBundlesFlushing unloads bundles whose part is no longer
    /// displayed.
    /// </summary>
    private const int k_maxBundles = 12;

    private bool m_forceFindShader = false;

    /// <summary>
    /// Pending rebuild steps in order: transition, gun and body-part requests. LateUpdate starts at
    /// most one new request per frame and removes them all once every one has loaded.
    /// </summary>
    private List<AvatarPartRequest> m_requests = new List<AvatarPartRequest>();

    private AvatarTransitionManager transition;
    /// <summary>
    /// Marks that the appearance differs from the last snapshot. EvaluateSnapshot re-photographs
    /// only while it is set, and a completed body snapshot clears it.
    /// </summary>
    private bool m_avatarChanged = false;
    private bool m_isShowingOpponent = false;
    private bool databaseLoaded = false;
    private bool m_useVariation = false;
    public AvatarTransitionManager avatarTransition;
    public AvatarTransitionManager opponentTransition;
    private SnapshotCam m_snapCam;
    public Transform bustCamPose;
    public Transform bodyCamPose;
    /// <summary>
    /// Layer that the avatar, gun and transition move onto when shown or photographed; layer 0 is
    /// used while hiding or rebuilding.
    /// </summary>
    private int m_AvatarLayer = 24;
    /// <summary>
    /// Requests a bust-then-body snapshot pair; TakeAvatarSnapShot clears it after the body shot.
    /// </summary>
    private bool m_needNewSnapShot = false;
    private string m_equippedGunName;
    /// <summary>
    /// False while the bust shot is pending, true while the body shot is pending.
    /// </summary>
    private bool m_BodySnapshot = false;
    /// <summary>
    /// While set, LateUpdate runs only EvaluateFirstSnapShot and skips visibility and request
    /// handling.
    /// </summary>
    private bool m_DoFirstSnapShot = false;
    private bool m_FirstSnapShotDone = false;
    private Gun m_currentGun = null;
    /// <summary>
    /// Lets LateUpdate take the snapshot even while the main or creation menu is active.
    /// </summary>
    private bool m_ForceSnapshot = false;


    /// <summary>
    /// Collected by ActivateAvatar from the "Canvases" object, inactive ones included; the avatar
    /// is shown while any of them is active in the hierarchy.
    /// </summary>
    private AvatarManagerTrigger[] m_triggers;
    public bool evaluateVisibility;

    private AvatarManagerTrigger m_MainMenu;
    private AvatarManagerTrigger m_CreationMenu;
    /// <summary>
    /// Latched by HasGunData: once the equipped sniper has a weapon prefab it stays true, and
    /// LateUpdate does nothing until it is.
    /// </summary>
    private bool m_HasGunData;
    public bool avatarIsVisible = false;

    private AvatarRotater m_mover;
    public Transform frontEndCamPos;
    public Transform vsLeftCamPos;
    public Transform vsRightCamPos;
    private bool m_AvatarDebug = false;

    public void RequestVisibilityEvaluation(string triggerName)
    {
        // The request is recorded only when no rebuild is in progress. LateUpdate then runs
        // EvaluateVisibility(true), which clears the flag once it shows or hides the avatar.
        if (!evaluateVisibility && !locked)
        {
            evaluateVisibility = true;
        }
    }

    public bool IsFemale
    {
        get
        {
            // False when no save data has been loaded yet.
            return m_avatarData != null && m_avatarData.isFemale;
        }
    }

    /// <summary>
    /// Waits one frame per poll, first for SaveData, then for the database bundle asset, then for
    /// gun data. Only then does it call Initialize, so no avatar is spawned before a sniper with a
    /// weapon prefab is equipped.
    /// </summary>
    public IEnumerator LoadAvatarDatabase()
    {
        string bundleName = "avatardatabase";
        while (SaveData.Instance == null)
        {
            yield return 0;
        }
        // Skips the load when the asset is already in memory.
        if (!AssetBundleDatabase.Instance.IsLoaded(bundleName, DatabasePath))
        {
            AssetBundleDatabase.Instance.LoadAsset(bundleName, DatabasePath, AssetBundleDatabase.Type.ScriptableObject, false);

            while (!AssetBundleDatabase.Instance.IsLoaded(bundleName, DatabasePath))
            {
                yield return 0;
            }
        }

        while (!HasGunData())
        {
            yield return 0;
        }

        AvatarDatabase ad = (AvatarDatabase)AssetBundleDatabase.Instance.Get(bundleName, DatabasePath);
        // Set before Initialize because ShowAvatar, SpawnAvatar and LateUpdate all check it.
        databaseLoaded = true;
        Initialize(ad);
    }

    void Start()
    {
        // ActivateAvatar must run first, because it fills m_snapCam, which the check below reads.
        ActivateAvatar(false);

        // Without a stored snapshot the avatar counts as changed, so the next HideAvatar can queue
        // a new snapshot.
        if (m_snapCam && !m_snapCam.SnapshotExist())
        {
            m_avatarChanged = true;
        }
        GetAvatarMover();
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Looks up the child AvatarRotater once; SetCamera and SetCameraSpecific reset the camera's
    /// local pose only when it was found.
    /// </summary>
    private void GetAvatarMover()
    {
        if (m_mover == null)
        {
            m_mover = GetComponentInChildren<AvatarRotater>();
        }
    }

    public void ActivateAvatar(bool opponent)
    {
        // Each call re-scans the triggers, re-registers the singleton and restarts the database
        // load, so databaseLoaded stays false until that coroutine reaches Initialize.
        GameObject avCan = GameObject.Find("Canvases");
        if (avCan)
        {
            m_triggers = avCan.GetComponentsInChildren<AvatarManagerTrigger>(true);

            for (int n = 0; n < m_triggers.Length; n++)
            {
                // Names are compared in lower case, so "Main" and "MAIN" both match. Both objects
                // must exist, since EvaluateSnapshot and LateUpdate read their activeInHierarchy
                // directly.
                if (m_triggers[n].gameObject.name.ToLower() == "main")
                {
                    m_MainMenu = m_triggers[n];
                }

                if (m_triggers[n].gameObject.name.ToLower() == "charactercreation")
                {
                    m_CreationMenu = m_triggers[n];
                }
            }
        }



        m_snapCam = GetComponentInChildren<SnapshotCam>();

        SingletonList.Add(this);

        SetCamera();

        // Drops any rebuild steps left from a previous activation.
        m_requests.Clear();

        databaseLoaded = false;

        EvaluateQuality();

        Instance = this;

        StartCoroutine(LoadAvatarDatabase());
    }



    /// <summary>
    /// Spawns the bare skeleton from the cached remote avatar and then evaluates visibility with
    /// transitions. If a trigger is active, that shows the avatar, and SpawnAvatar queues the full
    /// rebuild with parts and gun.
    /// </summary>
    public void Initialize(AvatarDatabase db)
    {
        HasGunData();
        PlaceCamera(AvatarCamPosition.FrontEnd);

        if (avatarCam)
        {
            // Kept disabled until EvaluateVisibility decides that the avatar should show.
            avatarCam.enabled = false;
        }

        ad = db;
        if (ad)
        {
            // GetAvatarSaveData returns a new object in every case, so this branch runs whenever a
            // database was passed.
            AvatarSaveData data = GetAvatarSaveData();
            if (data != null)
            {
                m_avatarData = data;
                SetCamera();
                SetPostEffectSettings();
                if (avatarLightsRoot)
                {
                    avatarLightsRoot.SetActive(true);
                }
                m_playerAvatarHelper = SpawnSkeleton(m_avatarData, playerSpawnPoint, ref m_CurrentSkeleton);
                // A prefab without an AvatarHelper yields null; visibility is then left
                // unevaluated and m_avatarChanged is unchanged.
                if (m_playerAvatarHelper == null)
                {
                    return;
                }
                EvaluateVisibility(true);
                m_avatarChanged = false;
            }
        }
        else
        {
            return;
        }
    }

    private void OnDestroy()
    {
        // Terminate runs first, so spawned skeletons and bundles are released before the singleton
        // entry is removed. The parameterless Destroy is this class's own method; calls with an
        // argument elsewhere resolve to Object.Destroy.
        Terminate();
        Destroy();
    }

    public static AvatarSaveData GetAvatarSaveData()
    {
        // Falls back to the default field values when the remote cache holds no avatar.
        AvatarSaveData data = new AvatarSaveData();
        AvatarDto dto = RemoteApi.cache.MyAvatar;
        if (dto != null)
        {
            data.FromDto(dto);
        }
        return data;
    }

    public void Terminate()
    {
        // Destroys every skeleton spawned since the last call, stops all coroutines including
        // unfinished part loads, unloads every tracked bundle and forces a garbage collection.
        for (int n = 0; n < avatarHelpers.Count; n++)
        {
            if (avatarHelpers[n])
            {
                Object.Destroy(avatarHelpers[n].gameObject);
            }
        }
        avatarHelpers.Clear();
        StopAllCoroutines();
        FlushAllAvatarBundles();
        System.GC.Collect();
    }

    public void Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }

    void EvaluateQuality()
    {
        // Each quality maps to a bundle suffix and a light root, for example Medium gives ".lod_1"
        // and MediumQualityLights. A quality matching none of the three leaves both as they were.
        if (DeviceQuality.High == DeviceLODManager.Quality)
        {
            m_bundleLOD = ".lod_0";
            avatarLightsRoot = HighQualityLights;
        }

        if (DeviceQuality.Medium == DeviceLODManager.Quality)
        {
            m_bundleLOD = ".lod_1";
            avatarLightsRoot = MediumQualityLights;
        }

        if (DeviceQuality.Low == DeviceLODManager.Quality)
        {
            m_bundleLOD = ".lod_2";
            avatarLightsRoot = LowQualityLights;
        }

        // With variation off the suffix is cleared, so LoadBodyPart uses the bundle names without
        // a suffix.
        if (!m_useVariation)
        {
            m_bundleLOD = string.Empty;
        }
    }

    public void RelocateAvatar(Transform trans, bool parent)
    {
        // Nothing happens when either the target or the skeleton is missing; with parent false the
        // skeleton only copies the world pose.
        if (trans && m_CurrentSkeleton)
        {
            m_CurrentSkeleton.transform.position = trans.position;
            m_CurrentSkeleton.transform.rotation = trans.rotation;
            if (parent)
            {
                m_CurrentSkeleton.transform.parent = trans;
            }
        }
    }

    void EvaluateVisibility(bool transition)
    {
        // Does nothing when no triggers were found. An active trigger shows the avatar at once,
        // but hiding needs two calls with no active trigger and no reset of m_fCount between them:
        // the first raises m_fCount from 0 to 1, and the second hides the avatar and resets the
        // counter.
        if (m_triggers != null && m_triggers.Length > 0)
        {
            bool visible = true;
            for (int n = 0; n < m_triggers.Length; n++)
            {
                // Destroyed triggers are skipped; the first active one ends the scan.
                if (m_triggers[n] && m_triggers[n].gameObject.activeInHierarchy)
                {
                    visible = false;
                    break;
                }
            }

            if (visible && m_fCount > 0)
            {
                SetAvatarVisibility(false, transition);
                evaluateVisibility = false;
                m_fCount = 0;
            }
            else if (visible)
            {
                m_fCount++;
            }
            else
            {
                SetAvatarVisibility(true, transition);
                // Re-applies the bloom, depth-of-field and probe settings each time the avatar is
                // shown.
                SetPostEffectSettings();
                evaluateVisibility = false;
                m_fCount = 0;
            }
        }
    }

    void SetAvatarVisibility(bool visibile, bool transition)
    {
        // With transition set, showing also queues a rebuild through SpawnAvatar and hiding goes
        // through HideAvatar. Without it, showing only enables the camera, and hiding only
        // disables it and moves the transition to m_AvatarLayer.
        if (visibile)
        {
            if (!avatarCam.enabled)
            {
                avatarCam.enabled = true;
            }
            if (transition)
            {
                ShowAvatar();
                SpawnAvatar();
            }
        }
        else
        {
            if (avatarCam.enabled)
            {
                avatarCam.enabled = false;
            }
            if (transition)
            {
                HideAvatar();
            }
            else
            {
                SetTransitionToLayer(m_AvatarLayer);
            }
        }
    }

    public void TakeFirstSnapshot()
    {
        // Queues TakeFirstSnapshotRoutine with FrontEndManager at generic priority.
        FrontEndManager.Instance.QueueUninterruptibleTask(TakeFirstSnapshotRoutine(), FrontEndManager.TaskPriority.Generic);
    }

    private bool HasGunData()
    {
        // The cached flag short-circuits the check. Otherwise it asks WeaponManager for the
        // equipped sniper and latches true once that gun has customization data with a weapon
        // prefab; it stays false while WeaponManager is missing.
        bool ret = m_HasGunData;
        if (!ret && WeaponManager.Instance != null)
        {
            Gun g = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
            if (g != null && g.WeaponCustomizationData && g.WeaponCustomizationData.WeaponPrefab)
            {
                m_HasGunData = true;
                ret = true;
            }
        }
        return ret;
    }

    public IEnumerator TakeFirstSnapshotRoutine()
    {
        // Setup runs at most once per pending snapshot, so a second caller skips it and only waits
        // on the same flag. locked is cleared so that EvaluateFirstSnapShot can proceed.
        if (!m_DoFirstSnapShot)
        {
            m_DoFirstSnapShot = true;
            m_needNewSnapShot = true;
            m_BodySnapshot = false;
            PlaceAvatarForSnapShot();
            locked = false;
        }


        // TakeAvatarSnapShot sets this after the body shot that follows the bust shot.
        while (!m_FirstSnapShotDone)
        {
            yield return 0;
        }
        m_FirstSnapShotDone = false;
        m_DoFirstSnapShot = false;
    
        // Once the snapshot exists, destroys the avatar and its bundles, then launches the
        // onboarding mission if onboarding is unfinished.
        Terminate();
        if (!FrontEndOnboarding.Instance.OnboardingComplete)
        {
            FrontEndOnboarding.Instance.LaunchMission();
        }
    }

    void EvaluateFirstSnapShot()
    {
        // Counts calls while no rebuild is in progress and photographs on the third: m_fCount goes
        // 0, 1, 2, and the call that finds it above 1 takes the shot and resets the counter.
        if (m_needNewSnapShot && !locked)
        {
            if (m_fCount > 1)
            {
                TakeAvatarSnapShot();
                m_fCount = 0;
            }
            else
            {
                m_fCount++;
            }
        }
    }

    void LateUpdate()
    {
        // Nothing below runs until the database is loaded and gun data is latched; before that,
        // only the first-snapshot case polls for gun data.
        if (databaseLoaded && m_HasGunData)
        {
            // The first snapshot takes over the frame; visibility and rebuild steps wait until it
            // finishes.
            if (m_DoFirstSnapShot)
            {
                EvaluateFirstSnapShot();
                return;
            }

            if (evaluateVisibility)
            {
                EvaluateVisibility(true);
            }

            // With the counter at zero, a check without transitions either starts the hide count
            // or shows the camera.
            if (m_fCount == 0)
            {
                EvaluateVisibility(false);
            }
            
            // A rebuild is in progress, so m_requests is walked in order.
            if (locked)
            {
                if (m_requests.Count > 0)
                {
                    bool processRequest = true;
                    // Each frame handles the first request not yet started and then returns, so
                    // one request starts per frame. Requests already started are checked for
                    // completion, and any unfinished one stops the walk.
                    for (int n = 0, m = m_requests.Count; n < m; n++)
                    {

                        if (!m_requests[n].initiated)
                        {
                            processRequest = false;
                            m_requests[n].initiated = true;

                            // Gun and body-part requests load in coroutines that set loaded.
                            // Transition requests start or finish the transition here and are
                            // judged by its state on later frames.
                            if (m_requests[n].isGun)
                            {
                                StartCoroutine(SpawnGun(m_requests[n]));
                            }
                            else if (m_requests[n].isTransition)
                            {
                                if (m_requests[n].activate)
                                {
                                    m_requests[n].transition.Activate();
                                }
                                else
                                {
                                    m_requests[n].transition.Finish();
                                }
                            }
                            else
                            {
                                StartCoroutine(LoadBodyPart(m_requests[n]));
                            }

                            return;
                        }
                        else
                        {
                            if (m_requests[n].isTransition)
                            {
                                if (m_requests[n].activate)
                                {
                                    // An opening transition that reaches Stay triggers
                                    // RequestAvatar, which appends the skeleton's gun and part
                                    // requests behind it. loaded is set first, so this happens
                                    // only once.
                                    if (m_requests[n].transition.state == AvatarTransitionState.Stay && !m_requests[n].loaded)
                                    {
                                        m_requests[n].loaded = true;
                                        RequestAvatar();
                                        processRequest = false;
                                        n = 0;
                                        return;
                                    }
                                }
                                else
                                {
                                    // A closing transition counts as loaded once its state returns
                                    // to None; until then the walk stops at the loaded check
                                    // below.
                                    if (m_requests[n].transition.state == AvatarTransitionState.None && !m_requests[n].loaded)
                                    {
                                        m_requests[n].loaded = true;
                                    }
                                    else
                                    {
                                        processRequest = false;
                                    }

                                }
                            }

                            if (m_requests[n].loaded == false)
                            {
                                processRequest = false;
                                return;
                            }

                        }
                    }

                    // Reached only when every request has started and loaded.
                    if (processRequest)
                    {
                        // More than one request means the parts and gun are ready: each body part
                        // is skinned in reverse order, the list is emptied and a closing
                        // transition is queued.
                        if (m_requests.Count > 1)
                        {
                            if (m_CurrentSkeleton != null)
                            {
                                RandomizeIdle(m_playerAvatarHelper.animator);
                                // Bind requests to skeleton
                                for (int n = m_requests.Count - 1; n >= 0; n--)
                                {
                                    if (!m_requests[n].isGun && !m_requests[n].isTransition)
                                    {
                                        SkinBodyPart(m_requests[n]);
                                    }
                                    m_requests.RemoveAt(n);
                                }
                                m_CurrentSkeleton.name = "Avatar_Skeleton";
                                SetGunToLayer(m_AvatarLayer);
                            }

                            EvaluateVisibility(false);
                            // Moves the finished avatar from layer 0, where SpawnAvatar put it,
                            // onto the avatar layer.
                            SetAvatarToLayer(m_AvatarLayer);

                            // A closing transition: activate is false, so it is finished on the
                            // next frame and counts as loaded once its state is None.
                            m_requests.Add(new AvatarPartRequest(true, false, avatarTransition));
                        }
                        else if (m_requests[0] != null && m_requests[0].isTransition && m_requests[0].activate == false)
                        {
                            // A lone, finished closing transition ends the rebuild; the empty list
                            // unlocks on the next frame.
                            m_requests.Clear();
                        }
                    }
                }
                else
                {
                    // An empty list means the rebuild is complete.
                    if (locked)
                    {
                        locked = false;
                    }
                }
            }
            else
            {
                // Not rebuilding: a pending snapshot waits for the counter to pass 1 and for both
                // menus to be inactive, unless it is forced. An active menu resets the counter, so
                // the wait starts over.
                if (m_needNewSnapShot)
                {
                    if (m_fCount > 1)
                    {
                        if ((!m_MainMenu.gameObject.activeInHierarchy &&
                            !m_CreationMenu.gameObject.activeInHierarchy) || m_ForceSnapshot)
                        {
                            TakeAvatarSnapShot();
                        }
                        else
                        {
                            m_fCount = 0;
                        }
                    }
                    else
                    {
                        m_fCount++;
                    }
                }
            }
            // Runs on every frame after the branches above, so visibility keeps following the
            // triggers.
            EvaluateVisibility(false);
        }
        else
        {
            // Keeps polling so that m_HasGunData latches and the first snapshot can begin.
            if (m_DoFirstSnapShot)
            {
                HasGunData();
            }
        }
    }

    private void ProcessTransition(AvatarPartRequest request)
    {
        // Starts the transition only for opening requests that have one.
        if (request.transition && request.activate)
        {
            request.transition.Activate();
        }
    }

    public void RandomizeIdle(Animator animator)
    {
        if (animator)
        {
            // Random start point in normalized clip time, between 0 and 0.5.
            float playAt = Random.Range(0f, .5f);

            int rand = Random.Range(0, 3);
            rand = 0;
            switch (rand)
            {
                case 0:
                    animator.Play("Idle_A", 0, playAt);
                    break;
                case 1:
                    animator.Play("Idle_B", 0, playAt);
                    break;
                case 2:
                    animator.Play("Idle_C", 0, playAt);
                    break;
            }
        }
    }

    public void ShowAvatar()
    {
        // Does nothing before the database loads. Resets m_fCount, so any pending hide count
        // starts over.
        if (databaseLoaded)
        {
            if (avatarCam)
            {
                avatarCam.enabled = true;
            }
            avatarIsVisible = true;
            SetCamera();
            SetPostEffectSettings();
            m_fCount = 0;
            bool save = m_avatarChanged;
            m_avatarChanged = true;
            m_avatarChanged = save;
        }
    }

    void EvaluateSnapshot()
    {
        // Queues a new bust-then-body snapshot only when the avatar changed, neither menu is
        // active and the skeleton still sits on the avatar layer. m_CurrentSkeleton must exist.
        if (databaseLoaded &&
            m_avatarChanged &&
            !m_MainMenu.gameObject.activeInHierarchy &&
            !m_CreationMenu.gameObject.activeInHierarchy)
        {
            if (m_CurrentSkeleton.gameObject.layer == m_AvatarLayer)
            {
                m_needNewSnapShot = true;
                m_BodySnapshot = false;
                PlaceAvatarForSnapShot();
            }
        }
    }

    public void HideAvatar()
    {
        // Order matters: EvaluateSnapshot reads the skeleton's layer, which the calls below reset
        // to 0.
        EvaluateSnapshot();
        avatarCam.enabled = false;
        avatarIsVisible = false;
        SetAvatarToLayer(0);
        SetGunToLayer(0);
        SetTransitionToLayer(0);
        if (avatarTransition != null)
        {
            // Stops any running transition as the avatar hides.
            avatarTransition.Cancel();
        }
    }

    public void PlaceCamera(AvatarCamPosition pos)
    {

        // FrontEnd and VSLeft shift the viewport 40% of the screen width to the left, and VSRight
        // shifts it 40% to the right. Each case also moves the camera's parent to the matching
        // pose.
        switch (pos)
        {
            case AvatarCamPosition.FrontEnd:
                SetCameraSpecific(frontEndCamPos, new Rect(-0.4f, 0, 1, 1));
                break;
            case AvatarCamPosition.VSLeft:
                SetCameraSpecific(vsLeftCamPos, new Rect(-0.4f, 0, 1, 1));
                break;
            case AvatarCamPosition.VSRight:
                SetCameraSpecific(vsRightCamPos, new Rect(0.4f, 0, 1, 1));
                break;
        }
    }

    void SetCameraSpecific(Transform target, Rect rect)
    {

        // The camera's local pose is reset only when the rotater exists. The parent move below
        // needs avatarCam and its parent to exist.
        if (avatarCam && m_mover)
        {
            avatarCam.transform.localPosition = Vector3.zero;
            avatarCam.transform.localRotation = Quaternion.identity;
            avatarCam.rect = rect;
        }

        if (target)
        {
            avatarCam.transform.parent.position = target.position;
            avatarCam.transform.parent.rotation = target.rotation;
        }
    }

    void SetCamera()
    {
        // Also activates the camera object and sets its field of view from cameraFOV, so avatarCam
        // must be assigned.
        GetAvatarMover();

        if (avatarCam && m_mover)
        {
            avatarCam.transform.localPosition = Vector3.zero;
            avatarCam.transform.localRotation = Quaternion.identity;
        }
        avatarCam.gameObject.SetActive(true);
        avatarCam.fieldOfView = cameraFOV;

    }

    void SetPostEffectSettings()
    {
        // Writes only when bloom or depth of field is on, or when the probe intensity differs from
        // reflectionProbeIntensity, so repeated calls change nothing once the settings match.
        if (this.avatarCamPostEffects != null &&
            this.frontendReflectionProbe != null)
        {
            if (avatarCamPostEffects.doBloom || avatarCamPostEffects.doDepthOfField ||
                frontendReflectionProbe.intensity != reflectionProbeIntensity)
            {
                avatarCamPostEffects.doBloom = false;
                avatarCamPostEffects.doDepthOfField = false;
                avatarCamPostEffects.SetProperties();
                frontendReflectionProbe.intensity = reflectionProbeIntensity;
            }
        }
    }

    private void RandomizeData(AvatarSaveData data)
    {
        // Either gender is equally likely. Random.Range with int bounds excludes the maximum, so
        // the ethnicity value is 1, 2 or 3.
        float rand = Random.Range(0.0f, 1.0f);
        if (rand < 0.5f)
        {
            data.isFemale = true;
        }
        else
        {
            data.isFemale = false;
        }
        int e = Random.Range(1, 4);
        data.ethnicity = (Ethnicity)e;
    }

    public void SaveAvatarData()
    {
        // Sends the current appearance. Success is ignored, and an error with code 400 or above
        // shows a popup reading the code, " - " and the message, such as "404 - " followed by the
        // message.
        AvatarDto dto = new AvatarDto();
        AvatarSaveDataExtensions.ToDto(dto, m_avatarData);
        RemoteApi.SetAvatar(dto, (x) => { }, (x) =>
        {
            if(x.code >= 400)
            {
                ShadowNetPopups.Instance.ShowShadowNetError(x.code + " - " + x.message, "OK");
            }
        });
    }

    public IEnumerator SpawnGun(AvatarPartRequest gunRequest)
    {
        // Needs a request with an attach point and a running WeaponManager; otherwise it ends
        // without setting loaded.
        if (gunRequest != null)
        {
            if (gunRequest.reference)
            {
                if (WeaponManager.Instance != null)
                {
                    Gun g = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
                    if (g != null)
                    {
                        // A gun different from the previously shown one marks the avatar changed;
                        // the first gun shown does not.
                        if (m_currentGun != g && m_currentGun != null)
                        {
                            m_avatarChanged = true;
                        }
                        m_currentGun = g;

                        // Polls once per frame until the gun's customization data exists.
                        while (g.WeaponCustomizationData == null)
                        {
                            yield return 1;
                        }

                        if (g.WeaponCustomizationData.WeaponPrefab)
                        {
                            // SetSnapShotPose builds animation clip names from this prefab name.
                            m_equippedGunName = g.WeaponCustomizationData.WeaponPrefab.name;
                        }
                    }

                    yield return StartCoroutine(FrontEndGunView.Instance.LoadGun(g));

                    // Clean parent
                    int childCount = gunRequest.reference.transform.childCount;
                    // childCount is read once. Object.Destroy is deferred to the end of the frame,
                    // so GetChild(n) still addresses the original children throughout the loop.
                    for (int n = 0; n < childCount; n++)
                    {
                        if (gunRequest.reference.transform.GetChild(n).gameObject != null)
                        {
                            Object.Destroy(gunRequest.reference.transform.GetChild(n).gameObject);
                        }
                    }
                    // Spawn gun

                    WeaponManager.GunInfo guninfo = WeaponManager.Instance.equippedGunInfo(Gun.GunType.Sniper);
                    CustomizationData data = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper).WeaponCustomizationData;
                    // Builds the gun object for the equipped upgrade level.
                    GameObject gunObj = data.CustomiseUpgrades(guninfo.level);

                    // assign avatar controller
                    if (gunRequest.animator)
                    {
                        // The gender-matching controller from the weapon data replaces the
                        // avatar's controller; if none is set, the current controller stays.
                        if (m_avatarData.isFemale && data.femaleAvatarController != null)
                        {
                            gunRequest.animator.runtimeAnimatorController = data.femaleAvatarController;
                        }
                        if (!m_avatarData.isFemale && data.maleAvatarController != null)
                        {
                            gunRequest.animator.runtimeAnimatorController = data.maleAvatarController;
                        }
                    }

                    // Rebind re-resolves the animator's bindings after the controller change.
                    gunRequest.animator.Rebind();

                    // Remove animator, limits to the one in avatar controller
                    Animator gunAnimator = gunObj.GetComponent<Animator>();
                    if (gunAnimator)
                    {
                        Object.Destroy(gunAnimator);
                    }
                    // Parented at zero local offset and unit scale, so the gun sits exactly on the
                    // attach point.
                    gunObj.transform.parent = gunRequest.reference.transform;
                    gunObj.transform.localPosition = Vector3.zero;
                    gunObj.transform.localRotation = Quaternion.identity;
                    gunObj.transform.localScale = new Vector3(1f, 1f, 1f);

                    AssignGunShader(gunObj);

                    gunRequest.loaded = true;
                    // The gun stays on layer 0 with the rest of the rebuild; LateUpdate moves it
                    // to the avatar layer after skinning.
                    SetGunToLayer(0);
                    EvaluateVisibility(false);
                }
            }
        }
    }

    private void ShowTransition()
    {
        // Queues an opening transition when the avatar changed, with at most one transition
        // request at a time.
        if (avatarTransition && m_avatarChanged)
        {
            bool add = true;
            for (int n = 0; n < m_requests.Count; n++)
            {
                if (m_requests[n].isTransition)
                {
                    add = false;
                    break;
                }
            }

            if (add)
            {
                m_requests.Add(new AvatarPartRequest(true, true, avatarTransition));
            }
        }

    }

    private void AssignGunShader(GameObject go)
    {
        // Applies only when m_forceFindShader is set. The shader is swapped on shared materials,
        // so every renderer using those materials changes as well.
        if (m_forceFindShader)
        {
            Renderer[] smrs = go.GetComponentsInChildren<Renderer>();
            Shader gunShader = Shader.Find("GalleLix/Lit/Weapon");
            if (gunShader)
            {
                for (int n = 0; n < smrs.Length; n++)
                {
                    smrs[n].sharedMaterial.shader = gunShader;
                }
            }
        }
    }

    void SwitchQuality()
    {
        // Steps the quality value down by one and wraps from below 0 to 2, so 0 becomes 2 and 2
        // becomes 1. It then reloads the light and suffix settings and respawns the avatar.
        int i = (int)DeviceLODManager.Quality;
        i = i - 1;
        if (i < 0)
        {
            i = 2;
        }
        DeviceLODManager.Quality = (DeviceQuality)i;

        m_avatarChanged = true;
        EvaluateQuality();

        if (m_playerAvatarHelper)
        {
            Destroy(m_playerAvatarHelper.gameObject);
        }
        m_avatarChanged = true;
        SpawnAvatar();
    }

    void FlushAllAvatarBundles()
    {
        // Bundle names are lowercased before unloading. The list is cleared even when the bundle
        // database is missing.
        if (AssetBundleDatabase.Instance != null)
        {
            for (int n = m_bundleInfos.Count - 1; n >= 0; n--)
            {
                AssetBundleDatabase.Instance.UnloadBundle(m_bundleInfos[n].bundleName.ToLower(), true);
            }
        }
        m_bundleInfos.Clear();
    }

    void FlushUndisplayedBundles()
    {
        if (AssetBundleDatabase.Instance != null)
        {
            // Walks backwards so that RemoveAt does not skip the entry after each removal.
            for (int n = m_bundleInfos.Count - 1; n >= 0; n--)
            {
                if (!m_bundleInfos[n].displayed)
                {
                    AssetBundleDatabase.Instance.UnloadBundle(m_bundleInfos[n].bundleName.ToLower(), true);
                    m_bundleInfos.RemoveAt(n);
                }
            }
        }

    }

    /// <summary>
    /// Marks every tracked bundle for the given part as not displayed, which makes it eligible for
    /// FlushUndisplayedBundles.
    /// </summary>
    void ClearDisplayedFlags(BodyPart newPart)
    {
        for (int n = 0; n < m_bundleInfos.Count; n++)
        {
            if (m_bundleInfos[n].part == newPart)
            {
                m_bundleInfos[n].displayed = false;
            }
        }
    }

    void EvaluateBundlesFlushing()
    {
        // With k_maxBundles at 12, the thirteenth tracked bundle triggers a flush.
        if (m_bundleInfos.Count > k_maxBundles)
        {
            FlushUndisplayedBundles();
        }
    }


    public static IEnumerator LoadAvatarPart(string bundleName, string partName, string bLOD)
    {
        // Loads partName from the bundle named by bundleName plus the LOD suffix and polls each
        // frame until it is in memory; an asset that is already loaded returns at once.
        if (!AssetBundleDatabase.Instance.IsLoaded(bundleName + bLOD, partName))
        {
            AssetBundleDatabase.Instance.LoadAsset(bundleName + bLOD, partName, AssetBundleDatabase.Type.GameObject, false);
            while (!AssetBundleDatabase.Instance.IsLoaded(bundleName + bLOD, partName))
            {
                yield return 0;
            }
        }
    }

    public void SkinBodyPart(AvatarPartRequest request)
    {
        // Copies one livery onto the skeleton's renderer. A temporary instance of the livery
        // supplies its first SkinnedMeshRenderer; that renderer's bones are remapped by name to
        // the skeleton's transforms, its mesh and material are assigned to targetMesh, and the
        // instance is then destroyed. A livery without a skinned renderer leaves targetMesh
        // untouched.
        GameObject skeleton = request.skeleton;
        GameObject liveryGO = (GameObject)Instantiate(request.reference, Vector3.zero, Quaternion.identity);

        SkinnedMeshRenderer[] liveryChildren = liveryGO.GetComponentsInChildren<SkinnedMeshRenderer>();
        SkinnedMeshRenderer liverySmr = null;
        if (liveryChildren != null && liveryChildren.Length > 0)
        {
            liverySmr = liveryChildren[0];
        }
        // Skin mesh
        if (liverySmr != null)
        {
            request.targetMesh.enabled = true;
            request.targetMesh.sharedMesh = liverySmr.sharedMesh;

            // Find bones
            Transform[] bones = skeleton.transform.GetComponentsInChildren<Transform>();
            Transform[] liveryBones = liverySmr.bones;
            int liveryBonesLength = liveryBones.Length;
            // Each livery bone is replaced by the first skeleton transform with the same name; a
            // name with no match becomes null.
            for (int n = 0; n < liveryBonesLength; n++)
            {
                Transform newBone = FindNode(liveryBones[n].name, bones);
                liveryBones[n] = newBone;
            }
            request.targetMesh.bones = liveryBones;
            request.targetMesh.sharedMesh.boneWeights = liverySmr.sharedMesh.boneWeights;
            request.targetMesh.sharedMaterial = liverySmr.sharedMaterial;
            request.targetMesh.sharedMesh.RecalculateBounds();
        }

        if (liveryGO)
        {
            Destroy(liveryGO);
        }
    }

    public IEnumerator LoadBodyPart(AvatarPartRequest request)
    {
        // Requests without a target renderer or livery are skipped and never set loaded. A loaded
        // bundle is recorded for later flushing, and the livery prefab becomes the request's
        // reference for SkinBodyPart.
        if (request.targetMesh != null && request.livery != null)
        {
            yield return StartCoroutine(LoadAvatarPart(request.livery.bundleName.ToLower(), request.livery.assetName, m_bundleLOD));

            AvatarBundleInfo bundleInfo = new AvatarBundleInfo(request.livery.bundleName.ToLower() + m_bundleLOD, request.livery.assetName, request.bodyPart);
            m_bundleInfos.Add(bundleInfo);

            GameObject liveryGo = (GameObject)AssetBundleDatabase.Instance.Get(request.livery.bundleName.ToLower(), request.livery.assetName);
            request.loaded = true;
            request.reference = liveryGo;
        }
    }

    Transform FindNode(string lookfor, Transform[] transArray)
    {
        // A linear search that returns the first transform with an exact name match, or null.
        Transform node = null;
        int transArrayLength = transArray.Length;
        for (int n = 0; n < transArrayLength; n++)
        {
            if (transArray[n].name == lookfor)
            {
                node = transArray[n];
                break;
            }
        }
        return node;
    }

    private void ReplaceBodyMaterial(SkinnedMeshRenderer target, Material newMat)
    {
        if (target != null && newMat != null)
        {
            target.sharedMaterial = newMat;
        }
    }

    public void SwapHead(int partInc, int liveryInc)
    {
        // Steps the head part and its livery through UpdateIndex across the ethnic and generic
        // head lists, then rebuilds. Landing on a generic head switches the ethnicity to Generic.
        if (!locked)
        {
            UpdateIndex(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].head,
                            avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].head,
                            ref m_avatarData.headIndex,
                            ref m_avatarData.headLiveryIndex,
                            partInc,
                            liveryInc,
                            ref m_avatarData.isGenericHead);
            if (m_avatarData.isGenericHead)
            {
                m_avatarData.ethnicity = Ethnicity.Generic;
            }
            m_avatarChanged = true;
            SpawnAvatar();
        }
    }

    public void SwapAvatar(int direction)
    {
        if (!locked && avatars.Length > 1)
        {

            // Wraps at both ends: with 3 avatars, index 2 plus 1 becomes 0, and index 0 minus 1
            // becomes 2. All other choices are reset first.
            int avIndex = m_avatarData.avatarIndex + direction;
            ResetAvatarIndexes();
            if (avIndex > avatars.Length - 1)
            {
                avIndex = 0;
            }
            if (avIndex < 0)
            {
                avIndex = avatars.Length - 1;
            }
            m_avatarData.avatarIndex = avIndex;

            // A male avatar at index 2 also gets the Generic ethnicity.
            if (m_avatarData.isFemale == false && m_avatarData.avatarIndex == 2)
            {
                m_avatarData.ethnicity = Ethnicity.Generic;
            }

            m_avatarChanged = true;
            SpawnAvatar();
        }
    }

    public void SwapGender()
    {
        // Resets every choice, flips the gender, switches avatars to that gender's list and
        // rebuilds.
        if (!locked)
        {
            ResetAvatarIndexes();
            m_avatarData.isFemale = !m_avatarData.isFemale;
            SetAvatarGender(m_avatarData.isFemale);
            m_avatarChanged = true;
            SpawnAvatar();
        }
    }

    public void SwapEthnicity(int direction)
    {
        if (!locked)
        {
            bool saveIsFemale = m_avatarData.isFemale;
            int saveAvatarIndex = m_avatarData.avatarIndex;
            Ethnicity saveEthnicity = m_avatarData.ethnicity;
            ResetAvatarIndexes();
            int i = (int)saveEthnicity;
            m_avatarData.avatarIndex = saveAvatarIndex;

            // Steps within ethnicity indexes 1 to Length-1 and skips 0: with 4 entries, 3 plus 1
            // wraps to 1, and 1 minus 1 wraps to 3. A list with one entry forces 0. The gender and
            // avatar index survive the reset of the other choices.
            i = i + direction;
            if (i > avatars[m_avatarData.avatarIndex].ethnicities.Length - 1)
            {
                i = 1;
            }
            else if (i < 1)
            {
                i = avatars[m_avatarData.avatarIndex].ethnicities.Length - 1;
            }
            if (avatars[m_avatarData.avatarIndex].ethnicities.Length == 1)
            {
                i = 0;
            }
            m_avatarData.ethnicity = (Ethnicity)i;
            m_avatarData.isFemale = saveIsFemale;
            SetAvatarGender(m_avatarData.isFemale);
            m_avatarChanged = true;
            SpawnAvatar();

        }
    }


    private void SpawnAvatar()
    {
        // Starts a rebuild only when not locked and when both the database and gun data are ready.
        // It locks, moves the avatar and gun to layer 0 and queues the opening transition, whose
        // Stay state makes LateUpdate call RequestAvatar.
        if (locked)
        {
            return;
        }

        HasGunData();

        if (databaseLoaded && m_HasGunData)
        {
            locked = true;
            SetAvatarToLayer(0);
            SetGunToLayer(0);
            RequestTransition();
        }
    }

    private void RequestTransition()
    {
        // Moves the transition onto the avatar layer before it is queued.
        SetTransitionToLayer(m_AvatarLayer);

        m_requests.Add(new AvatarPartRequest(true, true, avatarTransition));
    }

    /// <summary>
    /// Called from LateUpdate once the opening transition holds. It selects the gender's avatar
    /// list, unloads all avatar bundles, respawns the skeleton, and queues the gun request followed
    /// by each valid body part.
    /// </summary>
    private void RequestAvatar()
    {
        SetAvatarGender(m_avatarData.isFemale);
        FlushAllAvatarBundles();
        m_playerAvatarHelper = SpawnSkeleton(m_avatarData, playerSpawnPoint, ref m_CurrentSkeleton);
        m_requests.Add(new AvatarPartRequest(true, m_playerAvatarHelper.gunAttach.gameObject, m_playerAvatarHelper.animator));
        SpawnParts(m_avatarData, m_playerAvatarHelper, ref m_CurrentSkeleton);
    }

    /// <summary>
    /// Does the same as RequestAvatar for any data but without a transition: the gun and part
    /// requests are queued directly, and LateUpdate skins them once all have loaded.
    /// </summary>
    public void SpawnAvatarFromData(AvatarSaveData data)
    {
        if (locked)
        {
            return;
        }

        HasGunData();

        if (databaseLoaded && m_HasGunData)
        {
            locked = true;
            FlushAllAvatarBundles();
            m_playerAvatarHelper = SpawnSkeleton(data, playerSpawnPoint, ref m_CurrentSkeleton);
            m_requests.Add(new AvatarPartRequest(true, m_playerAvatarHelper.gunAttach.gameObject, m_playerAvatarHelper.animator));
            SpawnParts(data, m_playerAvatarHelper, ref m_CurrentSkeleton);
        }
    }

    AvatarHelper SpawnSkeleton(AvatarSaveData data, Transform spawnPoint, ref GameObject skeleton)
    {
        // The old skeleton passed by ref is destroyed first. A prefab without an AvatarHelper is
        // destroyed and null is returned. Otherwise the helper is tracked for Terminate, and the
        // skeleton is parented to spawnPoint with its local pose kept, which places it on the
        // spawn point.
        AvatarHelper helper = null;
        if (skeleton != null)
        {
            Destroy(skeleton);
            skeleton = null;
        }

        if (data.isFemale)
        {
            if (femaleAvatarPrefab != null)
            {
                skeleton = (GameObject)Instantiate(femaleAvatarPrefab, Vector3.zero, Quaternion.identity);
            }
        }
        else
        {
            if (maleAvatarPrefab != null)
            {
                skeleton = (GameObject)Instantiate(maleAvatarPrefab, Vector3.zero, Quaternion.identity);
            }
        }

        if (skeleton != null)
        {
            m_fCount = 0;
            helper = skeleton.GetComponent<AvatarHelper>();
            if (helper)
            {
                avatarHelpers.Add(helper);
            }
            else
            {
                Destroy(skeleton);
                return null;
            }

            if (spawnPoint != null)
            {
                skeleton.transform.SetParent(spawnPoint, false);
            }
        }
        return helper;
    }

    void ValidateBodyPartRequest(bool generic, SkinnedMeshRenderer smr, AvatarBodyPart[] avatarBodyParts, AvatarBodyPart[] genericAvatarBodyParts, int avatarBodyPartIndex, int avatarLiveryIndex, BodyPart part, ref GameObject skeleton)
    {
        // Picks the generic or ethnic list and queues a request only when both indexes are in
        // range and the livery names an asset. The renderer is enabled exactly when a request was
        // queued; for example, part index 2 on a two-entry list queues nothing and disables the
        // renderer.
        bool add = false;
        AvatarBodyPart[] parts = avatarBodyParts;
        if (generic)
        {
            parts = genericAvatarBodyParts;
        }

        if (avatarBodyPartIndex < parts.Length)
        {
            if (avatarLiveryIndex < parts[avatarBodyPartIndex].liveries.Length)
            {
                if (!string.IsNullOrEmpty(parts[avatarBodyPartIndex].liveries[avatarLiveryIndex].assetName))
                {
                    m_requests.Add(new AvatarPartRequest(smr, parts[avatarBodyPartIndex].liveries[avatarLiveryIndex], part, skeleton));
                    add = true;
                }
            }
        }
        smr.enabled = add;
    }

    void ValidatePartsEthnicity()
    {
        // Corrects m_avatarData's part indexes and generic flags for all six parts; the scarf
        // index is checked against the theme's cape lists.
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].head,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].head, ref m_avatarData.isGenericHead, BodyPart.Head,
                              ref m_avatarData.headIndex, m_avatarData.ethnicity);
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].cape,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].cape, ref m_avatarData.isGenericCape, BodyPart.Scarf,
                              ref m_avatarData.scarfIndex, m_avatarData.ethnicity);
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].arms,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].arms, ref m_avatarData.isGenericArms, BodyPart.Arms,
                              ref m_avatarData.armsIndex, m_avatarData.ethnicity);
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].body,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].body, ref m_avatarData.isGenericBody, BodyPart.Body,
                              ref m_avatarData.bodyIndex, m_avatarData.ethnicity);
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].belt,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].belt, ref m_avatarData.isGenericBelt, BodyPart.Belt,
                              ref m_avatarData.beltIndex, m_avatarData.ethnicity);
        ValidatePartEthnicity(avatars[m_avatarData.avatarIndex].ethnicities[(int)m_avatarData.ethnicity].themes[m_avatarData.themeIndex].legs,
                              avatars[m_avatarData.avatarIndex].ethnicities[0].themes[m_avatarData.themeIndex].legs, ref m_avatarData.isGenericLegs, BodyPart.Legs,
                              ref m_avatarData.legsIndex, m_avatarData.ethnicity);
    }

    void ValidatePartEthnicity(AvatarBodyPart[] ethnicParts, AvatarBodyPart[] genericParts, ref bool isGeneric, BodyPart part, ref int partIndex, Ethnicity ethn)
    {
        // Makes partIndex valid for its list. An out-of-range index on a non-empty list becomes 0,
        // and an empty or null list switches isGeneric to the other list at index 0 when that list
        // has parts. Example: an empty ethnic list, a generic list of 2 and index 1 give isGeneric
        // true and index 0. With both lists null nothing changes.
        if (ethnicParts == null && genericParts == null)
        {
            return;
        }

        bool evaluation = false;
        if (isGeneric)
        {
            if (genericParts != null && genericParts.Length > 0 && partIndex >= genericParts.Length)
            {
                partIndex = 0;
                evaluation = true;
            }
        }
        else
        {
            if (ethnicParts != null && ethnicParts.Length > 0 && partIndex >= ethnicParts.Length)
            {
                partIndex = 0;
                evaluation = true;
            }
        }

        if (!evaluation)
        {
            if (isGeneric)
            {
                if (genericParts != null && genericParts.Length > 0)
                {
                    if (partIndex < genericParts.Length)
                    {
                        evaluation = true;
                    }
                    else if (genericParts.Length > 0)
                    {
                        partIndex = 0;
                        evaluation = true;
                    }
                }
            }
            else
            {
                if (ethnicParts != null && ethnicParts.Length > 0)
                {
                    if (partIndex < ethnicParts.Length)
                    {
                        evaluation = true;
                    }
                    else if (ethnicParts.Length > 0)
                    {
                        partIndex = 0;
                        evaluation = true;
                    }
                }
            }
        }

        if (!evaluation)
        {
            bool switchValidated = false;
            if (isGeneric)
            {
                if (ethnicParts != null && ethnicParts.Length > 0)
                {
                    switchValidated = true;
                }
            }
            else
            {
                if (genericParts != null && genericParts.Length > 0)
                {
                    switchValidated = true;
                }
            }

            if (switchValidated)
            {
                isGeneric = !isGeneric;
                partIndex = 0;
            }
        }
    }

    void SpawnParts(AvatarSaveData data, AvatarHelper avatarHelper, ref GameObject skeleton)
    {
        // Detaches the snapshot camera before the parts load; TakeAvatarSnapShot re-parents it to
        // the manager after the bust shot.
        if (m_snapCam)
        {
            m_snapCam.transform.parent = null;
        }
        skeleton = m_CurrentSkeleton;
        // Themes are read from the data's ethnicity and from ethnicity 0, which supplies the
        // generic lists. ValidatePartsEthnicity corrects m_avatarData rather than data; from
        // RequestAvatar they are the same object.
        AvatarTheme theme = avatars[data.avatarIndex].ethnicities[(int)data.ethnicity].themes[data.themeIndex];
        AvatarTheme genericTheme = avatars[data.avatarIndex].ethnicities[0].themes[data.themeIndex];

        // Check indexes for geneirc
        ValidatePartsEthnicity();

        // Each call queues at most one part request, in the order head, scarf, arms, body, belt,
        // legs, after the gun request already queued.
        ValidateBodyPartRequest(data.isGenericHead, avatarHelper.headSmr, theme.head, genericTheme.head, data.headIndex, data.headLiveryIndex, BodyPart.Head, ref skeleton);
        ValidateBodyPartRequest(data.isGenericCape, avatarHelper.capeSmr, theme.cape, genericTheme.cape, data.scarfIndex, data.scarfLiveryIndex, BodyPart.Scarf, ref skeleton);
        ValidateBodyPartRequest(data.isGenericArms, avatarHelper.armsSmr, theme.arms, genericTheme.arms, data.armsIndex, data.armsLiveryIndex, BodyPart.Arms, ref skeleton);
        ValidateBodyPartRequest(data.isGenericBody, avatarHelper.bodySmr, theme.body, genericTheme.body, data.bodyIndex, data.bodyLiveryIndex, BodyPart.Body, ref skeleton);
        ValidateBodyPartRequest(data.isGenericBelt, avatarHelper.beltSmr, theme.belt, genericTheme.belt, data.beltIndex, data.beltLiveryIndex, BodyPart.Belt, ref skeleton);
        ValidateBodyPartRequest(data.isGenericLegs, avatarHelper.legsSmr, theme.legs, genericTheme.legs, data.legsIndex, data.legsLiveryIndex, BodyPart.Legs, ref skeleton);
    }
    private void ResetAvatarIndexes()
    {
        // The head starts from the ethnic list and every other part from the generic list, all at
        // index 0.
        m_avatarData.isGenericHead = false;
        m_avatarData.isGenericCape = true;
        m_avatarData.isGenericBody = true;
        m_avatarData.isGenericArms = true;
        m_avatarData.isGenericBelt = true;
        m_avatarData.isGenericLegs = true;

        m_avatarData.avatarIndex = 0;
        m_avatarData.ethnicity = Ethnicity.Caucasian;
        m_avatarData.themeIndex = 0;
        m_avatarData.headIndex = 0;
        m_avatarData.scarfIndex = 0;
        m_avatarData.bodyIndex = 0;
        m_avatarData.armsIndex = 0;
        m_avatarData.beltIndex = 0;
        m_avatarData.legsIndex = 0;
        m_avatarData.headLiveryIndex = 0;
        m_avatarData.scarfLiveryIndex = 0;
        m_avatarData.bodyLiveryIndex = 0;
        m_avatarData.armsLiveryIndex = 0;
        m_avatarData.beltLiveryIndex = 0;
        m_avatarData.legsLiveryIndex = 0;
    }

    void SetAvatarGender(bool female)
    {
        // Without a loaded database, avatars keeps its previous list.
        if (ad)
        {
            if (female)
            {
                avatars = ad.femaleAvatars;
            }
            else
            {
                avatars = ad.maleAvatars;
            }
        }
    }

    /// <summary>
    /// Part stepping runs through one list and then the other. With 3 ethnic and 2 generic parts,
    /// stepping +1 from ethnic index 2 moves to generic index 0. Stepping -1 from generic index 0
    /// moves to ethnic index 2, the last index of the list it moves into.
    /// </summary>
    void UpdateIndex(AvatarBodyPart[] ethnicityParts, AvatarBodyPart[] genericParts, ref int partIndex, ref int liveryIndex, int increment, int liveryIncrement, ref bool isGenericPart)
    {
        AvatarBodyPart[] parts = null;
        if (isGenericPart)
        {
            parts = genericParts;
        }
        else
        {
            parts = ethnicityParts;
        }

        // Parts move only if the ethnic list has more than one entry or both lists are non-empty.
        // A missing or empty generic list pins the choice to the ethnic list and wraps within it.
        if ((ethnicityParts != null && ethnicityParts.Length > 1) ||
            (ethnicityParts != null && ethnicityParts.Length > 0 && genericParts != null && genericParts.Length > 0))
        {
            int newInd = partIndex + increment;
            bool visitEth = true;
            if (genericParts == null || genericParts.Length == 0)
            {
                isGenericPart = false;
                visitEth = false;
            }
            if (newInd > parts.Length - 1)
            {
                newInd = 0;
                if (visitEth)
                {
                    isGenericPart = !isGenericPart;
                }
            }
            if (newInd < 0)
            {
                if (visitEth)
                {
                    isGenericPart = !isGenericPart;
                    newInd = isGenericPart ? genericParts.Length - 1 : ethnicityParts.Length - 1;
                }
                else
                {
                    newInd = ethnicityParts.Length - 1;
                }
            }
            partIndex = newInd;
        }

        if (isGenericPart)
        {
            parts = genericParts;
        }
        else
        {
            parts = ethnicityParts;
        }

        // Liveries wrap only when there is more than one: with 3, index 2 plus 1 gives 0, and 0
        // minus 1 gives 2.
        if (parts[partIndex].liveries != null && parts[partIndex].liveries.Length > 1)
        {
            int newInd = liveryIndex + liveryIncrement;
            if (newInd > parts[partIndex].liveries.Length - 1)
            {
                newInd = 0;
            }
            if (newInd < 0)
            {
                newInd = parts[partIndex].liveries.Length - 1;
            }
            liveryIndex = newInd;
        }
    }

    void SetSnapShotPose(string stateName)
    {
        // Plays stateName, then samples onto the avatar at time 0 the first clip that is named
        // after the first two underscore-separated pieces of the gun prefab name plus stateName,
        // or whose name contains "idle_a". For a prefab named "Rifle_A_Gold" and
        // "snapShotBustPose" it looks for "Rifle_A_snapShotBustPose". The gun name must contain an
        // underscore.
        if (m_equippedGunName != null && m_playerAvatarHelper != null && m_playerAvatarHelper.animator != null)
        {
            m_playerAvatarHelper.animator.Play(stateName);

            for (int n = 0; n < m_playerAvatarHelper.animator.runtimeAnimatorController.animationClips.Length; n++)
            {
                string[] gunName = m_equippedGunName.Split('_');
                string animStateName = gunName[0] + "_" + gunName[1] + "_" + stateName;
                if (m_playerAvatarHelper.animator.runtimeAnimatorController.animationClips[n].name == animStateName ||
                    m_playerAvatarHelper.animator.runtimeAnimatorController.animationClips[n].name.ToLower().Contains("idle_a"))
                {
                    m_playerAvatarHelper.animator.runtimeAnimatorController.animationClips[n].SampleAnimation(m_playerAvatarHelper.animator.gameObject, 0);
                    break;
                }
            }
        }
    }

    void SetGunToLayer(int layer)
    {
        // Only MeshRenderer objects under the gun attach point change layer; their parents and
        // other objects keep their layers.
        MeshRenderer[] smrs = null;
        if (m_playerAvatarHelper && m_playerAvatarHelper.gunAttach.gameObject)
        {
            smrs = m_playerAvatarHelper.gunAttach.gameObject.GetComponentsInChildren<MeshRenderer>();
        }
        if (smrs != null)
        {
            for (int n = 0; n < smrs.Length; n++)
            {
                smrs[n].gameObject.layer = layer;
            }
        }
    }

    void SetTransitionToLayer(int layer)
    {
        // Applies the layer to the transition object and its whole hierarchy.
        if (avatarTransition != null)
        {
            SetTransitionToLayerRecursive(avatarTransition.gameObject, layer);
        }
    }

    void SetTransitionToLayerRecursive(GameObject obj, int layer)
    {
        if (obj)
        {
            obj.layer = layer;
            for (int n = 0; n < obj.transform.childCount; n++)
            {
                SetTransitionToLayerRecursive(obj.transform.GetChild(n).gameObject, layer);
            }
        }
    }

    void SetAvatarToLayer(int layer)
    {
        // Changes only the skeleton root and the six part renderers, not the skeleton's other
        // children.
        if (m_CurrentSkeleton != null && m_playerAvatarHelper != null)
        {
            m_CurrentSkeleton.layer = layer;

            if (m_playerAvatarHelper.headSmr.gameObject)
            {
                m_playerAvatarHelper.headSmr.gameObject.layer = layer;
            }
            if (m_playerAvatarHelper.capeSmr.gameObject)
            {
                m_playerAvatarHelper.capeSmr.gameObject.layer = layer;
            }
            if (m_playerAvatarHelper.armsSmr.gameObject)
            {
                m_playerAvatarHelper.armsSmr.gameObject.layer = layer;
            }
            if (m_playerAvatarHelper.bodySmr.gameObject)
            {
                m_playerAvatarHelper.bodySmr.gameObject.layer = layer;
            }
            if (m_playerAvatarHelper.beltSmr.gameObject)
            {
                m_playerAvatarHelper.beltSmr.gameObject.layer = layer;
            }
            if (m_playerAvatarHelper.legsSmr.gameObject)
            {
                m_playerAvatarHelper.legsSmr.gameObject.layer = layer;
            }

        }
    }

    void PlaceAvatarForSnapShot()
    {
        // Poses the avatar for the pending shot, restarts the frame count that the snapshot checks
        // wait on, and moves the avatar and gun to layer 24, the same value as m_AvatarLayer.
        if (!m_BodySnapshot)
        {
            SetSnapShotPose("snapShotBustPose");
        }
        else
        {
            SetSnapShotPose("snapShotBodyPose");
        }

        m_fCount = 0;

        int AvatarSnapShotLayer = 24;
        SetAvatarToLayer(AvatarSnapShotLayer);
        SetGunToLayer(AvatarSnapShotLayer);
    }

    public void ForceAvatarSnapshot()
    {
        // The next non-locked LateUpdate photographs even with a menu open. After the body shot
        // the forced flag is cleared and visibility is re-run with transitions.
        m_needNewSnapShot = true;
        m_ForceSnapshot = true;
        m_BodySnapshot = false;
    }

    void TakeAvatarSnapShot()
    {
        // Two calls make one snapshot pair. With m_BodySnapshot false it takes the bust shot from
        // the helper's bust locator, re-parents the snapshot camera to the manager and re-poses
        // for the body. The next call takes the body shot, clears the pending flags, restores the
        // layers and completes a first or forced snapshot.
        SetAvatarToLayer(m_AvatarLayer);
        SetGunToLayer(m_AvatarLayer);
        // The transition goes to layer 1 during the shot, and bust shots also put the gun on layer
        // 1.
        SetTransitionToLayer(1);
        if (m_snapCam && m_CurrentSkeleton && m_playerAvatarHelper)
        {
            if (m_BodySnapshot)
            {
                m_snapCam.TakeSnapShot(false, bodyCamPose, m_DoFirstSnapShot);
            }
            else
            {
                SetGunToLayer(1);
                bustCamPose = m_playerAvatarHelper.bustCamLocator;
                m_snapCam.TakeSnapShot(true, bustCamPose, m_DoFirstSnapShot);
                m_snapCam.transform.parent = this.transform;
            }
        }


        if (m_needNewSnapShot && m_BodySnapshot)
        {
            m_avatarChanged = false;
            m_BodySnapshot = false;
            m_needNewSnapShot = false;
            SetAvatarToLayer(m_AvatarLayer);
            SetGunToLayer(m_AvatarLayer);
            SetTransitionToLayer(m_AvatarLayer);
            evaluateVisibility = true;
            if (m_DoFirstSnapShot)
            {
                m_FirstSnapShotDone = true;
                m_DoFirstSnapShot = false;
            }
            if (m_ForceSnapshot)
            {
                m_ForceSnapshot = false;
                EvaluateVisibility(true);
            }
        }
        else
        {
            if (!m_BodySnapshot)
            {
                m_BodySnapshot = true;
                PlaceAvatarForSnapShot();
            }
        }

    }
}
