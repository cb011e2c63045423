/*
 * Runs a two-team lane-battle match as a coroutine-driven mission script. MissionScript prepares
 * shared state, waits for a connection and both decks, spawns the two snipers and six bases,
 * starts the clock and launches two watcher subscripts. It then loops every frame, updating the UI
 * and draining the spawn queue. Deployments go from TrySpawnReinforcements through
 * SelectCharacterSpawn and PrepareCharacterSpawn to MultiplayerManager.SpawnGrunt with a start
 * time one second ahead; entries added through QueueSpawn are spawned by ParseSpawnQueue once game
 * time reaches them. Either watcher ends the round through EndRound, which freezes game speed,
 * settles forfeits, decides the winner and plays the ending sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton mission script. The static instance is set in PrepareVariables and cleared by Destroy,
/// so SingletonInstance is null before MissionScript has prepared its variables and after
/// DeInstantiate.
/// </summary>
public class MultiplayerMission : DesignLib, ISingleton
{
    #region Private Members

    /// <summary>
    /// Backing field for SingletonInstance. It is assigned in PrepareVariables and reset to null in
    /// Destroy.
    /// </summary>
    private static MultiplayerMission _Instance;

	// Game Design
	private float SpawnDelay;
    private float SinglePlayerSpawnDelay;
	/// <summary>
	/// Same object as MultiplayerMissionData.Instance, assigned in PrepareVariables. Every
	/// spawn-point, assault-point, laser and base-score lookup in this class reads it, so none of
	/// those lookups work before PrepareVariables runs.
	/// </summary>
	protected MultiplayerMissionData Data;
    /// <summary>
    /// Adds up frame time while ValidateAllPlayers sees no connection. The reconnect message
    /// appears once the total reaches 2 seconds, and the total is reset to zero each time the
    /// connection state flips.
    /// </summary>
    private float AttemptingToReconnectTimer;
    public OnboardingEventManager OnboardingEvents;
	
	/// <summary>
	/// One pending deployment, built by QueueSpawn and consumed by ParseSpawnQueue. spawnTime is
	/// compared against MultiplayerManager game time, and lane is derived from spawnWaypoint
	/// through GetLane when the entry is queued.
	/// </summary>
	private class SpawnInfo
	{
        public int randomSeed;
		public int team;
		public string name;
		public int cardIndex;
		public float healthModifier;
		public string spawnWaypoint;
		public float spawnTime;
		public int lane;
        public int cardLevel;
        public string movementType;
        public bool useRelatedCard;
	}

	// UI variables
	[HideInInspector]
	public int Team1Score;
	[HideInInspector]
	public int Team2Score;
	/// <summary>
	/// Pending deployments, created in PrepareVariables. ParseSpawnQueue removes an entry only
	/// after spawning it, so entries whose time has not come stay queued across frames.
	/// </summary>
	private List<SpawnInfo> SpawnQueue;
	private UnityEngine.UI.Text RespawnText;
	private Transform m_LabelRoot;
	[HideInInspector]
	public bool GameStarted, TrainingAIPaused, TrainingSpawningPaused, SpawningPaused, EnemyDisconnected, GameEnded;
    private float MessageDisplayTimer;
    /// <summary>
    /// Unit names handed out by PrepareCharacterSpawn that have not spawned yet. ParseSpawnQueue
    /// removes each name when its queued unit is processed.
    /// </summary>
    private List<string> ReservedNames;
    /// <summary>
    /// Recomputed every frame in the MissionScript loop as Overtime combined with unequal surviving
    /// bases. ValidateAllPlayers and ValidateOutpostsStatus read it to end the round early in
    /// overtime.
    /// </summary>
    private bool SuddenWin;
    private bool m_TimerPaused;
    /// <summary>
    /// Last connection state seen by ValidateAllPlayers. A change from this value triggers either a
    /// sync request or the lost-connection message.
    /// </summary>
    private bool HasConnection;
    [HideInInspector]
    public float DisconnectTime;

	// Convenience Variables
	[HideInInspector]
	public int SpawnLane;
    /// <summary>
    /// One helper slot per PathSelections name, indexed by the enum value. GetNavwebHelper fills
    /// the array lazily.
    /// </summary>
    private NavwebHelper[] m_NavwebHelpers = new NavwebHelper[System.Enum.GetNames(typeof(UnitCard.PathSelections)).Length];
    // Local caching to avoid extra allocs
    [System.NonSerialized]
    public MultiplayerProfile.Deck[] decks;

    // Minimap Assets
    public List<Sprite> MinimapIcons;
    [HideInInspector]
    public bool Overtime;
    /// <summary>
    /// Counters for GetFreeName, reset to 0 in PrepareVariables. They are incremented before use,
    /// so the first names issued are Blue1 and Red1.
    /// </summary>
    private int BlueIndex, RedIndex;
    /// <summary>
    /// The SpawnLane value last reported to lane-change analytics. It starts at 1, so an enemy
    /// spawn made while SpawnLane is 1 reports nothing.
    /// </summary>
    private int previousLane = 1;

    /// <summary>
    /// Set by EstablishConnection when the opponent has stayed disconnected during sync for 3
    /// seconds in total. MissionScript then loads the front end instead of populating the mission.
    /// </summary>
    private bool CancelledMatchmaking;
    /// <summary>
    /// Counts special-card deployments, used by PrepareCharacterSpawn to throttle the deploy
    /// analytics event. See that method for a worked cycle.
    /// </summary>
    private int m_cardSpawnedCount = 0;

    /// <summary>
    /// Stays false until either BeginPVPSession callback fires. MissionScript polls it every frame
    /// before calculating rewards.
    /// </summary>
    private bool shadownetBeginSessionSync = false;

    /// <summary>
    /// Each team has a main, a left and a right base, in that order. OutpostNames, GetOutposts and
    /// ValidateOutpostsStatus index the bases by this position (0 main, 1 left, 2 right).
    /// </summary>
    private static string BlueMainBase = "Blue_Main_Base";
    private static string BlueLeftBase = "Blue_L_Base";
    private static string BlueRightBase = "Blue_R_Base";
    private static string RedMainBase = "Red_Main_Base";
    private static string RedLeftBase = "Red_L_Base";
    private static string RedRightBase = "Red_R_Base"; 
    
    #endregion
    public static MultiplayerMission SingletonInstance { get { return _Instance; } }
    #region Mission Control

    /// <summary>
    /// Dereferences _Instance, so it needs PrepareVariables to have run. It unregisters both the
    /// mission and its data singleton.
    /// </summary>
    public static void DeInstantiate()
    {
        _Instance.Destroy();
        MultiplayerMissionData.Instance.Destroy();
    }

    /// <summary>
    /// Needs LinkPermanentUI to have set m_LabelRoot first. It positions the label root, hides the
    /// countdown text and the popup, caches RespawnText and draws the initial scores.
    /// </summary>
    private void InitializeScoreDisplay()
    {
        Transform labelRoot = m_LabelRoot;
        labelRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50f);
        labelRoot.gameObject.SetActive(true);

        Transform respawnRoot = labelRoot.FindChild("CountdownText");
        respawnRoot.gameObject.SetActive(false);
        respawnRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f);
        RespawnText = respawnRoot.GetComponent<UnityEngine.UI.Text>(); 

		Transform popupMessage = labelRoot.FindChild("Popup");
		popupMessage.gameObject.SetActive(false);
        
        UpdateScoreLabel();
    }

    /// <summary>
    /// Records the score in the mission status, then adds it to the local tallies. Any team other
    /// than PLAYER_1 is counted into Team2Score.
    /// </summary>
    public void AddScore(int team, int score)
    {
        MultiplayerManager.Instance.missionStatus.AddScore(team, score);

        if (team == Player.PLAYER_1)
		{ Team1Score += score; }
		else
		{ Team2Score += score; }
		
		UpdateScoreLabel();
	}

    /// <summary>
    /// The analytics flag is true when the mana goes to the non-local team. The mana is added to
    /// the controller on BlueSniper or RedSniper, so both snipers must already exist, as
    /// PopulateMission ensures.
    /// </summary>
    public void AddMana(int team, float mana)
    {
        GameClient.Analytics.AnalyticsManager.valueStore.OnManaEarned(team != MultiplayerManager.Instance.Team, mana);

        if (team == Player.PLAYER_1)
		{ Instance("BlueSniper").GetComponent<MPPlayerAIController>().Mana += mana; }
		else
		{ Instance("RedSniper").GetComponent<MPPlayerAIController>().Mana += mana; }
    }

    /// <summary>
    /// Rounds the remaining seconds up for display: 2.3 becomes (int)3.299, which is 3, and 3.0
    /// becomes (int)3.999, which is 3. Once the time is zero or below, analytics are told the death
    /// period ended and the map timer is cleared.
    /// </summary>
    public void ShowRespawnText(float timeLeft)
    {
        if (timeLeft > 0f) 
        {
            RespawnText.gameObject.SetActive(true);
            string respawnMessage = string.Format(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1171:RESPAWN IN {0} SECONDS]"), (int)(timeLeft + 0.999f));
            ShowTimerMessage(respawnMessage);
            UIManager.Instance.ShootButton.gameObject.SetActive(false);
            TugOWar.Instance.SetMapRespawnTimerValue((int)(timeLeft + 0.999f));
        }
        else
        { 
            GameClient.Analytics.AnalyticsManager.valueStore.FinishBeingDead();
            TugOWar.Instance.SetMapRespawnTimerValue(0);
        }
    }

    /// <summary>
    /// The Blue label shows the local team's score. For a PLAYER_2 client, Team2Score goes into
    /// BlueScore. The "0000" format pads to four digits, so 42 is shown as "0042".
    /// </summary>
    private void UpdateScoreLabel()
    {
        if (MultiplayerManager.Instance.Team == Player.PLAYER_1)
        {
            TugOWar.Instance.BlueScore.text = Team1Score.ToString("0000");
            TugOWar.Instance.RedScore.text = Team2Score.ToString("0000");
        }
        else
        {
            TugOWar.Instance.BlueScore.text = Team2Score.ToString("0000");
            TugOWar.Instance.RedScore.text = Team1Score.ToString("0000");
        }
    }

	#endregion

	#region Deployment
	
	/// <summary>
	/// Collects this team's units, dead ones included, and recycles each one whose controller
	/// reports it ready. Units that are still alive are left to ReadyForRecycling to reject.
	/// </summary>
	private void RecycleDeadBody(int team, int cardIndex)
	{
		List<InteractiveObject> deadUnits = GetSpawnedUnits(team, true);
		for (int i = 0; i < deadUnits.Count; ++i)
		{
			MPBaseAIController spawnController = deadUnits[i].AIController as MPBaseAIController;
			if (spawnController != null && spawnController.ReadyForRecycling()) {                
				spawnController.Recycle();
			}
		}
	}

	/// <summary>
	/// Walks the queue backwards so that RemoveAt(i) shifts only entries already visited. Each
	/// entry due at the current game time is spawned, configured, counted and reported, then
	/// removed.
	/// </summary>
	public void ParseSpawnQueue()
	{
		for (int i = SpawnQueue.Count - 1; i >= 0; --i)
		{
			if (SpawnQueue[i].spawnTime <= MultiplayerManager.Instance.GameTime())
			{
				SpawnInfo spawnInfo = SpawnQueue[i];
				RecycleDeadBody(spawnInfo.team, spawnInfo.cardIndex);

                // This return comes after RecycleDeadBody has already run. The entry stays queued
                // and is tried again on the next frame.
                if (decks == null)
                    return;

                DeploymentCard card = null;
                if (!spawnInfo.useRelatedCard)
                {
                    card = (DeploymentCard)decks[spawnInfo.team][spawnInfo.cardIndex].baseCard;
                }
                else
                {
                    card = (DeploymentCard)decks[spawnInfo.team][spawnInfo.cardIndex].baseCard.RelatedCard;
                }

                GameClient.Analytics.AnalyticsManager.valueStore.OnManaSpent(spawnInfo.team != MultiplayerManager.Instance.Team, (card.ServerData as DeploymentCardServerData).DeploymentCost); 
				
				// Facing starts at -90 and flips to 90 for PLAYER_1. High and flying units flip
				// once more, so a PLAYER_1 high-path unit faces -90.
				float spawnAngle = -90f;
				if (spawnInfo.team == Player.PLAYER_1) { spawnAngle *= -1f; }

                var spawnCard = card as UnitCard;
                // We currently only support spawning units
                if (spawnCard != null)
                {
				    // Low-path units first spawn with their own spawn waypoint as destination and
				    // get a funnel waypoint from SetNextFunnelWaypoint after setup. Other paths
				    // ask the navweb helper for a destination keyed by the spawn waypoint.
				    bool spawnLow = spawnCard.UsePath == UnitCard.PathSelections.LowPath;

				    // All other usepaths will be high/fly
				    if (spawnCard.UsePath == UnitCard.PathSelections.HighPath || spawnCard.UsePath == UnitCard.PathSelections.FlyingPath)
				    { spawnAngle *= -1f; } 

				    string destination = string.Empty;
                    if (!spawnLow)
				    {
					    destination = GetNavwebHelper(spawnCard.UsePath).GetDestinationPoint(spawnInfo.team, spawnInfo.spawnWaypoint);
				    }
				
				    Spawn(spawnInfo.name, 
					    card.SpawnType(), 
					    AIArchetype.PVP, 
					    spawnInfo.spawnWaypoint, 
					    spawnAngle, 
                        spawnLow ? spawnInfo.spawnWaypoint : destination, 
					    spawnAngle, 
					    spawnInfo.movementType, 
					    AIController.PathingType.Once);

                    // The instance is looked up by the name used in Spawn just above, so that call
                    // has to come first.
                    InteractiveObject spawnedObject = ScriptManager.Instance.SpawnedInstances[spawnInfo.name];
                    // Applies the deck card, the seed and the health modifier to the new instance
                    // before lane, vision and waypoints are set below.
                    InitUnitType(spawnInfo.team, 
                        spawnInfo.cardIndex, spawnInfo.name, 
                        spawnInfo.spawnWaypoint, spawnAngle, 
                        (spawnLow ? spawnInfo.spawnWaypoint : destination), 
                        spawnInfo.movementType, 
                        spawnInfo.randomSeed, 
                        spawnInfo.healthModifier,
                        spawnInfo.useRelatedCard);
				
				    (spawnedObject.AIController as MPBaseAIController).Lane = spawnInfo.lane;
				    spawnedObject.GetComponent<AIController>().AlertWaypointMovementType = spawnInfo.movementType;
				    spawnedObject.MarkingController.MarkingDisabled = !spawnedObject.Hostile;
				    // Vision range is a cube of the card's attack range; an AttackRange of 30
				    // gives (30, 30, 30).
				    float range = (spawnCard.ServerData as UnitCardServerData).AttackRange;
				    spawnedObject.AlertnessController.VisionRange = new Vector3(range, range, range);
                    var mpAlertness = spawnedObject.AlertnessController as MPAlertnessController;
                    if (mpAlertness != null)
                    {
                        mpAlertness.OutpostAttackRange = (spawnCard.ServerData as UnitCardServerData).OutpostAttackRange;
                    }
                    MPBaseAIController mpai = spawnedObject.AIController as MPBaseAIController;
                    if (spawnLow)
                    { 
                        // Overwrites the empty destination of a low-path unit with its first
                        // funnel waypoint, which is then registered as a location and set as the
                        // controller's target.
                        destination = mpai.SetNextFunnelWaypoint(); 
                    }
                    AddLocation(spawnInfo.name, destination, string.Empty, 0f, false, false, 0f);                    
                    mpai.DestinationWP = destination;
                    mpai.AlertWaypointAngle = spawnAngle;
				
                    // Units from high spawn points get a "Hurry" alert waypoint. The angle is 180
                    // when the unit stands past the field's middle along z; with corner z values
                    // of -100 and 100 the middle is 0.
                    if (Data.SpawnPoints[Player.PLAYER_1].High.Contains(spawnInfo.spawnWaypoint) || Data.SpawnPoints[Player.PLAYER_2].High.Contains(spawnInfo.spawnWaypoint))
                    {
                        float hurryAngle = 0;
                        if (spawnedObject.transform.position.z > ((TugOWar.Instance.FieldCorner1.z+TugOWar.Instance.FieldCorner2.z)*0.5f))
                        {
                            hurryAngle = 180;
                        }
                        SetAlertWaypoint(spawnInfo.name, destination, hurryAngle, "Hurry", false);
                    }
                }
			    
                // Reports the current SpawnLane field for non-local spawns only, and only when it
                // differs from the last lane reported.
                if (spawnInfo.team != MultiplayerManager.Instance.Team && previousLane != SpawnLane)
                {
                    GameClient.Analytics.AnalyticsManager.valueStore.OnLaneChange(SpawnLane.ToString(), true);
                    previousLane = SpawnLane;
                }

				SpawnQueue.RemoveAt(i);
				if ( ReservedNames.Contains(spawnInfo.name) )
				{ ReservedNames.Remove(spawnInfo.name); }
				
				// Entries with a negative card index skip deploy counting and the feed message.
				// Otherwise the count goes to the enemy or the local player, matching the feed
				// colour.
				if (spawnInfo.cardIndex >= 0)
				{
					if (spawnInfo.team != MultiplayerManager.Instance.Team)
					{
						MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.cardDeploys[spawnInfo.cardIndex]++;
						ShowHostileMessage(MPFeed.MessageImportance.Minor, "$[1345:DEPLOYED]", card, null);	
					}	
					else
					{
						MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.cardDeploys[spawnInfo.cardIndex]++;					
						ShowFriendlyMessage(MPFeed.MessageImportance.Minor, "$[1345:DEPLOYED]", card, null);	
					}
				}

                if (MultiplayerManager.Instance.Onboarding)
                {
                    OnboardingEventManager.OnUnitDeployed(spawnInfo.name, spawnInfo.team);
                }
			}
		}
	}
	
	/// <summary>
	/// Re-seeds Unity's global generator with randomSeed before setup, so any Random draws in the
	/// calls that follow depend only on the seed. Hit points are set to 100 before ApplyCardStats
	/// applies the deck level and health modifier.
	/// </summary>
	public void InitUnitType(int team, int cardIndex, string name, string spawnWaypoint, float angle, string destination, string movementType, int randomSeed, float healthModifier, bool useRelatedCard=false)
	{
        DeploymentCard card;
        if (!useRelatedCard)
        {
            card = (DeploymentCard)decks[team][cardIndex].baseCard;
        }
        else
        {
		    card = (DeploymentCard)decks[team][cardIndex].baseCard.RelatedCard;
        }

		// Setup Stats
        UnityEngine.Random.InitState(randomSeed);

		// Get reference to the deployed unit and deployment card
		InteractiveObject deployed = Instance(name);
        deployed.RandomSeed = randomSeed;
        deployed.HealthModifier = healthModifier;
        deployed.DeploymentIndex = cardIndex;
        MultiplayerManager.Instance.CreateCharacterState(name);
		SetHostile(name, MultiplayerManager.Instance.Team != team);
		deployed.GetComponent<AIController>().AlertWaypointMovementType = movementType;
        deployed.MarkingController.MarkingDisabled = !deployed.Hostile;
        deployed.SetDeploymentCard(card, false);
        MPBaseAIController controller = deployed.AIController as MPBaseAIController;
        controller.SetSyncRandomValues();
		controller.SetAimDelays();
        controller.GenerateFunnelSeeds();
        controller.AssignMinimapIcon();
        SetHitPoints(name, 100f);
        int level = decks[team][cardIndex].level;
        controller.ApplyCardStats(name, level, healthModifier);
		// Meters are red for the non-local team and blue for the local team. Laser-sight units get
		// the matching laser config.
		AdjustMeterGraphics(deployed.UIIndex, ((team != MultiplayerManager.Instance.Team) ? UIManager.Instance.RedMeterColor:UIManager.Instance.BlueMeterColor));
        if (deployed.CombatController.UseLaserSight)
        {
            Enemy enemy = deployed as Enemy;
            LaserConfig config = (team == MultiplayerManager.Instance.Team) ? Data.BlueLaser : Data.RedLaser;
            enemy.ChangeLaserConfig(config);
        }
	}
	
	/// <summary>
	/// Starts at lane 1, and later matches override earlier ones: Right points give 2, High and
	/// defensive points give 0, and outpost Right or Main_Right points give 2 again. A waypoint in
	/// both a High list and an outpost Right list ends up in lane 2.
	/// </summary>
	public int GetLane(string spawnWaypoint)
	{
		int lane = 1;
		if (Data.SpawnPoints[0].Right.Contains(spawnWaypoint) || Data.SpawnPoints[1].Right.Contains(spawnWaypoint))
		{ lane = 2; }	
		if (Data.SpawnPoints[0].High.Contains(spawnWaypoint) || Data.SpawnPoints[1].High.Contains(spawnWaypoint))
		{ lane = 0; }
		if (Data.BlueDefensiveNavInfo.RightSpawnPoints.Contains(spawnWaypoint) || Data.BlueDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWaypoint))
		{ lane = 0; }
		if (Data.RedDefensiveNavInfo.RightSpawnPoints.Contains(spawnWaypoint) || Data.RedDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWaypoint))
		{ lane = 0; }
        if (Data.OutpostSpawnPoints != null && Data.OutpostSpawnPoints.Length > 0)
        {
            // Reads entries 0 and 1, so a non-empty OutpostSpawnPoints must hold at least two.
            for (int i = 0; i < 2; ++i)
            {
                if (Data.OutpostSpawnPoints[i].Right.Contains(spawnWaypoint) || Data.OutpostSpawnPoints[i].Main_Right.Contains(spawnWaypoint))
                { lane = 2; }
            }
        }

		return lane;
	}
	
	/// <summary>
	/// Records one deployment for ParseSpawnQueue. The lane is fixed here from the waypoint, so
	/// later changes to the spawn-point lists do not affect queued entries.
	/// </summary>
	public void QueueSpawn(int team, int cardIndex, float healthMod, int cardLevel, string name, string waypoint, string movementType, float spawnTime, int randomSeed, bool useRelatedCard)
	{
		SpawnInfo spawnInfo = new SpawnInfo();
		spawnInfo.team = team;
		spawnInfo.name = name;
		spawnInfo.cardIndex = cardIndex;
		spawnInfo.healthModifier = healthMod;
		spawnInfo.spawnWaypoint = waypoint;
		spawnInfo.spawnTime = spawnTime;
        spawnInfo.randomSeed = randomSeed;
		spawnInfo.lane = GetLane(waypoint);
		spawnInfo.cardLevel = cardLevel;
        spawnInfo.movementType = movementType;
        spawnInfo.useRelatedCard = useRelatedCard;
		SpawnQueue.Add(spawnInfo);
	}

    public void OnSpawnOutpost(string name, int team, int lane, float damageMultiplier)
    {

    }
	
	/// <summary>
	/// Counts this team's bases with positive hit points, from 0 to 3. Any team other than PLAYER_1
	/// reads the red bases.
	/// </summary>
	public int GetBasesLeft(int team)
	{
        string[] baseNames = OutpostNames(team);

		int result = 0;
        for(int i =0; i < baseNames.Length; ++i)
        {
            if (Instance(baseNames[i]).CurrentHitPoints > 0f)
            { ++result; }
        }
		return result;
	}
	
	/// <summary>
	/// Returns the main, left and right bases in that order, or null when fewer than three names
	/// are available.
	/// </summary>
	public InteractiveObject[] GetOutposts(int team)
	{
		InteractiveObject[] outposts = null;
        string[] baseNames = OutpostNames(team);
        if (baseNames.Length >= 3)
        {
            InteractiveObject mainbase = Instance(baseNames[0]);
            InteractiveObject base1 = Instance(baseNames[1]);
            InteractiveObject base2 = Instance(baseNames[2]);

            outposts = new InteractiveObject[] { mainbase, base1, base2 };
        }
        return outposts;
	}

    /// <summary>
    /// Builds a new array on each call. Any team value other than PLAYER_1, including -1, maps to
    /// the red bases.
    /// </summary>
    public static string[] OutpostNames(int team)
    {
        if (team == Player.PLAYER_1)
        { return new string[]{BlueMainBase, BlueLeftBase, BlueRightBase}; }
        else
        { return new string[]{RedMainBase, RedLeftBase, RedRightBase}; }
    }
	
	/// <summary>
	/// Reports the deploy to analytics, picks the armor modifier, and asks the manager to spawn the
	/// unit one second of game time from now. The name is reserved until ParseSpawnQueue processes
	/// it.
	/// </summary>
	protected void PrepareCharacterSpawn(int buttonIndex, int team, string name, string spawnPoint, int seed, bool useRelatedCard)
	{
		Inventory.Item item = decks[team][buttonIndex];
		if (item != null && item.baseCard != null)
		{
            UnitCard card;
            if (!useRelatedCard)
            {
                card = (item.baseCard as UnitCard);
            }
            else
            {
                card = item.baseCard.RelatedCard as UnitCard;
            }
            SpecialCard sCard = decks[team][buttonIndex].baseCard as SpecialCard;
            if (sCard != null)
            {
                // Throttles analytics for special cards. With RequiredSpawn 3 the counter runs 0
                // (report, reset, then 1), 1→2, 2→3, 3 (report, reset, then 1), so one report is
                // sent every third call.
                if (m_cardSpawnedCount % sCard.RequiredSpawn == 0)
                {
                    GameClient.Analytics.AnalyticsManager.valueStore.OnUnitDeployed(card.ToString(), team == MultiplayerManager.Instance.Team);
                    m_cardSpawnedCount = 0;
                }
                m_cardSpawnedCount++;
            }
            else
            {
                m_cardSpawnedCount = 0;
                GameClient.Analytics.AnalyticsManager.valueStore.OnUnitDeployed(card.ToString(), team == MultiplayerManager.Instance.Team);
            }

            // Enemy deployments use a modifier of 1. Local deployments use the tuned "Manual
            // Deploy Troop Armor" value.
            float modifier = (team != MultiplayerManager.Instance.Team) ? 1f : ValueManager.Instance["Manual Deploy Troop Armor"];

			MultiplayerManager.Instance.SpawnGrunt(team, buttonIndex, modifier, item.level, name, spawnPoint, (card.ServerData as UnitCardServerData).MovementType, (MultiplayerManager.Instance.GameTime() + 1f), seed, useRelatedCard);
			ReservedNames.Add(name);
		}
	}
	
	/// <summary>
	/// Keeps instances that have an MP AI controller on this team and a deployment card, and that
	/// are not sub-cards. Living units only, unless includeDeadUnits is true.
	/// </summary>
	public List<InteractiveObject> GetSpawnedUnits(int team, bool includeDeadUnits=false)
	{
		// Return a list of every AI object currently spawned
		List<InteractiveObject> spawnedUnits = new List<InteractiveObject>();
		
		foreach (KeyValuePair<string, InteractiveObject> entry in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject instance = entry.Value;
			if (includeDeadUnits || instance.CurrentHitPoints > 0f)
			{
				MPBaseAIController controller = instance.AIController as MPBaseAIController;
				if (controller != null && controller.Team == team && instance.GetDeploymentCard() != null && !instance.IsSubCard)
				{ spawnedUnits.Add(instance); }
			}
		}
		return spawnedUnits;
	}

	/// <summary>
	/// Subtracts living units from the deployment cap. The result goes negative if units exceed it;
	/// for example, a cap of 10 with 12 units gives -2.
	/// </summary>
	public int GetSpawnsRemaining(int team)
	{
		int spawnsRemaining = MultiplayerMissionData.Instance.MaxDeployment;
		spawnsRemaining -= GetSpawnedUnits(team).Count;
		return spawnsRemaining;
	}
	
	/// <summary>
	/// Compares remaining capacity with the card's RequiredSpawn. With 2 remaining and
	/// RequiredSpawn 3, the answer is false.
	/// </summary>
	public bool IsSpawnAvailable(int team, int buttonIndex)
	{
		return (GetSpawnsRemaining(team) >= (decks[team][buttonIndex].baseCard as DeploymentCard).RequiredSpawn);
	}

    public bool IsSpawnAvailable(int team, DeploymentCard card)
    {
        return (GetSpawnsRemaining(team) >= card.RequiredSpawn);
    }
	
	/// <summary>
	/// Increments the team counter before building the name, so names follow Blue1, Blue2… and
	/// Red1, Red2….
	/// </summary>
	public string GetFreeName(int team)
	{
		// Return available ids for each team
		if (team == Player.PLAYER_1)
		{
			BlueIndex++;
			return "Blue" + BlueIndex;
		}
		else
		{
			RedIndex++;
			return "Red" + RedIndex;
		}
	}
	
	/// <summary>
	/// Returns true whatever OnActivate does.
	/// </summary>
	public bool TriggerSpecialCard(int team, int cardIndex, int level, Vector3 position, float option)
	{
		SpecialCard card = decks[team][cardIndex].baseCard as SpecialCard;

		card.OnActivate(team, level, position, option);
        return true;
	}

	/// <summary>
	/// A deck item holding a special card is triggered through the manager if capacity allows, and
	/// returns false otherwise. A null item or a non-special card falls through to a normal
	/// character spawn.
	/// </summary>
	public bool TrySpawnReinforcements(int team, int cardIndex, int lane)
	{
        Inventory.Item item = decks[team][cardIndex];
        if (item != null)
        {
            SpecialCard card = item.baseCard as SpecialCard;
            if (card != null)
            {
                // Check if we can use this specialcard
                if (IsSpawnAvailable(team, cardIndex))
                {
                    MultiplayerManager.Instance.TriggerSpecialCard(team, cardIndex, decks[team][cardIndex].level, card.GetPositionParameter(), card.GetOptionParameter(team));
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
		return SelectCharacterSpawn(team, cardIndex, lane);
	}

    public bool TrySpawnSquadReinforcement(int team, int cardIndex, int lane)
    {
        return SelectCharacterSpawn(team, cardIndex, lane, true);
    }

	/// <summary>
	/// Syncs the random seed before any random pick, so that both clients draw the same spawn point
	/// and squad seed. Up to 10 spawn-location attempts are made, and the loop stops on the first
	/// non-empty result.
	/// </summary>
	private bool SelectCharacterSpawn(int team, int buttonIndex, int spawnLane, bool useRelatedCard = false)
	{		
		// Get card
		Inventory.Item item = decks[team][buttonIndex];
		if (item != null && item.baseCard != null)
		{
			string spawn = string.Empty;
            // Make sure wagon train spawns in sync for both clients
            MultiplayerManager.Instance.SyncRandomSeed();
            UnitCard card;
            if (!useRelatedCard)
            {
                card = (UnitCard)item.baseCard;
            }
            else
            {
                card = (UnitCard)item.baseCard.RelatedCard;
            }
            for (int retries = 0; retries < 10; ++retries)
            {
                if (GetSpawnLocation(team, card.UsePath, spawnLane, out spawn, card.UseForwardSpawn))
                    break;
            }
			if (!string.IsNullOrEmpty(spawn))
			{
                bool isAvailableSpawn = false;
                if (useRelatedCard)
                {
                    // Squad spawns check capacity against the related card's RequiredSpawn. Normal
                    // spawns check the deck card's.
                    isAvailableSpawn = IsSpawnAvailable(team, card);
                }
                else
                {
                    isAvailableSpawn = IsSpawnAvailable(team, buttonIndex);
                }
                if (isAvailableSpawn)
				{
                    // Drawn from the synced generator. Unity's int Range excludes the maximum, so
                    // int.MaxValue itself is never produced.
                    int squadSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

                    string id = GetFreeName(team);
					if (!string.IsNullOrEmpty(id))
					{
                        PrepareCharacterSpawn(buttonIndex, team, id, spawn, squadSeed, useRelatedCard);
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool GetSpawnLocation(int team, UnitCard.PathSelections path, int lane, out string spawn, bool UseForwardSpawn=true)
	{
		//Pick random spawn random from the given lane, left and right spawns are also considered available if a middle spawn is picked
		spawn = PickRandomSpawn(team, path, lane, UseForwardSpawn);
		return (!string.IsNullOrEmpty(spawn));
	}
	
	/// <summary>
	/// High, flying and low paths use the same helper call as the defensive path. Any other path
	/// value returns an empty string, and GetSpawnLocation then reports failure.
	/// </summary>
	private string PickRandomSpawn(int team, UnitCard.PathSelections path, int lane=0, bool UseForwardSpawn = true)
	{
		string spawnPoint = string.Empty;
		// Choose the respective algorithm depending on spawn points pathing
		if (path == UnitCard.PathSelections.HighPath || path == UnitCard.PathSelections.FlyingPath || path == UnitCard.PathSelections.LowPath)
		{
			spawnPoint = GetNavwebHelper(path).GetSpawnPoint(team, lane, UseForwardSpawn);
		}
		else if (path == UnitCard.PathSelections.DefensivePath)
		{
			spawnPoint = GetNavwebHelper(path).GetSpawnPoint(team, lane, UseForwardSpawn);
		}
		return spawnPoint;
	}

	/// <summary>
	/// High and defensive destinations are looked up by spawn waypoint. Flying and low destinations
	/// are looked up by the lane derived from that waypoint. Any other path gives an empty string.
	/// </summary>
	public string PickRandomDestination(int team, string spawnWP, UnitCard.PathSelections path)
	{
		int lane = GetLane(spawnWP);

		if (path == UnitCard.PathSelections.HighPath)
		{
			return GetNavwebHelper(path).GetDestinationPoint(team, spawnWP);
		}
		else if (path == UnitCard.PathSelections.FlyingPath)
		{
			return GetNavwebHelper(path).GetDestinationPoint(team, lane);
		}
		else if (path == UnitCard.PathSelections.LowPath)
		{
			return GetNavwebHelper(path).GetDestinationPoint(team, lane);
		}
		else if (path == UnitCard.PathSelections.DefensivePath)
		{
			return GetNavwebHelper(path).GetDestinationPoint(team, spawnWP);
		}
		
		return string.Empty;
	}

    /// <summary>
    /// If the requested slot is empty, the whole array is rebuilt in Low, High, Flying, Defensive
    /// order. The enum values used here must map to indexes 0 to 3 in that same order.
    /// </summary>
    private NavwebHelper GetNavwebHelper(UnitCard.PathSelections path)
    {
        int index = (int)path;
        if (m_NavwebHelpers[index] == null)
        {
            m_NavwebHelpers = new NavwebHelper[]
            {
                new LowNavwebHelper(),
                new HighNavwebHelper(),
                new FlyingNavwebHelper(),
                new DefensiveNavwebHelper(),
            };
        }
        return m_NavwebHelpers[index];
    }
	#endregion

	#region MissionCore
	
	/// <summary>
	/// The team is inferred from whether the name contains "Blue". AssaultPoints[0] holds the blue
	/// targets and AssaultPoints[1] the red ones.
	/// </summary>
	public bool IsAtDestination(string name)
	{
		string currentWaypoint = Instance(name).PathController.CurrentWaypoint.Name;
		
		if (name.Contains("Blue"))
		{ return Data.AssaultPoints[0].Left.Contains(currentWaypoint) || Data.AssaultPoints[0].Right.Contains(currentWaypoint); }
		else
		{ return Data.AssaultPoints[1].Left.Contains(currentWaypoint) || Data.AssaultPoints[1].Right.Contains(currentWaypoint); }
	}
	
	/// <summary>
	/// Runs the wrap-up on MultiplayerManager's object, so it continues independently of this
	/// script's own coroutines.
	/// </summary>
	private Coroutine EndRound(bool outpostVictory)
	{
		// Show the spinner as below we will wait for results from the server
		BlockingAsyncTaskPopup.Instance.EnableSpinner = true;
		return MultiplayerManager.Instance.StartCoroutine(_DelayedDisconnect(outpostVictory));
	}

	/// <summary>
	/// Freezes the game and hides the map before settling forfeits. In multiplayer, a live
	/// connection with fewer than two players counts as an enemy forfeit, and a lost connection
	/// counts as a local forfeit. Against the bot, only a lost connection counts as a local
	/// forfeit.
	/// </summary>
	private IEnumerator _DelayedDisconnect(bool outpostVictory)
	{
		ScriptManager.Instance.GameSpeed = 0f;
		TugOWar.Instance.ToggleMapInteractable(false);
        TugOWar.Instance.ToggleMapDisplay(false);
        UIManager.Instance.CancelCountdownAudio();

        if (!MultiplayerManager.TrainingMode && !GameEnded)
        {
			if (MultiplayerManager.MultiplayerPlay)
			{
				// this game was forfeit
                if (MultiplayerManager.Instance.Engine.IsConnected() && MultiplayerManager.Instance.PlayersCount() < 2)
                {
					MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.Forfeit();
                }
                // we forfeited
                else if (!MultiplayerManager.Instance.Engine.IsConnected())
                { 
					MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.Forfeit();
                }
			}
			else
			{
                if (!MultiplayerManager.Instance.Engine.IsConnected())
                { MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.Forfeit(); }
			}
		}
		
		DisableHUD();
        UIManager.Instance.ClearAllCharacterUI();

        // Must run before winState is read below for the zoom and the end-sequence data.
        MultiplayerManager.Instance.missionStatus.CalculateWinner();

        // On an outpost victory, the camera zooms on the loser's bases: the enemy's if the local
        // player won, the local team's if the enemy won. On a draw, no zoom is played.
        if (outpostVictory)
        {
            if (MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.winState == MultiplayerMissionStatus.WinState.Win)
            {  // We won, the base should be on the enemy team
				yield return ZoomOnDestroyedBase(MultiplayerManager.Instance.EnemyTeam);
            }
            else if (MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.winState == MultiplayerMissionStatus.WinState.Win)
            { // the AI won so the base should be on our team
                yield return ZoomOnDestroyedBase(MultiplayerManager.Instance.Team);
            }
        }
		
		// after we got data from the server we can wrap up the PvP match
		if (UIManager.Instance != null)
		{
			
			var endSequenceData = new EndGameSequence.EndSequenceData()
			{ 
				winState = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.winState,
				result = MultiplayerManager.Instance.missionStatus.GetRoundResult()
			};

            MultiplayerMissionStatus.PlayerInfo localInfo = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo;
            MultiplayerMissionStatus.PlayerInfo remoteInfo = MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo;
            // Each team's points count the opponent bases that have exploded, from 0 to 3. With
            // two red bases gone, bluePoints is 2, and a Team 0 client reports it as its own.
            int bluePoints = 0;
            bluePoints += (Instance(RedMainBase) as MPBase).BaseExploded ? 1 : 0;
            bluePoints += (Instance(RedLeftBase) as MPBase).BaseExploded ? 1 : 0;
            bluePoints += (Instance(RedRightBase) as MPBase).BaseExploded ? 1 : 0;
            int redPoints = 0;
            redPoints += (Instance(BlueMainBase) as MPBase).BaseExploded ? 1 : 0;
            redPoints += (Instance(BlueLeftBase) as MPBase).BaseExploded ? 1 : 0;
            redPoints += (Instance(BlueRightBase) as MPBase).BaseExploded ? 1 : 0;

            endSequenceData.localPlayer = localInfo.name;
            endSequenceData.localPlayerPoints = MultiplayerManager.Instance.Team == 0 ? bluePoints : redPoints;
            endSequenceData.enemyPlayer = MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.name;
            endSequenceData.enemyPlayerPoints = MultiplayerManager.Instance.Team == 0 ? redPoints : bluePoints;
            // The ending sequence is played only when FinalizeStatus invokes this callback.
            MultiplayerManager.Instance.missionStatus.FinalizeStatus(() => {
			    TugOWar.Instance.PlayEndingSequence(endSequenceData);
            });
		}
		else
		{
			// Without a UIManager there is no ending sequence, so the mission is torn down
			// directly.
			OnEndRound();
		}
		
	}

	/// <summary>
	/// Timeline: the HUD fades out over 0.25 s and the camera moves to the main base. After 0.1 s,
	/// side bases that have not exploded play death effects. After another 1.7 s, the HUD returns
	/// and the main base plays its death effects. A final 0.5 s wait follows, about 2.55 s in
	/// total.
	/// </summary>
	public IEnumerator ZoomOnDestroyedBase(int loserTeam)
	{
		InteractiveObject[] remainingBases = GetOutposts(loserTeam);
		if (remainingBases == null || remainingBases.Length < 3)
		{ yield break; }
		
		TugOWar.Instance.FadeHUDAlpha(0f, 0.25f);
		yield return new WaitForSeconds(0.25f);
		
		SetVictoryCamera(remainingBases[0].Name, 1f, 0.5f, 1.5f, 10f, 0.6f);

		yield return new WaitForSeconds(0.1f); 
		if (remainingBases[1] != null && !(remainingBases[1] as MPBase).BaseExploded)
		{ (remainingBases[1] as MPBase).PlayDeathEffects(); }
		if (remainingBases[2] != null && !(remainingBases[2] as MPBase).BaseExploded)
		{ (remainingBases[2] as MPBase).PlayDeathEffects(); }
		yield return new WaitForSeconds(1.7f); 
		
		TugOWar.Instance.SetHUDAlpha(1f);
		(remainingBases[0] as MPBase).PlayDeathEffects();
		
		yield return new WaitForSeconds(0.5f); 
	}
	
	/// <summary>
	/// Undoes EnableEnemyPerks, counts a finished PvP mission and destroys the manager object.
	/// MissionScript's loop runs only while MultiplayerManager.Instance is non-null.
	/// </summary>
	public void OnEndRound()
	{
        if (OnboardingEvents != null)
        {
            OnboardingEvents.ClearEvents();
        }

		// disable enemy perks
		DisableEnemyPerks();
        SaveData.Instance.NumberMissionsPVP++;

		// After the server provided match results we can finally shutdown the mission
		GameObject.Destroy(MultiplayerManager.Instance.gameObject);
		KillAllScripts();
	}
	
	/// <summary>
	/// Loops every frame while the game is timed. A team loses when its main base (bases[i*3]) has
	/// no hit points left, or in sudden win when the other team has more bases. Its surviving side
	/// bases (i*3+1 and i*3+2) are then killed with the score feed off. The first loss sets
	/// GameEnded and calls EndRound(true).
	/// </summary>
	protected IEnumerator ValidateOutpostsStatus()
	{
		string[] bases = new string[]{BlueMainBase, BlueLeftBase, BlueRightBase, RedMainBase, RedLeftBase, RedRightBase};
        bool blueBasesDestroyed = false;
        bool redBasesDestroyed = false;
		while (MultiplayerMissionData.Instance.TimedGame)
		{
			for (int i = 0; i < Player.TOTAL_TEAMS; ++i)
			{
                if (i == Player.PLAYER_1 && blueBasesDestroyed) 
                    continue;
                if (i == Player.PLAYER_2 && redBasesDestroyed) 
                    continue;
                // For i = 0, i - 1 is -1, which OutpostNames maps to the red bases. For i = 1 it
                // is 0, the blue bases. Each team's check therefore compares the other team's
                // surviving bases against its own.
                bool overtimeLoss = SuddenWin && GetBasesLeft(i - 1) > GetBasesLeft(i);
				if (overtimeLoss || (Exists(bases[i*3]) && Instance(bases[i*3]).CurrentHitPoints <= 0f))
				{
                    if (i == Player.PLAYER_1)
                        blueBasesDestroyed = true;
                    else
                        redBasesDestroyed = true;
					// Turn off the specified outposts
					if ( Exists(bases[i*3+1]) && Instance(bases[i*3+1]).CurrentHitPoints > 0f )
					{ 
						MPBase outpost = Instance(bases[i*3+1]) as MPBase;
						outpost.ToggleScoreFeed(false);
						outpost.OnDeath();
					}
					if ( Exists(bases[i*3+2]) && Instance(bases[i*3+2]).CurrentHitPoints > 0f )
					{ 
						MPBase outpost = Instance(bases[i*3+2]) as MPBase;
						outpost.ToggleScoreFeed(false);
						outpost.OnDeath();
					}
					
					// The game is over but allow all dialogs to play out until the game cool down
					if (!GameEnded)
					{ 
						GameEnded = true;
						EndRound(true); 
					}
				}
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Connection checks begin only after the clock passes 3 seconds, or in sudden win. A reconnect
	/// is attempted every frame while disconnected. When the clock stops, or in sudden win, the
	/// round ends only if it is overtime or the surviving base counts differ; with equal bases
	/// outside overtime it keeps looping, and UpdateSeizureClock starts overtime.
	/// </summary>
	protected IEnumerator ValidateAllPlayers()
	{
        bool hasConnection = true;
		while (MultiplayerMissionData.Instance.TimedGame && !GameEnded)
		{
			if (UIManager.Instance.Clock > 3f || SuddenWin)
            {
                hasConnection = true;
				if (!MultiplayerManager.TrainingMode && MultiplayerManager.Instance == null)
				{
					// If for whatever reason connection is lost - end the round immediately
					ScriptManager.Instance.GameSpeed = 0f;
					yield break;
				}
                if (!MultiplayerManager.Instance.IsConnected())
                {
                    hasConnection = false;
                }
                if (!hasConnection)
                {
                    AttemptingToReconnectTimer += Time.deltaTime;
                    if (AttemptingToReconnectTimer >= 2f)
                    {
                        ShowTimerMessage("$[1165:ATTEMPTING TO RECONNECT]");
                    }

                    MultiplayerManager.Instance.Engine.TryReconnect();
                }

                // Acts only on transitions. Regaining the connection sends a sync request with
                // DisconnectTime. Losing it shows the message and records the clock.
                if (hasConnection != HasConnection)
                {
                    HasConnection = hasConnection;
                    AttemptingToReconnectTimer = 0f;
                    if (HasConnection)
                    {
                        MultiplayerManager.Instance.GameSyncRequest(MultiplayerManager.Instance.Team, DisconnectTime);
                    }
                    else
                    {
						ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1173:LOST CONNECTION...]", 2.1f);
                        DisconnectTime = UIManager.Instance.Clock;
                    }
                }
			}
			
			if (!IsClockRunning() || SuddenWin)
			{
				if (GameStarted)
				{
                    if (Overtime || GetBasesLeft(0) != GetBasesLeft(1))
                    {
                        GameEnded = true;
                        EndRound(false);
                        yield break;
                    }
                    // without a winner, or after an overtime, the mission end is decided on outposts alive #
					// the look at OnEndRound to find where we update the winner and losser screen data
				}
			}
			
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Blue spawns at BVWP_0001 facing -90 and red at RVWP_0001 facing 90. Hit points come from the
	/// profile for a level: the local profile level for the local team, and the enemy's reported
	/// level (1 when missing or not positive) for the other team.
	/// </summary>
	public void SpawnSniper(int team)
	{
        if (team == Player.PLAYER_1)
        {
            Spawn("BlueSniper", "Player_PVP_A", AIArchetype.PVP, "BVWP_0001", -90f, true);
            SetAIProof("BlueSniper", true);
            SetHostile("BlueSniper", team != MultiplayerManager.Instance.Team);
        }
        else
        {
            Spawn("RedSniper", "Player_PVP_A", AIArchetype.PVP, "RVWP_0001", 90f, true);
            SetAIProof("RedSniper", true);
            SetHostile("RedSniper", team != MultiplayerManager.Instance.Team);
        }

        MPPlayerAIController player = MultiplayerManager.Instance.GetPlayerInstance(team);
		// The level label uses GetPlayerLevel, which reads the mission status for both teams. Hit
		// points below use the profile level for the local player.
		UIManager.Instance.CharacterUIPool[player.Owner.UIIndex].TroopLevel.text = GetPlayerLevel(team).ToString();
		player.SetTeamAndHideClientModel(team);
		player.Owner.PathController.ClearTargetWaypoint();
		player.OnChangeVantagePoint(team, player.CurrentVantageIndex);
        var missionStatus = MultiplayerManager.Instance.missionStatus;
        bool isLocal = (team == MultiplayerManager.Instance.Team);
        // We set the level for snipers from outside, for the AI, at the right moment, dependent on the mission status
        // and for the Local Player we retrieve will prefer the deck level 
        int level = 1;
        if (isLocal)
        {
            level = MultiplayerProfile.Instance.level; 
        }
        else 
        {
            if (missionStatus.EnemyPlayerInfo.level <= 0)
            {
                // in case we do not have data, which will happen for the bot
                level = 1;
            }
            else
            { // in any other case, the value is set based on what we received from the server
                level = missionStatus.EnemyPlayerInfo.level;
            }
        }

		float sniperHitPoints = MultiplayerProfile.Instance.GetSniperHitpoints(level);
        // setting hp for the bot and the other players 
        SetHitPoints(player.name, sniperHitPoints);
        // The local team's HP is also applied to the Sniper object itself.
        if (isLocal)
        { 
            Sniper.Instance.debugLevel = level;
            SetHitPoints(Sniper.Instance.name, sniperHitPoints); 
        }
		AdjustMeterGraphics(player.Owner.UIIndex, ((team != MultiplayerManager.Instance.Team) ? UIManager.Instance.RedMeterColor:UIManager.Instance.BlueMeterColor));
	}
	
	// Misc Script methods
	protected void Unzoom()
	{
		// Moves the zoom knob by +1, or by -1 when the player reversed the zoom slider.
		UIManager.Instance.ZoomSliderKnob.SetValueDelta((!GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider ? 1f : -1f));
	}
	
	protected bool IsEnemyAlive()
	{
		return MultiplayerManager.Instance.GetPlayerInstance(MultiplayerManager.Instance.EnemyTeam).Owner.LocalHitPoints > 0;
	}
	
	protected bool IsSniperIdle()
	{
		bool zoomed = Sniper.Instance.IsZoomed();
		bool reloading = Sniper.Instance.IsReloading();
		bool operable = !zoomed && !reloading;
		return operable;
	}
	
	/// <summary>
	/// Zeroes local hit points on every living Enemy that is not a player sniper.
	/// </summary>
	protected void ThePlague()
	{
		int killed = 0;

		foreach (KeyValuePair<string, InteractiveObject> entry in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject instance = entry.Value;
			if (instance.GetComponent<Enemy>() != null && instance.CurrentHitPoints > 0f && instance.GetComponent<MPPlayerAIController>() == null)
			{ instance.LocalHitPoints = 0f; ++killed; }
		}
	}
	
	/// <summary>
	/// Returns the first match in SpawnedInstances enumeration order, or an empty string when no
	/// living non-sniper unit of the team exists.
	/// </summary>
	protected string GetFirstAvailableUnit(int team)
	{
		foreach (KeyValuePair<string, InteractiveObject> entry in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject instance = entry.Value;
			if (instance.GetComponent<Enemy>() != null && instance.CurrentHitPoints > 0f && instance.GetComponent<MPPlayerAIController>() == null && (instance.AIController as MPBaseAIController).Team == team)
			{ return instance.Name; }
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Colours the life bar and rescales both bar groups to 0.6667 × 1.25. Icons are tinted with
	/// the colour only when colorizeIcon is true.
	/// </summary>
	private void AdjustMeterGraphics(int uiIndex, Color color, Sprite icon=null, bool colorizeIcon=false)
	{
        UIManager.Instance.CharacterUIPool[uiIndex].LifeBar.color = color;
		UIManager.Instance.CharacterUIPool[uiIndex].LifeBar.transform.parent.parent.GetComponent<RectTransform>().localScale = new Vector3(0.6667f, 1.25f, 1.0f);
		UIManager.Instance.CharacterUIPool[uiIndex].OverfillBar.transform.parent.parent.GetComponent<RectTransform>().localScale = new Vector3(0.6667f, 1.25f, 1.0f);
		UIManager.Instance.CharacterUIPool[uiIndex].MeterDisplayDuration = (color == UIManager.Instance.BlueMeterColor) ? 10f : 10f;

        if (colorizeIcon)
        {
            UIManager.Instance.CharacterUIPool[uiIndex].SetCharacterIcon(icon, color);
        }
        else
        {
		    UIManager.Instance.CharacterUIPool[uiIndex].SetCharacterIcon(icon);
        }
    }

    protected void HideOutpost(string name)
    {
        // The "as" cast yields null for instances that are not MPBase, and those are skipped.
        MPBase outpost = ScriptManager.Instance.SpawnedInstances[name] as MPBase;

        if (outpost != null)
        {
            outpost.HideOutpost();
        }
    }

    /// <summary>
    /// A missing instance counts as not alive.
    /// </summary>
    public bool OutpostAlive(string baseName)
    {
        InteractiveObject outpost = Instance(baseName);
        return outpost != null && outpost.CurrentHitPoints > 0;
    }
    
	/// <summary>
	/// Reads the level from mission status and falls back to 1 when it is 0 or less.
	/// </summary>
	private int GetPlayerLevel(int team)
	{
        bool isLocal = (team == MultiplayerManager.Instance.Team);
        var missionStatus = MultiplayerManager.Instance.missionStatus;
        int level = isLocal ? missionStatus.LocalPlayerInfo.level : missionStatus.EnemyPlayerInfo.level;
        if (level <= 0)
        {
            level = 1;
        }
        return level;
	}
	
	/// <summary>
	/// Score defaults to BaseScore[0], then advanced bases take BaseScore[1] and main bases
	/// BaseScore[2], with the main-base check last. Hit points come from the profile by level,
	/// times a lane multiplier for the local team only, times healthMod.
	/// </summary>
	protected void SpawnBase(int team, bool mainBase, string name, int lane, float healthMod=1f)
	{
		int score = Data.BaseScore[0];
		
		if (IsAdvancedBase(team, lane))
		{ score = Data.BaseScore[1];}
		
		if (mainBase)
		{ score = Data.BaseScore[2];}

		MPBase outpost = Instance(name) as MPBase;
        outpost.ActivateInstance();
		outpost.Score = score;
        MultiplayerManager.Instance.CreateCharacterState(name);
		SetHostile(name, MultiplayerManager.Instance.Team != team);
		(outpost.AIController as MPBaseAIController).Lane = lane;
		
		Color color = team != MultiplayerManager.Instance.Team ? UIManager.Instance.RedMeterColor : UIManager.Instance.BlueMeterColor;
        Sprite icon = mainBase ? TugOWar.Instance.MainBaseIcon : TugOWar.Instance.SubBaseIcon;
		AdjustMeterGraphics(outpost.UIIndex, color, icon, true);
		
		outpost.MarkingController.MarkingDisabled = true;
        outpost.GetComponent<MPBaseAIController>().AssignMinimapIcon();
		
		bool isLocal = (team == MultiplayerManager.Instance.Team);
        int level = GetPlayerLevel(team);
        float originalHitPoints = mainBase ? MultiplayerProfile.Instance.GetMainBaseHitpoints(level) : MultiplayerProfile.Instance.GetSubBaseHitpoints(level);
        if(isLocal)
		{
            // Lane 1 uses the forward multiplier, lane 2 the mid multiplier, and any other lane,
            // the main base's 0 included, the main multiplier.
            switch(lane)
            {
            case 1:
                originalHitPoints *= ValueManager.Instance["Forward Outpost Health Multiplier"];
                break;
            case 2:
                originalHitPoints *= ValueManager.Instance["Mid Outpost Health Multiplier"];
                break;
            default:
                originalHitPoints *= ValueManager.Instance["MainOutpost Health Multiplier"];
                break;
            }
		}
        originalHitPoints *= healthMod;
		
		// Set the damage multiplier
		float damageMult = outpost.HitPoints / originalHitPoints;
		(outpost.TargetController as MPBaseTargetController).DamageMultiplier = damageMult;
        UIManager.Instance.CharacterUIPool[outpost.UIIndex].TroopLevel.text = level.ToString();
	}

    /// <summary>
    /// Mirrored per team: blue's advanced base is in lane 2 and red's in lane 1.
    /// </summary>
    private bool IsAdvancedBase(int team, int lane)
    {
        return ((team == Player.PLAYER_1 && lane == 2) || (team == Player.PLAYER_2 && lane == 1));
    }
	
	/// <summary>
	/// Replaces the named placeholder with an MP_SpawnPoint prop carrying the placeholder's
	/// position, rotation and scale, for the local team only. An enemy placeholder is just
	/// destroyed. The local advanced-lane point becomes the last mark.
	/// </summary>
	private void AddSpawnPoints(int team, string name, int lane)
	{
		// Get the dummy spawn point
		GameObject spawnPoint = GameObject.Find(name);
		Vector3 spawnPos = spawnPoint.transform.position;
		Quaternion localRot = spawnPoint.transform.localRotation;
		Vector3 localScale = spawnPoint.transform.localScale;
		GameObject.Destroy(spawnPoint);
		
		if (team == MultiplayerManager.Instance.Team)
		{
			
			string knownPoint = "MP_SpawnPoint";

			SpawnProp(name, knownPoint, spawnPos, 0f, 0f);
            Instance(name).GetComponentInChildren<MeshRenderer>().gameObject.transform.localRotation = localRot;
            Instance(name).GetComponentInChildren<MeshRenderer>().gameObject.transform.localScale = localScale;
            Instance(name).MarkingController.MarkingDisabled = false;
			Instance(name).GetComponent<SpawnPointAIController>().Lane = lane;
            Instance(name).MarkingController.MarkName = "Spawn Point";
            if (IsAdvancedBase(team, lane))
            {
                Instance(name).MarkingController.SetMarked(false);
                UIManager.Instance.LastMark = Instance(name).MarkingController;
            }
			Instance(name).GetComponent<SpawnPointAIController>().UpdateIcon();
		}
	}
	
	/// <summary>
	/// Moves the Syncshot labels, pause button, timer and TugOWar under MPPermanentHUD, keeping
	/// world positions. Turning off raycastTarget on every character UI image stops those images
	/// from receiving pointer raycasts.
	/// </summary>
	private void LinkPermanentUI()
	{
		Transform permanentUI = GameObject.Find("MPPermanentHUD").transform;
		m_LabelRoot = UIManager.Instance.HUD.transform.FindChild("Syncshot").transform;
		m_LabelRoot.SetParent(permanentUI, true);
		
		Transform tutorialScreen = m_LabelRoot.transform.FindChild("Screen");
		if (tutorialScreen != null)
		{ tutorialScreen.gameObject.SetActive(false);}
		
		UIManager.Instance.HUD.transform.FindChild("PauseButton").transform.SetParent(permanentUI, true);

		UIManager.Instance.HUD.transform.FindChild("Timer").transform.SetParent(permanentUI, true);
		
		TugOWar.Instance.transform.SetParent(permanentUI, true);
        for(int i = 0; i < UIManager.Instance.CharacterUIPool.Count; ++i)
        {
            foreach(UnityEngine.UI.Image graphic in UIManager.Instance.CharacterUIPool[i].GetComponentsInChildren<UnityEngine.UI.Image>(true))
            {
                graphic.raycastTarget = false;
            }
        }
	}
	
	/// <summary>
	/// Sets mana outright, unlike AddMana, which adds to the current value.
	/// </summary>
	protected virtual void SetPlayerMana(int team, int mana)
	{
        GameClient.Analytics.AnalyticsManager.valueStore.OnManaEarned(team != MultiplayerManager.Instance.Team, mana);
		MultiplayerManager.Instance.GetPlayerInstance(team).Mana = mana;
	}
	
	protected void ToggleAIUnkillable(bool toggle)
	{
		// Setting to invincible will make sure the enemy base is never destroyed
		MultiplayerManager.Instance.GetPlayerInstance(MultiplayerManager.Instance.EnemyTeam).ToggleInvincibility(toggle);
	}
	
	protected void PauseTrainingAI(bool toggle)
	{
		TrainingAIPaused = toggle;
	}
	
	protected void PauseTrainingSpawns(bool toggle)
	{
		TrainingSpawningPaused = toggle;
	}

    protected void PauseAutoDeploySpawns(bool toggle)
    {
        SpawningPaused = toggle;
    }
	
	protected void ToggleGlinting(int team, bool toggle)
	{
		MultiplayerManager.Instance.GetPlayerInstance(team).ToggleCanGlint(toggle);
	}
	
	/// <summary>
	/// The warnings are nested, so each one fires once, through RunOnce, as the clock drops below
	/// 120, 60, 30 and 10 seconds. The final-rush message fires once at FinalRushTrigger.
	/// </summary>
	protected void UpdateSeizureClock()
	{
		if (UIManager.Instance.Clock < 120f)
		{
			if (RunOnce("TwoMinutesWarning")){ ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1167:2 Minutes Left]", 1f); }
			
			if (UIManager.Instance.Clock < 60f)
			{
				if (RunOnce("OneMinuteWarning")){ ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1168:1 Minute Left]", 1f); }

				if (UIManager.Instance.Clock < 30f)
				{
					if (RunOnce("ThirtySecondsWarning")){ ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1169:30 Seconds Left]", 1f); }

					if (UIManager.Instance.Clock < 10f)
					{
						if (RunOnce("TenSecondsWarning")){ ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1170:10 Seconds Left]", 1f); }
					}
				}
			}
		}

		if (UIManager.Instance.Clock <= MultiplayerMissionData.Instance.FinalRushTrigger && RunOnce("FinalRush"))
		{ 
			ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1163:DEPLOYMENT POINTS INCREASED]", 1f); 
		}
		
		// With InYourFaceCountdown at 5, every clock value from 5.9999 down to just above 0 shows
		// a truncated number, so 5.4 shows "5".
		if (UIManager.Instance.Clock <= MultiplayerMissionData.Instance.InYourFaceCountdown+0.9999f && UIManager.Instance.Clock > 0f)
		{ ShowTimerMessage(((int)UIManager.Instance.Clock).ToString()); }
		
		if (UIManager.Instance.Clock == 0f)
		{ 
			// Cancel countdown sfx
            UIManager.Instance.CancelCountdownAudio();
			// Overtime starts only once, and only with equal bases. The clock restarts at 60.99
			// seconds.
			if (!Overtime && GetBasesLeft(Player.PLAYER_1) == GetBasesLeft(Player.PLAYER_2))
			{
				Overtime = true;
				SetClock(60.99f, MultiplayerManager.MultiplayerPlay);
				ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[1164:OVERTIME]", 1f);
			}
		}
	}
    #endregion
    #region Feed

    public void ShowMessage(MPFeed.MessageImportance importance, MPFeed.MessageType messageType, string message, Card leftCard, Card rightCard, float duration=-1f)
    {
        // Messages are dropped when either TugOWar or the manager is missing. A duration of -1 is
        // the default, and timer messages pass 0.
        if (TugOWar.Instance != null && MultiplayerManager.Instance != null)
        {
            TugOWar.Instance.AddFeedMessage(importance, messageType, message, leftCard, rightCard, duration);
        }
    }

    public void ShowNeutralMessage(MPFeed.MessageImportance importance, string message, float duration = -1f)
    {
        ShowMessage(importance, MPFeed.MessageType.Neutral, message, null, null, duration);
    }

    public void ShowFriendlyMessage(MPFeed.MessageImportance importance, string message, Card leftCard = null, Card rightCard = null, float duration = -1f)
    {
        ShowMessage(importance, MPFeed.MessageType.Friendly, message, leftCard, rightCard, duration);
    }

    public void ShowHostileMessage(MPFeed.MessageImportance importance, string message, Card leftCard = null, Card rightCard = null, float duration = -1f)
    {
        ShowMessage(importance, MPFeed.MessageType.Hostile, message, leftCard, rightCard, duration);
    }
    
    public void ShowTimerMessage(string message)
	{
        ShowMessage(MPFeed.MessageImportance.Timer, MPFeed.MessageType.Neutral, message, null, null, 0f);
	}
    #endregion

    #region Outpost Control
    // Popups
    
    protected void SpawnDeploymentUI()
	{
        var missionStatus = MultiplayerManager.Instance.missionStatus;
      MultiplayerProfile.Deck deck = missionStatus.LocalPlayerInfo.deck;
        // Only the local player's deck gets buttons. Each non-null slot is assigned to the button
        // with the same index.
        for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; ++i)
		{
            if (deck[i] != null)
			{
                TugOWar.Instance.AssignButton(deck[i], TugOWar.Instance.DeploymentButtons, i);
			}
		}
	}
	
	protected void ChangeSpawnLane(int lane)
	{		
		TugOWar.Instance.ManuallySetLane(lane);
	}
	
	protected void ToggleTimerPaused(bool toggle)
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.ToggleClockPaused(toggle);
		}
	}
	
	/// <summary>
	/// Lowers speed linearly to 0 over transitionSpeed seconds. From speed 1 with transitionSpeed
	/// 0.5, the step is 2 per second, so the pause takes about 0.5 s. Nothing happens if the speed
	/// is already 0.
	/// </summary>
	protected virtual IEnumerator PauseMission(float transitionSpeed=1f)
	{
		float originalGameSpeed = ScriptManager.Instance.GameSpeed;
		float step = originalGameSpeed/transitionSpeed;
		while (ScriptManager.Instance.GameSpeed > 0f)
		{
			ScriptManager.Instance.GameSpeed = Mathf.Clamp(ScriptManager.Instance.GameSpeed - step*Time.deltaTime, 0f, 1f);
			yield return 0;
		}
	}

	/// <summary>
	/// Raises speed linearly to 1 over transitionSpeed seconds. From 0.4 with transitionSpeed 1,
	/// the step is 0.6 per second, so it takes 1 s.
	/// </summary>
	protected virtual IEnumerator UnpauseMission(float transitionSpeed=1f)
	{
		float originalGameSpeed = ScriptManager.Instance.GameSpeed;
		float step = (1f - originalGameSpeed)/transitionSpeed;
		while (ScriptManager.Instance.GameSpeed < 1f)
		{
			ScriptManager.Instance.GameSpeed = Mathf.Clamp(ScriptManager.Instance.GameSpeed + step*Time.deltaTime, 0f, 1f);
			yield return 0;
		}
	}

    #endregion

    /// <summary>
    /// Subclasses return true to switch on training mode and the onboarding subscript in
    /// MissionScript.
    /// </summary>
    public virtual bool IsOnboardingMission()
    {
        return false;
    }
    
    /// <summary>
    /// Success and failure both release the wait in MissionScript, so the match continues either
    /// way.
    /// </summary>
    private void ShadowNetBeginSuccessCb(bool success)
    {
        shadownetBeginSessionSync = true;
    }

    private void ShadowNetBeginFailCb(SniperRemote.Client.FailResponse faileResp)
    {
        shadownetBeginSessionSync = true;
    }

    #region Script
    
	public override IEnumerator MissionScript()
	{
        CancelledMatchmaking = false;

        // Training mode has to be on before EstablishConnection so that it takes the bot path.
        bool isOnboarding = IsOnboardingMission();
        if (isOnboarding)
        { EnableTrainingMode(); }
        GameClient.Analytics.AnalyticsManager.valueStore.FinishedWaitingForPlayer(MultiplayerManager.TrainingMode);
        GameClient.Analytics.AnalyticsManager.valueStore.OnPvPMatchStart();
        MissionManager.Instance.SaveMissionStatus();
        // Component Assignment and Variable Initialization
        PrepareVariables();
        // PrepareVariables, called just above, must run before anything that reads Data,
        // SpawnQueue, RespawnText or the label root.
        DisableHUD();

        // Estabish Connection
        yield return EstablishConnection();
        if (CancelledMatchmaking)
        {
            LoadingScreen.LoadFrontEnd();
            yield break;
        }
        // Runs after EstablishConnection has copied the decks, and spawns the snipers and bases.
        yield return PopulateMission();

        // if we are disconnected after populating the mission, we can not go further, Stop mission and quit
        if (MultiplayerManager.MultiplayerPlay && MultiplayerManager.Instance.PlayersCount() < 2)
        {
            // local player is still connected
            LoadingScreen.SetLoadingMessage("Other player disconnected", -1f);
            // The opponent-disconnected message is held for 1.5 s before returning to the front
            // end.
            LoadingScreen.LockLoadingMessage();
            yield return new WaitForSeconds(1.5f);
            LoadingScreen.UnlockLoadingMessage();
            LoadingScreen.LoadFrontEnd();
            yield break;
        }

        if (HasMPIntroData())
        {
            AssignIntroCamera();
        }
        else
        {
	        SplitCameras();
        }
        
		TugOWar.Instance.SetHUDAlpha(0f);

        SniperRemote.Dtos.WageredTrophiesDto wageredDto = new SniperRemote.Dtos.WageredTrophiesDto();

        // Training waits until all resources are loaded and the loading screen is fully closed,
        // and wagers 0 trophies. Online play wagers trophies based on both players' counts and the
        // local tier.
        if (MultiplayerManager.TrainingMode)
        {
            while (ScriptManager.Instance.AllResourcesLoaded == false)
            {
                yield return 0;
            }

            LoadingScreen.LoadingDone();
            
            while (LoadingScreen.State != LoadingScreen.Status.Disabled)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(0.1f);

            wageredDto.wageredTrophies = 0;
        }
        else
        {
            LoadingScreen.LoadingDone();
            var missionStatus = MultiplayerManager.Instance.missionStatus;
            wageredDto.wageredTrophies = TierDatabase.Main.GetMedalsWagered(missionStatus.LocalPlayerInfo.trophies, missionStatus.EnemyPlayerInfo.trophies, missionStatus.LocalPlayerInfo.tier);
        }

        // Cleared before the call, so that a true value left from an earlier session cannot skip
        // the wait.
        this.shadownetBeginSessionSync = false;
        SniperRemote.Client.RemoteApi.BeginPVPSession(wageredDto, this.ShadowNetBeginSuccessCb, this.ShadowNetBeginFailCb);
        while (this.shadownetBeginSessionSync == false)
        {
            yield return 0;
        }
        MultiplayerManager.Instance.missionStatus.CalculatePVPRewards();

        TugOWar.Instance.Init();
        TugOWar.Instance.HighlightVantage(0);
        EnableEnemyPerks();

		BlockingAsyncTaskPopup.Instance.EnableSpinner = false;
		
        while ( PlayIntros() )
        {
            yield return 0;
        }

		TugOWar.Instance.SetHUDAlpha(0f);
        if (HasMPIntroData())
        {
            CleanupIntroCamera();
            SplitCameras();
        }

        // After 1 s the HUD fades in and the countdown subscript starts; "Start" appears about 1 s
        // later. StartRound follows 1 s after the fade-in, with GameDuration in minutes, so 3
        // becomes 180 seconds.
        yield return new WaitForSeconds(1f);
		
        EnableHUD();
        TugOWar.Instance.FadeHUDAlpha(1f, 0.25f);
        GameScript.LaunchSubscript(BeginCountdown());
		
        yield return new WaitForSeconds(1f);

        StartRound(Data.GameDuration*60.0f);
        // Launched after StartRound, so GameStarted is already true when the watchers first check
        // it.
        GameScript.LaunchSubscript(ValidateAllPlayers());
        GameScript.LaunchSubscript(ValidateOutpostsStatus());

        FlowManager.TriggerEvent(FlowEvent.OnPVPGameStarted);
        // Without online play the bot controls the opponent's sniper, and onboarding missions also
        // run their scripted behaviour.
        if (!MultiplayerManager.MultiplayerPlay)
        {
            ConnectBotAI();
            if (IsOnboardingMission())
            {
                GameScript.LaunchSubscript(PVPOnboardingBehavior());
            }
        }


        // Outside onboarding and before the game ends, game speed is 0 while disconnected and 1
        // otherwise. Controls lock once the clock reaches 0.
        while (MultiplayerManager.Instance != null)
        {
            if (!isOnboarding && !GameEnded)
            {
                ScriptManager.Instance.GameSpeed = !MultiplayerManager.Instance.IsConnected() ? 0f : 1f;
            }
			SuddenWin = Overtime && GetBasesLeft(Player.PLAYER_1) != GetBasesLeft(Player.PLAYER_2);
            UpdateUI();
            if (!SpawningPaused)
            {
			    UpdateSpawning();
            }
            if (UIManager.Instance.Clock <= 0f)
            {
                Sniper.Instance.LockControls = true;
            }
            yield return 0;
        }
	}

    /// <summary>
    /// Registers the singletons, resets counters and flags, and builds the UI links.
    /// LinkPermanentUI must come before InitializeScoreDisplay, which uses the label root and sets
    /// RespawnText. SpawnQueue exists only from here on.
    /// </summary>
    protected virtual void PrepareVariables()
    {
        _Instance = this;
        SingletonList.Add(_Instance);

        MultiplayerMissionData.Instance = MissionManager.Instance.CurrentMission as MultiplayerMissionData;
        SingletonList.Add(MultiplayerMissionData.Instance);
        Data = MultiplayerMissionData.Instance;
        OnboardingEvents = new OnboardingEventManager();

        TrainingAIPaused = false;
        ReservedNames = new List<string>();
        Team1Score = 0;
        Team2Score = 0;
        MessageDisplayTimer = 0f;
        SpawnDelay = 0f;
        AttemptingToReconnectTimer = 0f;
        SinglePlayerSpawnDelay = 0f;
        GameStarted = false;
        EnemyDisconnected = false;
        SetCoverControllerActive(false);
		LinkPermanentUI();
        InitializeScoreDisplay();
        UIManager.Instance.EnableVantageButtons();
		EnableWaypointLock(false);
        RespawnText.gameObject.SetActive(true);
        AllowMarking(true);
        AllowFinalBullet(false);
        SpawnQueue = new List<SpawnInfo>();
		TugOWar.Instance.RegisterAdditionalUITargets();

        HasConnection = true;
        // float.MaxValue marks that the connection has not been lost yet.
        DisconnectTime = float.MaxValue;

        BlueIndex = 0;
        RedIndex = 0;
        Overtime = false;
        SuddenWin = false;
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    protected virtual void ToggleMapInteractable(bool interactable)
    {
        TugOWar.Instance.ToggleMapInteractable(interactable);
        TugOWar.Instance.ShowLaneChangeButtons(interactable);
    }

    protected virtual void DisableHUD()
    {
        HideUIElements("Ammo");
        HideUIElements("Reload Button");
        HideUIElements("Fire Button");
        HideUIElements("Zoom Slider");
        HideUIElements("Visibility");
        HideUIElements("Player Info");
        HideUIElements("Timer");
        HideUIElements("Field");
		// Also hides the lane-change buttons through ToggleMapInteractable. EnableHUD reverses
		// each step.
		ToggleMapInteractable(false);
		HideUIElements("Vantage Points");
		HideUIElements("Lane Change");
        HideUIElements("Reinforcement");
        HideUIElements("Emote Menu Button");
        HideUIElements("Emote Display");
    }

    protected virtual void EnableHUD()
    {
        ShowUIElements("Ammo");
        ShowUIElements("Reload Button");
        ShowUIElements("Fire Button");
        ShowUIElements("Zoom Slider");
        ShowUIElements("Visibility");
        ShowUIElements("Player Info");
        ShowUIElements("Timer");
        ShowUIElements("Field");
		ToggleMapInteractable(true);
		ShowUIElements("Vantage Points");
		ShowUIElements("Lane Change");
        ShowUIElements("Reinforcement");
        ShowUIElements("Emote Menu Button");
        ShowUIElements("Emote Display");
    }

    protected virtual void StartRound(float roundDuration)
    {
		// GameEnded becomes false here because it is set to the negation of GameStarted.
		GameStarted = true; GameEnded = !GameStarted;
        SpawnDeploymentUI();
        // The extra 0.99 keeps the truncated whole-second value at the full duration at the start:
        // 180 plus 0.99 is 180.99, which truncates to 180.
        SetClock(roundDuration + 0.99f, MultiplayerManager.MultiplayerPlay);
        SetCoverControllerActive(true);
    }

    protected virtual void ConnectBotAI()
    {
		// The bot is attached to the sniper of the team that is not the local one.
		if ( MultiplayerManager.Instance.Team == Player.PLAYER_2 )
		{
        	(Instance("BlueSniper").GetComponent<MPTrainingController>() as MPTrainingController).TrainingAI = MultiplayerManager.Instance.Bot;	
			(Instance("BlueSniper").GetComponent<MPTrainingController>() as MPTrainingController).Assign();
		}
		else
		{
			(Instance("RedSniper").GetComponent<MPTrainingController>() as MPTrainingController).TrainingAI = MultiplayerManager.Instance.Bot;
			(Instance("RedSniper").GetComponent<MPTrainingController>() as MPTrainingController).Assign();
		}
    }

    protected virtual void SetCoverControllerActive(bool enabled)
    {
        // Disabling the controller also clears FirstPersonModel, and enabling it leaves the
        // current value, so a model cleared earlier stays empty.
        CoverController cc = (Sniper.Instance.GetComponent<CoverController>() as CoverController);
        cc.enabled = enabled;
        cc.FirstPersonModel = !enabled ? string.Empty : cc.FirstPersonModel;
    }

    /// <summary>
    /// Team 1 gets its camera parented under a new IntroAnimNode turned 180° about Y.
    /// CleanupIntroCamera later removes that node only when the name matches.
    /// </summary>
    protected void AssignIntroCamera()
    {
        if (HasMPIntroData())
        {
            if (MultiplayerManager.Instance.Team == 0)
            {
                SetupCameraTransform("Camera_P1_Intro");
            }
            else
            {
                GameObject orientation = new GameObject("IntroAnimNode");
                CameraManager.Instance.transform.SetParent(orientation.transform);
                orientation.transform.Rotate(0f, 180f, 0f);
                SetupCameraTransform("Camera_P2_Intro");
            }
        }
    }

    protected void CleanupIntroCamera()
    {
        if (HasMPIntroData() && MultiplayerManager.Instance.Team == 1)
        {
            Transform introAnimNode = CameraManager.Instance.transform.parent;
            if (introAnimNode != null && introAnimNode.name == "IntroAnimNode")
            {
                CameraManager.Instance.transform.SetParent(null);
                GameObject.Destroy(introAnimNode.gameObject);
            }
        }
    }

    protected bool HasMPIntroData()
    {
        return !string.IsNullOrEmpty(MultiplayerMissionData.Instance.introDataPath);
    }

    protected void SplitCameras()
    {
        if (MultiplayerManager.Instance.Team == 0)
        {
            SetCamera("Camera_P1_Middle"); 
        }
        else
        {
            SetCamera("Camera_P2_Middle"); 
        }

        // This hides the message feed and then shows it again after triggering notification blocking...which is exactly what we want
        TugOWar.Instance.ToggleFeed(false);
        TugOWar.Instance.PressLaneChangeButton();
        TugOWar.Instance.ToggleFeed(true);
    }

    /// <summary>
    /// Waits for the sniper resource, spawns both snipers before AddMana (which looks them up),
    /// then spawns the bases with the main base in lane 0, left in lane 1 and right in lane 2.
    /// </summary>
    protected virtual IEnumerator PopulateMission()
	{
		while(!IsResourceReady("Player_PVP_A"))
		{
			yield return 0;
		}
		
		// Spawn in based on team - blue is on bottom, red is on top
		// Both players share the same instance and behavior name so scripting is easier
		SpawnSniper(Player.PLAYER_1);
		SpawnSniper(Player.PLAYER_2);

		AddMana(Player.PLAYER_1, MultiplayerMissionData.Instance.InitialDP);
		AddMana(Player.PLAYER_2, MultiplayerMissionData.Instance.InitialDP);
		TugOWar.Instance.DisplayPlayerHealth();
		
		// Spawn Outposts
		SpawnBase(Player.PLAYER_1, true, BlueMainBase, 0, 1f);
        SpawnBase(Player.PLAYER_1, false, BlueLeftBase, 1, 1f);
		SpawnBase(Player.PLAYER_1, false, BlueRightBase, 2, 1f);
		SpawnBase(Player.PLAYER_2, true, RedMainBase, 0, 1f);
		SpawnBase(Player.PLAYER_2, false, RedLeftBase, 1, 1f);
		SpawnBase(Player.PLAYER_2, false, RedRightBase, 2, 1f);
    }

    /// <summary>
    /// A gun perk is equipped when the enemy's upgrades reach upgradesNeeded. Each gear item is
    /// equipped at its level. DisableEnemyPerks uses the same conditions to undo these.
    /// </summary>
    protected virtual void EnableEnemyPerks()
    {
        var missionStatus = MultiplayerManager.Instance.missionStatus;
        MultiplayerMissionStatus.PlayerInfo enemyPlayerInfo = missionStatus.EnemyPlayerInfo;
		Gun gun = WeaponManager.Instance.GetGun(missionStatus.EnemyPlayerInfo.gun);
		if (gun != null)
		{
			foreach(Gun.PerkInfo info in gun.Perks)
			{
                if (info != null && info.perk != null)
                {
				    if (enemyPlayerInfo.gunUpgrades >= info.upgradesNeeded)
				    { info.perk.OnEquip(true, 1); }
                }
			}
		}

		for(int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; ++i)
		{
			if (enemyPlayerInfo.gear[i] != null)
			{ (enemyPlayerInfo.gear[i].baseCard as GearCard).OnEquip(true, enemyPlayerInfo.gear[i].level); }
		}
    }

    protected virtual void DisableEnemyPerks()
    {
        MultiplayerMissionStatus.PlayerInfo enemyPlayerInfo = MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo;
		Gun gun = WeaponManager.Instance.GetGun(MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.gun);
		if (gun != null)
		{
			foreach(Gun.PerkInfo info in gun.Perks)
			{
                if (info != null && info.perk != null)
                {
                    if (enemyPlayerInfo.gunUpgrades >= info.upgradesNeeded)
                    { info.perk.OnUnequip(true); }
                }
			}
		}

		for(int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; ++i)
		{
			if (enemyPlayerInfo.gear[i] != null)
			{ (enemyPlayerInfo.gear[i].baseCard as GearCard).OnUnequip(true); }
		}
    }

    protected virtual IEnumerator BeginCountdown()
    {
		RespawnText.gameObject.SetActive(true);	
		
		yield return new WaitForSeconds(1f);
		ShowNeutralMessage(MPFeed.MessageImportance.Major, "$[786:Start]", 1f);
    }

    protected virtual IEnumerator PVPOnboardingBehavior()
    {
        yield return null;
    }

    /// <summary>
    /// The clock is advanced here only while the HUD object is inactive, the clock is positive and
    /// the timer is not paused.
    /// </summary>
    protected virtual void UpdateUI()
	{
		if (!UIManager.Instance.HUD.activeInHierarchy && UIManager.Instance.Clock > 0f && !m_TimerPaused)
		{ UIManager.Instance.UpdateClock(); }

		// Play the Seizure Clock
		UpdateSeizureClock();
		
		TugOWar.Instance.UpdateLaneChangeButtons(0);
    }
	
	protected virtual void UpdateSpawning()
	{
        ParseSpawnQueue();
	}

    protected virtual void EnableTrainingMode()
    {
        MultiplayerManager.TrainingMode = true;
    }

    /// <summary>
    /// Training starts a bot connection and waits for the bot. Both modes then wait until two decks
    /// exist. Online play syncs time every frame once resources are loaded, until all players are
    /// synced, and then resets the start time.
    /// </summary>
    protected virtual IEnumerator EstablishConnection()
    {
		if (MultiplayerManager.TrainingMode)
		{
			MultiplayerManager.Instance.RandomizeName = false;
			MultiplayerManager.Instance.EstablishConnection(false, null, null);
	        while (MultiplayerManager.Instance.Bot == null)
	        {
	            yield return 0;
	        }
		}
        while (MultiplayerManager.Instance.decks == null || MultiplayerManager.Instance.decks.Length < 2)
        {
            yield return 0;
        }
        decks = MultiplayerManager.Instance.decks;
        TugOWar.Instance.DisplayPlayerNames(true);
        // Sync Phase
        if (MultiplayerManager.Instance != null && MultiplayerManager.MultiplayerPlay)
		{
            float disconnectTimer = 3f;
            while (MultiplayerManager.Instance == null || !MultiplayerManager.Instance.AllPlayersSynched())
            {
                if (!MultiplayerManager.Instance.IsOtherPlayerConnected())
                {
                    // The 3-second allowance is never refilled when the opponent reappears, so it
                    // counts total disconnected time during sync.
                    disconnectTimer -= Time.deltaTime; 
                    if (disconnectTimer <= 0f)
                    {
                        CancelledMatchmaking = true;
                        LoadingScreen.SetLoadingMessage("OPPONENT DISCONNECTED", -1f);
                        yield return new WaitForSeconds(3f);
                        yield break;
                    }
                }

                if (ScriptManager.Instance.AllResourcesLoaded == true )
                {
					float syncTime = MultiplayerManager.Instance.GameTime();
					MultiplayerManager.Instance.SyncTime(MultiplayerManager.Instance.Team, syncTime);
                }
				

                yield return 0;
            }
			MultiplayerManager.Instance.ResetStartTime();
		}
    }
    #region Navpoint helpers
    public string GetOffenseWaypoint(int team, int lane)
    {
        return GetNavwebHelper(UnitCard.PathSelections.LowPath).GetDestinationPoint(team, lane);
    }
    
    /// <summary>
    /// Re-seeds the generator so both clients pick the same funnel point. Lane 2 uses the right
    /// funnel list and other lanes the left one. Team 1 walks the list in reverse; with length 4,
    /// index 0 becomes 3. An index equal to the length gives the offense waypoint, and a larger one
    /// gives null.
    /// </summary>
    public string GetNextFunnelWaypoint(string runner, int funnelIndex, ref int funnelSide, int lane, int team, int wpRange, int seed)
    {
        UnityEngine.Random.InitState(seed);
        MultiplayerMissionData.FunnelPointsPair[] funnelSide1 = MultiplayerMissionData.Instance.LeftFunnelPoints;
        if (lane == 2)
        { funnelSide1 = MultiplayerMissionData.Instance.RightFunnelPoints; }

        string wp = null;
        if (funnelIndex < funnelSide1.Length)
        {
            if (team == 1) { funnelIndex = funnelSide1.Length - 1 - funnelIndex; }
            wp = funnelSide1[funnelIndex].GetFunnelPoint(runner, team, lane, ref funnelSide, wpRange, UnityEngine.Random.Range(int.MinValue, int.MaxValue));
        }
        else if (funnelIndex == funnelSide1.Length)
        {
            wp = GetOffenseWaypoint(team, lane);
        }
        return wp;
    }
    #endregion
    #endregion
}
