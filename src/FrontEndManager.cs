/*
 * Runs the front-end menu flow. It tracks the current menu, the overlay menu and the background
 * menu, and keeps a back stack of menus that forward transitions left. Menu changes are not
 * applied directly: they are queued as coroutine tasks in a list sorted by priority, and Update
 * starts one runner that works through that list. Work that must wait until the queue is empty,
 * such as launching or loading a mission, is attached to a completion delegate, which runs at once
 * if nothing is queued. After a mission, Update waits for the loading screen to reach its
 * Disabling state and awards medals. The callback then checks for a PVP quit, and LaunchFrontEnd
 * builds the back stack, picks the first screen and wires front-end events to screens and the
 * header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameClient.Analytics;
using AssetBundles;
using SniperRemote.Client;
using SniperRemote.Dtos;

public class FrontEndManager : MonoBehaviour, ISingleton
{
	// ----------------------------------------------------- MEMBERS ---------------------------------------

	// -------------------------------------------------- STATIC -------------------------------------------
	private static FrontEndManager s_Instance;


	// ----------------------------------------------------- MEMBERS ---------------------------------------
	[SerializeField] GameObject m_CanvasRoot;
	/// <summary>
	/// Cast to Header in ResetSave, and also shown directly by LaunchFrontEnd through
	/// StartCoroutine rather than through the task queue.
	/// </summary>
	[SerializeField] FrontEndMenu m_Header;
	/// <summary>
	/// The three menus below are read through Value. LaunchFrontEnd opens the PVP or solo menu
	/// instead of the main menu when the last mission played was started and was not a Drone
	/// mission.
	/// </summary>
	[SerializeField] FrontEndMenuIpadOverride m_PVPMenu;
	[SerializeField] FrontEndMenuIpadOverride m_SoloMenu;
	[SerializeField] FrontEndMenuIpadOverride m_MainMenu;
	[SerializeField] FrontEndMenu m_CratePresentation;
	[SerializeField] FrontEndMenu m_LevelUpScreen;
	[SerializeField] FrontEndMenu m_TierUpScreen;
	[SerializeField] FrontEndMenu m_StoreScreen;
	[SerializeField] PlayerProfileView m_ProfileScreen;

	[SerializeField] Camera m_UICamera;
	[SerializeField] Camera m_GunCamera;
	[SerializeField] Camera m_BackgroundCamera;
	[SerializeField] Camera m_PostEffectsCamera;

	[Tooltip("Functions that should be called as soon as the front end is entered, as opposed to when the screen is entered for the first time.")]
	[SerializeField] UnityEngine.Events.UnityEvent m_ScreenInitializers;

    /// <summary>
    /// Gates the Debug.Log traces of transitions, queued tasks and mission loading.
    /// </summary>
    [SerializeField]
    bool logActions;

    /// <summary>
    /// The menu the most recent transition ended on; forward and back transitions compare against
    /// it and replace it.
    /// </summary>
    FrontEndMenu m_CurrentMenu;
    /// <summary>
    /// Set when a forward target IsOverlay, and cleared on every back transition.
    /// </summary>
    FrontEndMenu m_CurrentOverlayMenu;
    /// <summary>
    /// The last non-overlay target. It stays visible under overlays and is hidden only when a
    /// different non-overlay menu takes over.
    /// </summary>
    FrontEndMenu m_CurrentBackgroundMenu;
    /// <summary>
    /// Menus left by forward transitions; a back transition pops them.
    /// </summary>
    Stack<FrontEndMenu> m_MenuStack;

	#region BackgroundTaskSystem
	public delegate void OnCompletedTasksDelegate();

	/// <summary>
	/// Higher values run first, because the comparer sorts in descending order: Popup (150) runs
	/// before MissionDialogue (120), MenuTransition (100) and Generic (0).
	/// </summary>
	public enum TaskPriority
	{
		Generic = 0,
		MenuTransition = 100,
		MissionDialogue = 120,
		Popup = 150
	}

	struct FrontEndTask
	{
		public class Sort : IComparer<FrontEndTask>
		{
			public Sort()
			{ }

			public int Compare(FrontEndTask x, FrontEndTask y)
			{
				// The arguments are swapped to give a descending sort. For x=Generic(0) and
				// y=Popup(150) it returns 150.CompareTo(0) > 0, so Popup is placed first.
				return y.priority.CompareTo(x.priority);
			}
		}

		public IEnumerator task;
		public TaskPriority priority;
		public string descriptor;
	}

	/// <summary>
	/// True from the moment Update starts DoUninterruptibleTasks until that coroutine empties the
	/// list; it stops Update from starting a second runner.
	/// </summary>
	bool m_ExecutingUninterrubleTasks = false;
	List<FrontEndTask> m_UninterruptibleTasks;
	FrontEndTask.Sort m_FrontEndTaskComparer;

	/// <summary>
	/// A multicast delegate built up by AddTaskOnCompletedUninterruptibleTasks. It is invoked once
	/// and then cleared, either at the end of DoUninterruptibleTasks or by Update when the list is
	/// empty and no runner is active.
	/// </summary>
	OnCompletedTasksDelegate OnCompletedUninterruptibleTasks;
	#endregion

	// ------------------------------------------------- PROPERTIES -------------------------------------------

	public static FrontEndManager Instance
	{
		get
		{
			return s_Instance;
		}
	}

	public FrontEndMenu CurrentMenu
	{
		get
		{
			return m_CurrentMenu;
		}
	}

	/// <summary>
	/// Set true in Awake; nothing in this class sets it back to false.
	/// </summary>
	public static bool LaunchedFromFrontEnd
	{
		get;
		private set;
	}

	public Camera UICamera
	{
		get{ return m_UICamera; }
	}

	public Camera GunCamera
	{
		get{ return m_GunCamera; }
	}

	public Camera BackgroundCamera
	{
		get{ return m_BackgroundCamera; }
	}

	public Camera PostEffectsCamera
	{
		get{ return m_PostEffectsCamera; }
	}

	/// <summary>
	/// Set by LaunchMission so that TryLaunchMission and LaunchMission ignore further calls; this
	/// class never clears it.
	/// </summary>
	public bool LanchingMission
	{
		get;
		private set;
	}

	// ----------------------------------------------- INITIALIZATION ---------------------------------------
	void Awake()
	{
        LaunchedFromFrontEnd = true;

		s_Instance = this;
		SingletonList.Add(s_Instance);

		m_MenuStack = new Stack<FrontEndMenu>();

		// Background Tasks System
		m_UninterruptibleTasks = new List<FrontEndTask>();
		m_FrontEndTaskComparer = new FrontEndTask.Sort();

		// multiply the pixel drag distance by the screen dpi
		int originalDragDist = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;
		// Scales the drag threshold by dpi/160 and never lets it drop below the original value. A
		// threshold of 10 at 320 dpi becomes 20. At 120 dpi the result would be 7, so Max keeps
		// 10, and a dpi of 0 also keeps 10.
		UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Mathf.Max(originalDragDist, (int)(originalDragDist * Screen.dpi / 160));
	}

	/// <summary>
	/// Clears the pending completion delegate and unregisters the singleton; OnDestroy calls it.
	/// </summary>
	public void Destroy()
	{
		OnCompletedUninterruptibleTasks = null;
		SingletonList.Remove(s_Instance);
		s_Instance = null;
	}

	void OnDestroy()
	{
		Destroy();

		// Pairs with FrontEndEventManager.Init in LaunchFrontEnd, where this manager's handlers
		// are subscribed.
		FrontEndEventManager.Reset();
	}

	void Start()
	{
		BlockingAsyncTaskPopup.Instance.EnableSpinner = true;

		// Keeps the device awake for as long as the front end is showing.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        LoadingScreen.LoadingDone();

		if ( SaveData.Instance != null )
		{
            // Preloads the equipped sniper gun and its blueprint, but only when save data exists
            // and a gun name is stored.
            string equipedGun = SaveData.Instance.EquippedGun(Gun.GunType.Sniper);
            if (!String.IsNullOrEmpty(equipedGun))
            {
                Gun newGun = WeaponManager.LoadGunResource(equipedGun);
                newGun.LoadCustomizationData();
                CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(equipedGun));
            }
        }
	}

	protected IEnumerator InitializeAssetBundleManager()
	{
		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundleManager.Initialize();
		// A null request means there is nothing to wait for, so the coroutine ends at once.
		if ( request != null )
			yield return StartCoroutine(request);
	}
	
	void Update()
	{
		// Neither the medal step nor the task queue runs until save data and the mission database
		// exist.
		if ( SaveData.Instance == null || MissionDatabase.Main == null )
			return;

		if (LoadingScreen.State == LoadingScreen.Status.Disabling)
		{
			// hijacking the loading screen to get back medals on return to the front end

			MultiplayerProfile.Instance.AwardMedals(RemoteApi.cache.wageredMedals, CheckForEarlyQuit);
			// Returning here also holds back the task queue for as long as the loading screen
			// stays in its Disabling state.
			return;
		}

		if( !m_ExecutingUninterrubleTasks )
		{
			if( m_UninterruptibleTasks.Count > 0 )
			{
				// The flag is set before the runner starts, so the next frame cannot start a
				// second one.
				m_ExecutingUninterrubleTasks = true;
				StartCoroutine( DoUninterruptibleTasks() );
			}
			else if( OnCompletedUninterruptibleTasks != null )
			{
				// This branch handles completion delegates that were added while a runner was
				// still active but had not yet run.
				OnCompletedUninterruptibleTasks();
				OnCompletedUninterruptibleTasks = null;
			}
		}
	}

	private void CheckForEarlyQuit(int newtier, int newhighestTier, int newTrophies)
	{
		// Submits the new tier and trophy values with no wager.
		SniperRemote.Dtos.PvPSubmitScoreRankDto playerTrophySubmittingDto = new SniperRemote.Dtos.PvPSubmitScoreRankDto()
		{
			tier                = newtier,  
			trophies            = newTrophies,  
			highestTier         = newhighestTier,
			wageredTrophies     = 0,
			userName            = SocialManager.UserName,
			extraDataCountryEnum = (int) SocialManager.Nationality
		};

		// Both the success path and the failure path continue to the front end, so a failed server
		// call never blocks the menus.
		RemoteApi.CheckForQuitAndDisconnect(playerTrophySubmittingDto, delegate(bool success)
		{
			LaunchFrontEndAfterCheckingForPVPQuit();
			
		},                                                                                 
		delegate(FailResponse failResp)
		{
			// fail silently, but continue
			LaunchFrontEndAfterCheckingForPVPQuit();
		});
	}

	// check for quits in PVP missions.. Quits from solo and cooperative missions are tracked at the point of quit
	private void LaunchFrontEndAfterCheckingForPVPQuit()
	{
		// OnFrontEnd fires before LaunchFrontEnd builds the back stack and queues the first
		// screen.
		FlowManager.TriggerEvent( FlowEvent.OnFrontEnd );
		LaunchFrontEnd();
	}

	IEnumerator WaitForLoadingTasks()
	{
		// Yields one frame at a time while a crate asset is loading, so no task starts during that
		// load.
		while( MultiplayerProfile.Instance.currentlyLoadingCrateAsset )
			yield return 0;
	}

	IEnumerator DoUninterruptibleTasks()
	{
		while( m_UninterruptibleTasks.Count > 0 )
		{
			// Each task waits for crate loading to finish before it starts.
			yield return StartCoroutine( WaitForLoadingTasks() );

			FrontEndTask task = m_UninterruptibleTasks[0];
			
			// Index 0 is the highest-priority task after sorting. It is removed before it runs, so
			// tasks queued while it runs are sorted in and picked up by this same loop, which
			// checks Count again.
			m_UninterruptibleTasks.RemoveAt( 0 );
			if( logActions )
				Debug.Log( "Executing FrontEnd Task: " + task.descriptor );
			// The task runs to completion, including any nested yields, before the next one is
			// taken.
			yield return StartCoroutine( task.task );
		}

		// Cleared before the delegate is invoked, so completion work that queues new tasks lets
		// Update start a fresh runner.
		m_ExecutingUninterrubleTasks = false;

		if ( OnCompletedUninterruptibleTasks != null )
		{
			if ( logActions )
				Debug.Log( "Executing Completed Front End Tasks" );
			OnCompletedUninterruptibleTasks();
			OnCompletedUninterruptibleTasks = null;
		}
	}


	public bool inMainMenu
	{
		get
		{
			return m_CurrentMenu == m_MainMenu.Value;
		}
	}

	public void ForwardTransition( FrontEndMenu to )
	{
        // Checked when the task is queued; _ForwardTransition checks again because earlier queued
        // transitions may have changed the current menu by the time it runs.
        if (m_CurrentMenu == to)
            return;

		// On a 4:3 screen the menu's IpadOverride is used instead; the recursion follows chained
		// overrides.
		if( FlowManager.is43AspectRatio && to.IpadOverride != null )
		{
			ForwardTransition( to.IpadOverride );
			return;
		}

		string taskDescriptor = "Forward Transition to " + to.name;
		QueueUninterruptibleTask( _ForwardTransition( to ), TaskPriority.Generic, taskDescriptor );
	}
	
	IEnumerator _ForwardTransition( FrontEndMenu to )
	{
        if (m_CurrentMenu == to)
            yield break;

        if (logActions)
            Debug.Log("Forward Transition to " + to.name);

		PopupManager.Instance.Hide();
		AudioManager.Instance.PlayCachedSound( "ui_button_click_basic" );
		if( m_CurrentMenu != null )
		{
			// The outgoing menu is deactivated only when the target is not an overlay, so an
			// overlay leaves the menu beneath it visible. WaitForTransition waits at least one
			// frame and then for as long as the menu's transition animation is running.
			m_CurrentMenu.OnTransitionOut( !to.IsOverlay );
			yield return m_CurrentMenu.WaitForTransition();
        }

		if( to.IsOverlay )
		{
			// Opening a new overlay hides the previous one.
			if( m_CurrentOverlayMenu != null && m_CurrentOverlayMenu != to )
				m_CurrentOverlayMenu.OnTransitionOut( true );

			m_CurrentOverlayMenu = to;
		}
		else
		{
            //If this new menu is not an overlay, and the old background menu is different, then deactivate the old one.
			if( m_CurrentBackgroundMenu != null && m_CurrentBackgroundMenu != to 
                && m_CurrentMenu != m_CurrentBackgroundMenu)
            {
                m_CurrentBackgroundMenu.OnTransitionOut(true);
            }

			m_CurrentBackgroundMenu = to;
		}

		// The menu being left is pushed, so a back transition returns to it.
		if( m_CurrentMenu != null )
            m_MenuStack.Push                    (m_CurrentMenu);

		m_CurrentMenu = to;
		AnalyticsManager.valueStore.OnNewScreen     (to.name.ToString());
		AnalyticsManager.eventProcessor.OnPageVisited();
		AnalyticsManager.valueStore.ResetScreenStats();

		yield return to.OnTransitionIn();
	}

	public void BackTransition()
	{
		string taskDescriptor = "BackTransition from " + m_CurrentMenu.name;
		QueueUninterruptibleTask( _BackTransition(), TaskPriority.Generic, taskDescriptor );
	}

	// function triggered from either btn or keypress etc. It does all the work.
	public IEnumerator _BackTransition()
	{
        // While onboarding is incomplete, back requests on the multiplayer and character-creation
        // screens are ignored.
        if ((m_CurrentMenu is MultiplayerScreen && !FrontEndOnboarding.Instance.OnboardingComplete)
            || (m_CurrentMenu is CharacterCreationScreen && !FrontEndOnboarding.Instance.OnboardingComplete))
        {
            yield break;
        }

		// LaunchFrontEnd leaves only the main menu on the stack, so pressing back on the main menu
		// brings up the quit popup instead of popping.
		if( m_MenuStack.Count <= 1 && m_CurrentMenu is MainMenu )
		{
			PopupManager.Instance.Show( PopupManager.EPopupType.QuitGame );
			yield break;
		}

		if( m_MenuStack.Count == 0 )
			yield break;

		AudioManager.Instance.PlayCachedSound( "ui_button_click_basic" );
		m_CurrentMenu.OnTransitionOut( true );
		yield return m_CurrentMenu.WaitForTransition();
		// Whatever was on top has just been transitioned out, so no overlay remains.
		m_CurrentOverlayMenu = null;

		FrontEndMenu to = m_MenuStack.Pop();
		AnalyticsManager.valueStore.OnNewScreen(to.name.ToString());
		AnalyticsManager.eventProcessor.OnPageVisited();
		AnalyticsManager.valueStore.ResetScreenStats();
        // m_CurrentMenu still holds the menu being left at this point, so this records leaving the
        // store.
        if(m_CurrentMenu.name == "StoreScreens")
        {
            AnalyticsManager.eventProcessor.OnPrimaryStoreExited();
        }
        
        if (logActions)
            Debug.Log("Backtransition to " + to.name);

        // Uses the same background-hiding rule as the forward transition.
        if(m_CurrentBackgroundMenu != null && m_CurrentBackgroundMenu != to 
            && m_CurrentMenu != m_CurrentBackgroundMenu)
        {
            m_CurrentBackgroundMenu.OnTransitionOut(true);
        }

        m_CurrentBackgroundMenu = to;
        m_CurrentMenu = to;

		// only hide the gun if it is truly going away
		if (to != m_CurrentBackgroundMenu)
		{
			FrontEndGunView.Instance.Hide();
		}
		yield return to.OnTransitionIn();
	}

	public void LoadLevel( string levelName )
	{
		// Deferred until the task queue is empty. It loads the mission MissionManager currently
		// holds and hides the canvas root.
		AddTaskOnCompletedUninterruptibleTasks( delegate()
		{
			AudioManager.Instance.StopSound("Menu Music");
			MissionData mission = MissionManager.Instance.CurrentMission;
			LoadingScreen.LoadMissionLevel( mission, false);

			if( logActions )
				Debug.Log( "Loading mission " + levelName );
			
            m_CanvasRoot.SetActive( false );
		}
		);
	}

	public void ResetSave()
	{
		// Save data is reinitialized first; the managers, header and weapon info below then reset
		// or refresh from it.
		SaveData.Instance.Initialize();
		TimeManager.Instance.Reset( false );
		StatManager.Instance.ResetStats();
		ChallengeManager.Instance.ResetChallenges();
	    (m_Header as Header).RefreshValues();
		WeaponManager.Instance.UpdateInfo();
		MissionManager.Instance.ResetProgress();

        if (logActions)
			Debug.Log( "GAME RESET SUCCESSFULL" );
	}

	#region Background Task Queue
	// Tasks queued here will be executed in sequence before loading a mission.
	// A popup that blocks the screen from user interaction will be visible at this point.
	public void QueueUninterruptibleTask( IEnumerator task, TaskPriority priority = TaskPriority.Generic, string descriptor = "" )
	{
		// add it to the end of the list
		FrontEndTask newTask = new FrontEndTask();
		newTask.task = task;
		newTask.priority = priority;
		newTask.descriptor = descriptor;
		m_UninterruptibleTasks.Add( newTask );

		// And sort
		m_UninterruptibleTasks.Sort( m_FrontEndTaskComparer );
		if( logActions )
			Debug.Log( "Task Queue Length = " + m_UninterruptibleTasks.Count );
	}
	
	/// <summary>
	/// Checks Count rather than the runner flag. The running task has already been removed from the
	/// list, so a delegate added while the last queued task is running executes immediately.
	/// </summary>
	public void AddTaskOnCompletedUninterruptibleTasks( OnCompletedTasksDelegate task )
	{
		// If we're done with all the async, execute the task now.
		if( m_UninterruptibleTasks.Count == 0 )
			task();
		else
			OnCompletedUninterruptibleTasks += task;
	}
	#endregion
	
	public void GoBack()
	{
		BackTransition();
	}
	
	/// <summary>
	/// Requires a current mission, and defers LaunchMission until the queue is empty.
	/// </summary>
	public void TryLaunchMission()
	{
		if( LanchingMission )
			return;
		
		MissionData mission = MissionManager.Instance.CurrentMission;
		if( mission != null )
		{
			AddTaskOnCompletedUninterruptibleTasks( LaunchMission );
		}
	}
	
	public void LaunchMission()
	{
		if( LanchingMission )
			return;
		
		LanchingMission = true;
		
		if( logActions )
			Debug.Log( "Loading Mission: " + MissionManager.Instance.CurrentMission.name.ToString() );
		
		// Only single-player launches clear the new-unlock marker for the current mission type.
		if(!MissionManager.Instance.PlayingMultiplayerMission)
		{
			// Remove New Mission Type Status
			RegionData region = MissionManager.Instance.CurrentRegion;
			BitArray missionTypes = SaveData.Instance.GetNewUnlockMissionTypes(region);
			// The bit index is the enum value of the mission type, so a type whose value is 2
			// clears bit 2 in that region's flags.
			missionTypes[(int)MissionManager.Instance.CurrentMissionType] = false;
			SaveData.Instance.SetNewUnlockMissionTypes(region, missionTypes);
		}
		
		if( MissionManager.Instance.CurrentMission.MissionBriefingCutscene.HasLines)
		{
			PremissionDialogue.Context = PremissionDialogue.DialogueContext.Premission;
			PopupManager.Instance.Show(PopupManager.EPopupType.MissionDialogue);
		}
		
		AnalyticsManager.valueStore.OnNewScreen(MissionManager.Instance.CurrentRegion + "_" + MissionManager.Instance.CurrentMission.name.ToString());
		AnalyticsManager.eventProcessor.OnPageVisited();
		AnalyticsManager.valueStore.ResetScreenStats();
		
		// LoadMission is attached as a completion delegate, so it runs after tasks queued so far,
		// such as a pending transition, have finished.
		AddTaskOnCompletedUninterruptibleTasks(LoadMission);
	}

	/// <summary>
	/// Selects the PVP package, turns off multiplayer play and turns on training mode, then follows
	/// the normal launch path.
	/// </summary>
	public void LaunchTraining()
	{
		MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.PVP);
		MultiplayerManager.MultiplayerPlay = false;
		MultiplayerManager.TrainingMode = true;
		LaunchMission();
	}

	void LoadMission()
	{
		// Fires OnLeaveFrontEnd and fills the loading screen's title and briefing before LoadLevel
		// starts the load.
		FlowManager.TriggerEvent(FlowEvent.OnLeaveFrontEnd);
		
		string title = MissionManager.Instance.CurrentMission.Title;
		string briefing = MissionManager.Instance.CurrentMission.Briefing;
        LoadingScreen.SetMissionScreen(title, briefing);
		
		LoadLevel( MissionManager.Instance.CurrentMission.Scene );
	}

	void LaunchFrontEnd()
	{
        FlowManager.BootFromMission = false;

        MedalGates.ConfigureAlerts();

		MissionManager.Instance.ResetMissionStatus();

		ShowMessagesOnReturnFromMission();

		// launch our back menu.
		FrontEndMenu mainMenu = m_MainMenu.Value;
		// The main menu is pushed as the bottom of the back stack. m_CurrentMenu is still null
		// when the first forward transition runs, so nothing else is pushed: back from the solo or
		// PVP menu returns to the main menu, and back from the main menu asks to quit.
		m_MenuStack.Push(m_MainMenu.Value);
		
		if( FrontEndOnboarding.Instance.OnboardingComplete )
		{
			MissionStatus lastPlayed = MissionManager.Instance.LastPlayedMissionStatus;
			// A Drone mission leads back to the main menu rather than to the solo or PVP menu.
			if( lastPlayed != null && lastPlayed.StartedMission
                && lastPlayed.Mission.Package.Type != MissionPackage.MissionType.Drone )
			{
				if (lastPlayed is MultiplayerMissionStatus)
				{
					mainMenu = m_PVPMenu.Value;
				}
				else
				{
					mainMenu = m_SoloMenu.Value;
				}
			}

			// Set ahead of the transition, so the queued transition finds the background already
			// equal to its target and hides nothing.
			m_CurrentBackgroundMenu = mainMenu;
			m_CurrentOverlayMenu = null; // prevent weird overlap of background resurrecting

			ForwardTransition( mainMenu );
		}
		else
		{
			// Onboarding takes over here, and no menu transition is queued by this method.
			FrontEndOnboarding.Instance.DoOnboarding();
		}
		StartCoroutine( m_Header.OnTransitionIn() );


		// ------------------
		// EVENTS
		FrontEndEventManager.Init();
		// Each event opens its screen through TransitionInto, which queues a forward transition.
		FrontEndEventManager.onGainedLevel += m_LevelUpScreen.TransitionInto;
		FrontEndEventManager.onTierChange += m_TierUpScreen.TransitionInto;
		FrontEndEventManager.onOpenCrate += delegate()
		{
			ForwardTransition( m_CratePresentation );
		};
		
		StoreScreen storeScreen = m_StoreScreen.GetComponent<StoreScreen>();
		FrontEndEventManager.onAcceptedStoreOffer += delegate(object category)
		{
			// The event argument must be a boxed int, otherwise the unboxing cast throws.
			storeScreen.ShowCategory((int)category);	// initialize the store on the screen containing the item
			m_StoreScreen.TransitionInto();
		};

		FrontEndEventManager.onReceivedCurrency += Header.Instance.UpdateCash;
		FrontEndEventManager.onReceivedCurrency += Header.Instance.UpdateGold;
		FrontEndEventManager.onReceivedExperience += Header.Instance.ProfileDisplay.Refresh;

		FrontEndEventManager.onClickedProfile += delegate(object context)
		{
			// The event argument must be a PlayerInfo, otherwise the cast throws.
			m_ProfileScreen.SetViewData( (PlayerInfo)context );
			m_ProfileScreen.TransitionInto();
		};

        // if we launched from our boot scene, or from a scene other than the mission level, we need to fix settings)
		OptionsMenu.LoadSettings();
		
		AudioManager.Instance.CacheSound("Menu Music","Menu Music", Sound.Channel("Music"), new Sound.Option(Sound.Loop));
		AudioManager.Instance.PlayCachedSound( "Menu Music");

		AudioManager.Instance.CacheSound( "ui_button_click_weak", "ui_button_click_weak", Sound.Channel("UI"));
		// Queued transitions play the basic click from this cache. They start only on a later
		// Update, after this method has returned, so the sound is cached by then.
		AudioManager.Instance.CacheSound( "ui_button_click_basic", "ui_button_click_basic", Sound.Channel("UI"));
		AudioManager.Instance.CacheSound( "ui_button_click_strong", "ui_button_click_strong", Sound.Channel("UI"));
		AnalyticsManager.valueStore.ResetScreenStats();

		// The m_ScreenInitializers hooks run after the events, settings and sounds above have been
		// set up.
		if( m_ScreenInitializers != null )
			m_ScreenInitializers.Invoke();

        if (logActions)
			Debug.Log( "Initializing Menu" );
	}

	// this is a complete state function: because the game may have been suspended while waiting
	// and it needs to double check it's current state against the objects its referencing
	// and perform the appropriate state change
	void ShowMessagesOnReturnFromMission()
	{
		// Runs before the first screen is queued. It handles drone-mission returns, the
		// post-mission dialogue popup and rewards for a started mission, and it always checks the
		// free-crates medal gate.
		MissionStatus lastPlayed = MissionManager.Instance.LastPlayedMissionStatus;
		if( lastPlayed != null && lastPlayed.StartedMission)
		{
			if (lastPlayed.Mission.Package.Type == MissionPackage.MissionType.Drone)
			{
				MissionManager.Instance.OnReturnFromDroneMission();
			}

			if( lastPlayed.Success )
			{
				if( lastPlayed.Mission.MissionSuccessCutscene.HasLines )
				{
					PremissionDialogue.Context = PremissionDialogue.DialogueContext.PostMission;
					// Passes MissionDialogue priority (120), which ranks above both Generic and
					// MenuTransition tasks.
					PopupManager.Instance.Show( PopupManager.EPopupType.MissionDialogue, TaskPriority.MissionDialogue );
				}
				
				// if multiple missions are completed while the game was suspended, (though that's improbable)
				// they will all be given reward.
				lastPlayed.GiveRewards();
			}
			
            if (logActions)
				Debug.Log( "Leaving Mission: " + lastPlayed.Mission.name.ToString() );
		}

		// Runs whether or not a mission was played.
		MedalGates.CheckGateUnlocked( TierDatabase.EMedalGate.FreeCrates, null );
	}
}
