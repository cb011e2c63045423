/*
 * Coordinates a two-sided sniper match: it holds the local team index, ready flags, a shared
 * random pool and per-character sync state, and turns gameplay events into local handler calls or
 * network messages. Most public action methods check IsConnected, then in training or
 * non-multiplayer play call their matching On... handler directly, and otherwise have the
 * registered IMultiplayerEngine send it, so the On... handler is where the effect reaches spawned
 * instances and mission scores. Register must supply the engine first;
 * EstablishConnectionCoroutine then assigns teams, sets up mission status, shares a seed and runs
 * ready handshakes before loading the mission. Update streams queued character states round-robin,
 * and other paths resync a rejoining client and move byte arrays in chunks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using AssetBundles;
using HfxCore;
using GameClient.Analytics;
using SniperRemote.Dtos.PlayerLoadoutStore;
using SniperRemote.Client;
using GameClient.Localization.UI;

/// <summary>
/// Scene singleton: Init stores this object in _Instance and SingletonList, and Destroy() clears
/// both, so Instance is null between a teardown and the next Init.
/// </summary>
public class MultiplayerManager : MonoBehaviour, ISingleton
{	
	/// <summary>
	/// Ready flag per team index (0 and 1). OnReceivePlayerReady sets entries, and AllPlayersReady
	/// ANDs them. Reset and EstablishConnectionCoroutine replace or clear them before each
	/// handshake.
	/// </summary>
	[HideInInspector]
	public bool[] PlayerReady = new bool[2];
	#region Singleton
	private static MultiplayerManager _Instance = null;

	public static MultiplayerManager Instance
	{
		get
		{
			return _Instance;
		}
	}
	#endregion
	
	/// <summary>
	/// Set only by Register, and only when no engine is held yet. Update, IsConnected, HideRoom,
	/// SoftDisconnect and the multiplayer send paths call it without a null check, so an engine
	/// must be registered before the first frame.
	/// </summary>
	public IMultiplayerEngine Engine;
    public static byte Version = 1;
	/// <summary>
	/// Local team index, 0 or 1. GetPlayerInstance maps 0 to "BlueSniper" and 1 to "RedSniper", and
	/// array lookups such as PlayerReady and playerInfo use it as the index.
	/// </summary>
	public int Team;
	public float GlobalCooldown = 1.0f;

	public int RoomID;


    [HideInInspector]
	public bool RequireFullConnection = true;

	/// <summary>
	/// Holds 2000 values drawn after a shared seed (OnRandomSeed). SyncRandomSeed walks it so that
	/// both clients reseed Unity's generator with the same values in the same order.
	/// </summary>
	[HideInInspector]
    public int[] RandomPool;
	int RandomPoolIndex = 0;
	[HideInInspector]
    public float StartTime = 0;

    public int VerboseLevel;

	/// <summary>
	/// Counts down by frame time in Update. Each time it reaches zero while connected, one batch of
	/// character states is sent.
	/// </summary>
	float CharacterStateUpdateTimer = 0;
	[Tooltip("Time between each character state update")]
	public float CharacterStateUpdateFrequency;
	
	[Tooltip("How many character updates/frame are shared between clients")]
	public int UpdatesPerFrame = 2;
    /// <summary>
    /// True when the opponent is a remote player. When false, or when TrainingMode is true, events
    /// are handled locally instead of sent through Engine. Init resets both flags to false.
    /// </summary>
    public static bool MultiplayerPlay = false;
	public static bool TrainingMode = false;

	/// <summary>
	/// Names of spawned instances recorded by GameSyncRequest. AcknowledgeInstance removes names as
	/// they are resynced, and OnSyncGameState unspawns whatever remains. The list is null until
	/// GameSyncRequest has run once.
	/// </summary>
	List<string> PreSyncSnapshot;

    [HideInInspector]
	public bool RandomizeName = false;
	
	[HideInInspector]
    public MPTrainingAI Bot = null;

    [NonSerialized]
    public int CurrentTier = 0;

    static public bool PhotonError = false;

	[Tooltip("Used when debugging from the scene to force training mode (and ignore DebugMultiplayer)")]
	public bool DebugTrainingMode = false;
	
	[HideInInspector]
    public MultiplayerProfile.Deck[] decks;
	
	string GameLog;

    /// <summary>
    /// Picks the asset bundle for an AI or loadout asset by name: a name containing "Onboarding"
    /// loads from "ais_onboarding", and every other name loads from "ais".
    /// </summary>
    string AIBundle(string aiName)
    {
        if (aiName.Contains("Onboarding"))
        {
            return "ais_onboarding";
        }
        return "ais";
    }

    /// <summary>
    /// Keyed by character name. Each entry is the same MPCharacterState object that sits in
    /// CharacterStateUpdateQueue, so changes made through AssignTarget or AssignDestination show up
    /// in the next send.
    /// </summary>
    private Dictionary<string, MPCharacterState> LocalCharacterStates;
    private Queue<MPCharacterState> CharacterStateUpdateQueue;

    /// <summary>
    /// Null whenever the current mission status is not a MultiplayerMissionStatus, because of the
    /// "as" cast. InitializeMissionStatus checks for this, but most handlers dereference the result
    /// directly.
    /// </summary>
    public MultiplayerMissionStatus missionStatus
    {
        get
        {
            MissionStatus status = MissionManager.Instance.CurrentMissionStatus;
            return status as MultiplayerMissionStatus;
        }
    }

    /// <summary>
    /// The other team's index. For example, Team 1 gives 0 and Team 0 gives 1.
    /// </summary>
    public int EnemyTeam
    {
        get
        {
            return 1 - Team;
        }
    }

    public bool ReceivedOpponentInfo
    {
        get;
        private set;
    }

    /// <summary>
    /// Removes a name from the resync snapshot so that OnSyncGameState keeps that instance. The
    /// list must exist, so this runs only after GameSyncRequest.
    /// </summary>
    public void AcknowledgeInstance(string name)
    {
        if(PreSyncSnapshot.Contains(name))
        {
            PreSyncSnapshot.Remove(name);
        }
    }

    /// <summary>
    /// The Conditional attributes remove calls to this method from builds where neither symbol is
    /// defined. Where it runs, a message is appended to GameLog only if VerboseLevel is at least
    /// requiredLevel.
    /// </summary>
    [System.Diagnostics.Conditional("HFX_ENABLE_TRACE")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void Log(string msg, int requiredLevel)
	{
		if (VerboseLevel >= requiredLevel)
		{
            GameLog += "\n" + msg;
		}
	}

	/// <summary>
	/// Resolves a team's sniper by its fixed spawned name. The default of -1 means the local team.
	/// It returns null if ScriptManager is absent or the sniper is not spawned, which is why the
	/// On... handlers check the result first.
	/// </summary>
	public MPPlayerAIController GetPlayerInstance(int team = -1)
	{
		if (team == -1)
		{
			team = Team;
		}

		string name = team == 0 ? "BlueSniper" : "RedSniper";
        if (ScriptManager.Instance != null && ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
            return ScriptManager.Instance.SpawnedInstances[name].GetComponent<MPPlayerAIController>();
        }
        return null;
    }

    /// <summary>
    /// True only when a multiplayer mission exists, reports itself as onboarding, and has
    /// onboarding events. Every onboarding event call in this class is gated on this property.
    /// </summary>
    public bool Onboarding
    {
        get
        {
            return MultiplayerMission.SingletonInstance != null
                && MultiplayerMission.SingletonInstance.IsOnboardingMission()
                && MultiplayerMission.SingletonInstance.OnboardingEvents != null;
        }
    }

    /// <summary>
    /// Unity runs OnEnable after Awake. Awake has already set _Instance, so Init runs again here
    /// only when the singleton was cleared while this object stayed alive and was then re-enabled.
    /// </summary>
    void OnEnable()
	{
		if (_Instance == null)
		{
			Init();
		}
	}

	/// <summary>
	/// Does nothing unless this object is the current singleton, so disabled duplicates cannot tear
	/// down the live instance.
	/// </summary>
	public void Deinstanciate()
	{
		if (_Instance == this)
		{
			Disconnect();
			Destroy();
		}
	}

	/// <summary>
	/// Clears both static mode flags and all per-match state, and allocates a fresh 2000-entry
	/// random pool. Awake ORs DebugTrainingMode back into TrainingMode after this reset.
	/// </summary>
	void Init()
	{
		MultiplayerPlay = false;
		TrainingMode = false;

		_Instance = this;
		SingletonList.Add(_Instance);

        LocalCharacterStates = new Dictionary<string, MPCharacterState>();
        CharacterStateUpdateQueue = new Queue<MPCharacterState>();
        RandomPool = new int[2000];
        RandomPoolIndex = 0;
        RequireFullConnection = true;
        StartTime = 0;
        CharacterStateUpdateTimer = 0;
        ReceivedOpponentInfo = false;
    }

	/// <summary>
	/// This overload takes no arguments and shadows nothing. Calls with a GameObject, as in Awake
	/// and FindAndDestroy, go to Unity's static Object.Destroy instead. It disconnects the engine,
	/// then unregisters and clears the singleton.
	/// </summary>
	public void Destroy()
	{
		Disconnect();
        if (_Instance != null)
        {
            SingletonList.Remove(_Instance);
            _Instance = null;
        }
    }

	/// <summary>
	/// A second manager destroys its own GameObject and returns before Init, so the first instance
	/// keeps its state. The surviving object is handed to SingletonHost.Subsume before
	/// initialization.
	/// </summary>
	void Awake()
	{
		if (_Instance != null && _Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		SingletonHost.Instance.Subsume(gameObject);
		
		Init();
		TrainingMode = DebugTrainingMode || TrainingMode;
	}
	
	/// <summary>
	/// Destroying the GameObject leads Unity to call OnDestroy, which performs the disconnect and
	/// singleton cleanup.
	/// </summary>
	public static void FindAndDestroy()
	{
		MultiplayerManager network = SingletonHost.FindChildInstance<MultiplayerManager>();
		if (network != null)
		{
			Destroy(network.gameObject);
		}
	}

	public void HideRoom()
	{
		if(!TrainingMode)
			Engine.HideRoom();
	}

    public static bool IsInitializedForConnections
    {
        get
        {
            return (Instance != null && Instance.Engine != null);
        }
    }

	public void SoftDisconnect()
	{
		Engine.SoftDisconnect();
	}

	public void Disconnect()
	{
		if (Engine != null)
		{
			Engine.Disconnect();
		}
	}

	/// <summary>
	/// Cleans up only when this is the live singleton. TrainingMode is kept across teardown until
	/// the saved count of PVP missions reaches 2.
	/// </summary>
	void OnDestroy()
	{
		if (_Instance == this)
		{
			Disconnect();
			Destroy();
			MultiplayerPlay = false;

            if (SaveData.Instance.NumberMissionsPVP >= 2)
            {
                TrainingMode = false;
            }
		}
	}


	/// <summary>
	/// Character states are sent only after both players are ready, or at any time when a full
	/// connection is not required (vs-bot play). Adding the frequency instead of assigning it keeps
	/// the cadence steady. For example, a frequency of 0.5 at 50 fps sends about every 25 frames.
	/// While disconnected the timer stays at or below zero, so a send is tried again each frame.
	/// AllPlayersReady is called here every frame and may stamp StartTime.
	/// </summary>
	void Update()
	{
		if (AllPlayersReady() || !RequireFullConnection)
		{
			CharacterStateUpdateTimer -= Time.deltaTime;
			if (CharacterStateUpdateTimer <= 0)
			{				
				if (IsConnected())
				{
					CharacterStateUpdateTimer += CharacterStateUpdateFrequency;					
					SendCharacterUpdate();										
				}
			}
		}

		// Runs every frame, whatever the ready state.
		Engine.ActiveDisconnectCheck();
	}
	
	/// <summary>
	/// Empties the send queue but leaves LocalCharacterStates. CreateCharacterState skips names
	/// that already have an entry, so a name kept there is not queued again by later Assign calls.
	/// </summary>
	public void Reset()
	{
		Disconnect();
		CharacterStateUpdateQueue.Clear();
		PlayerReady = new bool[2];
        RandomPoolIndex = 0;
        RequireFullConnection = true;
		StartTime = 0;
		CharacterStateUpdateTimer = 0;
	}
	
	/// <summary>
	/// Chooses the opponent bot for non-multiplayer play. It first tries the mission's TrainingAI
	/// asset. A different bot is selected if none loaded, or if random bots are enabled outside
	/// training and onboarding. The enemy team's player is then initialized from the bot's deck,
	/// gear, gun and level.
	/// </summary>
	IEnumerator LoadBot()
	{
		bool debugBot = false;
		string missionBot = (MissionManager.Instance.CurrentMission as MultiplayerMissionData).TrainingAI;
		AnalyticsManager.valueStore.pvpGameIsAgainstBots = true;
		if (!string.IsNullOrEmpty(missionBot))
		{
            var aisBundleName = AIBundle(missionBot);
			AssetBundleDatabase.Instance.LoadAsset(aisBundleName, missionBot, AssetBundleDatabase.Type.ScriptableObject, false, false, string.Empty);
			// The bundle load is asynchronous, so this polls once per frame until the asset is
			// available.
			while (!AssetBundleDatabase.Instance.IsLoaded(aisBundleName, missionBot))
            {
				yield return 0;
            }

            Bot = (MPTrainingAI)AssetBundleDatabase.Instance.Get(aisBundleName, missionBot);
            // Unloading to prevent memory congestion
            AssetBundleDatabase.Instance.UnloadBundle(aisBundleName);
            // Marks the bot as coming from the mission asset. With quick cheats enabled, the
            // asset's own name is then shown instead of the player name.
            debugBot = Bot != null;
		}

		if (Bot == null || (!TrainingMode && !Onboarding && AIBotGenerator.Instance.UseRandomBots))
		{
			StartCoroutine(SelectBot());
            // SelectBot runs as its own coroutine and reports completion through
            // BotSelectionComplete, so this waits on that flag.
            while (!BotSelectionComplete)
            {
				yield return null;
            }
		}

		string botName = Bot.PlayerName;
		string botClan = Bot.PlayerClan;
		
		if(SaveData.Instance.QuickCheatsEnabled)
		{
			if(debugBot)
			{
				botName = Bot.name;
			}
		}
		else if (Instance.RandomizeName)
		{
            // Picks one line at random from the "ScreenNames" text resource. Random.Range with
            // ints excludes the upper bound, so any index from 0 to Length-1 can be chosen. The
            // clan is then blanked.
            var nameFile = Resources.Load("ScreenNames") as TextAsset;
            var nameList = nameFile.text.Split('\n');
            botName = nameList[UnityEngine.Random.Range(0, nameList.Length)];
            Resources.UnloadAsset(nameFile);
            botClan = string.Empty;
		}
		
        // Falls back to a fixed gun name when the bot has none equipped.
        string botGun = Bot.EquippedGun != null ? Bot.EquippedGun.name : "Kalashnikov_SVDM";

        missionStatus.InitializePlayer(1 - Team, botName, Bot.PlayerTier, Bot.PlayerLevel, botClan, Bot.AIDeck, Bot.AIGear, botGun, Bot.GunLevel);
		yield return 0;
	}

	/// <summary>
	/// Prepares both player entries in the mission status. It stops at once if the mission status
	/// is not a multiplayer one. The local player is initialized from the profile (after any
	/// loadout override), then the opponent slot gets a placeholder in multiplayer or a bot
	/// otherwise. LoadBot is started, not awaited, so callers that need the bot must wait for Bot
	/// to be set.
	/// </summary>
	public IEnumerator InitializeMissionStatus()
	{
        if (missionStatus == null)
            yield break;

		missionStatus.Reinitialize();
		missionStatus.localPlayerID = Team;
		missionStatus.StartedMission = true;
        
        int level = MultiplayerProfile.Instance.level;
        int tier = RemoteApi.cache.tier;

		// Apply loadout override
        string loadoutOverride = ((MissionManager.Instance.CurrentMission as MultiplayerMissionData).LoadoutOverride);
		// A mission can force a loadout. Its deck and gear are written into slot 1 of the
		// profile's troop decks and gear loadouts, and that slot is made current, replacing
		// whatever the player had there.
		if(!string.IsNullOrEmpty(loadoutOverride))
        {
			var aisBundleName = AIBundle(loadoutOverride);

			AssetBundleDatabase.Instance.LoadAsset(aisBundleName, loadoutOverride, AssetBundleDatabase.Type.ScriptableObject, false, false, string.Empty);

            while (!AssetBundleDatabase.Instance.IsLoaded(aisBundleName, loadoutOverride))
            {
				yield return 0;
            }

            var loadout = (MPTrainingAI)AssetBundleDatabase.Instance.Get(aisBundleName, loadoutOverride);

            // Unloading to prevent memory congestion
            AssetBundleDatabase.Instance.UnloadBundle(aisBundleName);

			// Slot 1 is the fixed target for overrides. It is reassigned to the same value before
			// the gear copy.
			int deckIndex = 1;

			MultiplayerProfile.Instance.troopDecks[deckIndex].Clear();
			for (int i = 0; i < loadout.AIDeck.Count(); i++)
			{
				MultiplayerProfile.Instance.troopDecks[deckIndex].SetCard(loadout.AIDeck[i], i);
			}
			MultiplayerProfile.Instance.currentDeck = MultiplayerProfile.Instance.troopDecks[deckIndex];

			deckIndex = 1;
			MultiplayerProfile.Instance.gearLoadouts[deckIndex].Clear();
			for (int i = 0; i < loadout.AIGear.Count(); i++)
			{
				MultiplayerProfile.Instance.gearLoadouts[deckIndex].SetCard(loadout.AIGear[i], i);
			}
			MultiplayerProfile.Instance.currentGearLoadout = MultiplayerProfile.Instance.gearLoadouts[deckIndex];
		}

        // Runs for both overridden and normal decks before the current deck is read for the player
        // entry and the upload.
        MultiplayerProfile.Instance.FixCurrentDeck();

        int gunLevel = WeaponManager.Instance.GetGunLevel(WeaponManager.Instance.CurrentMissionGun.name);

		missionStatus.InitializePlayer(Team, SocialManager.UserName, tier, level, string.Empty, MultiplayerProfile.Instance.currentDeck, MultiplayerProfile.Instance.currentGearLoadout, WeaponManager.Instance.CurrentMissionGun.name, gunLevel);

        PlayerLoadoutDto dto = GetLoadoutGTO(tier, level, WeaponManager.Instance.CurrentMissionGun.JsonName, gunLevel, MultiplayerProfile.Instance.currentDeck, MultiplayerProfile.Instance.currentGearLoadout);
        var hasNullSlot = false;

        //check if any null cards are in the deployment deck
        var deck = MultiplayerProfile.Instance.currentDeck;
        // A deck with any empty deployment slot is not uploaded as a player loadout.
        for (int i = 0; i < deck.deck.Length; i++)
        {
            if(deck.deck[i] == null)
            {
                hasNullSlot = true;
                break;
            }
        }

        // Loadouts are uploaded only from sessions that never used the debug menu, that are not
        // onboarding, and whose deck is full.
        if(!SaveData.Instance.DebugMenuUsed && !MultiplayerManager.Instance.Onboarding && !hasNullSlot)
        {
            RemoteApi.AddPlayerLoadout(dto);
        }

        // In multiplayer the opponent gets placeholder values until its real info arrives through
        // OnReceivePlayerInfo.
        if (MultiplayerManager.MultiplayerPlay)
		{
			missionStatus.InitializePlayer(1 - Team, "Opponent", 1, 1, string.Empty, null, null, string.Empty, 0);
		}
		else
		{
			StartCoroutine(LoadBot());
		}
		yield return 0;
	}

    /// <summary>
    /// Packs the loadout into a fixed shape of 4 deployable and 3 gear slots. Each empty slot is
    /// written as the name "None" with level 0. The deck arrays must hold at least 4 and 3 entries,
    /// because every index is read.
    /// </summary>
    private PlayerLoadoutDto GetLoadoutGTO(int tier, int playerLevel, string gunName, int gunLevel, MultiplayerProfile.Deck deployableCards, MultiplayerProfile.Deck gearCards)
    {
        var dto = new PlayerLoadoutDto();

        dto.Tier = tier;
        dto.PlayerLevel = playerLevel;
        dto.Medals = MultiplayerProfile.Instance.Medals;
        dto.DeployableCards = new string[4];
        dto.DeployableCardLevels = new int[4];
        dto.GearCardLevels = new int[3];
        dto.GearCards = new string[3];

        for (int i = 0; i < 4; i++)
        {
            var card = deployableCards.deck[i];
            if (card != null)
            {
                dto.DeployableCards[i] = deployableCards.deck[i].baseCard.JsonName;
                dto.DeployableCardLevels[i] = deployableCards.deck[i].level;
            }
            else
            {
                dto.DeployableCards[i] = "None";
                dto.DeployableCardLevels[i] = 0;
            }
        }
        
        for (int i = 0; i < 3; i++)
        {
            var gearCard = gearCards.deck[i];
            if (gearCard != null)
            {
                dto.GearCards[i] = gearCards.deck[i].baseCard.JsonName;
                dto.GearCardLevels[i] = gearCards.deck[i].level;
            }
            else
            {
                dto.GearCards[i] = "None";
                dto.GearCardLevels[i] = 0;
            }
        }
        dto.GunName = gunName;
        dto.GunLevel = gunLevel;
        return dto;
    }

    /// <summary>
    /// Sends up to UpdatesPerFrame character states round-robin. Each state is dequeued, filled
    /// with its instance's HP, killer name and team, then handled locally or sent by RPC, and put
    /// back at the tail while the character lives. A dead character's state is dropped from both
    /// collections. A state whose name is not spawned, or whose instance has no MPBaseAIController,
    /// is dequeued and not put back but stays in LocalCharacterStates. The pass stops early if it
    /// meets the first-sent instance again.
    /// </summary>
    void SendCharacterUpdate()
    {
        InteractiveObject lastUpdatedObject = null;
        for (int i = 0; i < UpdatesPerFrame; i++)
        {
            if (i < CharacterStateUpdateQueue.Count)
            {
                MPCharacterState state = CharacterStateUpdateQueue.Dequeue();

                InteractiveObject instance = null;

                if (ScriptManager.Instance.SpawnedInstances.ContainsKey(state.Name))
                {
                    instance = ScriptManager.Instance.SpawnedInstances[state.Name];
                    if (lastUpdatedObject == instance)
                    {
                        break;
                    }
                    else if (lastUpdatedObject == null)
                    {
                        lastUpdatedObject = instance;
                    }
                }

                if (instance != null)
                {
                    MPBaseAIController aiController = instance.GetComponent<MPBaseAIController>();
                    if (aiController != null)
                    {
                        state.LocalHP = instance.LocalHitPoints;
                        state.Attacker = instance.KilledBy != null ? ScriptManager.Instance.SpawnedInstances[state.Name].KilledBy.name : string.Empty;
                        state.Team = aiController.Team;


                        // Three routes: training or vs-bot play applies the update locally;
                        // multiplayer sends an RPC when this client is disconnected or the
                        // opponent is connected; the remaining case (connected, opponent absent)
                        // also applies the update locally.
                        if (TrainingMode || !MultiplayerPlay)
                        {
                            OnCharacterUpdate(state.Team, state.Name, state.LocalHP, state.Target, state.DestinationWPs, state.Attacker);
                        }
                        else if (!MultiplayerManager.Instance.IsConnected() || MultiplayerManager.Instance.IsOtherPlayerConnected())
                        {
                            Engine.SendCharacterUpdateRPC(state.Team, state.Name, state.LocalHP, state.Target, state.DestinationWPs, state.Attacker);
                        }
                        else
                        {
                            OnCharacterUpdate(state.Team, state.Name, state.LocalHP, state.Target, state.DestinationWPs, state.Attacker);
                        }

                        // Only living characters stay in rotation. Removing the dictionary entry
                        // lets CreateCharacterState add a fresh state if the name is reused.
                        if (instance.CurrentHitPoints > 0)
                        {
                            CharacterStateUpdateQueue.Enqueue(state);
                        }
                        else
                        {
                            LocalCharacterStates.Remove(state.Name);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Joins the recorded waypoints with ", ". For example, ["A", "B"] gives "A, B". An unknown
    /// name or an empty list gives an empty string.
    /// </summary>
    public string GetRecordedDestination(string name)
    {
        string result = string.Empty;
        if (LocalCharacterStates.ContainsKey(name))
        {
            for (int i = 0; i < LocalCharacterStates[name].DestinationWPs.Length; i++)
            {
                result += LocalCharacterStates[name].DestinationWPs[i];
                if (i < LocalCharacterStates[name].DestinationWPs.Length - 1)
                {
                    result += ", ";
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Scans the first TroopDeckSize slots for the card and returns its slot index. It returns -1
    /// when deck or card is null or the card is not present.
    /// </summary>
    int GetCardIndex(MultiplayerProfile.Deck deck, Card card)
    {
        if (deck != null && card != null)
        {
            for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
            {
                if (deck[i].baseCard == card)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Finishes a death once the instance's HP is at or below zero. It optionally kills it on hit
    /// (the killer is resolved by name when spawned), records card kill and death counters, gives
    /// kill score to the team opposite the victim's team, and adds assist score when an enemy
    /// sniper had tagged the victim. Above zero HP it does nothing.
    /// </summary>
    public void PostDeath(int team, string name, string attacker, bool killOnHit)
    {
        InteractiveObject instance = ScriptManager.Instance.SpawnedInstances[name];
        if (instance.CurrentHitPoints <= 0)
        {
            if (killOnHit)
            {

                Character killer = null;
                if (!string.IsNullOrEmpty(attacker) && ScriptManager.Instance.SpawnedInstances.ContainsKey(attacker))
                {
                    killer = ScriptManager.Instance.SpawnedInstances[attacker] as Character;
                }
                instance.KillOnHit(killer);
            }

            if (instance.KilledBy != null)
            {
                Card killerCard = instance.KilledBy.GetDeploymentCard();
                int killerCardIndex = instance.KilledBy.DeploymentIndex;

                // When the killer reports Hostile, its kill goes to the enemy's card counters and
                // the victim's death to the local counters. Otherwise the two are reversed. Both
                // indexes are deployment indexes into those arrays.
                if (killerCard != null && instance.KilledBy.Hostile)
                {
                    if (!(instance is MPBase))
                        MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Minor, "$[1346:KILLED BY]", instance.GetDeploymentCard(), (Card)killerCard);

                    missionStatus.EnemyPlayerInfo.cardKills[killerCardIndex]++;
                    missionStatus.LocalPlayerInfo.cardDeaths[instance.DeploymentIndex]++;
                }
                else if (killerCard != null)
                {
                    if (!(instance is MPBase))
					    MultiplayerMission.SingletonInstance.ShowFriendlyMessage(MPFeed.MessageImportance.Minor, "$[1346:KILLED BY]", instance.GetDeploymentCard(), (Card)killerCard);

                    missionStatus.LocalPlayerInfo.cardKills[killerCardIndex]++;
                    missionStatus.EnemyPlayerInfo.cardDeaths[instance.DeploymentIndex]++;
                }
            }

            // The argument is the dead character's team, so 1 - team is the other side. For
            // example, team 0 gives team 1 the kill score.
            missionStatus.AddKillScore(1 - team);
            if (instance.AIController != null && instance.AIController is MPBaseAIController && (instance.AIController as MPBaseAIController).TaggedByEnemySniper)
            {
                int score = MultiplayerMissionData.Instance.AssistScore;
                MultiplayerMission.SingletonInstance.AddScore(1 - team, score);
            }

            if (Onboarding)
            {
                if (team == Team)
					OnboardingEventManager.OnFriendlyNPCDeath(name, false);
                else
					OnboardingEventManager.OnEnemyNPCDeath(name, false);
            }
        }
    }

    /// <summary>
    /// Applies one character state to the local instance. In multiplayer the HP becomes the larger
    /// of the received value and the local one; for example, received 40 and local 55 gives 55.
    /// Outside multiplayer the local value is used as is. A change pings the health meter, and HP
    /// at or below zero triggers PostDeath. For the other team's characters it then compares
    /// waypoints and target with the local record, and forces them on the AI only after a sustained
    /// mismatch.
    /// </summary>
    public void OnCharacterUpdate(int team, string name, float localHP, string target, string[] destinationWPs, string attacker)
    {
        if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
            InteractiveObject instance = ScriptManager.Instance.SpawnedInstances[name];
            if (instance.CurrentHitPoints > 0)
            {
                var newHp = Math.Max(localHP, instance.LocalHitPoints);
                if (!MultiplayerPlay)
                {
                    newHp = instance.LocalHitPoints;
                }

                var oldHp = instance.CurrentHitPoints;

				instance.CurrentHitPoints = newHp;

                var damageTaken = oldHp - newHp;

                if (damageTaken != 0)
                {
                    instance.PingHealthMeter();
                }

                if (instance.CurrentHitPoints <= 0)
                {
                    PostDeath(team, name, attacker, true);
                }
                else if (team != Team && LocalCharacterStates.ContainsKey(name))
                {
                    // A zero timestamp means this character has not been checked yet. Stamping it
                    // now makes the first forced waypoint change wait at least 5 seconds.
                    if (LocalCharacterStates[name].SyncDestinationTimeStamp == 0)
                    {
                        LocalCharacterStates[name].SyncDestinationTimeStamp = Time.realtimeSinceStartup;
                    }

                    bool sameDestination = true;
                    // Only the received entries are compared. A received list that is empty, or a
                    // prefix of the local list, counts as the same destination.
                    for (int i = 0; i < destinationWPs.Length; i++)
                    {
                        sameDestination &= (LocalCharacterStates[name].DestinationWPs.Length > i && destinationWPs[i] == LocalCharacterStates[name].DestinationWPs[i]);
                    }

                    if (!sameDestination)
                    {
                        // Waypoint mismatches are corrected at most once every 5 seconds per
                        // character, and the timestamp restarts with each correction.
                        if (Time.realtimeSinceStartup - LocalCharacterStates[name].SyncDestinationTimeStamp >= 5f)
                        {
                            LocalCharacterStates[name].SyncDestinationTimeStamp = Time.realtimeSinceStartup;
                            InteractiveObject obj = ScriptManager.Instance.SpawnedInstances[name];
                            (obj.AIController as MPBaseAIController).ForcedWP = destinationWPs;
                        }
                    }
                    else
                    {
                        LocalCharacterStates[name].SyncDestinationTimeStamp = Time.realtimeSinceStartup;
                        if (target != LocalCharacterStates[name].Target)
                        {
                            // The target is overridden only on the third mismatch in a row (0 → 1
                            // → 2 → 3). Any matching update resets the count.
                            if (++LocalCharacterStates[name].WrongTargetCounter >= 3)
                            {
                                InteractiveObject obj = ScriptManager.Instance.SpawnedInstances[name];
                                LocalCharacterStates[name].WrongTargetCounter = 0;

                                (obj.AIController as MPBaseAIController).ForcedTarget = target;
                            }
                        }
                        else
                        {
                            LocalCharacterStates[name].WrongTargetCounter = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blanks the destination and target but keeps the entry and its place in the send queue.
    /// </summary>
    public void ClearCharacterState(string nmae)
    {
        if (LocalCharacterStates.ContainsKey(nmae))
        {
            MPCharacterState state = LocalCharacterStates[nmae];
            state.DestinationWPs = new string[0];
            state.Target = string.Empty;
        }
    }

    /// <summary>
    /// Registers a name once, in both the lookup and the send queue. A duplicate name is ignored,
    /// so each character is queued at most once through this path.
    /// </summary>
    public void CreateCharacterState(string name)
    {
        if (!LocalCharacterStates.ContainsKey(name))
        {
            MPCharacterState state = new MPCharacterState();
            state.Name = name;
            state.Team = 0;
            state.LocalHP = 0;
            state.Target = string.Empty;
            state.DestinationWPs = new string[0];
            state.Attacker = string.Empty;
            state.SyncDestinationTimeStamp = 0;
            state.WrongTargetCounter = 0;

            LocalCharacterStates.Add(name, state);

            CharacterStateUpdateQueue.Enqueue(state);
        }
    }

    /// <summary>
    /// Creates the state on first use, then stores the caller's array reference itself, so later
    /// edits to that array change what is sent.
    /// </summary>
    public void AssignDestination(string name, string[] waypoints)
    {
        if (!LocalCharacterStates.ContainsKey(name))
        {
            CreateCharacterState(name);
        }
        MPCharacterState state = LocalCharacterStates[name];

        state.DestinationWPs = waypoints;
    }

    public void AssignTarget(string name, string target)
    {
        if (LocalCharacterStates.ContainsKey(name) == false)
        {
            CreateCharacterState(name);
        }

        if (LocalCharacterStates.ContainsKey(name) == true)
        {
            MPCharacterState state = LocalCharacterStates[name];
            state.Target = target;
        }
	}

	/// <summary>
	/// Training always counts as connected, so the engine is not consulted there. The flag is
	/// passed through to the engine's check.
	/// </summary>
	public bool IsConnected(bool matchmakingScreen = false)
    {
		return TrainingMode || Engine.IsConnected(matchmakingScreen);
    }

	/// <summary>
	/// Skips the engine call when already connected, unless forceOperation asks for a reconnect
	/// anyway. It does nothing without an engine.
	/// </summary>
	public void ConnectToNetwork(bool forceOperation = false)
	{
		if (Engine != null)
		{
			if ( forceOperation || !IsConnected())
			{
				Engine.ConnectToNetwork();
			}
		}
	}

	public bool IsOtherPlayerConnected()
	{
		return Engine.IsOtherPlayerConnected();
	}

	/// <summary>
	/// Returns 0 before an engine is registered. Training reports 2 players whatever the engine
	/// says.
	/// </summary>
	public int PlayersCount()
	{
		if (Engine == null)
		{
			return 0;
		}

		return TrainingMode? 2 : Engine.PlayerCount();
	}

	#region Singleton calls

	/// <summary>
	/// The first engine registered stays. Later calls are ignored until Engine is cleared
	/// elsewhere.
	/// </summary>
	public void Register(IMultiplayerEngine engine)
	{
		if (Engine == null)
		{
			Engine = engine;
		}
	}

    /// <summary>
    /// Training always takes team 0. Otherwise the engine decides the team.
    /// </summary>
    public void InitTeam()
    {
        Team = TrainingMode ? 0 : Engine.AssignTeam();
    }

	/// <summary>
	/// True only when every flag is set; an empty array would give true. As a side effect, the
	/// first true result stamps StartTime, which starts GameTime.
	/// </summary>
	public bool AllPlayersReady()
	{
		bool result = true;
        for (int i = 0; i < PlayerReady.Length; i++)
        {
			result &= PlayerReady[i];
        }

        if (StartTime == 0)
        {
            if (result)
            {
                StartTime = Time.realtimeSinceStartup;
            }
        }

        return result;
	}

    /// <summary>
    /// Latest synced time per team. -1 means not yet received, and OnSyncTime fills an entry.
    /// </summary>
    float[] PlayerSync = new float[] { -1, -1 };
    public bool AllPlayersSynched()
    {
        bool result = true;
        for (int i = 0; i < PlayerSync.Length; i++)
        {
            result &= PlayerSync[i] >= 0;
        }
        return result;
    }

    /// <summary>
    /// How far the opponent's synced time is ahead of ours, never negative. For example, Team 0
    /// with [10, 12.5] gives 2.5, while [12.5, 10] gives 0.
    /// </summary>
    public float GetTimeSync()
    {
        float delta = (PlayerSync[1 - Team] - PlayerSync[Team]);
        if (delta > 0)
            return delta;
        return 0;
    }

	/// <summary>
	/// Before StartTime is stamped, this is simply the time since startup.
	/// </summary>
	public float GameTime()
	{
		return Time.realtimeSinceStartup - StartTime;
	}

	public void ResetStartTime()
	{
		StartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Records the room's master client ID, or 0 with no room. It then marks this team ready,
	/// either locally or by broadcast, and does nothing while disconnected.
	/// </summary>
	public void SetReady()
	{
		if (IsConnected())
		{
            RoomID = PhotonNetwork.room == null ? 0 : PhotonNetwork.room.MasterClientId;
			
			if (TrainingMode || !MultiplayerPlay)
			{
				OnReceivePlayerReady(Team);
			}
			else
			{
				Engine.BroadcastPlayerReadyRPC(Team);
			}
		}
	}
	
	/// <summary>
	/// The local team's flag is set only after the other team's flag is already true. The other
	/// team's flag is set unconditionally. In multiplayer, repeated SetReady calls therefore
	/// complete the handshake once the opponent's ready has arrived.
	/// </summary>
	public void OnReceivePlayerReady(int TeamIndex)
	{
		if (TeamIndex == Team && PlayerReady[1 - TeamIndex] == false)
		{
			return;
		}
		PlayerReady[TeamIndex] = true;
	}

	/// <summary>
	/// Outside multiplayer the local player's own info is passed to OnReceivePlayerInfo. In
	/// multiplayer it is sent to the opponent.
	/// </summary>
	public void SendPlayerInfo()
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnReceivePlayerInfo(missionStatus.GetLocalPlayerInfo());
			}
			else
			{
				Engine.SendPlayerInfoRPC(missionStatus.GetLocalPlayerInfo());
			}
		}
	}

	/// <summary>
	/// Sets the flag that EstablishConnectionCoroutine waits on before its final ready round.
	/// </summary>
	public void OnReceivePlayerInfo(MPPlayerInfo info)
    {
        missionStatus.UpdateOpponentPlayerInfo(info);
        ReceivedOpponentInfo = true;
    }

	public void ShotsMade(int team, int bullets)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnShotsMade(team, bullets);
			}
			else
			{
				Engine.BroadcastShotsMadeRPC(team, bullets);
			}
		}
	}

	/// <summary>
	/// Adds to the shot counter of the given team when that team's entry exists.
	/// </summary>
	public void OnShotsMade(int team, int bullets)
	{
        if (missionStatus.playerInfo[team] != null)
        {
            missionStatus.playerInfo[team].shots += bullets;
        }
	}

    /// <summary>
    /// Decides on the shooter's side whether the hit kills, by comparing the victim's current HP
    /// with the damage. Receivers then use that verdict instead of their own HP. The victim must be
    /// spawned, because the indexer is used directly.
    /// </summary>
    public void ShotNPC(int shooterTeam, string name, Vector3 source, Vector3 hitImpact, float damage, bool headshot)
    {
        if (IsConnected())
        {
            InteractiveObject victim;

            if (shooterTeam == 0)
            {
                victim = ScriptManager.Instance.SpawnedInstances[name];
            }
            else
            {
                victim = ScriptManager.Instance.SpawnedInstances[name];
            }
            float time = GameTime();

			if (TrainingMode || !MultiplayerPlay)
			{
				OnReceiveShotNPC(shooterTeam, name, source, hitImpact, damage, victim.CurrentHitPoints <= damage, headshot);
			}
			else
			{
				Engine.BroadcastShotNPCRPC(shooterTeam, name, source, hitImpact, damage, victim.CurrentHitPoints <= damage, headshot);
			}
        }
    }

    /// <summary>
    /// Applies a reported NPC hit. Unknown or already dead victims are ignored. For a shot from the
    /// other team, the damage is clamped so the local result matches the sender's kill flag; for
    /// example, HP 30 and damage 25 with kill true applies 30, and HP 30 and damage 35 with kill
    /// false applies 29. Non-lethal enemy shots can also add bleed. Kills add score, mana, headshot
    /// and analytics counts; non-kills tag the victim for later assist score.
    /// </summary>
    public void OnReceiveShotNPC(int shooterTeam, string name, Vector3 source, Vector3 hitImpact, float damage, bool kill, bool headshot)
    {
        if (!ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
			return;
        }

        if (ScriptManager.Instance.SpawnedInstances[name].CurrentHitPoints <= 0)
        {
			return;
        }

        InteractiveObject victim = ScriptManager.Instance.SpawnedInstances[name];

        missionStatus.playerInfo[shooterTeam].hits++;
		
        // The local team's own shots are not passed to Hit here. That branch only adds bleed when
        // the victim is a Character.
        if (shooterTeam != Team)
        {
            GetPlayerInstance(EnemyTeam).OnShotGun();

            float damageUsed = damage;
            if (kill && damageUsed < victim.CurrentHitPoints)
            {
                damageUsed = victim.CurrentHitPoints;
            }
            if (!kill)
            {
                if (damageUsed >= victim.CurrentHitPoints)
                {
                    damageUsed = victim.CurrentHitPoints - 1;
                }
                float percent = ValueManager.Instance["Enemy Bleed Damage Percent"];
                int duration = (int)ValueManager.Instance["Enemy Bleed Duration"];

                if (percent > 0)
                {
                    (victim as Character).AddBleed(percent, duration);
                }
            }

            Ray r = new Ray(source, hitImpact - source);
            victim.Hit(damageUsed, null, r);
        }
        else
        {
            if (victim is Character)
            {
                float percent = ValueManager.Instance["Bleed Damage Percent"];
                int duration = (int)ValueManager.Instance["Bleed Duration"];

                if (percent > 0)
                {
                    (victim as Character).AddBleed(percent, duration);
                }
            }
        }

        if (kill)
        {
            int pointReward = 0;
            if (headshot)
            {
                pointReward = MultiplayerMissionData.Instance.HeadshotScore;
                Instance.missionStatus.AddHeadShot(shooterTeam);
            }
            else
            {
                pointReward = MultiplayerMissionData.Instance.BodyshotScore;
            }

            // Personal kill counters and analytics count only victims that came from a deployment
            // card.
            if (shooterTeam == Team)
            {
				if (victim.GetDeploymentCard() != null)
				{
					AnalyticsManager.valueStore.OnTargetKilled(victim.GetDeploymentCard().DeploymentName, true);
					missionStatus.LocalPlayerInfo.personalKills++;
				}
            }
            else
            {
				if (victim.GetDeploymentCard() != null)
				{
					AnalyticsManager.valueStore.OnTargetKilled(victim.GetDeploymentCard().DeploymentName, false);
					missionStatus.EnemyPlayerInfo.personalKills++;
				}
            }

            MultiplayerMission.SingletonInstance.AddScore(shooterTeam, pointReward);
            MultiplayerMission.SingletonInstance.AddMana(shooterTeam, MultiplayerMissionData.Instance.KillManaReward + ValueManager.Instance["DPGain Bonus from Logistic Exporter"]);
        }
        else
        {
            (victim.AIController as MPBaseAIController).TaggedByEnemySniper = true;
        }

        if (Onboarding)
        {
			OnboardingEventManager.OnNPCShot(name, shooterTeam);
            if (kill)
            {
                if (shooterTeam == EnemyTeam)
					OnboardingEventManager.OnFriendlyNPCDeath(name, true);
                else
					OnboardingEventManager.OnEnemyNPCDeath(name, true);
            }
        }
    }

    public void IncreaseHP(int team, string name, float HPGained)
    {
        if (IsConnected())
        {
			if (TrainingMode || !MultiplayerPlay)
			{
				OnIncreaseHP(team, name, HPGained);
			}
			else
			{
				Engine.BroadcastIncreaseHitPointsRPC(team, name, HPGained);
			}
        }
    }

	public void OnIncreaseHP(int team, string name, float HPGained)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			InteractiveObject victim = ScriptManager.Instance.SpawnedInstances[name];
			victim.AddHitPoint(HPGained);
		}
	}

    /// <summary>
    /// Only sends in real multiplayer. No local handler is called on this path.
    /// </summary>
    public void EnvironmentImpact(int team, string gameObjectName, Vector3 hitImpact, Vector3 hitNormal)
    {
        if (IsConnected())
        {
            float time = GameTime();
			if (!TrainingMode && MultiplayerPlay)
			{
				Engine.SendEnvironmentImpactRPC(time, team, gameObjectName, hitImpact, hitNormal);  
            }

        }
    }

	/// <summary>
	/// GameObject.Find resolves the object by name among active objects, so a name that matches
	/// nothing passes null to the bullet hole manager.
	/// </summary>
	public void OnReceiveShotEnvironment(float time, int team, string gameObjectName, Vector3 hitImpact, Vector3 hitNormal)
  {
    GameObject hitObject = GameObject.Find(gameObjectName);

    BulletHoleManager.Instance.ApplyBulletHole(hitObject, hitImpact, hitNormal);
  }

	/// <summary>
	/// In multiplayer only the master client draws and broadcasts a seed, so both clients fill
	/// their pools from the same value. Outside multiplayer a seed is applied locally at once.
	/// </summary>
	public void SetRandomSeed()
	{
		if (IsConnected())
		{
			if (MultiplayerPlay)
			{
				if (Engine.IsMaster())
				{
					int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
					Engine.BroadcastRandomSeed(seed);
				}
			}
			else
			{
                OnRandomSeed(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
			}
		}	
	}

	/// <summary>
	/// Seeding Unity's generator and then drawing the whole pool gives every client that receives
	/// the same seed an identical sequence of 2000 values.
	/// </summary>
	public void OnRandomSeed(int seed)
	{
        UnityEngine.Random.InitState(seed);
        for (int i = 0; i < RandomPool.Length; i++)
        {
            RandomPool[i] = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        }
    }

	/// <summary>
	/// Reseeds from the next pool value and wraps at the end; for example, index 1999 moves to 0.
	/// Clients stay in step only if they call this the same number of times in the same order.
	/// </summary>
	public void SyncRandomSeed()
	{
		UnityEngine.Random.InitState(RandomPool[RandomPoolIndex]);
		RandomPoolIndex = (RandomPoolIndex + 1) % RandomPool.Length;
	}

	public void Hide(int team)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnHide(team);
			}
			else
			{
				Engine.SendHideRPC(team);
			}
		}
	}

    public void OnHide(int team)
	{
        if (GetPlayerInstance(team) != null)
        {
            GetPlayerInstance(team).OnHide();
        }
	}

	public void AimGunAt(int team, Vector3 forward)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnAimGun(team, forward);
			}
			else
			{
				Engine.SendAimGunAtRPC(team, forward);
			}
		}
	}

	public void OnAimGun(int team, Vector3 forward)
	{
        if (GetPlayerInstance(team) != null)
        {
            GetPlayerInstance(team).OnAimGunAt(forward);
        }
	}

    public void PlayerGlint(int team, float glintSizeMultiplier)
    {
        if (IsConnected())
        {
            if (TrainingMode || !MultiplayerPlay)
            {
                OnPlayerGlint(team, glintSizeMultiplier);
            }
            else
            {
                Engine.BroadcastPlayerGlintRPC(team, glintSizeMultiplier);
            }
        }
    }

    public void OnPlayerGlint(int team, float glintSizeMultiplier)
    {
        if (GetPlayerInstance(team) != null)
        {
            GetPlayerInstance(team).TriggerGlint(glintSizeMultiplier);
        }
    }

    /// <summary>
    /// In training or vs-bot play this records only the analytics event. OnChangeVantagePoint is
    /// not called on that path.
    /// </summary>
    public void ChangeVantagePoint(int team, int vantagePoint)
	{
		if (IsConnected())
		{
            if (TrainingMode || !MultiplayerPlay)
            {
                AnalyticsManager.valueStore.OnVantagePointChanged(vantagePoint.ToString(), team == EnemyTeam);
            }
            else
            {
                Engine.SendChangeVantagePointRPC(team, vantagePoint);
            }
        }
	}

	/// <summary>
	/// Acts only when the index differs from the controller's current one, so repeated messages are
	/// ignored. An enemy's move also hides that sniper's health meter.
	/// </summary>
	public void OnChangeVantagePoint(int team, int vantagePoint)
	{
        MPPlayerAIController playerController = GetPlayerInstance(team);

        if (playerController != null)
		{
            if(playerController.CurrentVantageIndex != vantagePoint)
            {
                AnalyticsManager.valueStore.OnVantagePointChanged(vantagePoint.ToString(), team == EnemyTeam);
                playerController.OnChangeVantagePoint(team, vantagePoint);                
                
                if (team == EnemyTeam)
                    (playerController.Owner as Character).HideHealthMeter();

                if (Onboarding)
					OnboardingEventManager.OnVantageChanged(team, vantagePoint);
            }
        }
	}

	public void NPCShotPlayer(int playerIndex, string npc, Vector3 source, Vector3 hitImpact, float damage, bool displayShotMessage)
	{
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnNPCShotPlayer(GameTime(), npc, playerIndex, source, hitImpact, damage, displayShotMessage);
			}
			else
			{
				Engine.BroadcastNPCShotPlayerRPC(GameTime(), npc, playerIndex, source, hitImpact, damage, displayShotMessage);
			}
		}
	}

	/// <summary>
	/// Applies an NPC's shot to a sniper whose HP is at least zero. For the local sniper it shows a
	/// killed message when the damage reaches its HP, otherwise an optional shot message, and
	/// triggers the hit reaction. HP is reduced for either team. A resulting death with a named NPC
	/// updates death and card counters the same way as PostDeath.
	/// </summary>
	public void OnNPCShotPlayer(float time, string npc, int playerIndex, Vector3 source, Vector3 hitImpact, float damage, bool displayShotMessage)
	{
		MPPlayerAIController playerController = GetPlayerInstance(playerIndex);

		if (playerController != null && playerController.Owner.CurrentHitPoints >= 0f)
		{
			if (playerIndex == Team)
			{
				Card card = ScriptManager.Instance.SpawnedInstances[npc] != null ? ScriptManager.Instance.SpawnedInstances[npc].GetDeploymentCard() : null;
				missionStatus.LocalPlayerInfo.wasShot = true;

				if (damage >= playerController.Owner.CurrentHitPoints)
				{
					MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Major, "$[1350:YOU WERE KILLED BY]", null, card);
				}
				else if(displayShotMessage)
				{
					MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Major, "$[1349:YOU WERE SHOT BY]", null, card);
				}
				Sniper.Instance.GetPlayerController().OnSniperHitInstant(damage);
			}

            playerController.Owner.CurrentHitPoints -= damage;

            if (playerController.Owner.CurrentHitPoints <= 0 && !string.IsNullOrEmpty(npc))
            {
                missionStatus.playerInfo[playerIndex].deaths++;
                InteractiveObject instance = ScriptManager.Instance.SpawnedInstances[npc];
                if (instance != null)
                {
                    Card killerCard = instance.GetDeploymentCard();
                    int killerCardIndex = instance.DeploymentIndex;

                    if (killerCard != null && instance.Hostile)
                    {
                        missionStatus.EnemyPlayerInfo.cardKills[killerCardIndex]++;
                        missionStatus.LocalPlayerInfo.cardDeaths[instance.DeploymentIndex]++;
                    }
                    else if (killerCard != null)
                    {
                        missionStatus.LocalPlayerInfo.cardKills[killerCardIndex]++;
                        missionStatus.EnemyPlayerInfo.cardDeaths[instance.DeploymentIndex]++;
                    }
                }
            }
        }
	}

	public void PlayerShotPlayer(int playerIndex, Vector3 source, Vector3 hitImpact, float damage)
	{
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnPlayerShotPlayer(GameTime(), playerIndex, source, hitImpact, damage);
			}
			else
			{
				Engine.BroadcastPlayerShotPlayerRPC(GameTime(), playerIndex, source, hitImpact, damage);
			}
		}
	}

	/// <summary>
	/// Decides the kill on the receiving side from the victim's current HP. Only the local sniper's
	/// HP is reduced here; a hit on the enemy sniper only interrupts its glint. A kill gives the
	/// shooter (1 - playerIndex) a personal kill, score and mana, and the victim a death.
	/// </summary>
	public void OnPlayerShotPlayer(float time, int playerIndex, Vector3 source, Vector3 hitImpact, float damage)
	{
		MPPlayerAIController playerController = GetPlayerInstance(playerIndex);

		// Ignore hits when the target player is already dead
		if (playerController == null || playerController.Owner.CurrentHitPoints <= 0)
		{
			return;
		}

		bool kill = damage >= playerController.Owner.CurrentHitPoints;
		int score = MultiplayerMissionData.Instance.PlayerScore;
		float mana = MultiplayerMissionData.Instance.PlayerKillManaReward;

		if (playerIndex == Team) // If player is LOCAL player
		{
			missionStatus.LocalPlayerInfo.wasShot = true;
			missionStatus.EnemyPlayerInfo.hits++;
			Sniper.Instance.GetPlayerController().OnSniperHitInstant(damage,"", default(Ray));

			playerController.Owner.CurrentHitPoints -= damage;

			GetPlayerInstance(EnemyTeam).OnShotGun();
			AudioManager.Instance.PlaySound(
				"Default Sniper Shot",
				Sound.AttachTo(GetPlayerInstance(EnemyTeam).gameObject.transform));

			string killer = Instance.missionStatus.EnemyPlayerInfo.name;
			MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Major, (kill ? "$[1346:KILLED BY]" : "$[1349:SHOT BY]") + " " + killer);
		}
		else
		{
			missionStatus.LocalPlayerInfo.hits++;
			if (kill)
			{
				// The exporter bonus is added to the kill mana only when the local player killed
				// the enemy sniper.
				mana += ValueManager.Instance["DPGain Bonus from Logistic Exporter"];
                StatManager.Instance["MultiplayerEnemyPlayersKilled"].count += 1;
				MultiplayerMission.SingletonInstance.ShowFriendlyMessage(MPFeed.MessageImportance.Major, "$[1351:YOU KILLED] " + missionStatus.EnemyPlayerInfo.name);
			}

			playerController.InterruptGlinting();
		}

		if (kill)
		{
			missionStatus.playerInfo[1 - playerIndex].personalKills++;
			missionStatus.playerInfo[playerIndex].deaths++;

			MultiplayerMission.SingletonInstance.AddScore(1 - playerIndex, score);
			MultiplayerMission.SingletonInstance.AddMana(1 - playerIndex, mana);

			AnalyticsManager.valueStore.OnTargetKilled("Player:", playerIndex != Team);
		}

		if (Onboarding)
		{
			if (kill)
				OnboardingEventManager.OnPlayerDeath(playerIndex);
			else
				OnboardingEventManager.OnPlayerShot(playerIndex);
		}
	}

	public void Respawn(int team)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnRespawn(team);
			}
			else
			{
				Engine.BroadcastRespawnRPC(team);
			}
		}
	}

	/// <summary>
	/// Replaces a team's sniper. For the local team the camera is first detached from its parent.
	/// The old owner is unspawned and a new sniper spawned. The local team's sniper renderers are
	/// hidden, and for the local team HP, animation and blood ring are reset.
	/// </summary>
	public void OnRespawn(int team)
	{
		MPPlayerAIController playerController = GetPlayerInstance(team);

		if (playerController != null)
		{
			if (team == Instance.Team)
			{
                CameraManager.Instance.transform.SetParent(null);
            }
		
            GameScript.Unspawn(playerController.Owner.name);
            MultiplayerMission.SingletonInstance.SpawnSniper(team);

			// The name comes from the local Team, not the respawned team, so the local sniper's
			// renderers are hidden even when the enemy respawns.
			GameObject sniper = ScriptManager.Instance.SpawnedInstances[Instance.Team == 0 ? "BlueSniper" : "RedSniper"].gameObject;
			MeshRenderer[] rends = sniper.GetComponentsInChildren<MeshRenderer>();
			SkinnedMeshRenderer[] skinRends = sniper.GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int i = 0; i < rends.Length; ++i)
			{
				rends[i].enabled = false;
			}
			for (int i = 0; i < skinRends.Length; ++i)
			{
				skinRends[i].enabled = false;
			}
			
			if (team == Instance.Team)
			{
				Sniper.Instance.SnapToCamera();
				Sniper.Instance.GetComponentInChildren<Animator>().SetTrigger("PlayerRespawn");
				Sniper.Instance.GetComponent<InteractiveObject>().CurrentHitPoints = Sniper.Instance.GetComponent<InteractiveObject>().HitPoints;
				Sniper.Instance.GetComponent<PlayerTargetController>().ResetBloodRing();
			}


            // The index comes from the controller fetched before the respawn. OnChangeVantagePoint
            // looks the controller up again by name and acts only if the one it finds is at a
            // different index.
            int vantagePoint = playerController.CurrentVantageIndex;
            OnChangeVantagePoint(team, vantagePoint);
        }
	}

    public void TriggerSpecialCard(int team, int cardIndex, int cardLevel, Vector3 target, float option)
    {
        if (IsConnected())
        {
			if (TrainingMode || !MultiplayerPlay)
			{
				OnTriggerSpecialCard(team, cardIndex, cardLevel, target, option);
			}
			else
			{
				Engine.BroadcastTriggerSpecialRPC(team, cardIndex, cardLevel, target, option);
			}
		}
    }

    public void OnTriggerSpecialCard(int team, int cardIndex, int cardLevel,Vector3 target, float option)
    {
        MultiplayerMission.SingletonInstance.TriggerSpecialCard(team, cardIndex, cardLevel, target, option);
    }

    /// <summary>
    /// The spawn seed travels with the message, so both clients queue the spawn with the same
    /// random input.
    /// </summary>
    public void SpawnGrunt(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard = false)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnSpawnGrunt(team, cardIndex, healthMod, cardLevel, name, waypoint, movementType, spawnTime, randomSeed, useRelatedCard);
			}
			else
			{
				Engine.BroadcastSpawnGruntRPC(team, cardIndex, healthMod, cardLevel, name, waypoint, movementType, spawnTime, randomSeed, useRelatedCard);
			}
		}
	}

    public void OnSpawnGrunt(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard = false)
	{
        MultiplayerMission.SingletonInstance.QueueSpawn(team, cardIndex, healthMod, cardLevel, name, waypoint, movementType, spawnTime, randomSeed, useRelatedCard);
	}

    /// <summary>
    /// Only sent in real multiplayer. OnSpawnOutpost runs only when the engine delivers the
    /// message.
    /// </summary>
    public void SpawnOutpost(string name, int team, int lane, float damageMultiplier)
    {
		if (IsConnected())
		{
			if (!TrainingMode && MultiplayerPlay)
			{
				Engine.SendSpawnOutpostRPC(name, team, lane, damageMultiplier);
			}
		}
    }

    public void OnSpawnOutpost(string name, int team, int lane, float damageMultiplier)
    {
        MultiplayerMission.SingletonInstance.OnSpawnOutpost(name, team, lane, damageMultiplier);
    }
	
	public void SyncTime(int team, float time)
	{
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnSyncTime(team, time);
			}
			else
			{
				Engine.BroadcastSyncTimeRPC(team, time);
			}
		}
	}

	public void OnSyncTime(int team, float time)
	{
        PlayerSync[team] = time;
    }

    /// <summary>
    /// The kill verdict is computed here from the base's current HP, as in ShotNPC. The base must
    /// be spawned under baseName.
    /// </summary>
    public void ShotBase(int shooterTeam, string baseName, Vector3 source, float damage)
    {
        if (IsConnected())
        {
            GetPlayerInstance(EnemyTeam).OnShotGun();
            InteractiveObject baseObject = ScriptManager.Instance.SpawnedInstances[baseName];
			if (TrainingMode || !MultiplayerPlay)
			{
				OnReceiveShotBase(shooterTeam, baseName, source, damage, baseObject.CurrentHitPoints <= damage);
			}
			else
			{
				Engine.BroadcastShotBaseRPC(shooterTeam, baseName, source, damage, baseObject.CurrentHitPoints <= damage);
			}
        }
    }

    /// <summary>
    /// Only the other team's shots are applied here, clamped to the sender's kill flag. For
    /// example, HP 100, damage 120 and kill false applies 99.
    /// </summary>
    public void OnReceiveShotBase(int shooterTeam, string baseName, Vector3 source, float damage, bool kill)
    {
        InteractiveObject baseObject = ScriptManager.Instance.SpawnedInstances[baseName];

        if (shooterTeam != Team)
        {
            float damageUsed = damage;
            if (kill && damageUsed < baseObject.CurrentHitPoints)
            {
                damageUsed = baseObject.CurrentHitPoints;
            }
            if (!kill && damageUsed >= baseObject.CurrentHitPoints)
            {
                damageUsed = baseObject.CurrentHitPoints - 1;
            }
            Ray r = new Ray(source, Vector3.zero);
            baseObject.Hit(damageUsed, null, r);
        }
    }
	
    public void NotifyCloseMiss(int vantage)
    {
		if (IsConnected())
		{
			if (!TrainingMode && MultiplayerPlay)
			{
				Engine.SendNotifyCloseMissRPC(vantage);
			}
		}
    }

    public void OnNotifyCloseMiss(int vantage)
    {
        MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Major, "$[1227:NEAR MISS]");
    }

    /// <summary>
    /// The score passed in is added to the team, along with the multi-kill mana reward and the
    /// exporter bonus.
    /// </summary>
    public void NotifyMultiKill(int team, int score)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnNotifyMultiKill(team, score);
			}
			else
			{
				Engine.BroadcastNotifyMultiKillRPC(team, score);
			}
		}
    }

    public void OnNotifyMultiKill(int team, int score)
    {
        MultiplayerMission.SingletonInstance.AddScore(team, score);
        MultiplayerMission.SingletonInstance.AddMana(team, MultiplayerMissionData.Instance.MultiKillManaReward + ValueManager.Instance["DPGain Bonus from Logistic Exporter"]);
    }
    
	public void NotifyInGameEmote(int team, int emoteIndexID)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnNotifyInGameEmote(team, emoteIndexID);
			}
			else
			{
				Engine.BroadcastInGameEmote(team, emoteIndexID);
			}
		}
    }

    /// <summary>
    /// The second argument is true when the emote came from the local team.
    /// </summary>
    public void OnNotifyInGameEmote(int team, int emoteIndexID)
    {
        EmoteController.Instance.DisplayEmote(emoteIndexID, team == Team);
    }

    public bool BotSelectionComplete
    {
        get;
        private set;
    }

    /// <summary>
    /// Sets Bot and then raises BotSelectionComplete. Tier 0 gives no bot. Tiers above 1 with
    /// random bots enabled wait for the generator. Every other case picks a random tier bot whose
    /// trophy range contains the player's medal count; for example, 150 medals matches a range of
    /// (100, 200). Random.Range excludes its upper bound, so any matching index can be chosen.
    /// </summary>
    public IEnumerator SelectBot()
    {
        BotSelectionComplete = false;
        int numMedals = MultiplayerProfile.Instance.Medals;
        if (RemoteApi.cache.tier == 0)
        {
            Bot = null;
            BotSelectionComplete = true;
        }
        else if (AIBotGenerator.Instance != null && AIBotGenerator.Instance.UseRandomBots && RemoteApi.cache.tier > 1)
        {
            //Generate Bot
            AIBotGenerator.Instance.StartCoroutine(AIBotGenerator.Instance.GenerateBot());
            while (!AIBotGenerator.Instance.BotGenerationComplete)
            {
                yield return null;
            }
            Bot = AIBotGenerator.Instance.GetGeneratedBot();
            BotSelectionComplete = true;
        }
        else
        {
            var bots = TierDatabase.Main.GetTierData(RemoteApi.cache.tier).Bots.FindAll(x => x.TrophyRange.x <= numMedals && x.TrophyRange.y >= numMedals);
            Bot = bots[UnityEngine.Random.Range(0, bots.Count)];
            BotSelectionComplete = true;
        }
    }

    /// <summary>
    /// The loadStatus argument is not forwarded; null is passed, so the coroutine's status-text
    /// updates are all skipped on this path.
    /// </summary>
    public void EstablishConnection(bool vsPlayer, LocalizedText loadStatus, ConnectAndJoinRandom matchmakingRoom)
	{
		StartCoroutine(EstablishConnectionCoroutine(vsPlayer, null, matchmakingRoom));
	}

	/// <summary>
	/// Always false outside multiplayer. In multiplayer it reports a lost local connection first,
	/// then a missing opponent, and writes the matching loading message.
	/// </summary>
	bool LostConnection()
	{
		bool result = false;

		if (MultiplayerPlay)
		{
			if (!IsConnected(true))
			{
				LoadingScreen.SetLoadingMessage("Lost connection...");
				result = true;
			}
			else if (!IsOtherPlayerConnected())
			{
				LoadingScreen.SetLoadingMessage("Other player lost connection...");
				result = true;
			}
		}
		return result;
	}

	void TerminateMatchmaking(ConnectAndJoinRandom matchmakingRoom)
	{
		if (matchmakingRoom != null)
		{
			matchmakingRoom.DropMatch();
		}
	}

    void SetUIMessage()
    {
    }

	/// <summary>
	/// Runs the match setup in order. Ready flags are cleared and the room hidden, then the team is
	/// assigned, mission status initialized and awaited, the seed shared, and ready sent. In
	/// multiplayer it then waits for both players to be ready, exchanges player info, and repeats
	/// the ready round so each side knows the other has the info. Otherwise it waits for the bot.
	/// Finally the mission is chosen from the lower of the two tiers and loaded. Any lost
	/// connection drops the match and ends the coroutine.
	/// </summary>
	IEnumerator EstablishConnectionCoroutine(bool vsPlayer, LocalizedText loadStatus, ConnectAndJoinRandom matchmakingRoom)
	{
		PlayerReady[0] = false;
		PlayerReady[1] = false;
		
		HideRoom();

		MultiplayerPlay = vsPlayer;

		if (loadStatus != null)
		{
            loadStatus.text = "Found opponent...";
		}

		if (Instance != null)
		{
			if (LostConnection())
			{
				TerminateMatchmaking(matchmakingRoom);
			}
			else
			{
				// Vs-bot play does not require both ready flags, so Update can send character
				// states without the handshake.
				Instance.RequireFullConnection = MultiplayerPlay;

				if (LostConnection())
				{
					TerminateMatchmaking(matchmakingRoom);
				}
				else
				{
					if (loadStatus != null)
					{
						loadStatus.text = "Initializing teams...";
					}
					Instance.InitTeam();

					if (loadStatus != null)
					{
						loadStatus.text = "Initializing mission status...";
					}
					yield return StartCoroutine(Instance.InitializeMissionStatus());

					Instance.SetRandomSeed();

					if (loadStatus != null)
					{
						loadStatus.text = "Sending ready status...";
					}
					Instance.SetReady();

					if (MultiplayerPlay)
					{
						float resetTime = 0;

						// SetReady is resent every 0.2 seconds while waiting, so a lost ready
						// message is retried.
						while (MultiplayerPlay
							&& !LostConnection()
							&& !Instance.AllPlayersReady())
						{
							resetTime -= Time.deltaTime;
							if (resetTime <= 0)
							{
								Instance.SetReady();
								resetTime = 0.2f;
							}
                            if (loadStatus != null)
                            {
                                loadStatus.text = "Synchronizing data...";
                            }


                            yield return 0;
						}
						
						if (LostConnection())
						{
							TerminateMatchmaking(matchmakingRoom);
							yield break;
						}

						Instance.SendPlayerInfo();

						while (MultiplayerPlay
							&& !LostConnection()
							&& !Instance.ReceivedOpponentInfo)
						{
                            if (loadStatus != null)
                            {
                                loadStatus.text = "Sharing data...";
                            }

                            yield return 0;
						}

						if (LostConnection())
						{
							TerminateMatchmaking(matchmakingRoom);
							yield break;
						}

                        // The flags are cleared and a second ready round runs after info is
                        // shared. Both sides finish it only after each has passed the info wait.
                        PlayerReady[0] = false;
                        PlayerReady[1] = false;
                        resetTime = 0;

                        while (MultiplayerPlay && !LostConnection() && !Instance.AllPlayersReady())
                        {
                            resetTime -= Time.deltaTime;
                            if (resetTime <= 0)
                            {
                                Instance.SetReady();
                                resetTime = 0.2f;
                            }

                            yield return 0;
                        }
                        if (LostConnection())
                        {
                            TerminateMatchmaking(matchmakingRoom);
                            yield break;
                        }
					}
					else
					{
						// LoadBot was started by InitializeMissionStatus and not awaited, so this
						// polls until Bot is assigned.
						while (Instance.Bot == null)
						{
							yield return 0;
						}
					}

					MultiplayerMissionStatus.PlayerInfo[] info = Instance.missionStatus.playerInfo;
					// Snapshots both players' decks, by team index, for later use.
					decks = new MultiplayerProfile.Deck[]{info[0].deck, info[1].deck};
					for(int i = 0; i < decks.Length; ++i)
					{
						info[i].deck.SetRelatedCards();										
					}

					if (!TrainingMode)
					{
						if (loadStatus != null)
						{
							loadStatus.text = "Synchronizing mission data...";
						}

						//Get random mission
						int tierIndex = Math.Min(Instance.missionStatus.playerInfo[0].tier,Instance.missionStatus.playerInfo[1].tier);

						TierDatabase.TierData data = TierDatabase.Main.GetTierData(tierIndex);
						MultiplayerMissionData randomMission = data.MissionData;

						MissionManager.Instance.SelectMission(randomMission);

						while (!LostConnection() && !MissionManager.Instance.MissionSelected)
						{
							yield return 1;
						}

						if (LostConnection())
						{
							TerminateMatchmaking(matchmakingRoom);
							yield break;
						}

                        LoadingScreen.SetLoadingMessage("Launching Mission Map...");
                        LoadingScreen.SetPVPLoadingScreen();
                        LoadingScreen.SetMatchmakingInfo(Instance.missionStatus.EnemyPlayerInfo.MatchmakingPicture, (SocialManager.ENationality)Instance.missionStatus.EnemyPlayerInfo.country);

                        FlowManager.TriggerEvent(FlowEvent.OnLeaveFrontEnd);
                        LoadingScreen.LoadMissionLevel(MissionManager.Instance.CurrentMission, false);
					}

					yield return 0;
				}
			}
		}
	}

	#endregion

    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
    }
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
    }

    public void ShareLoadProgress(string name, float percent)
    {
        if (IsConnected())
        {
            if (TrainingMode || !MultiplayerPlay)
            {
                OnShareLoadProgress(name, percent);
            }
            else
            {
                Engine.SendShareLoadProgress(name, percent);
            }
        }
    }

    public void OnShareLoadProgress(string name, float percent)
    {
        LoadingScreen.SetOpponentLoadStatus(name, percent);
    }

    /*
     * PROCESS:
     * Disconnected Player Rejoins
     * Player sends own game update request
     * spectator unspawns all instances during its own desync period
     * spectator takes a snapshot of the remaining instances
     * 
     * spectator sends a state update about all remaining instances
     * free-running player returns full state update of all remaining instances
     * rejoining players excludes all instances in the snapshot from the unspawning list
     * rejoining player resyncs the non-excluded instances
     */

    public void GameSyncRequest(int team, float desyncTime)
    {
        // The request is sent first. Then every spawned name except "Sniper" is recorded, so each
        // instance later resynced by the other side is acknowledged and kept, and the rest are
        // unspawned when the game state arrives.
        Engine.SendGameSyncRequest(team, desyncTime);
        
        PreSyncSnapshot = new List<string>(HfxCore.ListExtensions.ToList<string>(ScriptManager.Instance.SpawnedInstances.Keys));
        PreSyncSnapshot.Remove("Sniper");
    }

    public void SyncInteractiveObject(byte[] data)
    {
        Engine.SendSyncInteractiveObject(data);
    }

    public void OnSyncInteractiveObject(byte[] data)
    {
        InteractiveObject.Deserialize(data);        
    }

    public void SyncGameState(byte[] data)
    {
        Engine.SendSyncGameState(data);
    }

    /// <summary>
    /// Answers only when this client has been disconnected longer than the requester's desync time.
    /// Each non-sniper instance is sent as its own message, then the clock and overtime flag are
    /// packed in that order, which OnSyncGameState must read back in the same order.
    /// </summary>
    public void OnGameSyncRequest(int team, float desyncTime)
    {
        if (MultiplayerMission.SingletonInstance.DisconnectTime > desyncTime)
        {
            foreach (InteractiveObject instance in ScriptManager.Instance.SpawnedInstances.Values)
            {
                //sniper sync will be handled by another system
                if (instance.GetComponent<Sniper>() == null)
                {                    
                    SyncInteractiveObject(instance.Serialize());
                }
            }

            PhotonHelper.Serialize();
            PhotonHelper.Add(UIManager.Instance.Clock);
            PhotonHelper.Add(MultiplayerMission.SingletonInstance.Overtime);

            SyncGameState(PhotonHelper.GetSerializedData());
        }        
    }

    /// <summary>
    /// Unspawns every snapshot name not acknowledged by the instance sync, then reads the clock and
    /// overtime flag in the order they were packed. The clock difference is passed to SpendTime.
    /// For example, remote 40 and local 52 give -12, and entering overtime here adds 60, giving 48.
    /// The local clock is then set to the remote value.
    /// </summary>
    public void OnSyncGameState(byte[] data)
    {
        for(int i = 0; i < PreSyncSnapshot.Count; ++i)
        {
            GameScript.Unspawn(PreSyncSnapshot[i]);
        }

        PreSyncSnapshot.Clear();

        PhotonHelper.Deserialize(data);        
        float clock;
        PhotonHelper.Extract(out clock);

        bool overtime;
        PhotonHelper.Extract(out overtime);

        float delta = clock - UIManager.Instance.Clock;
        if (overtime && !MultiplayerMission.SingletonInstance.Overtime)
        {
            MultiplayerMission.SingletonInstance.Overtime = overtime;
            delta += 60;

            MultiplayerMission.SingletonInstance.ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1164:OVERTIME]", 1);
        }

        TugOWar.Instance.SpendTime(delta);
        UIManager.Instance.SetClock(clock, false);
    }

    public void SpawnProjectile(string name, string target, Vector3 positionDefault)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnSpawnProjectile(name, target, positionDefault);
			}
			else
			{
				Engine.BroadcastSpawnProjectile(name, target, positionDefault);
			}
		}
    }

    public void OnSpawnProjectile(string name, string target, Vector3 positionDefault)
    {
        MultiplayerMission.SingletonInstance.Instance(name).CombatController.SpawnProjectile(target, positionDefault);
    }

    public void SpawnExplosion(int team, string explodableName, string[] victims, float[] damage)
    {
		if (IsConnected())
		{
			if (TrainingMode || !MultiplayerPlay)
			{
				OnExplosion(team, explodableName, victims, damage);
			}
			else
			{
				Engine.SendExplosion(team, explodableName, victims, damage);
			}
		}
    }

    /// <summary>
    /// A known explosive applies only the other team's explosions: at once if already triggered,
    /// otherwise stored for when it is. When the explosive is not spawned, the damage is applied
    /// through the static path regardless of team.
    /// </summary>
    public void OnExplosion(int team, string explodableName, string[] victims, float[] damage)
    {        
        if (ScriptManager.Instance.SpawnedInstances.ContainsKey(explodableName))
        {
			var exp =  MultiplayerMission.SingletonInstance.Instance(explodableName).GetComponent<ExplosiveController>();
            
            if (team != MultiplayerManager.Instance.Team)
            {
                if (exp.Triggered())
                    exp.DamageMultipleTargets(victims, damage);
                else
                    exp.StoreVictims(victims, damage);
            }
		}
		else
		{
			ExplosiveController.DamageMultipleTargetsMissingSource(victims, damage);
		}
    }

    /// <summary>
    /// Must be called before each new transfer, because OnSendData sizes its buffers only when
    /// CustomData is null.
    /// </summary>
    public void PrepareForData()
    {
        CustomData = null;
        CustomDataReady = false;
    }

    /// <summary>
    /// Splits data into chunks and sends one per frame, stopping early if the connection is lost.
    /// For example, 70000 bytes in 30000-byte chunks sends chunks 0 and 1 full and chunk 2 as a
    /// trimmed 10000-byte array. The same packetData array is refilled for every full chunk, so the
    /// engine must be done with it before the next frame.
    /// </summary>
    IEnumerator SendDataCoroutine(byte[] data, int chunkSize)
    {
        int index = 0;
        int incompleteSize = 0;
        int max = data.Length;
        int chunkID = 0;
        byte[] packetData = new byte[chunkSize];
        while (index < max && !LostConnection())
        {
            incompleteSize = 0;
            while (incompleteSize < chunkSize && index < max)
            {
                packetData[incompleteSize++] = data[index++];
            }

            if (incompleteSize < chunkSize)
            {
                byte[] incompletePacket = new byte[incompleteSize];
                for (int i = 0; i < incompleteSize; ++i)
                {
                    incompletePacket[i] = packetData[i];
                }

                Engine.SendData(data.Length, chunkSize, chunkID++, incompletePacket);
            }
            else
            {
                Engine.SendData(data.Length, chunkSize, chunkID++, packetData);
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Caps chunks at 30000 bytes. chunkSize must be positive, because the send loop advances only
    /// by copying bytes into a chunk.
    /// </summary>
    public void SendData(byte[] data, int chunkSize)
    {
        if(chunkSize > 30000)
        {
            chunkSize = 30000;
        }
        StartCoroutine(SendDataCoroutine(data, chunkSize));
    }

    /// <summary>
    /// Rebuilds a chunked transfer. The first valid chunk allocates the buffer and one received
    /// flag per chunk, rounded up; for example, 70000 bytes in 30000-byte chunks gives 3. Chunks
    /// with a different total size, an out-of-range ID, too many bytes, or an end past the buffer
    /// are dropped. The long cast keeps that end check from overflowing. A repeated chunk simply
    /// overwrites its slot.
    /// </summary>
    public void OnSendData(int dataSize, int chunkSize, int chunkID, byte[] data)
    {
        if (data == null || dataSize < 0 || chunkSize <= 0 || chunkID < 0)
        {
            return;
        }
        if (CustomData == null)
        {
            CustomData = new byte[dataSize];
            ReceivedPackets = new bool[(dataSize + chunkSize - 1) / chunkSize];
        }
        if (dataSize != CustomData.Length
            || chunkID >= ReceivedPackets.Length
            || data.Length > chunkSize
            || (long)chunkID * chunkSize + data.Length > CustomData.Length)
        {
            return;
        }
        ReceivedPackets[chunkID] = true;
        data.CopyTo(CustomData, chunkID * chunkSize);
        // Completeness is checked only when the chunk with the highest ID arrives. If an earlier
        // chunk arrives after it, no check runs again and CustomDataReady stays false.
        if (chunkID == ReceivedPackets.Length - 1)
        {
            List<int> missing = new List<int>();
            for (int i = 0; i < ReceivedPackets.Length; i++)
            {
                if (!ReceivedPackets[i])
                {
                    missing.Add(i);
                }
            }
            if (missing.Count == 0)
            {
                CustomDataReady = true;
            }
            else
            {
			    UnityEngine.Debug.LogError("Missing " + missing.Count + " packets");
            }
        }
    }

    /// <summary>
    /// Receive buffer for OnSendData. It is null until the first chunk of a transfer, and
    /// PrepareForData resets it.
    /// </summary>
    [HideInInspector]
    public byte[] CustomData = null;
    /// <summary>
    /// Becomes true only when the last chunk arrives and every earlier chunk has already been
    /// received.
    /// </summary>
    [HideInInspector]
    public bool CustomDataReady = false;
    /// <summary>
    /// One flag per expected chunk index, allocated together with CustomData.
    /// </summary>
    bool[] ReceivedPackets = null;

}
