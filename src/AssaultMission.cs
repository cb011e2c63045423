/*
 * Drives a timed assault mission: enemy templates are registered by name, grouped into timed waves
 * of spawn instances, and interleaved with scripted moves of a companion character called "Dummy".
 * The data comes either from the virtual Setup overrides or, when the mission uses its built
 * version, from parsing the mission script text for CreateSpawn, MoveToWaypoint, CreateWave and
 * SpawnProp calls. MissionScript is the coroutine that ties it together: it rebuilds
 * SpawnDictionary and Waves, waits for each mission prop to load, spawns the initial wave, then
 * each frame advances either the next eligible move or the wave timers. Moves are gated on waves
 * cleared and waves on moves completed, so the two lists pace each other until the clock runs out,
 * the player dies or the objectives are met.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Globalization;

public class AssaultMission : DesignLib
{

    #region MissionCreation

    /// <summary>
    /// Template for one enemy kind, keyed by Name in SpawnDictionary; FightingDuration and
    /// CoverDuration hold (min, max) ranges that are sampled with Random.Range when the enemy
    /// reaches its fighting waypoint.
    /// </summary>
    protected class SpawnData
    {
        public string Name;
        public string EnemyType;
        public string StartingWaypoint;
        public string FightingWaypoint;
        public Vector2 FightingDuration;
        public Vector2 CoverDuration;
        public string CoverType;
        public string FightingPosition;
        /// <summary>
        /// Parallel to MoveTypeTrigger: index 0 is the move type used for the initial path,
        /// registered with trigger 0, and CreateSpawn appends the optional extra pairs after it.
        /// </summary>
        public List<string> MoveType;
        public List<float> MoveTypeTrigger;
        /// <summary>
        /// Hostile enemies are turned toward the camera when spawned and when taking cover; others
        /// keep the instance's Angle or their current yaw.
        /// </summary>
        public bool Hostile;
    }

    /// <summary>
    /// Created fresh at the start of each MissionScript run, so CreateSpawn needs it to exist
    /// first; while it is null, SetSpawnData does nothing.
    /// </summary>
    protected Dictionary<string, SpawnData> SpawnDictionary;

    /// <summary>
    /// One scheduled enemy in a wave; Timer is the delay counted down after its wave's own timer
    /// reaches zero, and Spawn is the name looked up in SpawnDictionary.
    /// </summary>
    protected class SpawnInstance
    {
        public float Timer;
        public string Spawn;
        public SpawnData SpawnData;
        public InteractiveObject SpawnedInstance;
        public float FightTimer;
        public float CoverTimer;
        /// <summary>
        /// Set once the cover and fighting behaviour has been applied, so UpdateWaveEnemy
        /// configures each enemy only on its first arrival.
        /// </summary>
        public bool InitializedCover;
        public float Angle;

        public SpawnInstance(float timer, string spawn, float angle = 0.0f)
        {
            Timer = timer;
            Spawn = spawn;
            SpawnData = null;
            SpawnedInstance = null;
            InitializedCover = false;
            Angle = angle;
        }

        /// <summary>
        /// Resolves the spawn name against the mission's dictionary; an unknown name leaves
        /// SpawnData null. When the cover maximum is 0, as with the short CreateSpawn overload,
        /// FightTimer becomes 10000 instead of a sampled fight duration.
        /// </summary>
        public void SetSpawnData(AssaultMission am)
        {
            if (am.SpawnDictionary == null) { return; }
            if (am.SpawnDictionary.ContainsKey(Spawn))
            {
                SpawnData = am.SpawnDictionary[Spawn];
                if (SpawnData.CoverDuration[1] == 0)
                {
                    FightTimer = 10000;
                }
                else
                {
                    FightTimer = UnityEngine.Random.Range(SpawnData.FightingDuration[0], SpawnData.FightingDuration[1]);
                }
            }
        }
    }

    /// <summary>
    /// A group of spawn instances released together: Timer counts down only once MoveIndex moves
    /// have completed, and Setup marks the initial wave that MissionScript spawns immediately.
    /// </summary>
    protected class WaveData
    {
        public float Timer;
        public List<SpawnInstance> Spawns;
        public int MoveIndex;
        public bool Setup;
        public WaveData(float time, SpawnInstance[] spawns, int moveIndex, bool isSetup = false)
        {
            Timer = time;
            Spawns = new List<SpawnInstance>(spawns);
            MoveIndex = moveIndex;
            Setup = isSetup;
        }
    }

    protected List<WaveData> Waves;

    /// <summary>
    /// Builds a SpawnData and registers it under its name. Extra move types are added only when
    /// both arrays are given and have equal length; otherwise only the immediate move type is kept.
    /// A duplicate name is ignored, keeping the first registration, and SpawnDictionary must
    /// already exist.
    /// </summary>
    protected void CreateSpawn(  string name, string enemyType,
                                string startingWP, string fightingWP,
                                float minFightDuration, float maxFightDuration,
                                float minCoverDuration, float maxCoverDuration,
                                string moveType, string coverType = "Crouch", string fightPositions = "Stand", bool hostile = true, string[] additionalMoveTypes = null, float[] moveTypeTriggers = null)
    {
        // Setup spawn data
        SpawnData data = new SpawnData();
        data.Name = name;
        data.EnemyType = enemyType;
        data.StartingWaypoint = startingWP;
        data.FightingWaypoint = fightingWP;
        data.FightingDuration = new Vector2(minFightDuration, maxFightDuration);
        data.CoverDuration = new Vector2(minCoverDuration, maxCoverDuration);
            // Set up immediate move type and trigger
        data.MoveType = new List<string>();
        data.MoveTypeTrigger = new List<float>();
        data.MoveType.Add(moveType);
        data.MoveTypeTrigger.Add(0.0f);

        data.CoverType = coverType;
        data.FightingPosition = fightPositions;
        data.Hostile = hostile;

            // Set up the triggered move types
        if (additionalMoveTypes != null && moveTypeTriggers != null && additionalMoveTypes.Length == moveTypeTriggers.Length)
        {
            for (int x = 0; x < additionalMoveTypes.Length; x++)
            {
                data.MoveType.Add(additionalMoveTypes[x]);
                data.MoveTypeTrigger.Add(moveTypeTriggers[x]);
            }
        }

        if (SpawnDictionary.ContainsKey(data.Name))
        {
            return;
        }

        SpawnDictionary.Add(data.Name, data);
    }

    /// <summary>
    /// Short form: all four durations are 0, the spawn is hostile and has no triggered move types;
    /// with min and max both 0, Random.Range later yields 0 for both cover and fight time.
    /// </summary>
    protected void CreateSpawn( string name, string enemyType,
                                string startingWP, string fightingWP,
                                string moveType,
                                string coverType = "Crouch", string fightPositions = "Stand")
    {
        CreateSpawn(name, enemyType, startingWP, fightingWP, 0.0f, 0.0f, 0.0f, 0.0f, moveType, coverType, fightPositions, true, null, null);
    }

    /// <summary>
    /// The initial wave has timer 0, needs no moves and is flagged Setup; MissionScript only looks
    /// at Waves[0] for it, so this must be called before any CreateWave.
    /// </summary>
    protected void CreateInitialWave( params SpawnInstance[] spawns	)
    {
        WaveData wave = new WaveData(0.0f, spawns, 0, true);
        foreach (var spawn in wave.Spawns)
        {
            spawn.SetSpawnData(this);
        }
        Waves.Add(wave);
    }

    /// <summary>
    /// movesCleared becomes the wave's MoveIndex: for example 1 means the wave's timer does not
    /// start until the first move has completed. Spawn names are resolved now, so their templates
    /// must already be registered.
    /// </summary>
    protected void CreateWave( float timer, int movesCleared, params SpawnInstance[] spawns )
    {
        WaveData wave = new WaveData(timer, spawns, movesCleared);
        foreach (var spawn in wave.Spawns)
        {
            spawn.SetSpawnData(this);
        }
        Waves.Add(wave);
    }

    protected List<MovementData> Moves;

    /// <summary>
    /// A scripted move of the Dummy: it becomes eligible once WaveIndex waves are cleared, then
    /// Timer counts down before the move is issued; EndingAngle goes with the move order, while
    /// CrouchAfterMove and NextCameraClamping are applied after arrival.
    /// </summary>
    protected class MovementData
    {
        public int WaveIndex;
        public float Timer;
        public string Waypoint;
        public float EndingAngle;
        public string MovementType;
        public bool CrouchAfterMove;
        public string NextCameraClamping;

        public MovementData(int waveIndex, float time, string waypoint, string nextCameraClamping, float endingAngle, string movementType, bool crouchAfterMove)
        {
            Timer = time;
            WaveIndex = waveIndex;
            Waypoint = waypoint;
            NextCameraClamping = nextCameraClamping;
            EndingAngle = endingAngle;
            MovementType = movementType;
            CrouchAfterMove = crouchAfterMove;
        }
    }
    /// <summary>
    /// Appends to Moves in call order, creating the list on first use; MissionScript executes moves
    /// strictly in this order.
    /// </summary>
    protected void MoveToWaypoint(int waveIndex, float time, string waypoint, string nextCameraClamping, string movementType = "Hurry", float finalAngle = 0.0f, bool crouchAfterMove = false )
    {
        MovementData data = new MovementData(waveIndex, time, waypoint, nextCameraClamping, finalAngle, movementType, crouchAfterMove);

        if (Moves == null )
        {
            Moves = new List<MovementData>();
        }

        Moves.Add(data);
    }
    #endregion

    #region Extra Spawns
    protected virtual void SetupSpawns()
    {
    }
    protected virtual void SetupWaves()
    {
    }
    /// <summary>
    /// Turns movement off unless overridden, so a subclass that adds moves must override this;
    /// MissionScript sets the flag to true just before calling it.
    /// </summary>
    protected virtual void SetupMovement()
    {
        m_UseMovement = false;
    }
    /// <summary>
    /// Called by MissionScript once the prop selected by EarlySpawnMask is loaded, and only when
    /// the mission does not use its built version.
    /// </summary>
    protected virtual void ExtraSpawn()
    {
    }

    /// <summary>
    /// Suffix that keeps enemy names distinct, reset to 1 at the start of each mission run.
    /// </summary>
    int m_SpawnIndex = 1;
    bool m_UseMovement = true;
    #endregion

    #region BuiltFiles
    /// <summary>
    /// Reads CreateSpawn calls from the parent script text, or from the stripped spawn script in
    /// test mode, and picks the overload by argument count. Each call runs from the next "(" to the
    /// first ")" after it; quotes and spaces are removed and the arguments split on commas. In test
    /// mode everything is still parsed, so bad numbers throw, but nothing is registered.
    /// </summary>
    private void ParseSpawns(bool test, AssaultMissionData data)
    {

        string missionText = data.MissionScript.ParentScript;

        if (test)
        {
            TextAsset spawnScript = data.SpawnScript;
            missionText = Utils.StripText(spawnScript.text);
        }

        int start = 0;
        int end = 0;

        char[] parentheses = { '(', ')' };

        // SPAWNING
        while (start >= 0)
        {
            // Searching from start + 1 skips a match at index 0; after each call, start moves to
            // that call's closing parenthesis.
            start = missionText.IndexOf("CreateSpawn", start + 1);
            if (start > 0)
            {
                start = missionText.IndexOf("(", start + 1);
                end = missionText.IndexOf(")", start + 1);
                // For CreateSpawn("A", "Grunt", "WP1", "WP2", "Hurry") this yields
                // A,Grunt,WP1,WP2,Hurry, five fields.
                string alloc = missionText.Substring(start, end - start).Replace("\"", string.Empty).Replace(" ", string.Empty).Trim(parentheses);
                string[] split = alloc.Split(new char[] { ',' });

                string name = split[0];
                string enemyType = split[1];
                string startingWp = split[2];
                string fightingWp = split[3];
                // More than 7 fields means the long overload with four durations: 9 fields stop at
                // the move type, 10 add the cover type, and more add fighting positions. Fewer
                // fields mean the short overload, with 5, 6 or 7 and more fields following the
                // same pattern.
                if (split.Length > 7)
                {
                    // Removing every "f" turns a literal such as 2.5f into 2.5, parsed with the
                    // invariant culture so the dot is always the decimal separator.
                    float minFightDuration = float.Parse(split[4].Replace( "f", string.Empty), CultureInfo.InvariantCulture);
                    float maxFightDuration = float.Parse(split[5].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                    float minCoverDuration = float.Parse(split[6].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                    float maxCoverDuration = float.Parse(split[7].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                    string moveType = split[8];
                    if (split.Length == 9)
                    {
                        if (!test)
                        {
                            // Registers on ScriptManager's AssaultMissionTemplate, so the entry
                            // goes into that object's SpawnDictionary.
                            ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, minFightDuration, maxFightDuration, minCoverDuration, maxCoverDuration, moveType);
                        }
                    }
                    else
                    {
                        string coverType = split[9];
                        if (split.Length == 10)
                        {
                            if (!test)
                            {
                                ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, minFightDuration, maxFightDuration, minCoverDuration, maxCoverDuration, moveType, coverType);
                            }
                        }
                        else
                        {
                            string fightingPositions = split[10];

                            if (!test)
                            {
                                ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, minFightDuration, maxFightDuration, minCoverDuration, maxCoverDuration, moveType, coverType, fightingPositions);
                            }
                        }
                    }

                }
                else
                {
                    string moveType = split[4];
                    if (split.Length == 5)
                    {
                        if (!test)
                        {
                            ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, moveType);
                        }
                    }
                    else
                    {
                        string coverType = split[5];
                        if (split.Length == 6)
                        {
                            if (!test)
                            {
                                ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, moveType, coverType);
                            }
                        }
                        else
                        {
                            string fightingPositions = split[6];

                            if (!test)
                            {
                                ScriptManager.Instance.AssaultMissionTemplate.CreateSpawn(name, enemyType, startingWp, fightingWp, moveType, coverType, fightingPositions);
                            }
                        }
                    }
                }
                start = end;
            }
        }
    }

    /// <summary>
    /// Each wave is the text from one "CreateWave" to the next, or to the end, split on commas and
    /// semicolons. For CreateWave(5.0f, 1, new SpawnInstance(2.0f, "A"), new SpawnInstance(3.0f,
    /// "B")); the pieces give delay 5, move index 1, then the pairs (2, A) and (3, B); the empty
    /// piece after the semicolon has no "(" and ends the loop. Spawns are read as timer and name
    /// pairs only, so their angle stays 0, and "CreateInitialWave" does not contain the token, so
    /// no Setup wave comes from parsed text.
    /// </summary>
    private void ParseWaves(bool test, string scriptText)
    {

        string missionText = Utils.StripText(scriptText);

        int start = 0;
        int end = 0;

        char[] trimChars = { '(', ')', ' ', '\"' };
        char[] spltArray = { ',', ';' };

        //WAVES
        while (start >= 0)
        {
            start = missionText.IndexOf("CreateWave", start + 1);
            end = missionText.IndexOf("CreateWave", start + 1);

            if (start > 0)
            {
                if (end < 0)
                {
                    end = missionText.Length;
                }

                string wave = missionText.Substring(start, end - start);

                string[] waveSplit = wave.Split(spltArray);
                float waveDelay = float.Parse(waveSplit[0].Split(new char[] { '(' })[1].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                int moveIndex = int.Parse(waveSplit[1]);
                List<SpawnInstance> spawnInstances = new List<SpawnInstance>();

                for (int i = 2; i < waveSplit.Length; i += 2)
                {
                    int pIndex = waveSplit[i].IndexOf('(');
                    if (pIndex < 0) { break; }
                    float spawnTimer = float.Parse(waveSplit[i].Substring(pIndex + 1).Replace("f", string.Empty), CultureInfo.InvariantCulture);
                    string spawnName = waveSplit[i + 1].Trim(trimChars);
                    spawnInstances.Add(new SpawnInstance(spawnTimer, spawnName));
                }
                if (!test)
                {
                    CreateWave(waveDelay, moveIndex, spawnInstances.ToArray());
                }
                // Stepping back one character lets the next search from start + 1 land exactly on
                // the following CreateWave; after the last wave, end is the text length and the
                // search returns -1.
                start = end - 1;
            }
        }
    }
    /// <summary>
    /// Reads MoveToWaypoint calls that spell out all seven arguments in order, since no defaults
    /// are filled in; each parsed move turns movement back on after ParseAssaultScript switched it
    /// off.
    /// </summary>
    private void ParseMovements(bool test, string scriptText)
    {
        string missionText = Utils.StripText(scriptText);

        int start = 0;
        int end = 0;

        char[] parentheses = { '(', ')' };

        // MOVEMENT
        while (start >= 0)
        {
            start = missionText.IndexOf("MoveToWaypoint", start + 1);
            if (start > 0)
            {
                start = missionText.IndexOf("(", start + 1);
                end = missionText.IndexOf(")", start + 1);
                string alloc = missionText.Substring(start, end - start).Replace("\"", string.Empty).Replace(" ", string.Empty).Trim(parentheses);
                string[] split = alloc.Split(new char[] { ',' });

                int moveIndex = int.Parse(split[0]);
                float time = float.Parse(split[1].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                string waypoint = split[2];
                string nextClamp = split[3];
                string movementType = split[4];
                float angle = float.Parse(split[5].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                // bool.Parse accepts true or false in any letter case and throws on anything else.
                bool crouch = bool.Parse(split[6]);
                if (!test)
                {
                    m_UseMovement = true;
                    MoveToWaypoint(moveIndex, time, waypoint, nextClamp, movementType, angle, crouch);
                }
                start = end;
            }
        }
    }

    /// <summary>
    /// Reads SpawnProp calls whose third argument is a new Vector3(...); the second closing
    /// parenthesis is searched for so that the vector's own ")" is not taken as the end of the
    /// call.
    /// </summary>
    public void ParseExtraSpawn(bool test, string scriptText)
    {
        string missionText = Utils.StripText(scriptText);

        int start = 0;
        int end = 0;

        char[] parentheses = { '(', ')' };

        // Extra Spawns
        while (start >= 0)
        {
            start = missionText.IndexOf("SpawnProp", start + 1);
            if (start > 0)
            {
                start = missionText.IndexOf("(", start + 1);
                end = missionText.IndexOf(")", start + 1);
                // For SpawnProp("P", "Res", new Vector3(1f, 0f, 2f), 0f, -90f) the fields become
                // P, Res, newVector3(1f, 0f, 2f), 0f, -90f; x is read after the "(" in the third
                // field, and z has its ")" trimmed.
                end = missionText.IndexOf(")", end + 1);
                string alloc = missionText.Substring(start, end - start).Replace("\"", string.Empty).Replace(" ", string.Empty).Trim(parentheses);
                string[] split = alloc.Split(new char[] { ',' });

                string name = split[0];
                string resource = split[1];
                int pIndex = split[2].IndexOf('(');

                float x = float.Parse(split[2].Substring(pIndex + 1).Replace("f", string.Empty), CultureInfo.InvariantCulture);
                float y = float.Parse(split[3].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                float z = float.Parse(split[4].Replace("f", string.Empty).Trim(new char[] { ')' }), CultureInfo.InvariantCulture);
                // The two trailing angles are passed to SpawnProp in the order they appear in the
                // call.
                float yRot = float.Parse(split[5].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                float xRot = float.Parse(split[6].Replace("f", string.Empty), CultureInfo.InvariantCulture);
                if (!test)
                {
                    SpawnProp(name, resource, new Vector3(x, y, z), yRot, xRot);
                }
                start = end;
            }
        }
    }

    /// <summary>
    /// Entry point for the built path: movement starts off and is re-enabled by any parsed move.
    /// Mission data defaults to the current mission and the script text to its Script; spawns come
    /// from the parent script, while moves and waves come from scriptText. Spawns are parsed first
    /// because CreateWave resolves spawn names against SpawnDictionary when each wave is created.
    /// </summary>
    public void ParseAssaultScript(bool test = false, AssaultMissionData _missionData = null, string scriptText = "")
    {
        m_UseMovement = false;
        AssaultMissionData data = _missionData;
        if (data == null)
        {
            data = MissionManager.Instance.CurrentMission as AssaultMissionData;
        }

        if (String.IsNullOrEmpty(scriptText))
        {
            scriptText = data.MissionScript.Script;
        }

        ParseSpawns(test, data);
        ParseMovements(test, scriptText);
        ParseWaves(test, scriptText);
    }
    #endregion

    #region Mission
    /// <summary>
    /// Spawns the scripted "Dummy" at the mission's dummy waypoint and angle, only when a dummy
    /// model is set.
    /// </summary>
    private void SpawnDummy()
    {
        string model = (MissionManager.Instance.CurrentMission as AssaultMissionData).DummyModel;
        if (!String.IsNullOrEmpty(model))
        {
            Spawn("Dummy", model, AIArchetype.Scripted, (MissionManager.Instance.CurrentMission as AssaultMissionData).DummyWaypoint, (MissionManager.Instance.CurrentMission as AssaultMissionData).DummyInitialAngle, false);
        }
    }
    /// <summary>
    /// Names the enemy "Enemy" + index + " : " + template name, e.g. "Enemy3 : Grunt", spawns it as
    /// a Fighter that paths once from the starting to the fighting waypoint with the first move
    /// type, and links it to an objective slot. Each call advances m_SpawnIndex, so names stay
    /// distinct within a run.
    /// </summary>
    private InteractiveObject SpawnEnemy( SpawnInstance instance )
    {
        SpawnData data = instance.SpawnData;
        string enemyName = "Enemy" + m_SpawnIndex + " : " + instance.SpawnData.Name;

        
        float angle = instance.Angle;
        // Hostile enemies face the camera from their starting waypoint; the instance's Angle is
        // used only for non-hostile ones.
        if (data.Hostile)
        {
            angle = Utils.GetAngleToPosition(WaypointManager.Instance.GetWaypointPosition(data.StartingWaypoint), CameraManager.Instance.transform.position);
        }

        Spawn(enemyName, data.EnemyType, AIArchetype.Fighter, data.StartingWaypoint, angle, data.FightingWaypoint, angle, data.MoveType[0], AIController.PathingType.Once, true, false);
		InteractiveObject enemy = Instance(enemyName);
        // A zero scale hides the enemy's alertness indicator without disabling it.
        UIManager.Instance.CharacterUIPool[enemy.UIIndex].transform.FindChild("Alertness").localScale = Vector3.zero;

        Sprite itemToFind = enemy.MarkingController.ObjectiveIcon;
        // Links the enemy to the objective whose picture uses the same sprite; with several
        // matches the last one wins, and with none ObjectiveIndex is left unchanged.
        for (int i = 0; i < UIManager.Instance.Objectives.Count; i++)
        {
            if (itemToFind == UIManager.Instance.Objectives[i].Picture.sprite)
            {
                enemy.TargetController.ObjectiveIndex = i;
            }
        }

        m_SpawnIndex++;
        return enemy;
    }

    /// <summary>
    /// On the first frame the enemy stands at its fighting waypoint with no further waypoint
    /// queued, this samples cover and fight durations from the template ranges and switches the
    /// enemy to cover fighting, facing the main camera if hostile or keeping its current yaw.
    /// Enum.Parse throws if CoverType is not a CombatController.CoverPosition name.
    /// </summary>
    private bool UpdateWaveEnemy(SpawnInstance data)
    {
        if (data.SpawnedInstance != null &&
            data.SpawnedInstance.PathController.CurrentWaypoint != null &&
            data.SpawnedInstance.PathController.CurrentWaypoint.Name == data.SpawnData.FightingWaypoint &&
            data.SpawnedInstance.PathController.NextWaypoint == null &&
            !data.InitializedCover)
        {
            data.InitializedCover = true;

            float angle = data.SpawnedInstance.transform.eulerAngles.y;
            if (data.SpawnData.Hostile)
            {
                angle = Utils.GetAngleToPosition(data.SpawnedInstance.transform.position, Camera.main.transform.position);
            }

            float coverDuration = UnityEngine.Random.Range(data.SpawnData.CoverDuration[0], data.SpawnData.CoverDuration[1]);
            float fightDuration = UnityEngine.Random.Range(data.SpawnData.FightingDuration[0], data.SpawnData.FightingDuration[1]);

            CombatController.CoverPosition coverType = (CombatController.CoverPosition)Enum.Parse(typeof(CombatController.CoverPosition), data.SpawnData.CoverType);
            SetCoverFighting(data.SpawnedInstance.name, string.Empty,
                angle,
                coverDuration,
                coverType,
                angle,
                fightDuration,
                data.SpawnData.FightingPosition);
            // Resets the AI to its archetype's default state after the cover settings are applied.
            data.SpawnedInstance.AIController.SetState(data.SpawnedInstance.Archetype.DefaultState(data.SpawnedInstance.AIController));
        }

        return true;
    }
    #endregion

    #region Script
    /// <summary>
    /// MoveToWaypoint only ever appends to Moves, so the list is cleared here to keep moves from an
    /// earlier run from replaying.
    /// </summary>
    public override void Init()
    {
        if ( Moves != null )
        {
            Moves.Clear();
        }
        base.Init();
    }

    /// <summary>
    /// Main mission coroutine. It rebuilds the spawn and wave data, waits for every prop, places
    /// objectives and the initial wave, then loops once per frame. Within a frame an eligible move
    /// takes precedence: while one is counting down, wave timers are frozen, and while the Dummy is
    /// walking only the death check and initial-wave updates run.
    /// </summary>
    public override IEnumerator MissionScript()
    {
        int wavesCleared = 0;
        int movesCleared = 0;
        bool moving = false;
        bool needCrouching = false;
        string nextCameraClamping = string.Empty;
        WaypointManager.Instance.EnableWaypointLock = false;
        MovementData activeMove = null;
        m_SpawnIndex = 1;
        // Setup
        SpawnDictionary = new Dictionary<string, SpawnData>();
        Waves = new List<WaveData>();
        // Set before the Setup calls so that SetupMovement's default can clear it; the built path
        // resets it in ParseAssaultScript.
        m_UseMovement = true;
        if (!MissionManager.Instance.CurrentMission.UseBuiltVersion)
        {
            SetupSpawns();
            SetupWaves();
            SetupMovement();
        }
        else
        {
            ParseAssaultScript();
        }

        SetClock((MissionManager.Instance.CurrentMission as AssaultMissionData).MissionDuration, false);

        // The kill count shown is the sum of MissionTarget.
        UIManager.Instance.ShowTutorialPane(string.Format(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[495:Kill {0} enemies.]"), GetRequiredKills()), 4.0f, - 1);
        SetCamera((MissionManager.Instance.CurrentMission as AssaultMissionData).CameraName, true, false);
        AllowMarking(false);

        Sniper.Instance.EnableLastBullet = (MissionManager.Instance.CurrentMission as AssaultMissionData).SuccessOnTargetMet;

        CoverController cc = Sniper.Instance.GetComponent<CoverController>();
        if (cc != null)
        {
            cc.enabled = true;
        }
        int killCount =0;

        for (int i = 0; i < MissionManager.Instance.CurrentMission.MissionProps.Count; i++)
        {
            string resource = MissionManager.Instance.CurrentMission.MissionProps[i].Resource;
            int index = resource.LastIndexOf("/");
            resource = resource.Substring(index + 1);
            // Strip the file extension from the resource
            int dotIndex = resource.LastIndexOf('.');
            if (dotIndex >= 0)
            {
                resource = resource.Substring(0, resource.LastIndexOf('.'));
            }

            // Polled each frame, so props are handled strictly in list order, and a resource that
            // never becomes ready keeps the coroutine here.
            while (!IsResourceReady(resource))
            {
                yield return 0;
            }

            if (resource == (MissionManager.Instance.CurrentMission as AssaultMissionData).DummyModel)
            {
                SpawnDummy();
            }

            // EarlySpawnMask is 1-based: a value of 2 runs the extra spawns right after the second
            // prop is ready, and 0 never matches.
            if ( (MissionManager.Instance.CurrentMission as AssaultMissionData).EarlySpawnMask == (i+1))
            {
                if (MissionManager.Instance.CurrentMission.UseBuiltVersion)
                {
                    ParseExtraSpawn(false, MissionManager.Instance.CurrentMission.MissionScript.Script);
                }
                else
                {
                    ExtraSpawn();
                }
            }

            // MissionTarget[i] is how many objectives prop i contributes; e.g. targets [3, 0, 2]
            // add three icons from prop 0's marker and two from prop 2, and GetRequiredKills
            // reports 5.
            if (i < (MissionManager.Instance.CurrentMission as AssaultMissionData).MissionTarget.Count)
            {
                if ((MissionManager.Instance.CurrentMission as AssaultMissionData).MissionTarget[i] > 0)
                {
                    MarkingController mc = SpawnerManager.Instance.PeekAtInstance(resource).GetComponent<MarkingController>();
                    for (int k = 0; k < (MissionManager.Instance.CurrentMission as AssaultMissionData).MissionTarget[i]; k++)
                    {
                        UIManager.Instance.AddObjective(mc.ObjectiveIcon);
                    }
                }
            }
            
        }

        // If there is move, set the first one active
        if ( m_UseMovement && Moves.Count > 0 )
        {
            activeMove = Moves[0];
        }

        // Get everything ready for the game
        List<SpawnInstance> initialWaveSpawns = new List<SpawnInstance>();
        // Only a wave flagged Setup is spawned at once; its list is kept in initialWaveSpawns for
        // per-frame updates after the wave is removed, and if it was the only wave the final
        // bullet is allowed right away.
        if (Waves != null && Waves.Count > 0 && Waves[0].Setup)
        {
            initialWaveSpawns = Waves[0].Spawns;
            for (int i = 0; i < initialWaveSpawns.Count; i++)
            {
                initialWaveSpawns[i].SpawnedInstance = SpawnEnemy(initialWaveSpawns[i]);
            }
            if ( Waves.Count == 1 )
            {
                AllowFinalBullet(true);
            }
            Waves.RemoveAt(0);
        }


        yield return new WaitForSeconds(1.0f);
        Sniper.Instance.GetComponent<CoverController>().enabled = true;
        // Runs while time remains, or time is unlimited, and, when SuccessOnTargetMet is set,
        // until every objective is met; without that flag only the clock or the player's death
        // ends the loop.
        while ((Sniper.UnlimitedTime || UIManager.Instance.Clock > 0.0f) && (! (MissionManager.Instance.CurrentMission as AssaultMissionData).SuccessOnTargetMet || !IsObjectiveMet()))
        {
            // Check to see if the player is dead
            if (Sniper.Instance.GetComponent<InteractiveObject>().CurrentHitPoints <= 0.0f)
            {
                // Wait is polled each frame, giving two seconds before the failure is reported.
                while (!Wait(2.0f))
                {
                    yield return 0;
                }
                SetMissionFailed("You died!");
                yield break;
            }
            for (int x = 0; x < initialWaveSpawns.Count; x++)
            {
                UpdateWaveEnemy(initialWaveSpawns[x]);
            }

            // Check if the ai is running
            InteractiveObject dummy = Instance("Dummy");
            if (dummy != null && dummy.PathController.InTransit())
            {
                yield return 0;
                continue;
            }

            // moving is set when a move is issued, so this block runs on the first frame after the
            // Dummy stops: it ends the walk animation, waits 1.5 seconds, then applies the camera
            // clamp and optional crouch saved from that move.
            if (moving)
            {
                moving = false;
                Sniper.Instance.GetComponent<InteractiveObject>().SetAnimatorValue("Walk", false);
                while (!Wait(1.5f))
                {
                    yield return 0;
                }
                dummy.GetComponent<PlayerSquaddie>().CenterCameraSpeed = 0f;
                Sniper.Instance.SetRotationAngle();


                SetCamera(nextCameraClamping, false, false);

                if (needCrouching)
                {
                    needCrouching = false;
                    MoveToCover("Dummy", CoverSide.Middle, false, 0.0f);
                }
            }
            // Movement logic
            if (activeMove != null && activeMove.WaveIndex <= wavesCleared)
            {
                activeMove.Timer -= Time.deltaTime;
                if (activeMove.Timer <= 0)
                {
                    // Issues the move, leaves zoom, plays the walk animation and leaves cover; the
                    // crouch and camera clamp are stored for the arrival block above.
                    AddLocation("Dummy", activeMove.Waypoint, activeMove.MovementType, 0.0f, false, true, activeMove.EndingAngle);

                    UIManager.Instance.ZoomToggle.GetComponent<Sloggle>().SetToggleState(false);
                    Sniper.Instance.GetComponent<InteractiveObject>().SetAnimatorValue("Walk", true);

                    if (Sniper.Instance.GetComponent<CoverController>() != null)
                    {
                        Sniper.Instance.GetComponent<CoverController>().DisableCover();
                    }
                    needCrouching = activeMove.CrouchAfterMove;
                    nextCameraClamping = activeMove.NextCameraClamping;

                    moving = true;
                    Instance("Dummy").GetComponent<PlayerSquaddie>().AttachCamera(false);

                    activeMove = null;
                    Moves.RemoveAt(0);

                    // Find the next active move
                    if (Moves.Count > 0)
                    {
                        activeMove = Moves[0];
                    }

                    // Counting the move releases waves whose MoveIndex is now reached.
                    movesCleared++;
                }
            }
            else if (Waves != null && Waves.Count > 0)
            {
                // If the next wave is further away than FastForwardDelay, all waves are shifted by
                // the excess: with a delay of 3 and timers 10 and 15, 7 is subtracted, leaving 3
                // and 8, so their relative spacing is kept.
                if (Waves[0].Timer > (MissionManager.Instance.CurrentMission as AssaultMissionData).FastForwardDelay)
                {
                    float fastforward = Waves[0].Timer - (MissionManager.Instance.CurrentMission as AssaultMissionData).FastForwardDelay;
                    if (fastforward > 0)
                    {
                        for (int x = 0; x < Waves.Count; x++)
                        {
                            Waves[x].Timer -= fastforward;
                        }
                    }
                }
                for (int x = 0; x < Waves.Count; x++)
                {
                    // A wave's timer only runs once MoveIndex moves have completed; after it
                    // reaches zero, each spawn's own timer runs from that moment.
                    if (Waves[x].MoveIndex <= movesCleared)
                    {
                        Waves[x].Timer -= Time.deltaTime;
                        if (Waves[x].Timer <= 0)
                        {
                            // Iterate backward
                            for (int i = Waves[x].Spawns.Count - 1; i >= 0; i--)
                            {
                                Waves[x].Spawns[i].Timer -= Time.deltaTime;
                                if (Waves[x].Spawns[i].Timer <= 0)
                                {
                                    if (Waves[x].Spawns[i].SpawnedInstance == null)
                                    {
                                        Waves[x].Spawns[i].SpawnedInstance = SpawnEnemy(Waves[x].Spawns[i]);
                                        // The final bullet is allowed once the last listed spawn
                                        // of the last remaining wave appears.
                                        if (i == Waves[x].Spawns.Count - 1 && Waves.Count == 1)
                                        {
                                            AllowFinalBullet(true);
                                        }
                                    }
                                    // KNow if this person is dead.
                                    else if (Waves[x].Spawns[i].SpawnedInstance.CurrentHitPoints <= 0)
                                    {
                                        killCount++;
                                        // Dead enemies leave the wave's list; the wave counts as
                                        // cleared once that list is empty.
                                        Waves[x].Spawns.RemoveAt(i);
                                    }
                                    else
                                    {
                                        bool ranAway = !UpdateWaveEnemy(Waves[x].Spawns[i]);
                                        if (ranAway)
                                        {
                                            GameScript.Unspawn(Waves[x].Spawns[i].SpawnedInstance.name);
                                            Waves[x].Spawns.RemoveAt(i);
                                        }
                                    }
                                }
                            }

                            // Check if we cleared this wave
                            if (Waves[x].Spawns.Count == 0)
                            {
                                // Clearing a wave can make the next move eligible; the coroutine
                                // then pauses for one second.
                                wavesCleared++;
                                Waves.RemoveAt(x);
                                yield return new WaitForSeconds(1.0f);
                            }
                        }
                    }
                }
            }

            yield return 0;
        }

        // After the loop, the Dummy and the player are made AI-proof and the player's hit points
        // are restored to full before the result is decided.
        if (Instance("Dummy") != null)
        {
            SetAIProof( "Dummy", true);
        }
        
        Sniper.Instance.GetComponent<TargetController>().AIProof = true;
        Sniper.Instance.GetComponent<InteractiveObject>().CurrentHitPoints = Sniper.Instance.GetComponent<InteractiveObject>().HitPoints;

        // The outcome depends only on the objectives, even when the loop ended because the clock
        // ran out.
        if (IsObjectiveMet())
        {
            UIManager.Instance.CancelCountdownAudio();
            yield return new WaitForSeconds(2.0f);
            SetMissionSuccessful();
        }
        else
        {
            SetMissionFailed("Out of Time!");
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Sums MissionTarget over all props; the same counts set how many objective icons
    /// MissionScript adds.
    /// </summary>
    private int GetRequiredKills()
    {
        int requiredKills = 0;
        for (int i = 0; i < (MissionManager.Instance.CurrentMission as AssaultMissionData).MissionTarget.Count; i++)
        {
            requiredKills += (MissionManager.Instance.CurrentMission as AssaultMissionData).MissionTarget[i];
        }
        return requiredKills;
    }

    /// <summary>
    /// ANDs every objective's state, so with no objectives it returns true.
    /// </summary>
    private bool IsObjectiveMet()
    {
        bool met = true;
        for (int i = 0; i < UIManager.Instance.Objectives.Count; i++)
        {
            met &= UIManager.Instance.Objectives[i].IsMet();
        }
        return met;
    }
    #endregion
}
