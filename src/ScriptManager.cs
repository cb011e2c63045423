/*
 * Runs a mission from start to finish. Awake sets up the singleton and listens for flow events.
 * When the sniper-initialized event arrives, OnFlowEvent picks the mission's scripts and queues
 * them, and StartMission starts the DownloadResources coroutine. That coroutine first waits for
 * the gun data. For multiplayer missions it then gathers the resource bundles of both decks. It
 * loads each prop's bundle, model and projectile, registers them with SpawnerManager and moves the
 * loading screen along. Update starts queued scripts once the loading screen has gone or
 * EarlyStart is set, checks lose conditions each frame and collects shot and time stats. OnDestroy
 * tears down spawned objects and multiplayer state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using ScriptCommand;
using GameClient.Analytics;

/// <summary>
/// Class controlling the behavior of script sections
/// It will run a coroutine defined by the user upon started
/// </summary>
public class ScriptManager : MonoBehaviour, ISingleton
{
    #region SINGLETON

    //====================
    public const int RaycastLayer = 0x00FFF7FF;
    /// <summary>
    /// Set in Awake and cleared by Destroy.
    /// </summary>
    private static ScriptManager _Instance = null;
	#endregion

    [Tooltip("Temporary; eventually GameScript will be a stand-alone class that will not be tied to a scriptable object")]
	public GameScript GameScriptTemplate = null;
    [Tooltip("Temporary; eventually GameScript will be a stand-alone class that will not be tied to a scriptable object")]
	public AssaultMission AssaultMissionTemplate = null;
    [Tooltip("Exposed for debugging purpose")]
    public float GameSpeed;
    public bool Verbose = false;
	public MissionData DebugMission = null;
    [Tooltip("How much faster it is for a squad member to aim at a marked enemy")]
    public float MarkTargetingSpeed = 2f;

    //====================
    private bool EarlyStart = false;

    [HideInInspector]
    public List<GameScript> ActiveScripts = null;    
    private List<Coroutine> ActiveCoroutines = null;

    [HideInInspector]
    public List<string> EscapeWaypoints = null;
    private List<GameScript> QueuedScripts = null;

    public Dictionary<string, InteractiveObject> SpawnedInstances = null;
    public Dictionary<string, GameObject> ModelsRepository = null;

    #region BASIC FUNCTIONS
    public static ScriptManager Instance
    {
        get
        {
            return _Instance;
        }
    }

     //====================

    public float DeltaTime
    {
        get
        {
            // Frame time scaled by GameSpeed, e.g. 0.016 s at speed 2 gives 0.032.
            return Time.deltaTime * GameSpeed;
        }
    }

    #endregion

    #region INITIALIZATIONS


    //====================

    public void QueueScript(GameScript mission)
    {
        // Queued scripts are started by Update on a later frame, not here.
        QueuedScripts.Add(mission);
    }
    //====================
	private void OnFlowEvent(FlowEvent onEvent)
    {
        // Only the sniper-initialized event is handled; other flow events are ignored.
        if (onEvent == FlowEvent.OnSniperInitialized)
        {
		    LoadEditorSettings();

            // Allow this mission to start right away
		    EarlyStart = MissionManager.Instance.CurrentMission.EarlyMissionStart;
            // An unbuilt mission runs its own script, and a built assault mission uses the assault
            // template. For a built non-assault mission nothing is queued here; StartMission
            // initializes GameScriptTemplate instead.
            if (!MissionManager.Instance.CurrentMission.UseBuiltVersion)
            {
                ActiveScripts.Add(MissionManager.Instance.CurrentMission.MissionScript);
            }
            else if (MissionManager.Instance.CurrentMission is AssaultMissionData)
            {
                ActiveScripts.Add(Instance.AssaultMissionTemplate);
            }

            foreach (GameScript script in ActiveScripts)
            {
                QueueScript(script);
            }

            // The scripts now sit only in QueuedScripts; Update adds them back to ActiveScripts
            // when it starts them.
            ActiveScripts.Clear();

            StartMission();
        }
    }
    //====================
    
    void Awake()
    {
        // Static alertness state is reset before anything in the new mission can register with it.
        AlertnessController.ResetUpdateList();
        EarlyStart = false;
        ActiveCoroutines = new List<Coroutine>();
        ModelsRepository = new Dictionary<string, GameObject>();
		_Instance = this;
        SingletonList.Add(_Instance);

        GameSpeed = 1f;

        SpawnedInstances = new Dictionary<string, InteractiveObject>();
        QueuedScripts = new List<GameScript>();
        ActiveScripts.Clear();

        m_DownloadedResourcesPct = 0;

        // Registering here means OnFlowEvent can start the mission; OnDestroy unregisters it.
        FlowManager.Register(OnFlowEvent);
        m_OnEnterWP = new Dictionary<string, string>();
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;

        StopAllCoroutines();
        // The values are copied into a list first, so the dictionary is not walked while its
        // objects are destroyed. Destroy on a gameObject is Unity's object Destroy, not this
        // method.
        List<InteractiveObject> all = new List<InteractiveObject>(SpawnedInstances.Values);
        for (int i = 0; i < all.Count; ++i)
        {
            // Entries whose objects were already destroyed compare equal to null under Unity's
            // equality and are skipped.
            if (all[i] != null)
            {
                Destroy(all[i].gameObject);
            }
        }
        SpawnedInstances.Clear();

        PathController.ExcludedSegments = null;
    }

    void OnDestroy()
    {
        // Clears the singleton and spawned objects before the multiplayer and flow teardown that
        // follows.
        Destroy();
        if (MultiplayerMission.SingletonInstance != null)
        {
            MultiplayerMission.DeInstantiate();
        }
        FlowManager.Unregister(OnFlowEvent);
        if (MultiplayerManager.Instance != null)
        {
            MultiplayerManager.Instance.Reset();
        }

    }

    /// <summary>
    /// The Conditional attributes remove calls to this method from builds that define neither
    /// UNITY_EDITOR nor HFX_ENABLE_TRACE.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("HFX_ENABLE_TRACE")]
    public void Log(string msg)
    {
        if (ScriptManager.Instance.Verbose)
        {
        }
    }
    #endregion

    //====================

    public void KillAllScripts()
    {
        // Stops only the coroutines that Update started for scripts. ActiveScripts keeps its
        // entries.
        for (int i = 0; i < ActiveCoroutines.Count; ++i)
        {
            if (ActiveCoroutines[i] != null)
            {
                StopCoroutine(ActiveCoroutines[i]);
            }
        }
        ActiveCoroutines.Clear();
    }

    //====================

    private void StartMission()
    {
        // When this is called, the user is ready to start the mission
        MissionManager.Instance.LoadEditorSettings(DebugMission);
        // A built mission initializes a shared template. An assault mission needs only the assault
        // template. Other missions also need ScriptParser to load the script into the game-script
        // template.
        if (MissionManager.Instance.CurrentMission.UseBuiltVersion)
        {
            if (MissionManager.Instance.CurrentMission is AssaultMissionData)
            {
                Instance.AssaultMissionTemplate.Init();
            }
            else
            {
                Instance.GameScriptTemplate.Init();
                ScriptParser.Instance.LoadScript();
            }
        }

        ConsumableManager.Instance.Initialize();

        bool loadMandatoryProp = false;
        // The OR onto false gives true only when the mission names a mandatory prop.
        loadMandatoryProp |= !String.IsNullOrEmpty(MissionManager.Instance.CurrentMission.MandatoryProp);

        // This stays false until DownloadResources reaches its end.
        AllResourcesLoaded = false;

        // With no mandatory prop the loading screen is released at once, and props keep loading in
        // the background.
        if (!loadMandatoryProp)
        {
            LoadingScreen.LoadingDone();
        }

        StartCoroutine(DownloadResources());
    }

    System.Collections.IEnumerator DownloadResources()
    {

        // 1 Triple check guns are loaded
        while (!AssetBundleManager.IsAssetBundleLoadedInMemory("database_guns"))
        {
            yield return 0;
        }

        WeaponManager.Instance.equippedGun(MissionManager.Instance.CurrentMission.RequiredGun).LoadCustomizationData();

        // 2 Next stage - DL prop assets
        float i = 0, j = 0;

        // A copy, so props added below for deck cards never enter the mission's own list.
        List<MissionData.Prop> props = new List<MissionData.Prop>(MissionManager.Instance.CurrentMission.MissionProps);

        if (MultiplayerManager.Instance != null)
        {
            // Multiplayer waits until the mission has exactly two decks and a mission status,
            // because both are indexed by player below.
            while (MultiplayerMission.SingletonInstance == null
                || MultiplayerMission.SingletonInstance.decks == null
                || MultiplayerMission.SingletonInstance.decks.Length != 2
                || MultiplayerManager.Instance.missionStatus == null)
            {
                yield return 1;
            }
        }
        string mandatoryProp = MissionManager.Instance.CurrentMission.MandatoryProp;
        if (MissionManager.Instance.CurrentMission is MultiplayerMissionData)
        {
            MultiplayerMissionStatus.PlayerInfo[] players = MultiplayerManager.Instance.missionStatus.playerInfo;
            if (!MultiplayerManager.MultiplayerPlay)
            {
                while (MultiplayerManager.Instance.Bot == null)
                    yield return 0;
                // Without online play, the opponent's slot takes the bot's deck. For example, Team
                // 0 fills players[1] and Team 1 fills players[0].
                players[1 - MultiplayerManager.Instance.Team].deck = MultiplayerManager.Instance.Bot.AIDeck;
            }
            // j is a float counter cast to int for indexing; each player's gun blueprint is loaded
            // before the next.
            for (j = 0; j < 2; ++j)
            {
                string gun = players[(int)j].gun;
                LoadingScreen.SetLoadingMessage("Loading weapons", 0.5f);
                yield return CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(gun));
            }
            for (int p = 0; p < 2; p++)
            {
                LoadingScreen.SetLoadingMessage("Loading player cards", 0.5f);
				List<Card> cards = new List<Card>();
				// The first TroopDeckSize entries come from deck items, with null standing in for
				// non-deployment items. The next TroopDeckSize entries come from related cards, so
				// the list holds twice the deck size.
				for (j = 0; j < MultiplayerProfile.Deck.TroopDeckSize; ++j)
				{
                    Inventory.Item it = MultiplayerMission.SingletonInstance.decks[p][(int)j];
					if (it != null && it.baseCard is DeploymentCard)
                    {
						cards.Add(it.baseCard);
                    }
                    else
                    {
                        cards.Add(null);
                    }
				}
				for (j = 0; j < MultiplayerProfile.Deck.TroopDeckSize; ++j)
                {
                    Card c = MultiplayerMission.SingletonInstance.decks[p].relatedCards[(int)j];
                    cards.Add(c);
			}

				// Getting the cards for this mission
				for (j = 0; j < cards.Count; ++j)
				{
					if (cards[(int)j] != null)
					{
						// This is a direct cast, so every related card must be a DeploymentCard.
						DeploymentCard unit = (DeploymentCard)cards[(int)j];
						AssetBundleDatabase.Instance.LoadAsset("cards", unit.name, AssetBundleDatabase.Type.ScriptableObject);
						// The card asset is requested and then polled each frame until loaded,
						// before its pictures and icons are fetched.
						while (!AssetBundleDatabase.Instance.IsLoaded("cards", unit.name))
						{
							yield return 0;
						}

						yield return unit.LoadDeploymentPicture();
						yield return unit.LoadNodesPictures();

                        if (unit is UnitCard)
                        {
                            yield return (unit as UnitCard).LoadMinimapIcon();
                        }
						// there are two different resources: the main resource, and an additional one
						for (int k = 0; k < 2; ++k)
						{
							string resourceBundle = unit.ResourceBundle;

							// The main bundle gets MaxDeployment * 2 instances, e.g. 10 when
							// MaxDeployment is 5. The additional bundle, if named, gets the card's
							// own AdditionalResourceCount.
							int count = (MissionManager.Instance.CurrentMission as MultiplayerMissionData).MaxDeployment * 2;
							if (k == 1)
							{
								resourceBundle = unit.AdditionalResourceBundle;
								if (String.IsNullOrEmpty(resourceBundle))
								{
									break;
								}
								count = unit.AdditionalResourceCount;
							}
							bool found = false;
							// A bundle already in the list has its count raised instead of being
							// added twice. For example, the same unit in both decks with
							// MaxDeployment 5 ends with a count of 20.
							for (int l = 0; l < props.Count; ++l)
							{
								if (props[l].Resource == resourceBundle)
								{
									found = true;
									props[l].Count += count;
									break;
								}
							}

							if (!found)
							{
								MissionData.Prop newProp = new MissionData.Prop();
								newProp.Resource = resourceBundle;
								newProp.Count = count;
								props.Add(newProp);
								mandatoryProp = newProp.Resource;
							}
						}
					}
				}
			}
		}

		// The card pictures have been loaded by now, so the shared picture bundle and sprite cache
		// are released.
		AssetBundleDatabase.Instance.UnloadBundle("cards_pictures");
		
		SpriteDictionary.Unload();

		// numProps is how many props count toward the loading bar. It is zero without a mandatory
		// prop; otherwise it reaches up to the mandatory one.
		float numProps = props.Count;
		float propNumber = -1;
		if (String.IsNullOrEmpty(MissionManager.Instance.CurrentMission.MandatoryProp))
		{
			numProps = 0;
			LoadingScreen.SetLoadingMessage("Ready", 1f);
		}
		else
		{
			// Setting numProps to p + 1 ends the loop, so the first matching prop is the cut-off.
			// For example, with props A, B, M, C and mandatory M, numProps is 3, and C loads after
			// the bar is full. With no match, every prop counts.
			for (int p = 0; p < numProps; p++)
			{
				if (props[p].Resource == MissionManager.Instance.CurrentMission.MandatoryProp)
				{
					numProps = p + 1;
				}
			}
		}

		foreach (MissionData.Prop p in props)
		{
			// increment our propNumber at the beginning of every loop so that we can compare it to numProps
			// when checking progress of only the mandatory props
			propNumber++;
			// Props with no resource name are skipped, but they still use up a propNumber.
			if (!String.IsNullOrEmpty(p.Resource))
			{
				string resourceBundle = p.Resource.ToLower();

				// If we have no mandatory props...
				if (numProps == 0)
				{
					LoadingScreen.SetLoadingMessage("Ready",1f);
					LoadingScreen.LoadingDone();
				}

				if ((numProps > 0) && (propNumber < numProps))
				{
					// Props fill the second half of the bar. For example, propNumber 1 of 4 gives
					// 25% and a bar value of 0.625.
					float progress = propNumber / numProps;
					LoadingScreen.SetLoadingMessage("... Loading Resources (" + (int)(progress * 100) + "%)", 0.5f + (progress * 0.5f));
				}

				AssetBundleLoadAssetOperation abop = AssetBundleManager.LoadAssetAsync(resourceBundle, "Data", typeof(GameObject));
				// If no load operation is returned, the prop is skipped and nothing is registered
				// for it.
				if(abop == null)
					continue;
				StartCoroutine(abop);
				while(!abop.IsDone())
				{ 
					if ((numProps > 0) && (propNumber < numProps))
					{
						// The data asset fills the first half of this prop's slice. For example,
						// halfway through with 4 props, it adds 0.5 * 0.5 / 4 = 0.0625.
						float progress = (propNumber / numProps) + (abop.Progress() * 0.5f / numProps);
						LoadingScreen.SetLoadingMessage("... Loading Resources (" + (int)(progress * 100) + "%)", 0.5f + (progress * 0.5f));
					}
					yield return 0;
				}
				GameObject g = abop.GetAsset<GameObject>();
				if (g != null)
				{
					InteractiveObject io = g.GetComponent<InteractiveObject>();
					if (io != null)
					{
						// Each model bundle name is loaded only once, and later props reuse the
						// model already stored in ModelsRepository.
						if (!String.IsNullOrEmpty(io.ModelBundle) && !ModelsRepository.ContainsKey(io.ModelBundle))
						{
							// Load the 3D model
							abop = AssetBundleManager.LoadAssetAsync(resourceBundle, io.ModelBundle, typeof(GameObject));
							StartCoroutine(abop);
							while (!abop.IsDone())
							{
								if ((numProps > 0) && (propNumber < numProps))
								{
									// The model load fills the second half of this prop's slice.
									float progress = (propNumber / numProps) + ((0.5f + abop.Progress() * 0.5f) / numProps);
									LoadingScreen.SetLoadingMessage("... Loading Resources (" + (int)(progress * 100) + "%)", 0.5f + (progress * 0.5f));
								}

								yield return 0;
							}
							GameObject g2 = abop.GetAsset<GameObject>();
							// If the model fails to load, the bundle is unloaded and the prop is
							// skipped without being registered.
							if (g2 == null)
							{
							    AssetBundleManager.UnloadAssetBundle(resourceBundle, true);
							    continue;
							}	
							ModelsRepository.Add(io.ModelBundle, g2);
						}
						// Now check if this object has a projectile that needs to be loaded, and load that projectile too
						CombatController cc = io.GetComponent<CombatController>();
						if (cc != null && !String.IsNullOrEmpty(cc.ProjectileBundle))
						{


							string projectileBundle = cc.ProjectileBundle.ToLower();
							abop = AssetBundleManager.LoadAssetAsync(projectileBundle, "Data", typeof(GameObject));
							if (abop != null)
							{
							    yield return StartCoroutine(abop);
							}

							GameObject g2 = (abop == null) ? null : abop.GetAsset<GameObject>();
							if (g2 != null)
							{
								InteractiveObject io2 = g2.GetComponent<InteractiveObject>();
								if (io2 != null)
								{
									// Load the projectile's model if it has one, and that it needs loading
									if (String.IsNullOrEmpty(io2.ModelBundle) || !ModelsRepository.ContainsKey(io2.ModelBundle))
									{
										if (!String.IsNullOrEmpty(io2.ModelBundle))
										{
											// Load the 3D model
											abop = AssetBundleManager.LoadAssetAsync(projectileBundle, io2.ModelBundle, typeof(GameObject));
											yield return StartCoroutine(abop);
											GameObject g3 = abop.GetAsset<GameObject>();
											if (g3 == null)
											{
											    // If this fails, the prop's bundle is unloaded and
											    // the whole prop is skipped.
											    AssetBundleManager.UnloadAssetBundle(resourceBundle, true);
											    continue;
											}
											ModelsRepository.Add(io2.ModelBundle, g3);
										}

										// Register the projectile
										SpawnerManager.Instance.Register(cc.ProjectileBundle, g2, cc.MaxProjectileCount * p.Count);
									}
									// Unload bundle because it's never used itself, only its models
									AssetBundleManager.UnloadAssetBundle(projectileBundle, true);
								}
							}
						}

						// Finally, register the object
						SpawnerManager.Instance.Register(io.ModelBundle, g, p.Count);
					}
					if ((numProps > 0) && (propNumber < numProps))
					{
						// Marks this prop's slice as complete, e.g. (1 + 1) / 4 gives 50%.
						float progress = (propNumber + 1) / numProps;
						LoadingScreen.SetLoadingMessage("... Loading Resources (" + (int)(progress * 100) + "%)", 0.5f + (progress * 0.5f));
					}
					
					// DIrty string comparison, but that's just one check that only occurs when this object just finished being downloaded
					if (MissionManager.Instance.CurrentMission.MandatoryProp == g.name)
					{
						LoadingScreen.SetLoadingMessage("Ready",1f);
						LoadingScreen.LoadingDone();
					}
					// The bundle is released once its data, model and projectile are registered.
					AssetBundleManager.UnloadAssetBundle(resourceBundle, true);
				}
				i++;
			}
		}

        LoadingScreen.SetLoadingMessage("Ready", 1f);
        // Set only after every prop has been processed, whether or not a mandatory prop was found.
        AllResourcesLoaded = true;
    }

    [HideInInspector]
    public bool AllResourcesLoaded;

    public void UninitAll()
    {
        SpawnerManager.Instance.Uninit();      
    }

    //====================
    float m_DownloadedResourcesPct = 0;
    void Update()
    {
        // We must not run before the loading screen is disabled, but we must be able to cut the loading screen disabling before it's complete
		if (LoadingScreen.State != LoadingScreen.Status.Disabled)
		{
			if (LoadingScreen.State == LoadingScreen.Status.Disabling)
			{
				// Show the UI to cut the transition
				UIManager.Instance.HUD.SetActive(true);
			}
			// Unless EarlyStart is set, scripts, lose checks and stats all wait until the loading
			// screen is fully disabled.
			if (EarlyStart == false)
				return;
		}

        // Scripts and lose checks pause while the mission summary is on screen; stats below still
        // update.
        if (!UIManager.Instance.MissionSummary.gameObject.activeInHierarchy)
        {
            // Start any queued scripts
            for (int i = 0; i < QueuedScripts.Count; ++i)
            {
                GameScript ms = QueuedScripts[i];
                if (ms != null)
                {
                    ActiveScripts.Add(ms);
                    ms.Init();
                    // Each script is initialized before its coroutine starts. The coroutine is
                    // kept so that KillAllScripts can stop it.
                    ActiveCoroutines.Add(StartCoroutine(ms.MissionScript()));
                }
            }
            QueuedScripts.Clear();

            // Case loosing, ends the mission if this happens at any time
            string message = MissionManager.Instance.CurrentMission.TestLoseConditions();
            // A non-null message means the mission is lost, and that message is what the summary
            // shows.
            if (message != null)
            {
                UIManager.Instance.ShowMissionSummary(message, false);

                if (MissionManager.Instance.CurrentMissionType != MissionPackage.MissionType.PVP)
                {
                    // Analytics reports the first failure reward, or 0 when the list is empty.
                    int cashReward = MissionManager.Instance.CurrentMission.ServerData.FailureRewardValues.Count > 0 ? MissionManager.Instance.CurrentMission.ServerData.FailureRewardValues[0] : 0;

						AnalyticsManager.eventProcessor.OnMissionCompleted("Fail", message, "Cash: " + cashReward);
                }

                if (AlertTriggered)
                {
                    AudioManager.Instance.PlaySound("ui_alert_small");
                }

                // Returning here skips the stat update on the frame the loss is found.
                return;
            }
        } // End of check if not on summary screen

        if (ShotUsed)
        {
            // A shot is counted at most once per frame, because the flag is consumed here.
            ShotUsed = false;
            AmmoUsed++;
        }
        // Uses the same scaled time as DeltaTime, so a GameSpeed of 2 counts time twice as fast.
        TimeSpent += Time.deltaTime * GameSpeed;
    }
	
	#region Variables for stats

    [HideInInspector]
	public bool ShotUsed = false;
    [HideInInspector]
	public Vector3 ShotImpact = Vector3.zero;
    [HideInInspector]
    public int AmmoUsed = 0;
	
    [HideInInspector]
    public float TimeSpent = 0;
    [HideInInspector]
    public bool AlertTriggered = false;

    #endregion

    // Debug function for now
    void LoadEditorSettings()
    {
        // If not done yet, select the mission in the debug option
        if (!MissionManager.Instance.MissionSelected)
        {
		    // The debug mission is also stored on MissionManager, and stat and challenge tracking
		    // start here only when no mission was picked beforehand.
		    MissionManager.Instance.SelectMission(DebugMission);
            MissionManager.Instance.DebugMission = DebugMission;

            StatManager.Instance.OnMissionStart();
            ChallengeManager.Instance.OnMissionStart();
		}
    }

    #region Stats/Challenge Helpers
    public void OnEnterWP(string name, string waypoint)
    {
        // Only the latest waypoint per name is kept. For example, entering A and then B leaves
        // only B for that name.
        m_OnEnterWP[name] = waypoint;
    }

    public bool HasEnteredWP(string name, string waypoint)
    {
        // A null name asks whether anyone's latest waypoint matches.
        if (name == null)
        {
            foreach (string s in m_OnEnterWP.Values)
            {
                if (s == waypoint)
                {
                    return true;
                }
            }
            return false;
        }

        // Matches only if this name's latest recorded waypoint is the given one.
        return m_OnEnterWP.ContainsKey(name) && m_OnEnterWP[name] == waypoint;
    }

    Dictionary<string, string> m_OnEnterWP;
    #endregion
}
