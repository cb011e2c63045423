/*
 * Runs the player's first-person weapon. Awake publishes the object as the singleton and registers
 * OnFlowEvent, which on the mission-load event attaches the camera, then on OnSniperInitialized
 * loads the gun, fills the magazine and spawns the model. Each FixedUpdate counts down the fire
 * and reload timers, drives scope visibility and field of view from the animator state, and turns
 * single-finger drags into view rotation kept inside a CameraClamping region, with recoil and
 * drift added on top. TriggerShoot traces one or more pellets, collects kills in a distance-sorted
 * casualty list, updates stats and callouts, and then either launches the golden-bullet shot cam
 * or applies the kills and schedules a reload. Reload and rebolt steps are advanced by the public
 * On...Done callbacks, and a camera override, while set, takes FixedUpdate over to swing the
 * camera toward a target and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HfxCore;
using GameClient.Analytics;




public class Sniper : MonoBehaviour, ISingleton
{
	/// <summary>
	/// When false, Mark skips its raycast, so looking at a MarkingController marks nothing.
	/// </summary>
	public bool AllowMarking = true;

	/// <summary>
	/// InHitStreak is true once HitStreak reaches this value. With the default of 5, the fifth call
	/// to IncreaseHitStreak returns true.
	/// </summary>
	public int HitStreakThrehold = 5;
	/// <summary>
	/// Casualty.AddVictim clamps each stored kill distance to plus or minus this value, so a
	/// distance of 12000 is stored as 10000.
	/// </summary>
	public const float k_MaxBulletDistance = 10000.0f;
	/// <summary>
	/// Used as a raycast layer mask. TriggerShoot first casts with its complement to find the first
	/// non-character hit, then casts RaycastAll with the mask itself to pass through characters up
	/// to that distance. ShootGoldenBullet also casts with the complement.
	/// </summary>
	public const int k_CharacterLayers = 512;

	private Gun m_SniperGun;
	/// <summary>
	/// Per-gun stats loaded by AddGun. They supply Mag, Zoom, Accuracy and the weapon camera
	/// offset, and GetMagSize treats a null value as a magazine of 0.
	/// </summary>
	private Gun.Stats m_GunStats;
	/// <summary>
	/// Found under the spawned weapon in SpawnGunCoroutine. It stays null on drone missions, and
	/// ShootGoldenBullet then starts the bullet at Vector3.zero.
	/// </summary>
	private Transform GunMuzzle;
	/// <summary>
	/// Spawned weapon model. ShowMesheRenderers caches its renderers the first time it runs while
	/// this is set.
	/// </summary>
	private GameObject GunInstance;

	public Animator animator
	{
		get { return m_Animator; }
	}
	
	public Gun SniperGun
	{
		get { return m_SniperGun; }
	}

	public Gun.Stats GunStats
	{
		get { return m_GunStats; }
	}

	/// <summary>
	/// Drag force, in screen pixels, accumulated from the aiming finger. Each drag step adds to it
	/// and multiplies it by FreeLookAdditiveFactor; every step multiplies it by
	/// LookSpeedAttenuation and zeroes it once its squared length is 1 or less.
	/// </summary>
	Vector2 MovementForce;
	
	/// <summary>
	/// VisionClamping is the region the view is kept inside. While it is null, both the movement
	/// ratios and the passive pull back into bounds are skipped; SetClamping swaps it.
	/// </summary>
	[Header("Aiming")]
	[Tooltip("Camera Clamping.")]
	public CameraClamping VisionClamping;
	/// <summary>
	/// Sway added to the rotation only while zoomed. StartDrift restarts it on each zoom change, at
	/// the end of a warp and on gun setup.
	/// </summary>
	public Drifting DriftingData;
	
	/// <summary>
	/// Touch-look handshake with UIManager. None asks for the finger, Pending keeps asking, and
	/// only Agreed lets drags move the view.
	/// </summary>
	UIManager.MovementRequest Aiming;
	/// <summary>
	/// Screen position of the aiming finger on the previous step. Its difference from the current
	/// position is the drag added to MovementForce.
	/// </summary>
	Vector3 LastAimPosition;
	/// <summary>
	/// Euler angles the view is steered to, before recoil and drift are added. transform.rotation
	/// is rebuilt from it every step instead of accumulating on the transform.
	/// </summary>
	Vector3 RotationAngle;

	[HideInInspector]
	public Quaternion InitialOrientation;

	private const string k_GoldenBulletPose = "GoldenBulletPose";

	/// <summary>
	/// Non-null while a scripted camera move runs. NeedEarlyExit then advances it and skips all
	/// aiming; it is cleared only when a revert reaches the recorded pose.
	/// </summary>
	private CameraOverride m_CameraOverride;
	
	/// <summary>
	/// Unzoomed field of view. SetZoom treats a value equal to NormalFOV as unzoomed and stores it
	/// without halving.
	/// </summary>
	[HideInInspector]
	public float NormalFOV = 60;
	
	/// <summary>
	/// Taken from the PostEffects under the main camera. SetCollorCorrectionOverride replaces its
	/// lookup with the gun's override when the gun has one.
	/// </summary>
	private ColorCorrection3dLUT colorCorrection3dLUT;
	
	/// <summary>
	/// FreeLookSpeed is the base multiplier from drag force to rotation. While zoomed, it is scaled
	/// by FOVFactor and ZoomedLookSpeedFactor.
	/// </summary>
	[Tooltip("Gun Handling Speed")]
	public float FreeLookSpeed;
	
	[Tooltip("Movement attenuation based on zoom")]
	public float ZoomedLookSpeedFactor;
	
	[Tooltip("Natural attenuation")]
	public float LookSpeedAttenuation;
	
	[Tooltip("Additive factor")]
	public float FreeLookAdditiveFactor;
	
	[Tooltip("If true, force will always be applied to stay within boundaries. If false, it will only be applied if the player doesn't touch the screen.")]
	public bool AlwaysApplyClampSpeed;
	
	[Header("Firing")]
	public bool DebugTraceShot;
	/// <summary>
	/// Casualties of the current shot, kept sorted by ascending distance by Casualty.AddVictim. It
	/// is cleared at the start of each TriggerShoot and filled only through the public
	/// AddCasuality.
	/// </summary>
	private List<Casualty> KillsOnLastShot;
	/// <summary>
	/// End point of each pellet's trace for the last shot; the list is passed to
	/// GoldenBullet.Activate.
	/// </summary>
	private List<Vector3> BulletEndPoints;
	
	/// <summary>
	/// Euler offset added on top of RotationAngle. Each step lerps it toward zero at the gun's
	/// RecoilRecovery rate.
	/// </summary>
	Vector3 Recoil;
	
	[Tooltip("(min,max) % of accuracy that's removed from the recoil strength. Example: 50% accuracy, (0.25, 0.5) -> rnd = 0.3 -> recoil is reduced by 0.3 x 0.5 = 15%")]
	public Vector2 RecoilReduction;
	
	private GameObject m_Reticle;

	/// <summary>
	/// Counted down by Time.deltaTime at the top of every FixedUpdate, even on steps that exit
	/// early. A shot is allowed only at zero or below.
	/// </summary>
	private float FireTimer;
	/// <summary>
	/// The value FireTimer was last set to. UpdateShootButton divides the remaining FireTimer by it
	/// for the shoot button fill.
	/// </summary>
	private float FireDelay;

	
	private int HitStreak;
	
	[Header("Zooming")]
	public ScopedRenderer scopedRenderer;
	
	/// <summary>
	/// Target camera FOV while zoomed. SetZoom stores half the FOV computed by UpdateZoom, and
	/// FOVFactor divides it by NormalFOV to slow look speed.
	/// </summary>
	private float ZoomedFOV;

	/// <summary>
	/// The last zoom state written by UpdateZoom. IsZoomed reports true on drone missions whatever
	/// this holds.
	/// </summary>
	private bool m_Zooming;
	/// <summary>
	/// Set through IgnoreZoomOverride during reloads, and during rebolts for guns that zoom out
	/// while bolting. While set, the FOV tween and look speed use unzoomed values even if m_Zooming
	/// is true.
	/// </summary>
	private bool m_IgnoreZoomValue;

	/// <summary>
	/// startingZoomValue is the FOV that the scope-up states blend from and the scope-down states
	/// blend to, weighted by the animator's FOV float.
	/// </summary>
	[HideInInspector]
	public float startingZoomValue;
	
	/// <summary>
	/// ReloadDelay is halved when the sniper is not zoomed, so the default gives a 0.25 s wait
	/// before StartReload.
	/// </summary>
	[Header("Reloading")]
	[Tooltip("Delay before reloading start after shooting the last bullet from a zoomed position")]
	public float ReloadDelay = 0.5f;

	/// <summary>
	/// True from StartReload or StartRebolt until OnReboltReloadCommon. CanReload refuses a reload
	/// while it is set, unless hollow points are active.
	/// </summary>
	private bool Reloading = false;
	/// <summary>
	/// Set by TryInterruptReload during ReloadIn or ReloadLoop. OnReloadLoopDone then leaves the
	/// loop early, and OnReloadDone clears it.
	/// </summary>
	private bool InterruptReload = false;
	private int AmmoLeft;
	/// <summary>
	/// Seconds until FixedUpdate calls StartReload. It is only counted down while positive, so zero
	/// or a negative value means nothing is pending.
	/// </summary>
	private float ReloadTimer;
	/// <summary>
	/// Seconds until FixedUpdate calls StartRebolt, counted down the same way as ReloadTimer.
	/// </summary>
	private float ReboltTimer;
	
	/// <summary>
	/// Hollow-point rounds held in reserve. RefillAmmo loads them as the magazine instead of Mag
	/// when any are held and the mode is off.
	/// </summary>
	private int HollowPointRounds;
	/// <summary>
	/// While true, each shot uses up a hollow-point round and the max-ammo text shows the remaining
	/// hollow points.
	/// </summary>
	private bool HollowPointActive;
	
	/// <summary>
	/// Reload and rebolt timings copied from the gun's server data by CalculateFireRateTimers. The
	/// per-shell delay is charged for each missing round on guns with a ShellObject. On drone
	/// missions the copy is skipped, so these stay 0.
	/// </summary>
	private float FullReboltDelay;
	private float FullReloadDelay;
	private float FullReloadDelayAdditionalShell;
	
	/// <summary>
	/// Shell model held in the left-hand helper during reloads. It is created on first use and
	/// afterwards only shown and hidden.
	/// </summary>
	private GameObject ShellInstance;

	/// <summary>
	/// Reload progress. Any value other than None locks the gun (IsGunLocked), which blocks shots,
	/// zooming in and marking.
	/// </summary>
	private ReloadStep CurrentReloadStep = ReloadStep.None;
	private ReboltStep CurrentReboltStep = ReboltStep.None;

	[Tooltip("Enable final shot cam when all spawned enemies are killed.")]
	[Header("Shot Cam")]
	public bool EnableLastBullet;
	
	[Tooltip("Game will trigger the final shot cam if VIPTarget is set and killed.")]
	public string VIPTarget = string.Empty;

	/// <summary>
	/// Set by ShootGoldenBullet. The first FixedUpdate after the golden bullet deactivates clears
	/// it and calls SnapToGoldenBulletCamera.
	/// </summary>
	private bool SnapCameraOnBulletGone;
	
	[Header("Animations")]
	public string ScopeDownAnim;
	public string ScopeUpAnim;
	public string ZoomedInAnim;
	
	/// <summary>
	/// Parameters of a scripted camera move. The camera's parent, local position and forward are
	/// recorded once, when the override is created, so that a revert can restore them.
	/// </summary>
	private class CameraOverride
	{
		/// <summary>
		/// False while moving toward TargetWorldPosition, true while easing back to the recorded
		/// pose.
		/// </summary>
		public bool revert;
		/// <summary>
		/// Set in UpdateCameraOverride on any step where the heading's alignment with the target is
		/// below LeadInPct.
		/// </summary>
		public bool complete;
		public Transform ParentNode;
		public Vector3 OriginalLocalPosition;
		public Vector3 OriginalForward;
		public Vector3 TargetWorldPosition;
		public float RotationSpeed;
		public float CloseInSpeed;
		public float CloseInDistance;
		/// <summary>
		/// Minimum dot product between the camera's heading and the direction to the target before
		/// the camera starts closing in. A value of 1 means perfectly aligned.
		/// </summary>
		public float LeadInPct;
		public bool HideReticle; 
		/// <summary>
		/// Whether the scoped renderer was enabled when the override was last set. It is restored
		/// when the revert completes.
		/// </summary>
		public bool OriginalReticle;
	}
	
	[Header("Sprites")]
	public Sprite HeadShotIcon;
	public Sprite MultikillIcon;
	public Sprite BodyShotIcon;
	
	
	/// <summary>
	/// ShowMesheRenderers toggles the Renderer found on each entry's own GameObject together with
	/// the gun's renderers.
	/// </summary>
	public List< GameObject > PlayerModels;	//goes with the sniper
	/// <summary>
	/// Local position given to the sniper when SnapToGoldenBulletCamera parents it under the
	/// camera.
	/// </summary>
	public Vector3 ArmOffset;

	
	public Transform CameraBone;
	public Transform WeaponAttachBone;


	/// <summary>
	/// Instantiated under the gun's Hlpr_Muzzle node by SpawnMuzzleFlash. Its Animator becomes
	/// m_MuzzelFlashAnimator.
	/// </summary>
	public GameObject muzzleFlashPrefab;
	/// <summary>
	/// Overwritten by SpawnMuzzleFlash. TriggerShoot sets its OnFire trigger only while its object
	/// is active in the hierarchy.
	/// </summary>
	public Animator m_MuzzelFlashAnimator;
	protected Animator m_Animator;
	private Transform m_Cam_Position;
	// Debug vars
	public int debugLevel = 0;
	
	/// <summary>
	/// Static cheat flags read from the player profile on the mission-load event; they are shared
	/// across all instances.
	/// </summary>
	public static bool GodModeOn = false;
	public static bool UnlimitedTime = false;

	
	/// <summary>
	/// PinchZoomSpeed scales the pinch ratio. For example, fingers moving from 200 to 180 px apart
	/// at speed 2 give (1 − 180/200) × 2 = 0.2, which is added to the zoom slider.
	/// </summary>
	[Header("Touch Input")]
	[Tooltip("Zoom speed using 2 fingers")]
	public float PinchZoomSpeed;
	
	
	
	/// <summary>
	/// Reset to 0.001 on each change of zoom state and decreased while a scope-up or scope-down
	/// state plays.
	/// </summary>
	private float m_AnimOverlapseTimer;

	/// <summary>
	/// Finger id that currently owns aiming, or -1 when none does. A different single finger
	/// cancels the gesture.
	/// </summary>
	private float m_ScrollFingerId;
	/// <summary>
	/// Distance between the two pinch fingers on the previous step. Zero means there is no baseline
	/// yet, so the first pinch step only records it.
	/// </summary>
	private float m_PinchDistance;
	/// <summary>
	/// Counts consecutive steps with two or more valid touches. Pinch zoom starts only on the fifth
	/// such step, and the count resets on any step whose touches include fewer than two valid ones.
	/// </summary>
	private int m_ValidateSecondTouch;
	/// <summary>
	/// FingerIds holds finger ids that aiming and pinching ignore. Each step removes ids that are
	/// no longer touching, so the whole list empties when all fingers lift.
	/// </summary>
	[HideInInspector]
	public List<int> FingerIds;
	/// <summary>
	/// Rebuilt every step: the ids of all current touches, and the indices of touches whose ids are
	/// not in FingerIds. Both are preallocated for 10 entries.
	/// </summary>
	private List<int> m_ActiveFingers;
	private List<int> m_ValidTouchIndices;
	
	/// <summary>
	/// While LockControls is true, NeedEarlyExit stops FixedUpdate before any aiming. Two-step
	/// missions set it during gun setup and clear it on the mission-load event.
	/// </summary>
	[HideInInspector]
	public bool LockControls;

	private static Sniper _Instance;

	private PlayerTargetController m_PlayerTargetController;
	private MPPlayerAIController m_MPPlayerAIController;

	/// <summary>
	/// World point the view turns toward before control resumes. Vector3.zero is the value that
	/// means no warp.
	/// </summary>
	Vector3 WarpToTarget;

	// Used by new game flow at run time.
	private Camera WeaponCamera;
	
	[HideInInspector]
	public bool isInitialized;

	// MP Solo Debug
	private static bool LoadedFromSceneOnce;

	[HideInInspector]
	public bool isDroneMission;

	[HideInInspector]
	public bool RenderersEnabled;
	
	/// <summary>
	/// Gun renderers, including inactive ones, cached on the first ShowMesheRenderers call that
	/// finds a gun. Awake sets it to null.
	/// </summary>
	private Renderer[] Renderers;

	private InteractiveObject InteractiveObject;

	/// <summary>
	/// Fractional seconds spent zoomed. Every whole second moves into the TotalSecondsZoomedIn
	/// stat, so 2.3 s gained in one step adds 2 and leaves 0.3.
	/// </summary>
	private float m_ZoomInTimer;
	private bool EnableLog;

	/// <summary>
	/// Weapon camera FOV endpoints, blended by the animator's FOV float during scope states on
	/// support assault and support shotgun missions.
	/// </summary>
	private float WeaponCameraZoomedFOV = 14f;
	private float WeaponCameraNonZoomedFOV = 30f;

	#region Accessors
	public static Sniper Instance
	{
		get
		{
			return _Instance;
		}
	}
	
	public Transform gunMuzzleTransform
	{
		get
		{
			return GunMuzzle;
		}
	}

	public Transform gunTransform
	{
		get
		{
			// Needs a spawned gun; GunInstance stays null on drone missions and until
			// SpawnGunCoroutine finishes.
			return GunInstance.transform;
		}
	}

	#endregion


	/// <summary>
	/// Finds scene objects by name (Camera_Weapon, Cam_Position, the PostEffects under the main
	/// camera), so they must exist when the sniper wakes. It resets shot, touch and ammo state,
	/// publishes this as the singleton and registers OnFlowEvent, where the gun setup happens. When
	/// booting straight into a mission or without a loading screen, it loads the Common scene
	/// additively once per run, guarded by the static LoadedFromSceneOnce.
	/// </summary>
	private void Awake()
	{
		WeaponCamera = GameObject.Find("Camera_Weapon").GetComponent<Camera>();
		m_Cam_Position = Utils.RecursiveFind(transform, "Cam_Position");

		
		colorCorrection3dLUT = Camera.main.GetComponentInChildren <PostEffects>().colorCorrection;

		Renderers = null;
		RenderersEnabled = true;

		InteractiveObject = GetComponent<InteractiveObject>();
		ResetHitStreak();
		FireTimer = 0;
		FireDelay = 0;
		
		KillsOnLastShot = new List<Casualty>();
		BulletEndPoints = new List<Vector3>(); 

		m_ActiveFingers = new List<int>(10);
		m_ValidTouchIndices = new List<int>(10);
		
		// If no scoped renderer was assigned, it takes one from the scene and disables it, so the
		// scope view stays off until the FixedUpdate logic turns it on.
		if( scopedRenderer == null )
		{
			scopedRenderer = FindObjectOfType< ScopedRenderer >();
			ToggleScopedRenderer(false);
		}
		
		m_ScrollFingerId = -1;
		
		AmmoLeft=0;
		SetHollowPointRounds(0);
		m_Zooming = false;
		Reloading = false;
					
		FingerIds = new List<int>();
		
		m_Animator = GetComponentInChildren<Animator>();

		_Instance = this;
		SingletonList.Add(_Instance);
		
		// The static flag limits this additive load to the first sniper that wakes under these
		// conditions.
		if(FlowManager.BootFromMission
			|| !LoadingScreen.Exists())
		{
			if(!LoadedFromSceneOnce)
			{
				LoadedFromSceneOnce = true;
				UnityEngine.SceneManagement.SceneManager.LoadScene("Common", UnityEngine.SceneManagement.LoadSceneMode.Additive);
				FlowManager.BootFromMission = false;
			}
		}

		FlowManager.Register(OnFlowEvent, 1000);
	}

	/// <summary>
	/// Removes the singleton entry and clears the static Instance, so Sniper.Instance returns null
	/// afterwards. OnDestroy calls it last.
	/// </summary>
	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
	
	/// <summary>
	/// Loads the mission's per-mission graphics scenes additively from its asset bundle, each one
	/// after the previous finishes, and then marks LoadingScreen.DebugScenesLoaded.
	/// </summary>
	IEnumerator LoadExtraScenes()
	{
		MissionData currentMission = MissionManager.Instance.CurrentMission;
		int numPerMissonGraphicsScenes = currentMission.perMissionGraphicsScenes.Length;

		LoadingScreen.LoadingDebugScenes = true;
		
		for (int i = 0; i < numPerMissonGraphicsScenes; ++i)
		{
			AssetBundles.AssetBundleLoadOperation abop = AssetBundles.AssetBundleManager.LoadLevelAsync(currentMission.Bundle, currentMission.perMissionGraphicsScenes[i], additive: true);
			yield return StartCoroutine(abop);
		}
		
		LoadingScreen.DebugScenesLoaded = true; 
	}
	
	/// <summary>
	/// Assault and shotgun guns get the zoom toggle and never the slider. Every other gun type gets
	/// the slider and never the toggle; show sets only the control that applies.
	/// </summary>
	public void DisplayZoomSlider(bool show)
	{
        if (SniperGun.Type == Gun.GunType.Assault || SniperGun.Type == Gun.GunType.Shotgun)
        {
            UIManager.Instance.ZoomSliderKnob.transform.parent.gameObject.SetActive(false);
            UIManager.Instance.ZoomToggle.SetActive(show);
        }
        else
        {
            UIManager.Instance.ZoomSliderKnob.transform.parent.gameObject.SetActive(show);
            UIManager.Instance.ZoomToggle.SetActive(false);
        }
	}


	/// <summary>
	/// True for missions that are neither assault missions nor drone missions. In these, controls
	/// and shoot UI stay hidden until the mission-load event.
	/// </summary>
	bool TwoStepsUIInitialization()
	{
		return !(MissionManager.Instance.CurrentMission is AssaultMissionData) && !isDroneMission;
	}

	/// <summary>
	/// After a fixed 5 s wait, loads this gun's blueprint and, in multiplayer, the blueprint of the
	/// gun listed at playerInfo[1], one after the other.
	/// </summary>
	IEnumerator LoadBlueprint()
	{
		yield return new WaitForSeconds(5);
		yield return CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(SniperGun.name));
		if(MultiplayerManager.Instance != null)
		{
			string otherGun = MultiplayerManager.Instance.missionStatus.playerInfo[1].gun;
			yield return CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(otherGun));
		}
	}

	/// <summary>
	/// The mission-load event, which is OnPostBoot when booting from a mission and OnLoadMission
	/// otherwise, unlocks two-step controls, attaches the camera, registers the sniper with the UI
	/// and scripts, and raises OnSniperInitialized. The OnSniperInitialized branch selects the gun,
	/// loads its stats, fills the magazine, starts spawning the model, applies color correction,
	/// sound and perks, and sets up the zoom UI.
	/// </summary>
	void OnFlowEvent(FlowEvent onEvent)
	{
		if(onEvent == FlowEvent.OnSniperInitialized)
		{
			MissionData currentMission = MissionManager.Instance.CurrentMission;
			// A null current mission counts as not a drone mission.
			isDroneMission = currentMission != null && currentMission.RequiredGun == Gun.GunType.Drone;
			SniperCameraCollection gun = CameraManager.Instance.current as SniperCameraCollection;
			gun.useDroneTracerCamera = isDroneMission;

			gun.ToggleEnabled(true);
			
			if (FlowManager.BootFromMission)
			{
				StartCoroutine(LoadExtraScenes());
			}
			
			if(isDroneMission)
			{
				AddGun("DroneGunData",false);
				// On drone missions the tiny positive percent takes UpdateZoom's zoomed branch,
				// giving about 60 / MinZoom, halved by SetZoom. With MinZoom 2 that is 30 halved
				// to 15, and m_Zooming becomes true.
				ZoomedFOV = NormalFOV;
				UpdateZoom(0.00001f);
			}
			else
			{
				AddGun(WeaponManager.Instance.CurrentMissionGun.name, false);
				ZoomedFOV = NormalFOV;
			}
			
			UIManager.Instance.StopReloadButton.gameObject.SetActive(false);
			
			// Two-step missions start locked, with the shoot, reload and ammo UI hidden. The
			// mission-load branch unlocks controls, and UpdateShootButton later shows the shoot
			// button and ammo UI again.
			if(TwoStepsUIInitialization())
			{
				LockControls = true;
				UIManager.Instance.ShootButton.gameObject.SetActive(false);
                UIManager.Instance.ReloadButton.gameObject.SetActive(false);
				UIManager.Instance.AmmoUI.SetActive(false);
			}

			// Reads the stats that AddGun just loaded, so AddGun must run first.
			SetAmmoLeft(m_GunStats.Mag);
			// The spawn is a coroutine, so GunInstance, GunMuzzle and the animator controller are
			// still unset when this handler returns.
			SpawnGun(0);
			SetCollorCorrectionOverride();

			DriftingData.StartDrift();

			SniperAudio.Initialize(m_SniperGun);

			if (FlowManager.BootFromMission)
			{
				StartCoroutine(LoadBlueprint());
			}

			if(TwoStepsUIInitialization())
			{
				DisplayZoomSlider(false);
			}
			else
			{
				DisplayZoomSlider(true);
			}

			EnableLog = true;

			// Perk effects are equipped here only in multiplayer. OnDestroy unequips them whatever
			// the mode.
			if(MultiplayerManager.Instance != null)
			{
				ActivatePerkEffects();
			}
		}
		else if(	(FlowManager.BootFromMission && onEvent == FlowEvent.OnPostBoot)
			|| (!FlowManager.BootFromMission && onEvent == FlowEvent.OnLoadMission))
		{
			// Mission-load branch: from here the sniper becomes controllable.
			if(TwoStepsUIInitialization())
			{
				LockControls = false;
			}
			GodModeOn = GameClient.PersistentData.PlayerProfile.Instance.cheat.godMode;
			UnlimitedTime = GameClient.PersistentData.PlayerProfile.Instance.cheat.unlimitedTime;

			// Switches to the sniper camera set and parents the camera to Cam_Position before the
			// sniper registers with the UI.
			CameraManager.Instance.SwitchToCamera(SniperCameraCollection.uid);
			
			SnapToCamera();
			UIManager.Instance.RegisterHero(this);
			
			InteractiveObject.Init();
			InteractiveObject.Name = "Sniper";
			
			GetComponent<TargetController>().AIProof = true;
			
			ScriptManager.Instance.SpawnedInstances.Add("Sniper", InteractiveObject);
			
			// Raises the event handled by the OnSniperInitialized branch above; isInitialized is
			// set after the call returns.
			FlowManager.TriggerEvent(FlowEvent.OnSniperInitialized);

			isInitialized = true;

			if(GetComponent< AnimationClipOverrides >() != null)
			{
				GetComponent< AnimationClipOverrides >().TriggerOverride();
			}
		}
	}

	/// <summary>
	/// Marking runs every rendered frame, while aiming and the timers run in FixedUpdate.
	/// </summary>
	void Update()
	{
		Mark();
	}
	
	/// <summary>
	/// Runs each physics step in this order: cover, early exits, warp turn, reload and rebolt
	/// timers, renderer visibility and FOV from the animator state, zoom-time stats, and then touch
	/// input turned into rotation with clamping, recoil and drift. Time.deltaTime inside
	/// FixedUpdate is the fixed timestep.
	/// </summary>
	void FixedUpdate()
	{

		FireTimer -= Time.deltaTime;

		// Need to render scopes all the time
		if(SniperGun != null)
		{
			if(SniperGun.Type == Gun.GunType.Assault || SniperGun.Type == Gun.GunType.Shotgun)
			{
				// Assault and shotgun guns take cover whenever unzoomed and alive, but only while
				// no reload runs, because StartReload and OnReloadDone set cover themselves.
				if(CurrentReloadStep == ReloadStep.None)
				{
					ApplyCover( !IsZoomed() && InteractiveObject.CurrentHitPoints > 0);
				}
			}
		}

		// Everything below is skipped while paused, on the mission summary, without a main camera,
		// during a camera override, when dead or while controls are locked.
		if(NeedEarlyExit()) return;

		// Turn towards a warp target before handing control back
		if( WarpToTarget != Vector3.zero )
		{
			// Moves 10 × DeltaTime of the way toward the target direction each step and returns
			// before any input is read. Once the two forward vectors differ by less than 0.0005,
			// the warp ends and drift restarts.
			Vector3 currentForward = Instance.transform.forward;
			Vector3 targetForward = (WarpToTarget - Instance.transform.position).normalized;
			
			if( (currentForward - targetForward).magnitude < 0.0005f )
			{
				WarpToTarget = Vector3.zero;
				DriftingData.StartDrift();
			}
			else
			{
				Instance.transform.forward = Vector3.Lerp(currentForward, targetForward, ScriptManager.Instance.DeltaTime * 10f);
				// Keeps RotationAngle matched to the turned transform, so normal aiming continues
				// from the warped heading instead of snapping back.
				RotationAngle = Instance.transform.eulerAngles;
				return;
			}
		}

		// Reload and Rebolt timers
		if( ReloadTimer > 0 )
		{
			ReloadTimer -= Time.deltaTime;
			if( ReloadTimer <= 0 )
			{
				StartReload();
			}
		}
		
		if( ReboltTimer > 0 )
		{
			ReboltTimer -= Time.deltaTime;
			if( ReboltTimer <= 0 )
			{
				StartRebolt();
			}
		}
		
		// Update FOV
		if( m_Animator != null && m_Animator.runtimeAnimatorController != null )
		{
			// Names of layer 0 animator states decide both renderer visibility and the FOV source
			// below.
			AnimatorStateInfo state = m_Animator.GetCurrentAnimatorStateInfo(0);
			bool scopedAnim = state.IsName("ScopeDown") || state.IsName("ScopeUp");
			
			if(scopedAnim)
			{
				// While scoping up or down, the scope view is hidden and the gun and arms are
				// shown.
				m_AnimOverlapseTimer -= Time.deltaTime;
				
				ToggleScopedRenderer(false);
				ShowMesheRenderers(true);
			}
			else
			{
				// A sniper rifle idling in the scope with no golden bullet in flight hides the gun
				// and arms; other gun types keep them visible.
				bool isSniper = SniperGun.Type == Gun.GunType.Sniper;	// don't show weapon model when zoomed in with snipers but not using bullet cam
				bool inZoomInAnim = state.IsName("ScopeIdle") && !GoldenBullet.Instance.gameObject.activeInHierarchy && isSniper;

				ShowMesheRenderers(!inZoomInAnim);

				if(scopedRenderer != null)
				{
					// The scope view is shown only while the models are hidden and no golden
					// bullet is active.
					ToggleScopedRenderer(RenderersEnabled == false && GoldenBullet.Instance.gameObject.activeInHierarchy == false);
				}
			}
						
			// FOV eases toward its target only in ScopeIdle, outside a pending or outgoing rebolt.
			// At ZoomSpeed 5 and a 0.02 s step, it closes 10% of the gap each step.
			if( CurrentReboltStep != ReboltStep.NeedRebolt
				&& CurrentReboltStep != ReboltStep.ReboltOut && state.IsName("ScopeIdle") )
			{
				// Only tween FOV when in neutral animation
                if (IsZoomed() && !m_IgnoreZoomValue)
                {
                    CameraManager.Instance.fieldOfView = Mathf.Lerp(CameraManager.Instance.fieldOfView, ZoomedFOV, Time.deltaTime * m_SniperGun.ServerData.ZoomSpeed);
                }
                else
                {
                    CameraManager.Instance.fieldOfView = Mathf.Lerp(CameraManager.Instance.fieldOfView, NormalFOV, Time.deltaTime * m_SniperGun.ServerData.ZoomSpeed);
                }
			}
			
			if( state.IsName("ScopeUp") || state.IsName("ReloadToScope") || state.IsName("ReboltToScope") )
			{
				// Scope-up states set FOV directly from the animator's FOV curve: a factor of 0
				// gives startingZoomValue and 1 gives ZoomedFOV.
				float Factor = m_Animator.GetFloat("FOV");
				CameraManager.Instance.fieldOfView = Mathf.Lerp( startingZoomValue, ZoomedFOV, Factor );


				// need to update WeaponCam fov as well because it is independent and rendering the weapon gun model
				if( MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.SupportAssault
				   || MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.SupportShotgun)
				{
					WeaponCamera.fieldOfView = Mathf.Lerp( WeaponCameraNonZoomedFOV, WeaponCameraZoomedFOV, Factor );
				}
			}
			// Scope-down states blend from NormalFOV at factor 0 to startingZoomValue at factor 1.
			if( state.IsName("ScopeDown") || state.IsName("ScopeToReload") || state.IsName("ScopeToRebolt") )
			{
				float Factor = m_Animator.GetFloat("FOV");
				CameraManager.Instance.fieldOfView = Mathf.Lerp( NormalFOV, startingZoomValue , Factor );

				// need to update WeaponCam fov as well because it is independent and rendering the weapon gun model
				if( MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.SupportAssault
				   || MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.SupportShotgun)
				{
					WeaponCamera.fieldOfView = Mathf.Lerp( WeaponCameraNonZoomedFOV, WeaponCameraZoomedFOV, Factor );
				}
			}
		}

		if(IsZoomed())
		{
			m_ZoomInTimer += Time.deltaTime;

			// A while loop, so a step longer than a second still credits every whole second.
			while(m_ZoomInTimer > 1.0f)
			{
				m_ZoomInTimer -= 1.0f;
				
				StatManager.Instance["TotalSecondsZoomedIn"].count += 1;
			}
		}

		// While the golden bullet flies, aiming, clamping, recoil recovery and the shoot button
		// are all frozen.
		if( GoldenBullet.Instance.gameObject.activeInHierarchy )
		{
			return;
		}
		
		if( SnapCameraOnBulletGone )
		{
			SnapCameraOnBulletGone = false;
			SnapToGoldenBulletCamera();
		}
		
		Vector3 Angle = RotationAngle;
		
		bool didMove = false;
		
		float TargetLookSpeed = FreeLookSpeed;
		
		if(IsZoomed() && !m_IgnoreZoomValue)
		{
			// Zoomed look speed follows FOVFactor. With ZoomedFOV 10 and NormalFOV 60, the speed
			// is one sixth of FreeLookSpeed before ZoomedLookSpeedFactor is applied.
			TargetLookSpeed = FreeLookSpeed * FOVFactor() * ZoomedLookSpeedFactor;
		}
		
		// Use the gun's touchpad sensitivity while aiming, otherwise fall back to the options value.
		float touchSensitivity = float.NaN;
		
		var zoomSlider = UIManager.Instance.ZoomSliderKnob;
		// Pinch zoom acts only while the slider is visible, so assault and shotgun guns, which
		// show the toggle instead, cannot pinch-zoom.
		bool sliderShowing = zoomSlider.transform.parent.gameObject.activeInHierarchy;

		m_ActiveFingers.Clear();
		m_ValidTouchIndices.Clear();
		
		if(Input.touchCount > 0)
		{
			// Every touch is recorded as active. Only touches whose ids are not in FingerIds are
			// valid for aiming or pinching, and they are kept in touch order.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch theTouch = Input.GetTouch(i);
				m_ActiveFingers.Add(theTouch.fingerId); 
				
				if(FingerIds.Contains(theTouch.fingerId))
				{
					continue;
				}
				// find first… only need the first two touches.
				m_ValidTouchIndices.Add(i);
				
			} // for each touch

			// Two or more valid touches form a pinch. Once confirmed and enabled in the profile,
			// it cancels aiming and uses the first two valid touches.
			if (m_ValidTouchIndices.Count > 1) 
			{
				if(++m_ValidateSecondTouch > 4 
				   && GameClient.PersistentData.PlayerProfile.Instance.pinchToZoom)
				{
					if(sliderShowing)
					{
						Aiming = UIManager.MovementRequest.None;
						
						var firstTouch = Input.GetTouch(m_ValidTouchIndices[0]);
						var lastTouch = Input.GetTouch (m_ValidTouchIndices[1]);

						var computed = firstTouch.position - lastTouch.position;
						float distance = computed.magnitude;
		
						// Fingers spreading apart give a negative value and pull the slider down;
						// pinching in pushes it up.
						if (m_PinchDistance != 0)
						{
							float newPinch = (1f-(distance/m_PinchDistance))*PinchZoomSpeed;
							zoomSlider.SetValueDelta(newPinch);
						}
		
						m_PinchDistance = distance;
					}
				}
			}
			else if (m_ValidTouchIndices.Count == 1) 
			{
				// Exactly one valid touch drives aiming and clears the pinch state.
				m_ValidateSecondTouch = 0;
				m_PinchDistance = 0;
							
				Touch theTouch= Input.GetTouch(m_ValidTouchIndices[0]);
							
				// If ScrollFingerId was set and not this finger then cancel gesture
				if(m_ScrollFingerId >= 0 && m_ScrollFingerId != theTouch.fingerId)
				{
					Aiming = UIManager.MovementRequest.None;
				}
				
				if(theTouch.phase == TouchPhase.Began || theTouch.phase == TouchPhase.Moved || theTouch.phase == TouchPhase.Stationary)
				{
					if(Aiming == UIManager.MovementRequest.None) 
					{
						// First contact asks UIManager for the finger and remembers its id for the
						// ownership check above.
						Aiming = UIManager.Instance.RequestMovement(theTouch.fingerId, true);
						m_ScrollFingerId = theTouch.fingerId;
					}
					else if(Aiming == UIManager.MovementRequest.Pending)
					{
						// Keeps asking while Pending. On agreement, the current position becomes
						// the drag origin, so the first move does not jump.
						Aiming = UIManager.Instance.RequestMovement(theTouch.fingerId, false);
						
						if(Aiming == UIManager.MovementRequest.Agreed)
						{
							LastAimPosition = theTouch.position;
						}
					}
					else if(Aiming == UIManager.MovementRequest.Agreed)
					{
                        // The drag is the last position minus the current position, so dir points
                        // opposite to the finger's motion.
                        Vector2 dir = new Vector2(LastAimPosition.x - theTouch.position.x, LastAimPosition.y - theTouch.position.y);
						MovementForce += dir;

						MovementForce *= FreeLookAdditiveFactor;
                        LastAimPosition = new Vector3(theTouch.position.x, theTouch.position.y, 0);
						
						touchSensitivity = m_SniperGun.ServerData.TouchpadSensitivity;
					}
				}
				else if(theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled)
				{
					// Lifting or cancelling the aiming finger releases aiming and the finger id.
					Aiming = UIManager.MovementRequest.None;
					m_ScrollFingerId = -1;
				}
			}
			else
			{
				// Touches exist but none is valid, because all are listed in FingerIds, so aiming
				// is released.
				m_ValidateSecondTouch = 0;
				Aiming = UIManager.MovementRequest.None;
				m_ScrollFingerId = -1;
			}
		}	// null check
		
		// Iterates backwards so that RemoveAt does not skip entries.
		for(int i=FingerIds.Count-1;i>=0;i--)
		{
			if(!m_ActiveFingers.Contains(FingerIds[i]))
			{
				FingerIds.RemoveAt(i);
			}
		}
		
		if(MovementForce.sqrMagnitude > 0)
		{
			// The force decays before it is used. At attenuation 0.9, (20, 0) becomes (18, 0);
			// below length 1 it stops, and above MaximumGestureSpeed it is scaled down to that
			// length with its direction kept.
			MovementForce *= LookSpeedAttenuation;

			if ( MovementForce.sqrMagnitude <= 1.0f )
			{
				MovementForce = Vector2.zero;
			}
			
			if(VisionClamping != null && MovementForce.sqrMagnitude > VisionClamping.MaximumGestureSpeed*VisionClamping.MaximumGestureSpeed)
			{
				MovementForce = MovementForce.normalized*VisionClamping.MaximumGestureSpeed;
			}
		

			// NaN marks that no drag set a gun sensitivity this step. The profile fallback is
			// capped at 1, so a profile value of 1.4 acts as 1.
			if(float.IsNaN(touchSensitivity))
			{
				touchSensitivity = Mathf.Min(1.0f, GameClient.PersistentData.PlayerProfile.Instance.touchSensitivity);
			}

			// Apply Move Force
			Angle.y -= MovementForce.x * TargetLookSpeed * touchSensitivity * Time.deltaTime;
			// Horizontal drag turns yaw and vertical drag turns pitch. A finger moving 10 px right
			// gives MovementForce.x of about −10, which raises Angle.y and turns the view right;
			// moving up lowers Angle.x, which pitches the view up.
			Angle.x += MovementForce.y * TargetLookSpeed * touchSensitivity * Time.deltaTime;
			didMove = true;
		}
		

		// The whole aim update below also needs a clamping region and a living sniper; without
		// them the rotation is not rebuilt.
		if( GoldenBullet.Instance.gameObject.activeInHierarchy == false )
		{
			// Adjust angle as needed
			
			if(VisionClamping != null && InteractiveObject.CurrentHitPoints > 0)
			{
				// Finds the share of the move the region allows. GetMovePercentage is 1 on an axis
				// inside the limits; if the candidate is out of bounds on an axis and no closer
				// than now, only the average of the two percentages of the move is kept.
				if(didMove)
				{
					// Apply to vision
					
					// Work out movement by projecting a new angle
					Vector2 before = VisionClamping.GetMovePercentage(CameraManager.Instance.transform.forward, CameraManager.Instance.transform.right);
					Vector2 after = VisionClamping.GetMovePercentage(Quaternion.Euler(Angle) * Vector3.forward,Quaternion.Euler(Angle) * 
					                                                 Vector3.right);
					
					// Find ratio of movement that can be achieved
					float xRatio = 1;
					float yRatio = 1;
					
					if(after.x == 1 && after.y == 1)
					{
						// Do nothing - target is within limitations
					}
					else
					{
						if(before.x >= after.x)
						{
							// For example, before.x 0.8 and after.x 0.6 give xRatio 0.7, so 70% of
							// the yaw change is kept.
							xRatio = (before.x + after.x)*0.5f;
						}
						if(before.y >= after.y)
						{
							yRatio = (before.y + after.y)*0.5f;
						}
					}
					
					Vector3 Delta = Angle - RotationAngle;
					// yRatio scales the pitch (x) delta and xRatio scales the yaw (y) delta,
					// because the region's horizontal percentage governs yaw.
					Delta.x = Delta.x * yRatio;
					Delta.y = Delta.y * xRatio;

					RotationAngle += new Vector3(Delta.x, Delta.y, 0);
				}

				if(VisionClamping != null)
				{
					
					
					// Pulls back toward the region while the player is not dragging, or always
					// when AlwaysApplyClampSpeed is set. Any drag force is discarded while the
					// view is out of bounds on an axis.
					if(Aiming != UIManager.MovementRequest.Agreed || AlwaysApplyClampSpeed)
					{
						// Following apply a passive force to zoom back so that we stay within boundaries
						Vector3 CurrentLook = Quaternion.Euler(RotationAngle) * Vector3.forward;
						
						Vector3 CurrentRight = Quaternion.Euler(RotationAngle) * Vector3.right;
						
						Vector2 MovePercentage = VisionClamping.GetMovePercentage(CurrentLook, CurrentRight);
						
						// The pull grows with the distance outside. At ResetSpeed 30, a 0.02 s
						// step and MovePercentage.x 0.5, yaw moves 30 × 0.02 × 0.5 = 0.3 degrees,
						// in the direction chosen by DotH.
						float ApplyForce = VisionClamping.ResetSpeed*Time.deltaTime;
						
						if(MovePercentage.x != 1)
						{
							float Sign = 1;
							if(VisionClamping.DotH(CurrentLook) > 0)
							{
								Sign = -1;
							}
							RotationAngle.y += Sign * ApplyForce * (1 - MovePercentage.x);
							
							// If player is trying to push outside bounds, then we apply some force back
							MovementForce = Vector3.zero;
						}
						if(MovePercentage.y != 1)
						{
							float Sign = 1;
							if(VisionClamping.DotV(CurrentLook) < 0)
							{
								Sign = -1;
							}
							RotationAngle.x += Sign * ApplyForce * (1 - MovePercentage.y);
							
							// If player is trying to push outside bounds, then we apply some force back
							MovementForce = Vector3.zero;
						}
					}
				}

				// Each step, recoil loses RecoilRecovery × deltaTime of its size on each axis.
				Recoil.x = Mathf.Lerp(Recoil.x,0,Time.deltaTime*m_SniperGun.ServerData.RecoilRecovery);
				Recoil.y = Mathf.Lerp(Recoil.y,0,Time.deltaTime*m_SniperGun.ServerData.RecoilRecovery);
				
				Vector3 UpDownAngle = Vector3.zero;
				
				if( IsZoomed() )
				{
					// Drift sway is computed only while zoomed and stays zero otherwise.
					UpDownAngle = DriftingData.UpdateDrift();
				}

				// Recoil and drift are added here but never written into RotationAngle, so when
				// they return to zero the view returns to the steered angle.
				transform.rotation = Quaternion.Euler(RotationAngle + Recoil + UpDownAngle);

				UpdateShootButton();
			}
		}
		
	}
	
	
	/// <summary>
	/// Shows the shoot button and ammo UI again if they are hidden, as in two-step missions. The
	/// fill is full when unzoomed and otherwise the remaining fire-timer share: 0.6 s left of 1.2 s
	/// gives 0.5.
	/// </summary>
	public void UpdateShootButton()
	{
		
		if(UIManager.Instance.ShootButton.gameObject.activeInHierarchy == false)
		{
			UIManager.Instance.ShootButton.gameObject.SetActive(true);
			UIManager.Instance.AmmoUI.SetActive(true);
		}
		
		if( !IsZoomed() )
		{
			UIManager.Instance.ShootButtonFill.fillAmount = 1;
		}
		else
		{
			UIManager.Instance.ShootButtonFill.fillAmount = FireTimer / FireDelay;
		}


	}

	/// <summary>
	/// Unregisters the flow callback, unequips perks and uninitializes the interactive object
	/// before dropping the singleton.
	/// </summary>
	void OnDestroy()
	{
		FlowManager.Unregister(OnFlowEvent);
		
		DeactivatePerkEffects();
		
		InteractiveObject.Uninit();
		
		GunInstance = null;

		Destroy();
	}

	public void TriggerFireRate()
	{
	
	}
	
	/// <summary>
	/// A shot is allowed once FireTimer has counted down to zero or below.
	/// </summary>
	public bool FireRateAllowsShot()
	{
		return ( FireTimer <= 0 );
	}
	
	/// <summary>
	/// Records the victim for the current shot through Casualty.AddVictim and returns true.
	/// </summary>
	public bool AddCasuality(InteractiveObject victim, Vector3 trajectory, float distance = 0f)
	{
		Casualty.AddVictim(victim, distance, ref KillsOnLastShot);
		return true;
	}
	
	/// <summary>
	/// Scans the whole list without stopping early and returns true if the victim is anywhere among
	/// this shot's casualties.
	/// </summary>
	public bool IsCasualty(InteractiveObject victim)
	{
		bool Found = false;
		
		for ( int i = 0; i < KillsOnLastShot.Count; i++ )
		{
			Found |= (KillsOnLastShot[i].Victim == victim);
		}
		
		return Found;
	}
	
	/// <summary>
	/// The checks run in order and the first match returns true. A missing main camera also hides
	/// the scope view.
	/// </summary>
	public bool NeedEarlyExit()
	{
		if (Time.timeScale == 0f)
        {
            return true;
        }

		if( UIManager.Instance == null
			|| UIManager.Instance.MissionSummary.gameObject.activeInHierarchy)
		{

			return true;
		}
		
		if(CameraManager.Instance.main == null)
		{
			ToggleScopedRenderer(false);
			return true;
		}
		
		// Advancing the override here means it only animates on steps that reach this check.
		if(m_CameraOverride != null)
		{
			UpdateCameraOverride();
			return true;
		}
		
		if( InteractiveObject.CurrentHitPoints <= 0 )
		{
			return true;
		}
		
		if(Instance.LockControls)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Reparents the shared camera rig while keeping its world pose.
	/// </summary>
	public void SetParent(Transform parent)
	{
		CameraManager.Instance.transform.SetParent(parent, true);
	}
	
	public bool CanTargetPlayer()
	{
		return GetComponent<PlayerTargetController>().CanTargetPlayer();
	}
	
	public PlayerTargetController GetPlayerController()
	{
		return GetComponent<PlayerTargetController>();
	}
	
	/// <summary>
	/// Equips each perk whose upgradesNeeded is at most the gun level plus one; a gun at level 2
	/// enables perks that need up to 3.
	/// </summary>
	public void ActivatePerkEffects()
	{
		
		foreach( Gun.PerkInfo perkInfo in SniperGun.Perks )
		{
			if( perkInfo.perk != null 
				&& (WeaponManager.Instance.GetGunLevel(SniperGun.name) + 1 >= perkInfo.upgradesNeeded) )
			{
				
				perkInfo.perk.OnEquip( 1 );
			}				
		}
	}
	
	/// <summary>
	/// Unequips each perk whose upgradesNeeded is at most the gun level, or every non-null perk
	/// when WeaponManager no longer exists.
	/// </summary>
	public void DeactivatePerkEffects()
	{
		if( SniperGun != null )
		{
			foreach( Gun.PerkInfo perkInfo in SniperGun.Perks )
			{
				if(perkInfo.perk != null )
				{
					if( WeaponManager.Instance == null || (WeaponManager.Instance.GetGunLevel(SniperGun.name)) >= perkInfo.upgradesNeeded )
					{
						perkInfo.perk.OnUnequip( false );
					}
				}				
			}
		}
	}
	
	/// <summary>
	/// Looks up the CoverController on the singleton's object and does nothing if none is attached.
	/// </summary>
	public void ApplyCover(bool inCover)
	{
		CoverController Cover = Instance.gameObject.GetComponent<CoverController>();
		
		if(Cover != null)
		{
			if(inCover)
			{
				Cover.TryEnableCover();
			}
			else
			{
				Cover.DisableCover(); 
			}
		}
	}
	
	/// <summary>
	/// Toggles the gun renderers and the player model renderers together. RenderersEnabled records
	/// the state, which Mark and the scope-view choice in FixedUpdate read.
	/// </summary>
	public void ShowMesheRenderers(bool enabled)
	{
		if(GunInstance != null )
		{
			if(Renderers == null)
			{
				Renderers = GunInstance.GetComponentsInChildren < Renderer >(true);
			}
			for( int i=0; i<Renderers.Length; i++ )
            {
                Renderers[i].enabled=enabled;
            }
		}
		
		for( int i=0; i < PlayerModels.Count; i++ )
		{
			Renderer renderer = PlayerModels[i].GetComponent<Renderer>();
			
			renderer.enabled = enabled;
		}


		RenderersEnabled = enabled;
	}
	
	private void ToggleScopedRenderer( bool toggle ) {
		if( scopedRenderer != null ) {
			scopedRenderer.enabled = toggle;
		}
	}
	
	/// <summary>
	/// In revert mode, it reattaches the camera to the recorded parent if it is detached, then
	/// eases local position and forward back; within 0.01 units it snaps the forward, restores the
	/// scope view and drops the override. Otherwise it detaches the camera, eases FOV to normal,
	/// turns toward the target and, once aligned, closes in.
	/// </summary>
	void UpdateCameraOverride()
	{
		if(m_CameraOverride == null) return;
		
		if(m_CameraOverride.revert)
		{
			float epsilon = 0.01f;
			
			// Reset parent and return back
			if(CameraManager.Instance.transform.parent == null && m_CameraOverride.ParentNode != null)
			{
				CameraManager.Instance.transform.SetParent(m_CameraOverride.ParentNode, true);
			}
			
			CameraManager.Instance.transform.localPosition = Vector3.Lerp(
				CameraManager.Instance.transform.localPosition,
				m_CameraOverride.OriginalLocalPosition,
				Time.deltaTime * m_CameraOverride.CloseInSpeed);
			
			CameraManager.Instance.transform.forward = Vector3.Lerp(
				CameraManager.Instance.transform.forward,
				m_CameraOverride.OriginalForward, Time.deltaTime * m_CameraOverride.CloseInSpeed);
			
			// Detect close enough and stop
			if(Vector3.Distance(CameraManager.Instance.transform.localPosition,m_CameraOverride.OriginalLocalPosition) < epsilon)
			{
				CameraManager.Instance.transform.forward = m_CameraOverride.OriginalForward;
				
				ToggleScopedRenderer(m_CameraOverride.OriginalReticle);
				
				m_CameraOverride = null;
			}
		}
		else
		{
			if(CameraManager.Instance.transform.parent != null)
			{
				// Detaches once, keeping the world pose, so the move happens in world space. The
				// reticle is hidden at that moment if the override asks for it.
				CameraManager.Instance.transform.SetParent(null, true);

                if (scopedRenderer.enabled && m_CameraOverride.HideReticle)
                {
                    ToggleScopedRenderer(false);
                }
			}
			
			// 1.5 × deltaTime per step closes about 3% of the FOV gap at a 0.02 s step.
			CameraManager.Instance.fieldOfView = Mathf.Lerp(CameraManager.Instance.fieldOfView, Instance.NormalFOV,Time.deltaTime * 1.5f);
			
			Vector3 directionToFaceTarget = m_CameraOverride.TargetWorldPosition - CameraManager.Instance.transform.position;
			Vector3 idealRotation = directionToFaceTarget.normalized;
			Vector3 updatedRotation = Vector3.Lerp(CameraManager.Instance.transform.forward,idealRotation,
			                                       Time.deltaTime * m_CameraOverride.RotationSpeed).normalized;
			
			CameraManager.Instance.transform.forward = updatedRotation;
			
			// Alignment is the cosine between the heading and the target direction. With LeadInPct
			// 0.95, the camera closes in only when it points within about 18 degrees of the
			// target.
			float alignment = Vector3.Dot(updatedRotation, idealRotation);
			
			// Start moving closer once we're faced in the right direction
			if(alignment >= m_CameraOverride.LeadInPct)
			{
				// The stop point sits CloseInDistance back along the heading, so a distance of 3
				// leaves the camera 3 units short of the target.
				Vector3 closerPosition = m_CameraOverride.TargetWorldPosition - 
					updatedRotation*m_CameraOverride.CloseInDistance;
				Vector3 newPosition = Vector3.Lerp(CameraManager.Instance.transform.position, closerPosition, 
				                                   Time.deltaTime * m_CameraOverride.CloseInSpeed);
				CameraManager.Instance.transform.position = newPosition;
			}
			else
			{
				m_CameraOverride.complete = true;
			}
		}
	}
	
	public bool HasCameraOverride()
	{
		return m_CameraOverride != null;
	}
	
	
	/// <summary>
	/// Ratio of zoomed to normal FOV, for example 15 / 60 = 0.25, used to slow look speed while
	/// zoomed.
	/// </summary>
	public float FOVFactor() 
	{
		return ZoomedFOV / NormalFOV;
	}
	
	/// <summary>
	/// Sets both the stored orientation and the steering angle, so the first aim step keeps this
	/// heading.
	/// </summary>
	public void SetInitialOrientation(Quaternion rotation)
	{
		InitialOrientation = rotation;
		RotationAngle = InitialOrientation.eulerAngles;
	}
	
	public void SetRotationAngle()
	{
		RotationAngle = transform.rotation.eulerAngles;
	}
	
	public void SetRotationAngle(float x, float y, float z)
	{
		RotationAngle = new Vector3(x,y,z);
	}
	
	/// <summary>
	/// Parents the camera rig to Cam_Position with a fixed local pose, then copies the sniper's
	/// rotation into RotationAngle so aiming continues from the current heading.
	/// </summary>
	public void SnapToCamera()
	{
		if(CameraManager.Instance.main != null)
		{
			CameraManager.Instance.transform.SetParent(m_Cam_Position, false);
			
			CameraManager.Instance.transform.localPosition = new Vector3(0.05288708f, 0f, 0.2353994f);
			CameraManager.Instance.transform.localRotation =  Quaternion.Euler(0f, 353.95f, 0f);

			SetRotationAngle();
		}
	}
	
	/// <summary>
	/// The reverse of SnapToCamera: the sniper becomes a child of the camera at ArmOffset with
	/// identity rotation, and RotationAngle is resynced.
	/// </summary>
	private void SnapToGoldenBulletCamera()
	{
		if(CameraManager.Instance.main != null)
		{
			transform.SetParent(CameraManager.Instance.transform, false);
			transform.localRotation = Quaternion.identity;
			transform.localPosition = ArmOffset;
			
			
			SetRotationAngle();
		}
	}
	
	/// <summary>
	/// Starts a camera override that hides the reticle.
	/// </summary>
	public void SetVictoryCamera(Vector3 targetPosition, float rotationSpeed, float closeInSpeed, 
	                             float closeInDistance, float leadInPct)
	{
		SetCameraOverride(  targetPosition,
                            rotationSpeed,
                            closeInSpeed,
                            closeInDistance,
                            leadInPct,
                            true);
	}
	
	/// <summary>
	/// The original camera pose is recorded only when no override exists, so chained overrides
	/// still revert to the pose from before the first one. It reads scopedRenderer.enabled, so a
	/// scoped renderer must be present.
	/// </summary>
	public void SetCameraOverride(Vector3 targetPosition, float rotationSpeed, float closeInSpeed, 
	                              float closeInDistance, float leadInPct, bool hideReticle = true)
	{

		if(m_CameraOverride == null)
		{
			m_CameraOverride = new CameraOverride();
			m_CameraOverride.ParentNode = CameraManager.Instance.transform.parent;
			m_CameraOverride.OriginalLocalPosition = CameraManager.Instance.transform.localPosition;
			m_CameraOverride.OriginalForward = CameraManager.Instance.transform.forward;
		}

		m_CameraOverride.revert = false;
		m_CameraOverride.complete = false;
		m_CameraOverride.TargetWorldPosition = targetPosition;
		m_CameraOverride.RotationSpeed = rotationSpeed;
		m_CameraOverride.CloseInSpeed = closeInSpeed;
		m_CameraOverride.CloseInDistance = closeInDistance;
		m_CameraOverride.LeadInPct = leadInPct;
        m_CameraOverride.HideReticle = hideReticle;
        m_CameraOverride.OriginalReticle = scopedRenderer.enabled;
	}
	
	/// <summary>
	/// Only flags the revert. UpdateCameraOverride, driven by NeedEarlyExit, performs it and clears
	/// the override at the end.
	/// </summary>
	public void ClearCameraOverride()
	{
		if(m_CameraOverride != null)
		{
			m_CameraOverride.revert = true;
		}
	}
	
	/// <summary>
	/// Deactivates the previous region before activating the new one, so this method leaves at most
	/// one region active.
	/// </summary>
	public void SetClamping(CameraClamping clamping)
	{
		if(VisionClamping != null)
		{
			VisionClamping.Active = false;
		}
		
		VisionClamping = clamping;

		VisionClamping.Active = true;
	
	}
	
	/// <summary>
	/// Leaves the current lookup untouched when no post effect was found or the gun has no
	/// override.
	/// </summary>
	private void SetCollorCorrectionOverride()
	{
		if(colorCorrection3dLUT == null) return;
		
		if( m_SniperGun.ColorCorrectionOverride != null )
		{
			colorCorrection3dLUT.colorCorrection = m_SniperGun.ColorCorrectionOverride;
		}
	}
	
	/// <summary>
	/// Ignores null or empty names. It loads the gun and its stats, then shifts the Camera_Weapon
	/// node vertically by the gun's WeaponCameraOffset.
	/// </summary>
	public void AddGun(string gunName, bool sub)
	{
		if(gunName != string.Empty && gunName != null)
		{
			// Load and grab info about the gun
			m_SniperGun = WeaponManager.LoadGunResource(gunName);
			m_GunStats = WeaponManager.Instance.GetGunStats(gunName);

            float WeaponCameraOffset = m_GunStats.WeaponCameraOffset;
            // Modify the weapon camera position to match 
            Transform TransWeaponCamera = Utils.RecursiveFind(UnityEngine.Camera.main.gameObject.transform, "Camera_Weapon");
            TransWeaponCamera.position = new Vector3(TransWeaponCamera.position.x, TransWeaponCamera.position.y + WeaponCameraOffset, TransWeaponCamera.position.z);
		}
	}

	/// <summary>
	/// Waits frame by frame until the gun's customization data exists. Except on drone missions, it
	/// then builds the weapon model for the gun's level, attaches it to WeaponAttachBone, installs
	/// its animator controller, spawns the muzzle flash, rebinds the animator at end of frame and
	/// loads the reload timings. Drone missions turn the scope view on instead. Last, it sets the
	/// scope graphics and raises OnGunSpawned.
	/// </summary>
	private IEnumerator SpawnGunCoroutine()
	{
		CustomizationData Customization = m_SniperGun.WeaponCustomizationData;
		
		while(Customization == null)
		{
			yield return 0;  // Wait one frame
			Customization = m_SniperGun.WeaponCustomizationData;
		}
		if(!isDroneMission)
		{
			GameObject Weapon = Customization.CustomiseUpgrades(WeaponManager.Instance.GetGunLevel(m_SniperGun.name),false); // the level is looked up for the gun in use, not the player's equipped gun
			Weapon.transform.SetParent(WeaponAttachBone.gameObject.transform, false);
			Weapon.transform.localPosition = Vector3.zero;
			Weapon.transform.localRotation = Quaternion.identity;

			
			// Animator
			m_Animator.runtimeAnimatorController = Customization.m_Animator;
			
			// Muzzle Flash hard node (needs referencing code)
			GunMuzzle = Utils.RecursiveFind( Weapon.transform, "Hlpr_Muzzle" );
			SpawnMuzzleFlash( GunMuzzle.gameObject );

			StartCoroutine(RebindAnimator());
			
			GunInstance = Weapon;
			
			CalculateFireRateTimers();
		}
        if(isDroneMission)
        {
            ToggleScopedRenderer(true);
        }
		SetScopeSight();
		
		FlowManager.TriggerEvent(FlowEvent.OnGunSpawned);
	}
	
	
	/// <summary>
	/// Destroys any existing model first. The new one appears asynchronously through the coroutine.
	/// </summary>
	private void SpawnGun(int gunIndex)
	{
		if(GunInstance != null)
		{
			Destroy(GunInstance);
		}
		
		StartCoroutine(SpawnGunCoroutine());
	}
	
	// Checks if the gun is currently busy
	bool IsGunLocked()
	{
		return (CurrentReboltStep != ReboltStep.None) || (CurrentReloadStep != ReloadStep.None);
	}
	
	public float GetAccuracy()
	{
		return m_GunStats.Accuracy;
	}
	
	/// <summary>
	/// Picks the reticle, glint and reticle animator for the gun's current level, plus muzzle flash
	/// art except on drones, and passes them to the scoped renderer. It does nothing when the gun
	/// has no customization data or no reticle entries.
	/// </summary>
	private void SetScopeSight()
	{
		CustomizationData Customization = m_SniperGun.WeaponCustomizationData;
		
		if(Customization != null)		// safe reference to avoid prefab nullification on app scene load
		{
			
			// Scope reticules
			if(Customization.ScopeReticuleData.Count > 0)
			{
				Gun.Stats.ScopeReticuleData ReticuleData = Customization.ScopeReticuleData[0];
				int gunLevel = WeaponManager.Instance.GetGunLevel(m_SniperGun.name);
				ReticuleData = Customization.GetScopeReticuleData(gunLevel);
				
				GameObject ReticulePrefab = ReticuleData.Reticule;
				Material ReticleMaterial = ReticuleData.MaterialOverride;
				Mesh MuzzleFlashMesh = null;
				Texture2D MuzzleFlashTexture = null;
				Mesh GlintMesh = (ReticuleData.Glint == null) ? null : 
					ReticuleData.Glint.GetComponent<MeshFilter>().sharedMesh;
				RuntimeAnimatorController Controller = ReticuleData.AnimController;
				
				// don't use muzzle flash for drone
                if (!isDroneMission)
                {
                    Gun.Stats.MuzzleFlashData MuzzleFlashData = Customization.muzzleFlashData[0];
                    MuzzleFlashData = Customization.GetMuzzleFlashData(gunLevel);
                    
                    MuzzleFlashMesh = MuzzleFlashData.muzzleFlashMesh;
                    MuzzleFlashTexture = MuzzleFlashData.muzzleFlashTexture;
                }
				
				scopedRenderer.UpdateGraphics (
					MuzzleFlashMesh,
					MuzzleFlashTexture,
					ReticulePrefab.GetComponent<MeshFilter> ().sharedMesh,
					ReticleMaterial,
					GlintMesh,
					Controller
				);
			}
			
		}
	}
	
	public bool IsZoomed()
	{
		if(isDroneMission) return true;
		
		return m_Zooming;
	}
	
	/// <summary>
	/// Wraps x and y once toward −180..180, so 270 becomes −90 and −200 becomes 160; z is copied
	/// unchanged. A single correction leaves values beyond ±540 outside the range.
	/// </summary>
	private Vector3 AdjustAngle(Vector3 angle)
	{
		
		Vector3 Result = new Vector3(angle.x, angle.y, angle.z);
		
		if(angle.x < -180)
		{
			Result.x += 360;
		}
		
		if(angle.y < -180)
		{
			Result.y += 360;
		}
		
		if(angle.x > 180)
		{
			Result.x -= 360;
		}
		
		if(angle.y > 180)
		{
			Result.y -= 360;
		}
		return Result;
	}
	
	#region PUBLIC METHODS
	/// <summary>
	/// Requests zero zoom, which resets ZoomedFOV to NormalFOV. With instantUpdate, the camera
	/// jumps to that FOV instead of easing to it.
	/// </summary>
	public void ZoomOut(bool instantUpdate = false)
	{
		AnalyticsManager.valueStore.OnUnscope();
		
		UpdateZoom(0);
		
		if(instantUpdate)
		{
			SetCamFOV(ZoomedFOV);
		}
	}
	
	public void ZoomIn()
	{
		UpdateZoom( 1 );
	}
	
	/// <summary>
	/// Acts only on a change. Turning the override on tells the animator ZoomedIn is false, and
	/// turning it off restores ZoomedIn to the real zoom state.
	/// </summary>
	private void IgnoreZoomOverride(bool overrideZoom)
	{
		if(overrideZoom && !m_IgnoreZoomValue)
		{
			SetAnimatorValue("ZoomedIn", false);
		}
		else if(!overrideZoom && m_IgnoreZoomValue)
		{
			SetAnimatorValue("ZoomedIn", IsZoomed());
		}
		
		m_IgnoreZoomValue = overrideZoom;
	}
	#endregion
	
	/// <summary>
	/// A percent of 0 means unzoomed and any positive value zooms in. On a change of state, drift
	/// restarts and the animator's ZoomedIn is updated, unless a golden bullet flies or the gun is
	/// locked while zooming in.
	/// </summary>
	public void UpdateZoom( float percent )
	{
		bool zoomIn = percent > 0;
		
		// m_Zooming is written only at the end, so IsZoomed here still returns the previous state.
		if(zoomIn != IsZoomed())
		{
			DriftingData.StartDrift();
			m_AnimOverlapseTimer = 0.001f;
			
			if(GoldenBullet.Instance.gameObject.activeInHierarchy == false )
			{
				if(!(zoomIn && IsGunLocked()))
				{
					AnalyticsManager.valueStore.OnScope();
					
					SetAnimatorValue("ZoomedIn", zoomIn);
				}
			}
			
			if(percent == 0)
			{
				AnalyticsManager.valueStore.OnUnscope();
			}
		}


		float zoom = NormalFOV;

        if (percent > 0)
        {
            // Interpolates the magnification. With MinZoom 4, gun Zoom 12 and percent 0.5, the
            // factor is 8 and 60 / 8 = 7.5, which SetZoom halves to 3.75.
            zoom = 60f / (m_SniperGun.ServerData.MinZoom + (m_GunStats.Zoom - m_SniperGun.ServerData.MinZoom) * percent);
        }
		
		SetZoom(zoom);
		
		m_Zooming = zoomIn;
	}
	
	/// <summary>
	/// Any FOV other than NormalFOV is treated as zoomed and halved.
	/// </summary>
	private void SetZoom(float fov)
	{
		if(fov != NormalFOV)
		{
			ZoomedFOV = fov * 0.5f;
		}
		else
		{
			ZoomedFOV = fov;
		}
	}
	
	private void SetCamFOV(float fov)
	{
		CameraManager.Instance.fieldOfView = fov;
	}
	
	/// <summary>
	/// Runs only while the gun is idle and the models are hidden (the scoped view). It casts from
	/// the camera along its forward with unlimited range and marks the nearest MarkingController
	/// found by walking up the hit object's parents.
	/// </summary>
	public void Mark()
	{
		if( IsGunLocked() || RenderersEnabled )
		{
            return;
		}
		
		Vector3 fwd = CameraManager.Instance.transform.TransformDirection(Vector3.forward);
		
		RaycastHit hit;

		if( AllowMarking && Physics.Raycast( CameraManager.Instance.transform.position, fwd, out hit,
		                                     float.PositiveInfinity, 16775167 ) )
		{			
			GameObject hitGameObj = hit.collider.gameObject;
			
			while( hitGameObj != null )
			{

				MarkingController mc = hitGameObj.GetComponent< MarkingController >();
				
				if( mc != null )
				{
					mc.Mark();
					
					return;					
				}
				else if( hitGameObj.transform.parent != null )
				{
					hitGameObj = hitGameObj.transform.parent.gameObject;
				}
				else
				{
					hitGameObj = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Adds to the steering angle, so, unlike recoil, the change stays until the player or the
	/// boundary pull moves it.
	/// </summary>
	public void ApplyExternalRotation(Vector3 rotation) 
	{
		RotationAngle += rotation;
	}
	
	/// <summary>
	/// Refused while the gun is locked or the fire timer runs. Damage starts from the equipped
	/// gun's values and is multiplied by each active modifier. Each pellet first casts past
	/// characters to set its range, then casts through characters up to that range, so bodies are
	/// pierced but scenery stops the bullet. Afterwards it tallies stats, callouts and multikills,
	/// then either launches the golden bullet or applies the kills and schedules a reload on an
	/// empty magazine.
	/// </summary>
	public void TriggerShoot()
	{
		int numberHostilesHit = 0;
		int numberHeadshots = 0;

		// A shot is refused while a reload or rebolt step is active, or while the fire timer runs,
		// zoomed or not; the shoot button's fill shows that timer only while zoomed.
		if( IsGunLocked() || !FireRateAllowsShot())
		{
			return;
		}
		
		TriggerFireRate();
		
		StatManager.Instance["BulletsFired"].count += 1;
		
		if( m_MuzzelFlashAnimator != null && m_MuzzelFlashAnimator.gameObject.activeInHierarchy )
		{
			m_MuzzelFlashAnimator.SetTrigger("OnFire");
		}
		
		// Kill debug impacts
		ScriptManager.Instance.ShotImpact = new Vector3(-999999, -999999, -999999);
		
		// Update animator values
		if(!IsZoomed())
		{
			SetAnimatorTrigger("NonZoomedFire");
		}
		else
		{
			// Zoomed: sniper rifles flash in the scoped renderer and shotguns trigger ScopedFire.
			// No other gun type gets a zoomed fire effect here.
			if(SniperGun.Type == Gun.GunType.Sniper)
			{
				scopedRenderer.muzzleFlashController.isFired = true;
			}
			else if( SniperGun.Type == Gun.GunType.Shotgun)
			{
				SetAnimatorTrigger("ScopedFire");
			}
		}

		KillsOnLastShot.Clear();
		
		BulletEndPoints.Clear(); 
		
		
		float bulletsPerShot;
		float bulletSpread;
		float bulletDamage;
			
		float Modifier;
		
		List<PerkFeedObject> PerksUsedThisTurn = new List<PerkFeedObject>();
		
		bulletsPerShot = ValueManager.Instance["Equipped Gun Bullets per Shot"];
		bulletSpread = ValueManager.Instance["Equipped Gun Bullet Spread"];
		bulletDamage = ValueManager.Instance["Equipped Gun Damage per Bullet"];

		
		Modifier = 1;
		
        // Applies only with one round left, the shot that empties the magazine. A multiplier of
        // 1.5 turns 100 damage into 150 and feeds +0.5, whatever its size.
        if (ValueManager.Instance.HasGetModifier("Final Shot Multiplier") && GetAmmoLeft() == 1)
        {
            Modifier = ValueManager.Instance["Final Shot Multiplier"];
		
            PerksUsedThisTurn.Add ( new PerkFeedObject( 
                                                        HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1767: FINAL SHOT]"),
                                                        Modifier - 1
                                                        ));
            bulletDamage *= Modifier;
        }
		

		
		
        // The next modifiers multiply the damage even when below 1, but only values above 1 reach
        // the perk feed; 100 × 1.5 × 1.2 gives 180.
        if (ValueManager.Instance.HasGetModifier("Move and Shoot Multiplier"))
        {
            Modifier = ValueManager.Instance["Move and Shoot Multiplier"];
		
            if (Modifier > 1)
            {
                PerksUsedThisTurn.Add(new PerkFeedObject(
                    HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1768: MOVE AND SHOOT]"),
                    Modifier - 1
                    ));
            }
            bulletDamage *= Modifier;
        }
		
		
        if (ValueManager.Instance.HasGetModifier("Out of Cover Multiplier"))
        {
            Modifier = ValueManager.Instance["Out of Cover Multiplier"];
		
            if (Modifier > 1)
            {
                PerksUsedThisTurn.Add(new PerkFeedObject(
                    HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1769: OUT OF COVER]"),
                    Modifier - 1
                    ));
            }
            bulletDamage *= Modifier;
        }
		
		
        if (ValueManager.Instance.HasGetModifier("Deep Wound Multiplier"))
        {
            Modifier = ValueManager.Instance["Deep Wound Multiplier"];
		
            if (Modifier > 1)
            {
                PerksUsedThisTurn.Add(new PerkFeedObject(
                    HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1770: DEEP WOUNDS]"),
                    Modifier - 1
                    ));
            }
            bulletDamage *= Modifier;
        }


		bool HitSuccessful = false;
		bool HitUpgradeSuccessful = false;
		
		Vector3 origin = CameraManager.Instance.transform.position;
		List<HumanoidTargetController> humanoidTargetControllers = new List < HumanoidTargetController > ();
		
		// bulletsPerShot is a float, so 2.5 fires three pellets (i = 0, 1 and 2).
		for(int i = 0; i < bulletsPerShot; i++)
		{
			Vector3 direction = CameraManager.Instance.transform.forward;
			
			// Add any random spread as needed
			if(bulletSpread != 0)
			{
				// The first pellet goes straight along the camera forward; the others get a random
				// yaw and pitch within ±bulletSpread degrees.
				if( i != 0 )
				{
					direction = Quaternion.AngleAxis(Random.Range(-bulletSpread,bulletSpread), CameraManager.Instance.transform.up) * direction;
					direction = Quaternion.AngleAxis(Random.Range(-bulletSpread,bulletSpread), CameraManager.Instance.transform.right) * direction;
				}
			}

			bool hitSomething = false;

			Ray ray = new Ray(origin, direction);

			// Limit range to the end of the level so it doesn't shoot through the whole scene
			RaycastHit firstHit;

			float maxRange;
			

			// The first pass ignores character layers. An InteractiveObject found on the hit
			// collider or its parents takes damage here if hostile or vulnerable to friendly fire,
			// and anything else gets a bullet hole.
			if(Physics.Raycast(ray, out firstHit, float.PositiveInfinity, ~k_CharacterLayers))
			{
				maxRange = firstHit.distance;
				GameObject hitGameObj = firstHit.collider.gameObject;
				
				InteractiveObject hostileObj = hitGameObj.GetComponentInParent < InteractiveObject >();
				
				if(hostileObj == null)
				{
					ScriptManager.Instance.ShotImpact = firstHit.point;
					
					ApplyBulletHole(firstHit);
				} else {
				
					TargetController tc = hostileObj.TargetController;
				
					if ( hostileObj.Hostile || hostileObj.FriendlyFireVulnerability )
					{
						if( tc != null && tc.ProcessRaycastCollision(bulletDamage * tc.GetDefaultDamageMultiplier(true), ray, firstHit.point, float.PositiveInfinity, hitGameObj ) )
						{
							ScriptManager.Instance.ShotImpact = (hostileObj.transform.position);
                            hitSomething = true;

                            // Characters count as a normal hit and other objects as an upgrade
                            // hit. Either one lets the perk feed show.
                            if (hostileObj is Character)
                            {
                                HitSuccessful = true;

                            }
                            else
                            {
                                HitUpgradeSuccessful = true;
                            }
						}
					}
				}
			}
			else
			{
				// When nothing is hit, characters are still traced up to 500 units.
				maxRange = 500;
			}
			
			float maxTemp = maxRange;
			
			// don't trace past where you initially hit something
			
			float entranceDist = 0.0f;
			float exitDist = 0.0f;

			// Cast all the way through
			RaycastHit[] allHit = Physics.RaycastAll(ray, maxRange, k_CharacterLayers);
			// The InteractiveObject is looked for on the collider's parent and then its
			// grandparent, not on the collider itself.
			for (int j = 0; j < allHit.Length; j++)
			{	            
                InteractiveObject hostileObj = null;
                Transform getHits = allHit[j].collider.transform.parent;
                if (getHits != null)
                {
                    hostileObj = getHits.GetComponent<InteractiveObject>();

                    if (hostileObj == null)
                    {
                        if (getHits.parent != null)
                        {
                            hostileObj = getHits.parent.GetComponent<InteractiveObject>();
                        }
                    }
                }

                if (hostileObj != null)
                {
                    // In multiplayer, non-hostile characters take no damage; hidden multiplayer
                    // players are skipped in every mode.
                    if (MultiplayerManager.Instance != null && !(hostileObj.Hostile))
                    {
                        continue;
                    }

                    if (hostileObj.AIController != null && hostileObj.AIController is MPPlayerAIController && (hostileObj.AIController as MPPlayerAIController).IsHidden())
                    {
                        continue;
                    }

                    bool Hit = hostileObj.TargetController.ProcessRaycastCollision(bulletDamage * hostileObj.TargetController.GetDefaultDamageMultiplier(true), ray, Vector3.zero, maxRange, allHit[j].collider.gameObject);

                    // End location debug impact
                    if (Hit)
                    {
                        if (allHit[j].distance > maxTemp)
                        {
                            maxTemp = allHit[j].distance;
                            ScriptManager.Instance.ShotImpact = (hostileObj.transform.position);
                        }
                    }
                       
                    if(Hit)
                    {                    
                        numberHostilesHit++;
                        
                        HitSuccessful = true;

						// reference list of humanoid controllers, to apply bloodsplats after
						HumanoidTargetController humanoid = hostileObj.TargetController as HumanoidTargetController;
						// Each humanoid is listed once even when several pellets hit it, so its
						// blood splats are applied once after all pellets.
						if (humanoid != null && !humanoidTargetControllers.Contains(humanoid))
						{
							humanoidTargetControllers.Add(humanoid);
						}
	                    				                   
	                    exitDist = allHit[j].distance;
	                    Vector3 EntranceWoundLocation = hostileObj.TargetController.GetEntranceWoundLocation();
	                    entranceDist = (EntranceWoundLocation - ray.origin).magnitude;
					}
				}
			}


			// A pellet that hit characters only in the piercing pass ends its trail at the last
			// recorded entrance wound; otherwise the trail ends at the first-pass range.
			if( exitDist > 0 && !hitSomething )
			{
				BulletEndPoints.Add(origin + direction * entranceDist);
				if(GetComponent< BulletTrailController >() != null)
				{
					GetComponent< BulletTrailController >().EnableTrail(origin + direction * entranceDist);
				}
				if(DebugTraceShot)
				{
					Debug.DrawLine(origin,origin + direction * entranceDist, Color.green, 3);
				}
			}
			else
			{
				if(maxRange == float.PositiveInfinity ) 
				{
					maxRange = 200;
				}
				
				BulletEndPoints.Add(origin + direction * maxRange);
				if(GetComponent< BulletTrailController >() != null)
				{
					GetComponent< BulletTrailController >().EnableTrail(origin + direction * maxRange);
				}
				if(DebugTraceShot)
				{
					Debug.DrawLine(origin,origin + direction * maxRange, Color.red, 3);
				}
			}
		}

		// The perk feed appears only if something was hit, and a shot that hits nothing resets the
		// hit streak.
		if(numberHostilesHit > 0 || HitUpgradeSuccessful)
		{
			// Refresh new status icons
			
			for( int t = 0; t < PerksUsedThisTurn.Count; ++t )
			{
				UIManager.Instance.AddGunPerkFeed( PerksUsedThisTurn[t].name, PerksUsedThisTurn[t].value);
			}
			
			PerksUsedThisTurn.Clear();
		}
		else
		{
			ResetHitStreak();
		}
		
		// Recoil shrinks with accuracy. Strength 10, a random draw of 0.4 and Accuracy 80 give 10
		// × (1 − 0.32) = 6.8.
		float recoil = m_SniperGun.ServerData.RecoilStrength;
		
		// Reduce recoil based on accuracy
		recoil = recoil * (1 - Random.Range(RecoilReduction.x, RecoilReduction.y) * m_GunStats.Accuracy * 0.01f);
 
		// The horizontal kick lies within ±33% of the strength and the vertical kick between −50%
		// and −100% of it.
		float xStrength = Random.Range(-recoil*0.33f,recoil*0.33f);
		float yStrength = Random.Range(-recoil*0.5f,-recoil);

		// Only decrease this if we're using a hollow point to take advantage of it
		if(HollowPointActive)
		{
			SetHollowPointRounds(HollowPointRounds  -1);
		}

		SetAmmoLeft(AmmoLeft  - 0);

		// Update stats
		List<Casualty> temp = KillsOnLastShot;
		// killCount counts only Enemy victims, while the multiplayer stat counts victims that
		// carry UnitIdentityStats.
		int killCount = temp.FindAll( x => x.Victim is Enemy ).Count;
		StatManager.Instance["EnemiesKilled"].count += killCount;
		
		StatManager.StatModel mpKillStats = StatManager.Instance["MultiplayerEnemyUnitsKilled"];
		mpKillStats.count += KillsOnLastShot.FindAll( x => x.Victim.GetComponent<UnitIdentityStats>() != null).Count;

		string gunStatID = SniperGun.name + "Kills";

		// Kill stats exist only for some guns, so the stat id is looked up before it is
		// incremented.
		if( StatManager.Instance.statDataList.Exists( x => x.statID == gunStatID ) )
		{
			StatManager.Instance[gunStatID].count += killCount;
		}
		
		if( ConsumableManager.Instance.Thermal.isEnabled )
		{
			StatManager.Instance["ThermalKills"].count += killCount;
		}
		
		switch( SniperGun.Type )
		{
		case Gun.GunType.Sniper:	StatManager.Instance["SniperKills"].count += killCount;
			if(SniperGun.ServerData.Bolt)
			{
				StatManager.Instance["BoltActionSniperKills"].count += killCount;
			}
			else
			{
				StatManager.Instance["SemiAutoSniperKills"].count += killCount;
			}
			break;
		case Gun.GunType.Assault:	StatManager.Instance["AssaultKills"].count += killCount; 	break;
		case Gun.GunType.Shotgun:	StatManager.Instance["ShotgunKills"].count += killCount; 	break;
		case Gun.GunType.Drone: 	StatManager.Instance["DroneKills"].count += killCount; 		break;
		}

		// Sniper kills add their rounded distance to the stat.
		for (int i = 0; i < KillsOnLastShot.Count; i++)
		{
			// only add for km distance for sniper
			// killshot = kill shot
			if(SniperGun.Type == Gun.GunType.Sniper)
			{
				StatManager.Instance["TotalKillshotDistance"].count += Mathf.RoundToInt(KillsOnLastShot[i].Distance); 
			}

			// The list is sorted by distance, so after the first casualty beyond Long Shot Minimum
			// Distance, none of the farther ones get a callout or a distance added.
			if (KillsOnLastShot[i].Distance > ValueManager.Instance["Long Shot Minimum Distance"])
			{
				break;
			}
			HumanoidTargetController character = KillsOnLastShot[i].Victim.GetComponent<HumanoidTargetController>();
			if (character != null)
			{
				// Only hostile humanoids give head-shot or body-shot callouts and stats.
				if(character.Owner.Hostile)
				{
					if(character.IsHeadShot)
					{
						numberHeadshots++;
						UIManager.Instance.AddFeed(EventCalloutFeed.ECalloutType.HeadShot, "Head Shot", HeadShotIcon, MissionManager.Instance.CurrentMission.ServerData.HeadshotBonus );	// Show 'Head Shot'
						
						StatManager.Instance["HeadShots"].count += 1;
						
						MissionManager.Instance.CurrentMissionStatus.AddHeadShotBonus();
					}
					else
					{
						StatManager.Instance["BodyShots"].count += 1;
						UIManager.Instance.AddFeed(EventCalloutFeed.ECalloutType.BodyShot, "Body Shot", BodyShotIcon, 0 );	// Show 'Body Shot'
					}
				}
			}
		}

		AnalyticsManager.valueStore.OnShotTaken(numberHostilesHit, numberHeadshots);

		if(MultiplayerManager.Instance != null)
		{
			MultiplayerManager.Instance.GetPlayerInstance(-1).ClearNewVantageFlag();
			MultiplayerManager.Instance.ShotsMade(MultiplayerManager.Instance.Team, (int)bulletsPerShot);
		}
		
		int RegisteredEnemyCount = UIManager.Instance.GetRegisteredEnemyCount();
		
		// Check conditions to see if this was the last bullet
		bool IsLastBullet = false;

		// With objectives pending, every objective must be completed by this shot's hostile kills.
		// Without objectives, hostile kills must reach the registered enemy count. Killing the
		// VIPTarget by name also counts. For example, objectives with 2 and 0 left and one kill
		// toward the first leave 1, so this is not the last bullet.
		if(EnableLastBullet)
		{
			bool UsingObjectives = false;
			int TotalKillshotCount = 0;
			int[] ObjectiveLeft = new int[ UIManager.Instance.Objectives.Count ];
			for(int i=0; i<UIManager.Instance.Objectives.Count; i++)
			{
				ObjectiveLeft[i] = UIManager.Instance.Objectives[i].Left();
				
				if(ObjectiveLeft[i] != 0)
				{
					UsingObjectives = true;
				}
			}
			
			// Calculate how many enemies are killed with this shot

			for( int i = 0; i < KillsOnLastShot.Count; i++ )
			{
				InteractiveObject victim = KillsOnLastShot[i].Victim;
				
				if( victim.Hostile )
				{
					TotalKillshotCount++;
					
					int objectiveIndex = victim.TargetController.ObjectiveIndex;
					
					if( objectiveIndex >= 0 )
					{
						ObjectiveLeft[ objectiveIndex ]--;
					}
				}
			}

			// Can apply any condition here

			if(UsingObjectives)
			{
				IsLastBullet = true;
				
				// If there are objectives, then ALL objectives need to be met
				for( int i = 0; i < ObjectiveLeft.Length; i++ )
				{
					IsLastBullet &= ( ObjectiveLeft[i] <= 0 );
				}
			}
			else
			{
				// If it's enemies then only at least one needs to be met
				IsLastBullet |= (TotalKillshotCount >= RegisteredEnemyCount);
			}
			for(int i=0;i<KillsOnLastShot.Count;i++)
			{
				IsLastBullet |= (KillsOnLastShot[i].Victim.name == VIPTarget);				
			}
		}
		
		// Show Multi-Shot Feedback
		// "Filter" out victims if they were killed by AI controlled characters
		if( KillsOnLastShot.Count > 1 )
		{
			// Kills credited to a drone-operator AI are left out. Three casualties with one such
			// kill count as 2, which still makes a multikill.
			int miiKillsCount = 0;
			for( int i = 0; i < KillsOnLastShot.Count; i++ )
			{
				InteractiveObject hook = KillsOnLastShot[i].Victim.KilledBy;
				
				if( hook != null )
				{
					if( hook.AIController is DroneOperatorAIController )
					{
						continue;
					}
				}
				miiKillsCount++;
			}
			
			if(miiKillsCount > 1)
			{
				if(MultiplayerManager.Instance != null )
				{
					// Multiplayer reports MultiKillScore × count to the manager. Single player
					// shows a callout worth count × MultishotBonus.
					int multiKillScore = MultiplayerMissionData.Instance.MultiKillScore * miiKillsCount;
					
					MultiplayerManager.Instance.NotifyMultiKill(MultiplayerManager.Instance.Team, multiKillScore);
				}
				else
				{
					UIManager.Instance.AddFeed(EventCalloutFeed.ECalloutType.MultiKill, "Multikill", MultikillIcon, miiKillsCount * MissionManager.Instance.CurrentMission.ServerData.MultishotBonus);	// Show 'Multi Kill'
				}

				MissionManager.Instance.CurrentMissionStatus.AddMultiKillBonus( miiKillsCount );
			}
		}

		// Only show splash if we killed someone - otherwise there are no bullet holes
		IsLastBullet &= KillsOnLastShot.Count > 0;
		
		// The golden bullet targets the last casualty, the farthest in the sorted list. Cached
		// blood splats are discarded instead of applied.
		if(IsLastBullet)
		{
			for(int i=0;i<humanoidTargetControllers.Count;i++)
			{
				humanoidTargetControllers[i].ClearCachedBloodSplatters();
			}


			// Only the last victim's wound points are used. When that victim has no
			// TargetController, no shot cam starts, but the sound still plays.
			TargetController victim = KillsOnLastShot[KillsOnLastShot.Count - 1].Victim.TargetController;
			
			if(victim != null)
			{
				Vector3 positionEntry = victim.GetEntranceWoundLocation();
				Vector3 positionExit = victim.GetExitWoundLocation();
				
				InteractiveObject[] kills = new InteractiveObject[KillsOnLastShot.Count];
				
				for(int j=0;j<kills.Length;j++)
				{
					kills[j] = KillsOnLastShot[j].Victim;
				}
				
				Instance.ShootGoldenBullet(  positionEntry,
				                  positionExit,
				                  kills                               	
				                  );
			}

			AudioManager.Instance.PlayCachedSound("Golden Bullet");
		}
		else
		{
			// Apply any accumulated blood splats
			for(int i=0;i<humanoidTargetControllers.Count;i++)
			{
				humanoidTargetControllers[i].ApplyBloodSplatters();
				humanoidTargetControllers[i].ClearCachedBloodSplatters();
			}

			// Without the shot cam, each casualty takes damage equal to its remaining hit points,
			// credited to its KilledBy.
			for( int i = 0; i < KillsOnLastShot.Count; i++ )
			{
				InteractiveObject victim = KillsOnLastShot[i].Victim;
				KillsOnLastShot[i].Victim.Hit(victim.CurrentHitPoints, KillsOnLastShot[i].Victim.KilledBy, 
				                              new Ray(CameraManager.Instance.transform.position,
                                              KillsOnLastShot[i].Victim.transform.position- CameraManager.Instance.transform.position), string.Empty, false,false, true);
			}

			ScriptManager.Instance.ShotUsed = true;
		

			AudioManager.Instance.PlayCachedSound("Shoot Gun");
			if( HitSuccessful )
			{
				AudioManager.Instance.PlayCachedSound("Bullet Hit");
			}

            // An empty magazine schedules a reload. Zoomed with ReloadDelay 0.5 and
            // FullReloadDelay 2, ReloadTimer is 0.5 and FireTimer 2.5; shell guns add the shell
            // delay for each missing round beyond one, so Mag 5 and 0.4 add 1.6.
            if (AmmoLeft == 0)
            {


                ReloadTimer = !IsZoomed() ? ReloadDelay * 0.5f : ReloadDelay;
                FireTimer = ReloadTimer + FullReloadDelay;
                if (SniperGun.ShellObject != null)
                {
                    FireTimer += ((m_GunStats.Mag - GetAmmoLeft() - 1) * FullReloadDelayAdditionalShell);
                }
                FireDelay = FireTimer;
                CurrentReloadStep = ReloadStep.NeedReload;

            }
		}
	}
	
	/// <summary>
	/// Freezes the sniper in the golden-bullet pose, hides the scope view, stops bonus tracking and
	/// thermal vision, and flags the camera snap for when the bullet finishes. It then hands the
	/// muzzle, wound points, targets and pellet end points to GoldenBullet and zooms out.
	/// </summary>
	public void ShootGoldenBullet(Vector3 targetPosition, Vector3 targetPositionExitWound, 
                                  InteractiveObject[] targets)
	{
		m_Animator.Play(k_GoldenBulletPose);
        for (int i = 0; i < m_Animator.runtimeAnimatorController.animationClips.Length; ++i )
        {
            // kinda hacky but minimal impact on performance
            string[] m_SniperGunName = m_SniperGun.name.Split('_');

            // The clip name is built from the first two '_'-separated parts of the gun name, so
            // the name needs at least one '_'.
            string checkWithUnder = m_SniperGunName[0] + "_" + m_SniperGunName[1] + "_GoldenBulletPose"; 

            if (m_Animator.runtimeAnimatorController.animationClips[i].name == checkWithUnder)
            {
                m_Animator.runtimeAnimatorController.animationClips[i].SampleAnimation(m_Animator.gameObject, 0);
            }
        }
		
		ToggleScopedRenderer(false);
		
		MissionStatus.TrackBonuses = false;
		
		ConsumableManager.Instance.Thermal.enabled = false;

		SnapCameraOnBulletGone = true;
		
		// GunMuzzle is optional so we will initialize it in this case as a null refernece:
		Vector3 GunMuzzlePosition = Vector3.zero;
		if(GunMuzzle != null)
        {
			GunMuzzlePosition = GunMuzzle.position;
		}
		
		if(m_MuzzelFlashAnimator != null)
        {
			m_MuzzelFlashAnimator.ResetTrigger("OnFire");
		}
		
		// Casts from 2 units above the final target along the sniper's left side, as far as the
		// final camera's z offset, ignoring characters. Whether it hits is passed to GoldenBullet.
		Vector3 FinalPoint = targets[targets.Length - 1].transform.position + new Vector3(0, 2, 0);


        RaycastHit hit;
        Vector3 FinalDirection = -transform.right;
        bool FinalHit = Physics.Raycast(FinalPoint, FinalDirection, out hit, System.Math.Abs(GoldenBullet.Instance.End.FinalCamera_LocalPosition.z), ~k_CharacterLayers);
        GoldenBullet.Instance.Activate (GunMuzzlePosition, targetPosition, targetPositionExitWound, targets, FinalHit, BulletEndPoints);
        

		// Zoom out or GoldenBullet will force you back in!
		ZoomOut();
	}
	
	/// <summary>
	/// Removes any Animator already on the muzzle node, then spawns the flash under the node and
	/// keeps the flash's own Animator.
	/// </summary>
	void SpawnMuzzleFlash(GameObject muzzleNode)
	{
		if(muzzleFlashPrefab != null && muzzleNode != null)
		{
			Animator animator = muzzleNode.GetComponent<Animator>();

			if(animator != null)
			{
				UnityHelper.SmartDestroy(ref animator);
			}

			GameObject muzzlefx = Instantiate(muzzleFlashPrefab);
			m_MuzzelFlashAnimator = muzzlefx.GetComponent<Animator>();
			muzzlefx.transform.SetParent(muzzleNode.transform, false);
		}
	}
	
	/// <summary>
	/// Places a local bullet hole if a manager exists and, in multiplayer, reports the impact with
	/// the object's name, point and normal.
	/// </summary>
	void ApplyBulletHole(RaycastHit hitInfo)
	{
		if( BulletHoleManager.Instance != null )
		{
			BulletHoleManager.Instance.ApplyBulletHole(hitInfo.collider.gameObject, hitInfo.point, hitInfo.normal);
		}
		
		if(MultiplayerManager.Instance != null )
		{
			MultiplayerManager.Instance.EnvironmentImpact(MultiplayerManager.Instance.Team, 
			                                              hitInfo.collider.gameObject.name, 
			                                              hitInfo.point, hitInfo.normal);
		}
	}
	
	#region HitStreak
	public int GetHitStreak()
	{
		return HitStreak;
	}
	
	public bool InHitStreak()
	{
		return HitStreak >= HitStreakThrehold;
	}
	
	/// <summary>
	/// Increments first, then reports whether the streak has reached the threshold.
	/// </summary>
	public bool IncreaseHitStreak()
	{
		HitStreak++;
		return InHitStreak();
	}
	
	public void ResetHitStreak()
	{
		HitStreak = 0;
	}
	#endregion

	/// <summary>
	/// Snaps out of zoom and shows the models so the death animation is visible, then plays it and
	/// resets the streak.
	/// </summary>
	public void OnSniperDeath()
	{
		// Zoom out before console shows
		ZoomOut(true);

		ToggleScopedRenderer(false);
		ShowMesheRenderers(true);
		SetAnimatorTrigger("PlayerDeath");

		AnalyticsManager.valueStore.StartBeingDead();
		
		ResetHitStreak();
	}
	
	/// <summary>
	/// Writes the count as three digits, so 7 shows as "007". The max shows the remaining hollow
	/// points while they are active and the magazine size otherwise.
	/// </summary>
	private void SetAmmoLeft(int ammo) {
		AmmoLeft = ammo;
		
		UIManager.Instance.CurrentAmmo.SetTemplateText(AmmoLeft.ToString("000"));
		
		if(HollowPointActive)
		{
			UIManager.Instance.MaxAmmo.SetTemplateText(HollowPointRounds.ToString("000"));
		}
		else
		{
			UIManager.Instance.MaxAmmo.SetTemplateText(GetMagSize().ToString("000"));
		}
	}

	/// <summary>
	/// Zero also turns hollow points off; a positive count does not turn them on, RefillAmmo does.
	/// </summary>
	public void SetHollowPointRounds(int rounds)
	{
		HollowPointRounds = rounds;
		if(HollowPointRounds == 0)
		{
			HollowPointActive = false;
		}
	}

	public int GetAmmoLeft()
	{ 
		return AmmoLeft; 
	}
	
	/// <summary>
	/// Returns 0 when no stats are loaded.
	/// </summary>
	int GetMagSize()
	{ 
		return (m_GunStats == null) ? 0 : m_GunStats.Mag;
	}
	
	bool IsMagFull()
	{ 
		return GetAmmoLeft() >= GetMagSize();
	}

	/// <summary>
	/// By operator precedence this reads as (idle, not reloading and not full) OR
	/// HollowPointActive, so active hollow points allow a reload in any state.
	/// </summary>
	public bool CanReload()
	{
		return (CurrentReboltStep == ReboltStep.None) && (CurrentReloadStep == ReloadStep.None) && !Reloading && !IsMagFull() || HollowPointActive;
	}

	/// <summary>
	/// True only during ReloadIn or ReloadLoop and only when no interrupt is already pending.
	/// </summary>
	public bool CanInterruptReload()
	{
		return !InterruptReload && (Instance.CurrentReloadStep == ReloadStep.ReloadLoop || Instance.CurrentReloadStep == ReloadStep.ReloadIn);
	}
	
	public bool IsReloading()
	{
		return Reloading;
	}

	/// <summary>
	/// Called when the reload delay runs out. It disables hollow points through SC_HollowPoints,
	/// takes cover and suppresses the zoomed visuals. Guns without a ShellObject start at ReloadIn;
	/// guns with one start at UINewMag and show the shell in the left hand.
	/// </summary>
	void StartReload()
	{
		AnalyticsManager.valueStore.OnReload();
		
		SC_HollowPoints.DisableHollowPoints();

		Reloading = true;
		SetAnimatorTrigger("Reloading");
		
		ApplyCover(true);
		
		StatManager.Instance["Reloads"].count += 1;
		
		CurrentReloadStep = SniperGun.ShellObject == null ? ReloadStep.ReloadIn : ReloadStep.UINewMag;
		if(SniperGun.ShellObject != null)
		{
			if(ShellInstance == null)
			{
				ShellInstance = Instantiate(SniperGun.ShellObject) as GameObject;
				
				Transform hand = Utils.RecursiveFind(transform, "Hlpr_WeaponAttach_L");
				
				ShellInstance.transform.SetParent(hand, false);
				ShellInstance.transform.localPosition = Vector3.zero;
				ShellInstance.transform.localRotation = Quaternion.identity;
			}
			
			ShellInstance.SetActive(true);
		}
		
		IgnoreZoomOverride(true);
	}
	
	/// <summary>
	/// Sets the rebolt step, and forces unzoomed visuals only if the gun's server data zooms out
	/// while bolting.
	/// </summary>
	void StartRebolt()
	{
		Reloading = true;
		SetAnimatorTrigger("Rebolt");
		
		CurrentReboltStep = ReboltStep.ReboltOut;

		if(SniperGun.ServerData.ZoomOutDuringBolt)
		{
			IgnoreZoomOverride(true);
		}
	}
	
	/// <summary>
	/// In multiplayer, it does nothing while disconnected, and nothing happens while a golden
	/// bullet flies.
	/// </summary>
	public void PressReloadGunButton()
	{
		if(MultiplayerManager.Instance != null)
		{
			if(!MultiplayerManager.Instance.IsConnected())
			{
				return;
			}
		}
		
		if(GoldenBullet.Instance.gameObject.activeInHierarchy == false )
		{
			// Same scheduling as an empty magazine but without the per-shell time. Unzoomed with
			// ReloadDelay 0.5 and FullReloadDelay 2, ReloadTimer is 0.25 and FireTimer 2.25.
			ReloadTimer = !IsZoomed() ? ReloadDelay * 0.5f : ReloadDelay;
			FireTimer = ReloadTimer + FullReloadDelay;
			FireDelay = FireTimer;
		
			CurrentReloadStep = ReloadStep.NeedReload;
		}
	}
	
	/// <summary>
	/// Shared end of reload and rebolt: it clears Reloading and restores the animator's ZoomedIn to
	/// the real zoom state.
	/// </summary>
	public void OnReboltReloadCommon()
	{
		Reloading = false;
		
		IgnoreZoomOverride(false);
	}

	/// <summary>
	/// Acts only for guns without a ShellObject; shell guns gain rounds one at a time in
	/// OnReloadLoopDone. Active hollow points are switched off. Otherwise, held hollow-point rounds
	/// become the magazine, or else it is filled to Mag.
	/// </summary>
	public void RefillAmmo()
	{
		if(SniperGun.ShellObject == null)
		{
			if(HollowPointActive)
			{
				SetHollowPointRounds(0);
			}
			else if(HollowPointRounds > 0)
			{
				HollowPointActive = true;
				SetAmmoLeft(HollowPointRounds);
			}
			else
			{
				SetAmmoLeft(m_GunStats.Mag);	// Set to full
			}
		}
	}

	/// <summary>
	/// Requests an interrupt only during ReloadIn or ReloadLoop. It returns whether an interrupt is
	/// pending, which may come from an earlier call.
	/// </summary>
	public bool TryInterruptReload()
	{
		if( CurrentReloadStep == ReloadStep.ReloadLoop || CurrentReloadStep == ReloadStep.ReloadIn )
		{
			InterruptReload = true;
		}

		return InterruptReload;
	}

	/// <summary>
	/// Advances from ReloadIn to the per-round loop.
	/// </summary>
	public void OnReloadInDone()
	{
		CurrentReloadStep = ReloadStep.ReloadLoop;
	}
	
	/// <summary>
	/// Ends the reload: leaves cover, clears the step and the interrupt, restores zoom visuals,
	/// hides the shell and refills the magazine.
	/// </summary>
	public void OnReloadDone()
	{
		ApplyCover(false);
		
		CurrentReloadStep = ReloadStep.None;

		InterruptReload = false;

		OnReboltReloadCommon();
		
		if(ShellInstance != null)
		{
			ShellInstance.SetActive(false);
		}
		
		RefillAmmo();
	}
	
	/// <summary>
	/// Adds one round per loop. When the magazine is full or an interrupt is pending, it moves to
	/// ReloadOut and fires ReloadComplete.
	/// </summary>
	public void OnReloadLoopDone()
	{
		SetAmmoLeft(AmmoLeft + 1);
		
		// Exit the reload loop when you're done or if you hit the interrupt boolean
		if(AmmoLeft == m_GunStats.Mag || InterruptReload)
		{
			ReloadTimer -= (m_GunStats.Mag - (AmmoLeft)) * FullReloadDelayAdditionalShell;
		
			CurrentReloadStep = ReloadStep.ReloadOut;
			SetAnimatorTrigger("ReloadComplete");
		}
	}
	
	public void OnReboltDone()
	{
		CurrentReboltStep = ReboltStep.None;
		
		OnReboltReloadCommon();
	}

	public void PlayPlayerIntro()
	{
		SetAnimatorTrigger("PlayIntro");
	}
	#region ANIMATIONS
	/// <summary>
	/// Rebinds at the end of the frame in which the new controller and weapon hierarchy were
	/// attached.
	/// </summary>
	IEnumerator RebindAnimator()
	{
		yield return new WaitForEndOfFrame();
		m_Animator.Rebind();
	}
	/// <summary>
	/// The animator setters do nothing until SpawnGunCoroutine assigns a controller.
	/// </summary>
	private void SetAnimatorTrigger(string trigger)
	{
		if(m_Animator != null && m_Animator.runtimeAnimatorController != null)
		{
			m_Animator.SetTrigger(trigger);
		}
	}
	
	private void SetAnimatorValue(string flag, int value)
	{
        if (m_Animator != null && m_Animator.runtimeAnimatorController != null)
        {
			m_Animator.SetInteger(flag, value);
		}
	}
	
	private void SetAnimatorValue(string flag, float value)
	{
        if (m_Animator != null && m_Animator.runtimeAnimatorController != null)
        {
			m_Animator.SetFloat(flag, value);
		}
	}
	
	public void SetAnimatorValue(string flag, bool value)
	{
        if (m_Animator != null && m_Animator.runtimeAnimatorController != null)
        {
			m_Animator.SetBool(flag, value);
		}
	}
	
	/// <summary>
	/// Picks a random point near the target, ±2 units sideways and in depth and −0.5 to +2 units
	/// vertically; FixedUpdate then turns toward it.
	/// </summary>
	public void WarpTo(InteractiveObject target)
	{
		WarpToTarget = target.transform.position + new Vector3(Random.Range(-2f,2f),Random.Range(-0.5f,2f),Random.Range(-2f,2f));
	}
	#endregion

	#region WEAPON ANIMATION EVENTS
	/// <summary>
	/// Each hook plays the gun's own clip on the FX channel and passes a named default clip through
	/// Sound.FallbackClip.
	/// </summary>
	public void OnMagIn()	{ AudioManager.Instance.PlaySound( m_SniperGun.MagInSound,			new Sound.Option[]{Sound.FallbackClip("Default Mag In"),		Sound.Channel("FX")}); }
	public void OnMagOut()	{ AudioManager.Instance.PlaySound( m_SniperGun.MagOutSound,			new Sound.Option[]{Sound.FallbackClip("Default Mag Out"),		Sound.Channel("FX")}); }
	public void OnMagPouchOut() { AudioManager.Instance.PlaySound( m_SniperGun.PouchOutSound,	new Sound.Option[]{Sound.FallbackClip("Default Mag Pouch Out"),Sound.Channel("FX")}); }
	public void OnBoltCycle()	{ AudioManager.Instance.PlaySound( m_SniperGun.BoltCycleSound,	new Sound.Option[]{Sound.FallbackClip("Default Bolt Cycle"),	Sound.Channel("FX")}); }
	public void OnBoltIn()	{ AudioManager.Instance.PlaySound( m_SniperGun.BoltInSound,			new Sound.Option[]{Sound.FallbackClip("Default Bolt In"),		Sound.Channel("FX")}); }
	public void OnBoltOut()	{ AudioManager.Instance.PlaySound( m_SniperGun.BoltOutSound,		new Sound.Option[]{Sound.FallbackClip("Default Bolt Out"),	Sound.Channel("FX")}); }
	public void OnPumpAction(){ AudioManager.Instance.PlaySound( m_SniperGun.PumpActionSound,	new Sound.Option[]{Sound.FallbackClip("Default Pump Action"),	Sound.Channel("FX")}); }
	public void OnPumpActionScoped(){ AudioManager.Instance.PlaySound( m_SniperGun.PumpActionScopedSound,	new Sound.Option[]{Sound.FallbackClip("Default Pump Action Scoped"),	Sound.Channel("FX")}); }
	public void OnReloadIn()	{ AudioManager.Instance.PlaySound( m_SniperGun.ReloadInSound,	new Sound.Option[]{	Sound.FallbackClip("Default Reload In"),	Sound.Channel("FX" )}); }
	public void OnReloadLoop(){ AudioManager.Instance.PlaySound( m_SniperGun.ReloadLoopSound,	new Sound.Option[]{	Sound.FallbackClip("Default Reload Loop"),Sound.Channel("FX")}); }
	public void OnReloadOut()	{ AudioManager.Instance.PlaySound( m_SniperGun.ReloadOutSound,	new Sound.Option[]{	Sound.FallbackClip("Default Reload Out"),	Sound.Channel("FX" )}); }
	
	/// <summary>
	/// Fixed sounds that do not depend on the gun.
	/// </summary>
	public void OnBodyFall()
	{
		AudioManager.Instance.PlaySound("Sniper Body Drop", new Sound.Option[]{Sound.Channel("FX")});
	}
	
	public void OnSlapGun()
	{
		AudioManager.Instance.PlaySound("Sniper Slap Gun", new Sound.Option[]{Sound.Channel("FX")});
	}
	#endregion
	
	/// <summary>
	/// Copies the UI timings from server data. SpawnGunCoroutine calls it after each non-drone
	/// spawn.
	/// </summary>
	public void CalculateFireRateTimers()
	{
		FullReboltDelay = SniperGun.ServerData.UIReboltDelay;
		FullReloadDelay = SniperGun.ServerData.UIReloadDelay;
		FullReloadDelayAdditionalShell = SniperGun.ServerData.UIShellLoopDelay;
	}
	
	/// <summary>
	/// When logging is enabled, shows the current layer-0 state in a tutorial pane (the last
	/// matching name, or ??? if none) followed by each listed animator bool.
	/// </summary>
	private void LogState()
	{
		if(EnableLog)
		{
			string State = "???";
			string[] StateList = {
				"ScopeIdle","ScopeUp","ScopeDown","Rebolt",
				"ReloadToScopeIdle","ReboltToIdle","Reload","Intro","Idle",
				"DeathStand","DeathFlat","DeathCrouch",
				"ScopeIdleToReload","ReboltToScoped","IdleToReload",
			};
			string[] AnimList = {
				"Reloading","ZoomedIn","Rebolt",
				"PlayerDeath","GoldenBullet","PlayerRespawn", 
				"PlayIntro","ZoomSliderActive"
			};
			
			for(int i=0;i<StateList.Length;i++)
			{
				if( m_Animator.GetCurrentAnimatorStateInfo(0).IsName(StateList[i]) )
				{
					State = StateList[i];
				}
			}
			
			for(int i=0;i<AnimList.Length;i++)
			{
				State = State + "\n"+AnimList[i] + " = "+ m_Animator.GetBool(AnimList[i]);
			}
			
			UIManager.Instance.ShowTutorialPane(State,3,-1);
		}
	}
	
	/// <summary>
	/// Draws a magenta cross 0.1 units above each waypoint of each excluded path segment, plus a
	/// line between the segment's first two waypoints.
	/// </summary>
	void DebugExcludedSegments()
	{
		if(PathController.ExcludedSegments != null)
		{
			Dictionary<string, PathController.Segment>.Enumerator pager = PathController.ExcludedSegments.GetEnumerator();
			
			Vector3 offset = new Vector3(0, 0.1f, 0);
			

			Vector3 bothPos = new Vector3(0.25f, 0, 0.25f) + offset;
			Vector3 bothNeg = new Vector3(-0.25f, 0, -0.25f) + offset;
			
			Vector3 posNeg = new Vector3(-0.25f, 0, 0.25f) + offset;
			Vector3 negPos = new Vector3(0.25f, 0, -0.25f) + offset;
			
			while(pager.MoveNext())
			{
				PathController.Segment segment = pager.Current.Value;
				
				for(int i=0;i<segment.Waypoints.Length;i++)
				{
					Vector3 pos = WaypointManager.Instance.GetWaypointPosition( segment.Waypoints[i] );					
					Debug.DrawLine( pos + posNeg, pos + negPos, Color.magenta );				
					Debug.DrawLine( pos + bothNeg, pos + bothPos, Color.magenta );
				}
				
				if(segment.Waypoints.Length > 1)
				{
					Vector3 posA = WaypointManager.Instance.GetWaypointPosition( segment.Waypoints[0] )  + offset;
					Vector3 posB = WaypointManager.Instance.GetWaypointPosition( segment.Waypoints[1] )  + offset;
					Debug.DrawLine( posA, posB, Color.magenta );
				}
			}
		}
	}

	/// <summary>
	/// One kill of the current shot: the victim and its distance.
	/// </summary>
	private class Casualty
	{
		public float Distance;
		public InteractiveObject Victim;
		
		/// <summary>
		/// Keeps one entry per victim and the list sorted by ascending distance. A repeat victim
		/// keeps its existing entry if that is farther, otherwise the old entry is replaced. For
		/// example, adding C at 20 to [A 10, B 30] inserts it between them, and ties go after
		/// existing entries.
		/// </summary>
		public static void AddVictim(InteractiveObject victim, float distance, ref List<Casualty> KillsOnLastShot)
		{
			Casualty NewCas = new Casualty();
			NewCas.Victim = victim;
			NewCas.Distance = Mathf.Clamp(distance, -Sniper.k_MaxBulletDistance, 
			                              Sniper.k_MaxBulletDistance);
			// If we already have it in our list, return
			
			for(int i=0;i<KillsOnLastShot.Count;i++)
			{
				if(KillsOnLastShot[i].Victim == victim)
				{
					if(KillsOnLastShot[i].Distance > distance)
					{
						return;
					}
					else
					{
						KillsOnLastShot.RemoveAt(i);
						break;
					}
				}
			}
			
			for(int i=0;i<KillsOnLastShot.Count;i++)
			{
				if(distance < KillsOnLastShot[i].Distance)
				{
					KillsOnLastShot.Insert(i,NewCas);
					return;
				}
			}
			
			KillsOnLastShot.Add(NewCas);
		}
	}

	/// <summary>
	/// Name and bonus for the gun perk feed. value is the multiplier minus 1, so 1.25 shows as
	/// 0.25.
	/// </summary>
	public struct PerkFeedObject
	{
		public PerkFeedObject(string name, float value) { this.name = name; this.value = value; }
		public string name;
		public float value;
	};
}
