/*
 * Collects in-memory analytics for a session, missions, PvP matches, the store and menu
 * navigation. Event methods and the start/finish pairs stamp times from TimeManager.Now and bump
 * counters. Getters hand out the live lists and dictionaries, and a few build summary strings.
 * OnMissionStart and OnPvPMatchStart both run ResetMissionStats, which rebuilds the per-match
 * collections and is also where playerUnits and enemyUnits are created, so SetUnits and the kill
 * summaries need one of those calls first. Session, loading, screen and store fields survive that
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using UnityEngine;
using UnityEngine.UI;


using GameClient;

using GameClient.Analytics;

namespace GameClient.Analytics {
public class ValueStore {
    #region 
    // Player Post Match Results
    // For Station X
    public int numMissionsFailed { get; private set; }
    public bool storeScreenScrolled { get; private set; }

    // For PvP
    public int shotsTaken { get; private set; }
    public int hits { get; private set; }
    public int headshots { get; private set; }
    public int reloads { get; private set; }
    public int scopes { get; private set; }

    // Enemy Post Match Results
    // For PvP
    public int enemyShotsTaken { get; private set; }
    public int enemyHits { get; private set; }
    public int enemyHeadshots { get; private set; }

    // Other
    public float playerManaSpent { get; private set; }
    public float playerManaEarned { get; private set; }
    public float enemyManaSpent { get; private set; }
    public float enemyManaEarned { get; private set; }
    public int packsDisplayed { get; private set; }
    /// <summary>
    /// Overwritten, not summed, by FinishedWaitingForPlayer, and ResetMissionStats does not clear
    /// it.
    /// </summary>
    public double totalTimeWaitingForPlayer { get; private set; }
    /// <summary>
    /// Summed across StartBeingDead/FinishBeingDead pairs and cleared by ResetMissionStats.
    /// </summary>
    public double totalTimeDead { get; private set; }
    public int minesLaidPlayer { get; private set; }
    public int minesLaidEnemy { get; private set; }
    public int minesDetonatedPlayer { get; private set; }
    public int minesDetonatedEnemy { get; private set; }
    public float damageAbsorbedPlayer { get; private set; }
    public float damageAbsorbedEnemy { get; private set; }
    public float deploymentPtsGeneratedPlayer { get; private set; }
    public float deploymentPtsGeneratedEnemy { get; private set; }
    public int dronesLaunchedPlayer { get; private set; }
    public int dronesLaunchedEnemy { get; private set; }
    /// <summary>
    /// Null until ResetMissionStats first runs, since the constructor leaves it unset. SetUnits
    /// appends to it and GetEnemyAiKills reads it; enemyUnits works the same way for
    /// GetPlayerAiKills.
    /// </summary>
    public List<string> playerUnits { get; private set; }
    public List<string> enemyUnits { get; private set; }

    // Menu Analytics
    public int screenVisitID { get; private set; }
    public string previousScreen { get; private set; }
    public string currentScreen { get; private set; }
    public string nextScreen { get; private set; }
    public double timeOnPage { get; private set; }

    // Other
    public double totalLoadingTime { get; private set; }
    #endregion

    #region Private Fields
    private DateTime m_StartLoad;
    private DateTime m_EndLoad;

    // Player End Mission Results
    private DateTime m_StartMission;
    private DateTime m_EndMission;

    // Store Analytics
    private DateTime m_EnterStore;
    private DateTime m_LeaveStore;

    // End Match Results
    private DateTime m_pvpMatchStart;
    private DateTime m_pvpMatchEnd;

    // Session Results
    private DateTime m_StartSession;
    private DateTime m_EndSession;

    // Other
    private DateTime m_WaitTimeStart;
    private DateTime m_DeadTimeStart;

    private List<string> m_TargetsKilled = new List<string>();
    /// <summary>
    /// Offsets from the PvP match start, recorded only for the local player's kills, whereas
    /// m_TargetsKilled takes every kill from both sides.
    /// </summary>
    private List<TimeSpan> m_killTimes = new List<TimeSpan>();

    // Menu Analytics
    private DateTime m_StartTimeOnPage;

    #region indexIns
    private List<string> m_VantagePointChanges = new List<string>();
    private List<string> m_EnemyVantagePointChanges = new List<string>();
    /// <summary>
    /// Seconds spent at each vantage point before the change stored at the same index in
    /// m_VantagePointChanges.
    /// </summary>
    private List<double> m_VantagePointTimes = new List<double>();
    private List<double> m_EnemyVantagePointTimes = new List<double>();
    private DateTime m_VantagePointStartTime = new DateTime();
    private DateTime m_EnemyVantagePointStartTime = new DateTime();
    #endregion

    #region indexIns2
    private List<string> m_LaneChanges = new List<string>();
    private List<string> m_EnemyLaneChanges = new List<string>();
    /// <summary>
    /// Offsets from m_pvpMatchStart, parallel by index to m_LaneChanges.
    /// </summary>
    private List<TimeSpan> m_LaneChangesTimes = new List<TimeSpan>();
    private List<TimeSpan> m_EnemyLaneChangesTimes = new List<TimeSpan>();
    #endregion

    // for Accuracy vs. Time
    private List<TimeSpan> m_ShotTimes = new List<TimeSpan>();
    /// <summary>
    /// Hit and headshot times only get an entry for shots with at least one hit or headshot, so
    /// their indices do not line up with m_ShotTimes.
    /// </summary>
    private List<TimeSpan> m_HitTimes = new List<TimeSpan>();
    private List<TimeSpan> m_HeadshotTimes = new List<TimeSpan>();

    /// <summary>
    /// Seeded with the three types at zero so they appear in reports even when unused. Any other
    /// type gets added on first use.
    /// </summary>
    private Dictionary<ConsumableManager.EConsumableType, int> m_ConsumablesUsed = new Dictionary<ConsumableManager.EConsumableType, int>() { { ConsumableManager.EConsumableType.Optics, 0 }, { ConsumableManager.EConsumableType.SlowTime, 0 }, { ConsumableManager.EConsumableType.TacRounds, 0 } };

    // Bases Destroyed Order
    private List<string> m_PlayerBaseDestroyedOrder = new List<string>() { "null", "null", "null" };
    /// <summary>
    /// Both lists have three slots indexed by base number. The literal string "null" marks a base
    /// not yet destroyed.
    /// </summary>
    private List<string> m_EnemyBaseDestroyedOrder = new List<string>() { "null", "null", "null" };

    // Time in Scope vs. Time
    private List<string> m_scopeInTimes = new List<string>();
    /// <summary>
    /// Scope times are kept as strings of seconds since the PvP match start.
    /// </summary>
    private List<string> m_scopeOutTimes = new List<string>();

    // For UI
    private List<string> m_ButtonsPressed = new List<string>();

    // Misc
    public string previousMatchID = string.Empty;

    // new player and enemy ai kills and units deployed data-structures
    private Dictionary<string, int> m_PlayerAIUnitsKilled = new Dictionary<string, int>();
    /// <summary>
    /// Counts are keyed by the full name passed in. The summary getters expect every key to contain
    /// a colon.
    /// </summary>
    private Dictionary<string, int> m_EnemyAIUnitsKilled = new Dictionary<string, int>();
    private Dictionary<string, int> m_PlayerUnitsDeployed = new Dictionary<string, int>();
    private Dictionary<string, int> m_EnemyUnitsDeployed = new Dictionary<string, int>();
    #endregion

    #region Constructors
    public ValueStore() {
        
    }
    #endregion

    #region Instance
    
    /// <summary>
    /// Also restarts the page timer read by OnNewScreen, and bumps the saved session count only
    /// when save data exists.
    /// </summary>
    public void OnSessionStart() {
        m_StartSession = TimeManager.Now;
        m_StartTimeOnPage = TimeManager.Now;
        // This counts attempts rather than failures: a fail or a restart adds 1 and a success puts
        // it back to 1. For example, 1, then a fail gives 2, a restart gives 3, and a success
        // gives 1.
        numMissionsFailed = 1;
        if (SaveData.Instance != null) {
            SaveData.Instance.TotalNumberSessions += 1;
        }
    }
    
    // When a player quits our game
    public void OnSessionEnd() {
        m_EndSession = TimeManager.Now;
    }

    /// <summary>
    /// The mission start time is stamped inside ResetMissionStats. GetMissionTime only makes sense
    /// after OnMissionEnd has followed.
    /// </summary>
    public void OnMissionStart() {
        ResetMissionStats();
    }
    public void OnMissionRestarted() {
        numMissionsFailed += 1;
    }
    /// <summary>
    /// Any outcome other than "Fail" or "Successful" leaves the attempt count unchanged but still
    /// stamps the end time.
    /// </summary>
    public void OnMissionEnd(string outcome) {
        if (outcome == "Fail") {
            numMissionsFailed += 1;
        } else if (outcome == "Successful") {
            numMissionsFailed = 1;
        }
        m_EndMission = TimeManager.Now;
    }
    /// <summary>
    /// Sets the reference point for every shot, kill, lane-change and scope offset recorded
    /// afterwards.
    /// </summary>
    public void OnPvPMatchStart() {
        m_pvpMatchStart = TimeManager.Now;
        ResetMissionStats();
    }
    public void OnPvPMatchEnd() {
        m_pvpMatchEnd = TimeManager.Now;
    }

    /// <summary>
    /// If a new match has started but not ended, the end stamp still belongs to the previous match,
    /// so the result is negative or stale.
    /// </summary>
    public double TotalPvPMatchTime() {
        return m_pvpMatchEnd.Subtract(m_pvpMatchStart).TotalSeconds;
    }

    #region Mission Load Times
    public void OnStartLoading() {
        m_StartLoad = TimeManager.Now;
    }
    public void OnEndLoading() {
        m_EndLoad = TimeManager.Now;
        // Summed over every load pair and not cleared by ResetMissionStats, so it covers the whole
        // life of this store.
        totalLoadingTime += m_EndLoad.Subtract(m_StartLoad).TotalSeconds;
    }
    #endregion
    public void OnMineLaid(bool isLocalPlayer) {
        if (isLocalPlayer) {
            minesLaidPlayer += 1;
        } else {
            minesLaidEnemy += 1;
        }
    }
    public void OnMineDetonated(bool isLocalPlayer) {
        if (isLocalPlayer) {
            minesDetonatedPlayer += 1;
        } else {
            minesDetonatedEnemy += 1;
        }
    }

    public void OnDamageAbsorbed(float amount, bool isLocalPlayer) {
        if (isLocalPlayer) {
            damageAbsorbedPlayer += amount;
        } else {
            damageAbsorbedEnemy += amount;
        }
    }

    public void OnDroneLaunched(bool isLocalPlayer) {
        if (isLocalPlayer) {
            dronesLaunchedPlayer += 1;
        } else {
            dronesLaunchedEnemy += 1;
        }
    }

    public void OnDeploymentPointsGenerated(float amount, bool isLocalPlayer) {
        if (isLocalPlayer) {
            deploymentPtsGeneratedPlayer += amount;
        } else {
            deploymentPtsGeneratedEnemy += amount;
        }
    }
    public void OnShotTaken(int numHits, int numHeadshots) {
        shotsTaken += 1;
        hits += numHits;
        headshots += numHeadshots;
        m_ShotTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        // One entry per shot that hit, however many hits it scored, so m_HitTimes.Count can be
        // smaller than hits.
        if (numHits != 0) {
            m_HitTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        }
        if (numHeadshots != 0) {
            m_HeadshotTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        }
    }
    /// <summary>
    /// Only counts are kept for the opponent's shots, with no timing lists.
    /// </summary>
    public void OnEnemyShotTaken(int numHits, int numHeadshots) {
        enemyShotsTaken += 1;
        enemyHits += numHits;
        enemyHeadshots += numHeadshots;
    }
    public void OnReload() {
        reloads += 1;
    }

    
    public void OnTargetKilled(string target, bool localPlayer) {
        m_TargetsKilled.Add(target);
        int val = 0;
        if (localPlayer) {
            // TryGetValue leaves val at 0 for a new key, so the first kill of a target stores 1.
            m_PlayerAIUnitsKilled.TryGetValue(target, out val);
            m_PlayerAIUnitsKilled[target] = val + 1;
            m_killTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        } else {
            m_EnemyAIUnitsKilled.TryGetValue(target, out val);
            m_EnemyAIUnitsKilled[target] = val + 1;
        }
    }
    public void OnUnitDeployed(string unitDeployed, bool localPlayer) {
        int val = 0;
        if (localPlayer) {
            m_PlayerUnitsDeployed.TryGetValue(unitDeployed, out val);
            m_PlayerUnitsDeployed[unitDeployed] = val + 1;
        } else {
            m_EnemyUnitsDeployed.TryGetValue(unitDeployed, out val);
            m_EnemyUnitsDeployed[unitDeployed] = val + 1;
        }
    }

    /// <summary>
    /// Records how long that side stayed at its previous vantage point, then restarts that side's
    /// timer. For example, after a reset at 0 s, changes at 12 s and 20 s store 12 and 8.
    /// </summary>
    public void OnVantagePointChanged(string change, bool enemy) {
        if (enemy) {
            m_EnemyVantagePointTimes.Add(TimeManager.Now.Subtract(m_EnemyVantagePointStartTime).TotalSeconds);
            m_EnemyVantagePointChanges.Add(change);
            m_EnemyVantagePointStartTime = TimeManager.Now;
        } else {
            m_VantagePointTimes.Add(TimeManager.Now.Subtract(m_VantagePointStartTime).TotalSeconds);
            m_VantagePointChanges.Add(change);
            m_VantagePointStartTime = TimeManager.Now;
        }
    }
    public void OnLaneChange(string change, bool enemy) {
        if (enemy) {
            m_EnemyLaneChanges.Add(change);
            m_EnemyLaneChangesTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        } else {
            m_LaneChanges.Add(change);
            m_LaneChangesTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart));
        }
    }
    /// <summary>
    /// Takes the enemy flag first, which is the reverse of the damage and deployment methods; those
    /// take a local-player flag second.
    /// </summary>
    public void OnManaSpent(bool enemy, float amount) {
        if (enemy) {
            enemyManaSpent += amount;
        } else {
            playerManaSpent += amount;
        }
    }
    public void OnManaEarned(bool enemy, float amount) {
        if (enemy) {
            enemyManaEarned += amount;
        } else {
            playerManaEarned += amount;
        }
    }
    public void OnComsumableUsed(ConsumableManager.EConsumableType consumableType) {
        int val = 0;
        m_ConsumablesUsed.TryGetValue(consumableType, out val);
        m_ConsumablesUsed[consumableType] = val + 1;
    }
    /// <summary>
    /// Clears the store flags for the new visit. GetStoreVisitDuration needs OnLeaveStore to be
    /// called after this.
    /// </summary>
    public void OnEnterStore() {
        m_EnterStore = TimeManager.Now;
        storeScreenScrolled = false;
        storeItemPurchased = false;
    }
    public void OnLeaveStore() {
        m_LeaveStore = TimeManager.Now;
    }
    /// <summary>
    /// baseNumber must be 0, 1 or 2, since any other value throws ArgumentOutOfRangeException from
    /// the list indexer.
    /// </summary>
    public void OnPlayerBaseDestroyed(int baseNumber, string baseName) {
        m_PlayerBaseDestroyedOrder[baseNumber] = baseName;
    }
    public void OnEnemyBaseDestroyed(int baseNumber, string baseName) {
        m_EnemyBaseDestroyedOrder[baseNumber] = baseName;
    }
    /// <summary>
    /// Needs SaveData.Instance to be set, because unlike OnSessionStart it does not check for null.
    /// </summary>
    public void OnPurchaseMade() {
        SaveData.Instance.TotalPurchases += 1;
    }

    /// <summary>
    /// A latch that pairs scope-in with scope-out. Repeated OnScope calls count once, and OnUnscope
    /// without a prior scope-in records nothing. ResetMissionStats does not clear it.
    /// </summary>
    private bool didScopeIn;
    public void OnScope() {
        if (!didScopeIn) {
            didScopeIn = true;
            m_scopeInTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart).TotalSeconds.ToString());
            scopes += 1;
        }
    }

    public void OnUnscope() {
        if (didScopeIn) {
            didScopeIn = false;
            m_scopeOutTimes.Add(TimeManager.Now.Subtract(m_pvpMatchStart).TotalSeconds.ToString());
        }
    }

    public void StartWaitingForPlayer() {
        m_WaitTimeStart = TimeManager.Now;
    }
    /// <summary>
    /// Overwrites rather than adds, and a training game records 0 regardless of the actual wait.
    /// </summary>
    public void FinishedWaitingForPlayer(bool isTraining) {
        if (isTraining) {
            totalTimeWaitingForPlayer = 0;
        } else {
            totalTimeWaitingForPlayer = TimeManager.Now.Subtract(m_WaitTimeStart).TotalSeconds;
        }
    }
    public void StartBeingDead() {
        m_DeadTimeStart = TimeManager.Now;
    }
    public void FinishBeingDead() {
        totalTimeDead += TimeManager.Now.Subtract(m_DeadTimeStart).TotalSeconds;
    }
    public bool storeItemPurchased;
    public bool pvpGameIsAgainstBots;

    /// <summary>
    /// Fills the screen fields for the visit that is ending. currentScreen comes from the
    /// front-end's current menu, nextScreen from the argument, and timeOnPage from the last
    /// ResetScreenStats or session start. Read the values, then call ResetScreenStats to move on to
    /// the next visit.
    /// </summary>
    public void OnNewScreen(string nextScreen) {
        // Stays null until ResetScreenStats copies a screen into it, so the first visit reports
        // none.
        if (previousScreen == null) {
            previousScreen = "none";
        }

        if (FrontEndManager.Instance == null || FrontEndManager.Instance.CurrentMenu == null) {
            currentScreen = string.Empty;
        } else {
            currentScreen = FrontEndManager.Instance.CurrentMenu.ToString();
        }
        
        this.nextScreen = nextScreen ?? string.Empty;

        screenVisitID += 1;
        timeOnPage = TimeManager.Now.Subtract(m_StartTimeOnPage).TotalSeconds;
    }
    public void ResetScreenStats() {
        // Shifts the pair forward so the visit just reported becomes the previous screen. The next
        // OnNewScreen overwrites currentScreen from the menu anyway.
        previousScreen = currentScreen;
        currentScreen = nextScreen;
        m_StartTimeOnPage = TimeManager.Now;
        // Cleared in place, so a list obtained earlier from GetButtonsPressed empties too.
        m_ButtonsPressed.Clear();
    }
    public void OnButtonPressed(string button) {
        if (FrontEndManager.Instance != null) {
            // Each entry is the current menu's text, an underscore and the button name. Presses
            // made while there is no front-end manager are dropped.
            m_ButtonsPressed.Add((FrontEndManager.Instance.CurrentMenu).ToString() + "_" + button);
        }
    }
    private bool m_firstTimeStoreOpened = true;
    /// <summary>
    /// The first call records 3 whatever the argument, and later calls add to it. For example, a
    /// first call with 5 gives 3, and then a call with 4 gives 7. The flag is never reset in this
    /// class.
    /// </summary>
    public void SetPacksDisplayed(int numPacksDisplayed) {
        if (m_firstTimeStoreOpened) {
            m_firstTimeStoreOpened = false;
            packsDisplayed = 3;
        } else {
            packsDisplayed += numPacksDisplayed;
        }
    }
    /// <summary>
    /// Appends without clearing, so a second call before the next reset duplicates entries. Empty
    /// deck slots are skipped, and each stored name is the card's ToString text.
    /// </summary>
    public void SetUnits(bool isLocal, MultiplayerProfile.Deck units) {
        if (isLocal) {
            for (int i = 0; i < units.deck.Length; i++) {
                if (units[i] != null) {
                    playerUnits.Add(units[i].baseCard.ToString());
                }
            }
        } else {
            for (int i = 0; i < units.deck.Length; i++) {
                if (units[i] != null) {
                    enemyUnits.Add(units[i].baseCard.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Measured up to now, not up to m_EndSession.
    /// </summary>
    public TimeSpan GetSessionTime() {
        return TimeManager.Now.Subtract(m_StartSession);
    }
    public TimeSpan GetMissionTime() {
        return m_EndMission.Subtract(m_StartMission);
    }
    /// <summary>
    /// Getters return the live collections, not copies. ResetMissionStats swaps in new instances,
    /// so a reference taken earlier keeps the previous match's data.
    /// </summary>
    public List<string> GetTargetsKilled() {
        return m_TargetsKilled;
    }
    public Dictionary<ConsumableManager.EConsumableType, int> GetConsumablesUsed() {
        return m_ConsumablesUsed;
    }
    public TimeSpan GetStoreVisitDuration() {
        return m_LeaveStore.Subtract(m_EnterStore);
    }
    public DateTime GetPvPMatchEndTime() {
        return m_pvpMatchEnd;
    }
    public List<string> GetPlayerBasesDestroyed() {
        return m_PlayerBaseDestroyedOrder;
    }
    public List<string> GetEnemyBasesDestroyed() {
        return m_EnemyBaseDestroyedOrder;
    }
    public List<string> GetVantageChanges() {
        return m_VantagePointChanges;
    }
    public List<string> GetEnemyVantageChanges() {
        return m_EnemyVantagePointChanges;
    }
    public List<double> GetVantageTimes() {
        return m_VantagePointTimes;
    }
    public List<double> GetEnemyVantagetimes() {
        return m_EnemyVantagePointTimes;
    }
    public List<string> GetLaneChanges() {
        return m_LaneChanges;
    }
    public List<string> GetEnemyLaneChanges() {
        return m_EnemyLaneChanges;
    }
    public List<TimeSpan> GetLaneChangesTimes() {
        return m_LaneChangesTimes;
    }
    public List<TimeSpan> GetEnemyLaneChangesTimes() {
        return m_EnemyLaneChangesTimes;
    }
    /// <summary>
    /// Builds "Name: count" pairs from the player's kills. It then adds a zero entry for each enemy
    /// unit not yet mentioned and a "Player: 0" entry if none exists, then trims the trailing
    /// separator. For example, kills {Scout:1 → 2} with enemy units Scout:1 and Drone:2 give
    /// "Scout: 2, Drone: 0, Player: 0".
    /// </summary>
    public string GetPlayerAiKills() {
        string data= string.Empty;

        foreach(KeyValuePair<string, int> kvp in m_PlayerAIUnitsKilled){
            // Keeps only the text before the first colon. A key without a colon makes IndexOf
            // return -1 and Substring throw.
            data += kvp.Key.Substring(0, kvp.Key.IndexOf(":")) + ": " + kvp.Value + ", ";
        }

        for (int i = 0; i < enemyUnits.Count; i++) {
            // This is a substring test, so a name that appears inside a longer name already listed
            // counts as present.
            if (!data.Contains(enemyUnits[i].Substring(0, enemyUnits[i].IndexOf(":")))) {
                data += enemyUnits[i].Substring(0, enemyUnits[i].IndexOf(":")) + ": 0, ";
            }
        }

        if (!data.Contains("Player: ")) {
            data += "Player: 0, ";
        }

        // Always true once the Player entry exists, so the trailing comma and space are always
        // trimmed here.
        if (data.Length > 2) {
            data = data.Remove(data.Length - 2);
        }

        return data;
    }
    /// <summary>
    /// Mirror of GetPlayerAiKills, with the enemy's kills padded by the player's units at zero.
    /// </summary>
    public string GetEnemyAiKills() {
        string data = string.Empty;

        foreach (KeyValuePair<string, int> kvp in m_EnemyAIUnitsKilled) {
            data += kvp.Key.Substring(0, kvp.Key.IndexOf(":")) + ": " + kvp.Value + ", ";
        }

        for (int i = 0; i < playerUnits.Count; i++) {
            if (!data.Contains(playerUnits[i].Substring(0, playerUnits[i].IndexOf(":")))) {
                data += playerUnits[i].Substring(0, playerUnits[i].IndexOf(":")) + ": 0, ";
            }
        }

        if (!data.Contains("Player: ")) {
            data += "Player: 0, ";
        }

        if (data.Length > 2) {
            data = data.Remove(data.Length - 2);
        }

        return data;
    }
    public string GetPlayerUnitsDeployed() {
        string data = string.Empty;

        foreach (KeyValuePair<string, int> kvp in m_PlayerUnitsDeployed) {
            data += kvp.Key.Substring(0, kvp.Key.IndexOf(":")) + ": " + kvp.Value + ", ";
        }

        // Skipped when nothing was deployed, so an empty dictionary yields an empty string.
        if (data.Length > 2) {
            data = data.Remove(data.Length - 2);
        }

        return data;
    }
    public string GetEnemyUnitsDeployed() {
        string data = string.Empty;

        foreach (KeyValuePair<string, int> kvp in m_EnemyUnitsDeployed) {
            data += kvp.Key.Substring(0, kvp.Key.IndexOf(":")) + ": " + kvp.Value + ", ";
        }

        if (data.Length > 2){
            data = data.Remove(data.Length - 2);
        }

        return data;
    }

    /// <summary>
    /// Earned values are truncated to int, while spent values print as floats. For example, earned
    /// 12.7 and spent 5.5 give "Player: 12, 5.5".
    /// </summary>
    public string GetDeploymentPoints(){
        return "Player: " + (int)playerManaEarned + ", " + playerManaSpent + "; Enemy: " + (int)enemyManaEarned + ", " + enemyManaSpent;
    }

    public List<TimeSpan> GetKillTimes() {
        return m_killTimes;
    }
    public List<TimeSpan> GetShotTimes() {
        return m_ShotTimes;
    }
    public List<TimeSpan> GetHitTimes() {
        return m_HitTimes;
    }
    public List<TimeSpan> GetHeadshotTimes() {
        return m_HeadshotTimes;
    }

    public List<string> GetButtonsPressed() {
        return m_ButtonsPressed;
    }
    public List<string> GetScopeInTimes() {
        return m_scopeInTimes;
    }
    public List<string> GetScopeOutTimes() {
        return m_scopeOutTimes;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Replaces collections with new instances rather than clearing them, and restarts the vantage
    /// timers and the mission start. The base slots go back to three "null" markers.
    /// totalLoadingTime, totalTimeWaitingForPlayer, the screen fields, didScopeIn and the pack flag
    /// are left alone.
    /// </summary>
    private void ResetMissionStats() {
        m_PlayerBaseDestroyedOrder = new List<string>() { "null", "null", "null" };
        m_EnemyBaseDestroyedOrder = new List<string>() { "null", "null", "null" };
        m_TargetsKilled = new List<string>();
        m_PlayerAIUnitsKilled = new Dictionary<string, int>();
        m_EnemyAIUnitsKilled = new Dictionary<string, int>();
        m_PlayerUnitsDeployed = new Dictionary<string, int>();
        m_EnemyUnitsDeployed = new Dictionary<string, int>();

        m_VantagePointTimes = new List<double>();
        m_EnemyVantagePointTimes = new List<double>();
        m_VantagePointChanges = new List<string>();
        m_EnemyVantagePointChanges = new List<string>();
        m_scopeInTimes = new List<string>();
        m_scopeOutTimes = new List<string>();

        m_VantagePointStartTime = TimeManager.Now;
        m_EnemyVantagePointStartTime = TimeManager.Now;

        m_LaneChanges = new List<string>();
        m_EnemyLaneChanges = new List<string>();
        m_LaneChangesTimes = new List<TimeSpan>();
        m_EnemyLaneChangesTimes = new List<TimeSpan>();

        // This is the only place these two lists are created.
        playerUnits = new List<string>();
        enemyUnits = new List<string>();

        m_killTimes = new List<TimeSpan>();
        totalTimeDead = 0;

        m_StartMission = TimeManager.Now;

        playerManaSpent = 0;
        playerManaEarned = 0;
        enemyManaSpent = 0;
        enemyManaEarned = 0;
        shotsTaken = 0;
        hits = 0;
        headshots = 0;
        reloads = 0;
        scopes = 0;
        m_ShotTimes = new List<TimeSpan>();
        m_HitTimes = new List<TimeSpan>();
        m_HeadshotTimes = new List<TimeSpan>();

        enemyShotsTaken = 0;
        enemyHits = 0;
        enemyHeadshots = 0;
        minesLaidPlayer = 0;
        minesLaidEnemy = 0;
        minesDetonatedPlayer = 0;
        minesDetonatedEnemy = 0;
        damageAbsorbedPlayer = 0f;
        damageAbsorbedEnemy = 0f;
        deploymentPtsGeneratedPlayer = 0f;
        deploymentPtsGeneratedEnemy = 0f;
        dronesLaunchedPlayer = 0;
        dronesLaunchedEnemy = 0;
        m_ConsumablesUsed = new Dictionary<ConsumableManager.EConsumableType, int>() { { ConsumableManager.EConsumableType.Optics, 0 }, { ConsumableManager.EConsumableType.SlowTime, 0 }, { ConsumableManager.EConsumableType.TacRounds, 0 } };
    }
    #endregion
}
}
