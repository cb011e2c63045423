/*
 * Defines a set of scripted missions, each a DesignLib subclass whose MissionScript override is an
 * iterator. Every wait is a while loop that yields 0 until a DesignLib query reports its condition
 * met, such as a resource being ready, a timer, intros, a death or a mark. Each script sets camera
 * and marking rules, waits for character resources before spawning them, then drives AI, tutorial
 * text and onboarding through string keys like "Enemy01" and waypoint ids. Missions 004, 006 and
 * 007 also start a SubScript through GameScript.LaunchSubscript, which polls alongside the main
 * script. Every mission ends by calling SetMissionSuccessful, which 007 does from its SubScript.
 */
using System.Collections;
/// <summary>
/// Steps through a list of named cameras, holding each for a Wait(10.0f) interval and labelling it
/// with tutorial text, then returns to CameraA and finishes once the single spawned enemy dies.
/// </summary>
public class Vegas_CamTest : DesignLib
{
    public Vegas_CamTest() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        // Marking and the final bullet are both enabled here, and nothing later in this script
        // changes them.
        SetCamera("CameraA", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        // Spawn needs the character resource, so the script yields one frame at a time until
        // IsResourceReady reports it; each resource in this file is waited on this way before its
        // first spawn.
        while (!IsResourceReady("Male_Enemy_Basic_D"))
            yield return 0;
        Spawn("Enemy01", "Male_Enemy_Basic_D", AIArchetype.Watcher_Alarm, "WG_0009", 0.0f, false);
        // Wait is polled once per resumption and the loop exits only when it returns true, which
        // paces the cameras one Wait(10.0f) apart.
        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraB", true, false);
        SetTutorialText("Camera B", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraC", true, false);
        SetTutorialText("Camera C", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraD", true, false);
        SetTutorialText("Camera D", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraG", true, false);
        SetTutorialText("Camera G", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraH", true, false);
        SetTutorialText("Camera H", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraI", true, false);
        SetTutorialText("Camera I", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraJ", true, false);
        SetTutorialText("Camera J \nNeeds Update", 4, -1);
        
        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraK", true, false);
        SetTutorialText("Camera K \nNeeds Update", 4, -1);
         
        while (!Wait(10.0f))
            yield return 0;
        SetCamera("CameraM", true, false);
        SetTutorialText("Camera M", 4, -1);

        while (!Wait(10.0f))
            yield return 0;
        // The script goes back to CameraA with a display argument of 100 instead of the 4 used for
        // the camera labels, because this text carries the end condition.
        SetCamera("CameraA", true, false);
        SetTutorialText("Camera A \n\nKill the hostile to finish the mission", 100, -1);

        // Completion depends only on Enemy01's death; the 2.0 wait after it puts a pause before
        // SetMissionSuccessful.
        while (IsAlive("Enemy01"))
            yield return 0;        
        while (!Wait(2.0f))
            yield return 0;
        SetMissionSuccessful();
        // A final yield 0 after SetMissionSuccessful hands control back once more before the
        // iterator ends; most scripts here close the same way.
        yield return 0; 
    }
    #endregion
} // Vegas_Script

/// <summary>
/// Introductory mission that teaches marking while the fire button is hidden, then allows the kill,
/// then adds a second runner with the final bullet enabled.
/// </summary>
public class Vegas_Primary_001 : DesignLib
{
    public Vegas_Primary_001() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        // The fire button is hidden and marking is disabled at the start; ShowUIElements restores
        // the button only after Enemy01 has been marked and the second panel has closed.
        HideUIElements("Fire Button");
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(false);
        AllowFinalBullet(false);
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        // The loop keeps yielding as long as PlayIntros returns true, so the spawn waits until it
        // returns false.
        while (PlayIntros())
            yield return 0;
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0417", 15.0f, false);
        SetAsObjective("Enemy01");

        // Marking is enabled only after a 0.1 wait that follows the spawn and SetAsObjective.
        while (!Wait(0.1f))
            yield return 0;
        AllowMarking(true);

        // ShowOnboarding is polled like the waits, and the loop stays while it returns true. The
        // script then blocks again until Enemy01 is actually marked.
        while (ShowOnboarding("$[624:Find your target and hold your reticle over them in order to MARK them.]", "left"))
            yield return 0;

        while (!IsMarked("Enemy01"))
            yield return 0;

        // Controls are locked for the length of the second onboarding loop and unlocked right
        // after it, so the lock and the unlock must stay paired around it.
        LockPlayerControls(true);

        while (ShowOnboarding("$[698:When a target is MARKED its identity is revealed and an icon will appear above it in your HUD.  The icon denotes its type and current alrtness level. \n\nYELLOW: Not Alert \nORANGE: Curious \nRED: Alert]", "left", 0, "", false, true, ""))
            yield return 0;

        LockPlayerControls(false);

        ShowUIElements("Fire Button");

        while (!Wait(1.0f))
            yield return 0;
        SetTutorialText("$[627:Eliminate your target]", 6, -1);

        while (IsAlive("Enemy01"))
            yield return 0;

        // Empty text with -1 arguments clears the tutorial line before the next one is shown; 002
        // and 004 clear it the same way.
        SetTutorialText("", -1, -1);

        while (!Wait(0.2f))
            yield return 0;
        SetTutorialText("$[625: Looks like another...]", 10, 1);
        while (!Wait(0.5f))
            yield return 0;

        // The second enemy uses the long Spawn overload, from WG_0159 to WG_0453 with "RunSlowly"
        // on PathingType.Once. The final bullet is enabled only now, for this target.
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0159", 0.0f, "WG_0453", 0.0f, "RunSlowly", AIController.PathingType.Once, false, true);
        AllowFinalBullet(true);
        SetAsObjective("Enemy02");

        // Only Enemy02 is awaited here, because Enemy01 is already dead by this point.
        while (IsAlive("Enemy02"))
            yield return 0;

        while (!Wait(2.0f))
            yield return 0;

        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script

/// <summary>
/// A fleeing runner is made to stumble once it enters WG_0157 and is redirected to WG_0161, the
/// escape waypoint; a second runner then heads straight for WG_0161.
/// </summary>
public class Vegas_Primary_002 : DesignLib
{
    public Vegas_Primary_002() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        // Both resources are loaded before the intros, because both characters spawn later without
        // any further resource wait.
        while (!IsResourceReady("Female_Enemy_Basic_A"))
        yield return 0;
        while (PlayIntros())
            yield return 0;

        while (!Wait(0.2f))
                yield return 0;
        SetTutorialText("$[296:There's a hostile fleeing the upturned truck, eliminate them before they escape.]", 15, 1);
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0159", 0.0f, "WG_0157", 90.0f, "RunSlowly", AIController.PathingType.Once, false, false);
        SetAsObjective("Enemy01");

        while (!Wait(0.25f))
            yield return 0;
        // If Enemy01 is killed during the 0.25 wait, this check skips the wait on WG_0157 and the
        // script goes straight to the reroute calls.
        if (IsAlive("Enemy01"))
            while (!WaitOnEnterWP("Enemy01", "WG_0157", 0))
                yield return 0;

        // After the stumble, WG_0161 becomes the next location, the alert waypoint and an escape
        // waypoint, so the runner's remaining path and its flee point are the same waypoint.
        SetMovementData("Enemy01", "Stumble");
        AddLocation("Enemy01", "WG_0161", "RunSlowly", 0.0f, true, false, 0.0f);
        SetAlertWaypoint("Enemy01", "WG_0161", 0.0f, "RunSlowly", false);
        AddEscapeWaypoint("WG_0161");

        while (IsAlive("Enemy01"))
            yield return 0;

        SetTutorialText("", -1, -1);
        // The final bullet is withheld for the first runner and enabled only after it dies, ahead
        // of the second runner.
        AllowFinalBullet(true);
        while (!Wait(1.5f))
            yield return 0;
        SetTutorialText("$[297:Looks like there's one more making a break for it, you know what to do!.]", 10, 1);

        while (!Wait(0.5f))
            yield return 0;
        // Enemy02 spawns heading directly to WG_0161, which is already registered as an escape
        // waypoint, and SetStupid is applied to it right after it becomes an objective.
        Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0159", 0.0f, "WG_0161", 297.0f, "RunSlowly", AIController.PathingType.Once, false, false);

        SetAsObjective("Enemy02");
        SetStupid("Enemy02");
        SetAlertWaypoint("Enemy02", "WG_0161", 0.0f, "RunSlowly", false);

        while (IsAlive("Enemy02"))
            yield return 0;

        while (!Wait(2.0f))
            yield return 0;
        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script

/// <summary>
/// Two walkers patrol separate ping-pong routes from WG_0095 and each has its own alert waypoint;
/// the player must kill both.
/// </summary>
public class Vegas_Primary_003 : DesignLib
{
    public Vegas_Primary_003() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        while (PlayIntros())
            yield return 0;
        while (!Wait(0.2f))
            yield return 0;
        SetTutorialText("$[300:Hostiles coming down the stairs.]", 15, 1);
        // The route is passed as a single comma-separated string of waypoint ids and is walked
        // back and forth under PathingType.PingPong; the two spawns differ in their route and in
        // -50.0 versus 50.0.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0095", 0.0f, "WG_0006, WG_0007, WG_0134, WG_0001", -50.0f, "Walk", AIController.PathingType.PingPong, false, false);
        while (!Wait(0.25f))
            yield return 0;
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0095", 0.0f, "WG_0002, WG_0089, WG_0042, WG_0062, WG_0212", 50.0f, "Walk", AIController.PathingType.PingPong, false, false);
        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        
        SetAlertWaypoint("Enemy01", "WG_0188", 0.0f, "Hurry", true);
        SetAlertWaypoint("Enemy02", "WG_0191", 0.0f, "Hurry", true);
        while (!Wait(7.0f))
            yield return 0;
        SetTutorialText("$[301:Eliminate both hostiles patrolling the area.]", 15, 1);

        // WG_0095, the shared spawn point, is added as the escape waypoint only after the 7.0 wait
        // and the second instruction.
        AddEscapeWaypoint("WG_0095");

        // The two loops in sequence cover either kill order: if Enemy02 dies first, the second
        // loop finds it already dead on its first check and passes.
        while (IsAlive("Enemy01"))
            yield return 0;
        while (IsAlive("Enemy02"))
            yield return 0;
        while (!Wait(2.0f))
            yield return 0;
        SetMissionSuccessful();
        yield return 0; 
    }
    #endregion
} // Vegas_Script

/// <summary>
/// Two scouts that the script marks itself; a subscript waits for the right moment to unlock slow
/// motion and explain it.
/// </summary>
public class Vegas_Primary_004 : DesignLib
{
    public Vegas_Primary_004() { }

    /// <summary>
    /// Polls once per frame until either enemy is alert or EnemyCountEquals(1) holds, then runs one
    /// of two near-identical sequences and ends with yield break, so the unlock happens only once.
    /// The alert test comes first, so if both conditions hold on the same frame, the "both
    /// hostiles" text is shown.
    /// </summary>
    IEnumerator SubScript()
    {
        while (true)
        {
            if (IsAlert("Enemy01") || IsAlert("Enemy02"))
            {    
                SetTutorialText("", -1, -1);
                while(!Wait(0.05f, 1)) yield return 0;
                    UnlockSlowMo();
					ShowOnboarding("$[680:The Time Dilation Headset [TDH] is an experimental unit that... Press the button to use it.]", "leftdown", 0, "SlowMo", true);
					// Unlike the polled waits, this yields the object that
					// OnboardingController.WaitForAdvance returns directly.
					yield return OnboardingController.WaitForAdvance();
				while(!Wait(0.3f, 1)) yield return 0;
				SetTutorialText("$[770:Take down both hostiles]", 7, 1);
				yield break;
            }
			else if (EnemyCountEquals(1))
            {    
                // This branch is reached when EnemyCountEquals(1) holds and neither enemy is
                // alert, so the follow-up text names only the second hostile.
                SetTutorialText("", -1, -1);
                while(!Wait(0.05f, 1)) yield return 0;
                    UnlockSlowMo();
					ShowOnboarding("$[680:The Time Dilation Headset is an experimental unit that... Press the button to use it.]", "leftdown", 0, "SlowMo", true);
					yield return OnboardingController.WaitForAdvance();
				while(!Wait(0.3f, 1)) yield return 0;
                SetTutorialText("$[762:Take down second hostile]", 7, 1);
				yield break;
            }
            yield return 0;
        }
    }	
	
    #region Mission Script
    public override IEnumerator MissionScript()
    {

		// ResetSlowMo runs before anything else, and UnlockSlowMo is called only from SubScript.
		ResetSlowMo();	
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        // The escape waypoint WG_0461 is registered before spawning; both scouts also use it as
        // their alert waypoint and as the last stop of their routes.
        AddEscapeWaypoint("WG_0461");
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
            
        // Each scout's start and destination are the same waypoint; its actual route is queued by
        // the AddLocation calls after the intros. OmniscientPerception is applied to each scout.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0472", 0.0f, "WG_0472", 0.0f, "Walk", AIController.PathingType.Once, true, false);
		SetAlertWaypoint("Enemy01", "WG_0461", 0.0f, "Hurry", false);
		SetAsObjective("Enemy01");
        OmniscientPerception("Enemy01");
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0454", 0.0f, "WG_0454", 0.0f, "Walk", AIController.PathingType.Once, true, false);
		SetAlertWaypoint("Enemy02", "WG_0461", 0.0f, "Hurry", false);
		SetAsObjective("Enemy02");
        OmniscientPerception("Enemy02");

        while (PlayIntros())
            yield return 0;

		// The subscript is launched only after the intros finish, so its alert and count checks
		// cannot fire during them.
		GameScript.LaunchSubscript(SubScript());

        SetTutorialText("$[304:Looks like they've sent out some scouts..]", 7, 1);
        while (!Wait(0.5f))
            yield return 0;
        // MarkEnemy marks both scouts from the script, whereas in 001 to 003 the player does the
        // marking.
        MarkEnemy("Enemy01");
        MarkEnemy("Enemy02");
        AddLocation("Enemy01", "WG_0467", "Walk", 0.0f, false, false, 0.0f);
        // Enemy01's middle stop takes 14.0, true and 140.0, and Enemy02's takes 15.0; both routes
        // end at WG_0461, the escape waypoint.
        AddLocation("Enemy01", "WG_0473", "Walk", 14.0f, false, true, 140.0f);
        AddLocation("Enemy01", "WG_0461", "Walk", 0.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WG_0460", "Walk", 0.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WG_0425", "Walk", 15.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WG_0461", "Walk", 0.0f, false, false, 0.0f);

        while (IsAlive("Enemy01"))
            yield return 0;
        while (IsAlive("Enemy02"))
            yield return 0;

        while (!Wait(2.0f))
            yield return 0;
        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script

/// <summary>
/// A SWAT squad advances while the player clears two guards in turn; the second guard spawns only
/// after the first dies.
/// </summary>
public class Vegas_Primary_005 : DesignLib
{
    public Vegas_Primary_005() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);
        AddEscapeWaypoint("WG_0096");
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        while (PlayIntros())
            yield return 0;
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0312", 0.0f, false);
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0307", 0.0f, false);
        // The squad members are made AI-proof and moved with AddLocation at each stage, so each
        // kill gates their advance: first to WG_0311 and WG_0308, then WG_0314 and WG_0315, then
        // WG_0096 and WG_0095.
        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);
        // Enemy01 starts and ends at WG_0018 and gets two queued stops, WG_0013 and then WG_0018
        // again, each with 3.0.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0018", -80, "WG_0018", -80, "Walk", AIController.PathingType.Once, true, false);
        AddLocation("Enemy01", "WG_0013", "Walk", 3.0f, false, false, 0.0f);
        AddLocation("Enemy01", "WG_0018", "Walk", 3.0f, false, false, 0.0f);

        SetAsObjective("Enemy01");
        SetAlertWaypoint("Enemy01", "WG_0096", 0.0f, "Hurry", false);
        SetTutorialText("$[307:We need you to clear the tangos in our way. Try not to kill the guard while he is in front of the doorway or his body might be seen.]", 12, 1);
        AddLocation("Squad01", "WG_0311", "Hurry", 0.0f, true, false, 0.0f);
        AddLocation("Squad02", "WG_0308", "Hurry", 0.0f, true, false, 0.0f);
        while (IsAlive("Enemy01"))
            yield return 0;
        SetTutorialText("$[308:The next target is going to call an alarm. Kill him quickly.]", 8, 1);
        // Enemy02 spawns right after Enemy01 dies, with no extra resource wait because
        // Male_Enemy_Basic_A is already loaded. NearSighted is applied to it, and its alert
        // waypoint is the same WG_0096 escape point.
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0095", 100, "WG_0095", 100, "Walk", AIController.PathingType.Once, true, false);
		NearSighted("Enemy02");
        SetAlertWaypoint("Enemy02", "WG_0096", 0.0f, "Hurry", false);
        SetAsObjective("Enemy02");
        AddLocation("Enemy02", "WG_0092", "Walk", 5.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WG_0095", "Walk", 5.0f, false, false, 0.0f);
        AddLocation("Squad01", "WG_0314", "Hurry", 0.0f, true, false, 0.0f);
        AddLocation("Squad02", "WG_0315", "Hurry", 0.0f, true, false, 0.0f);
        while (IsAlive("Enemy02"))
            yield return 0;
        AddLocation("Squad01", "WG_0096", "Hurry", 0.0f, true, false, 0.0f);
        AddLocation("Squad02", "WG_0095", "Hurry", 0.0f, true, false, 0.0f);
        SetTutorialText("$[309:That's all of them. Moving in.]", 10, 1);
        while (!Wait(2.0f))
            yield return 0;
        // The victory camera targets Squad01 between two 2.0 waits, before success is set.
        SetVictoryCamera("Squad01", 3.5f, 0.5f, 1.0f, 5.0f, 0.75f);
        while (!Wait(2.0f))
            yield return 0;

        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script

/// <summary>
/// A sync-shot tutorial: two aggressive enemies move into position, then the player marks both and
/// fires together with one squad mate, and the result picks which damage and aim settings follow.
/// </summary>
public class Vegas_Primary_006 : DesignLib
{
    public Vegas_Primary_006() { }

    /// <summary>
    /// Runs every frame until the KillSubscript bool is set. On each pass it reapplies
    /// TurnCrazyOnAlert to both enemies and enables combat on the survivor once one is dead.
    /// MissionScript sets the bool only when StartSyncShot returns true, so otherwise this loop
    /// keeps going.
    /// </summary>
    IEnumerator SubScript()
    {
        while (true)
        {
            // The bool is checked first on each pass, so once it is set the subscript ends before
            // touching either enemy again.
            if (GetBool("KillSubscript"))
                yield break;

            TurnCrazyOnAlert("Enemy01, Enemy02", 0);

			if (!IsAlive("Enemy01"))
			{
                EnableCombat("Enemy02", true);
				yield return 0;
			}
			if (!IsAlive("Enemy02"))
			{
                EnableCombat("Enemy01", true);
				yield return 0;
			}
			yield return 0;
        }
    }

    #region Mission Script
    public override IEnumerator MissionScript()
    {
        // The zoom slider and fire button start hidden; the slider comes back after the sync-shot
        // onboarding, and the fire button only when both enemies are marked.
        HideUIElements("Zoom Slider");
        HideUIElements("Fire Button");
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(false);
        AllowFinalBullet(false);
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0310", 0.0f, false);
        SetAIProof("Squad01", true);
        while (PlayIntros())
            yield return 0;
        while (!Wait(0.1f))
            yield return 0;

        AddLocation("Squad01", "WG_0306", "Hurry", 0.0f, true, true, 150.0f);
        SetTutorialText("$[312:Wait for the targets to get into position. Moving up.]", 5, 1);
        // The 1.0 wait between the two spawns staggers the enemies before the subscript starts.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0097", 0.0f, false);
        while (!Wait(1.0f))
            yield return 0;
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0098", 0.0f, false);

		GameScript.LaunchSubscript(SubScript());

        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        SetAlertWaypoint("Enemy01", "WG_0001", 55.0f, "Hurry", false);
        SetAlertWaypoint("Enemy02", "WG_0002", 0.0f, "Hurry", false);
        // Before the sync shot both enemies deal 0.4 damage with a 0.5 aim timer; both branches of
        // the outcome below replace these values.
        SetDamage("Enemy01", 0.4f);
        SetAimTimer("Enemy01", 0.5f);
        SetDamage("Enemy02", 0.4f);
        SetAimTimer("Enemy02", 0.5f);

		AddLocation("Enemy01", "WG_0030", "", 0.0f, false, false, 0.0f);
		AddLocation("Enemy02", "WG_0010", "Walk", 0.0f, false, true, -25.0f);
		// StartSyncShot is reached only after WaitOnMove has returned true for each enemy, in the
		// order Enemy01 then Enemy02.
		while (!WaitOnMove("Enemy01"))
			yield return 0;
		while (!WaitOnMove("Enemy02"))
			yield return 0;
		// If StartSyncShot returns false, the whole tutorial block is skipped and the script goes
		// straight to waiting until no enemies remain.
		if (StartSyncShot("Squad01", "Enemy01, Enemy02"))
		{
                // KillSubscript is set before the onboarding, so the subscript stops its per-frame
                // combat changes while the panel is shown.
                SetBool("KillSubscript", true);
                ShowOnboarding("$[682:Sync Shots require you to mark specific targets and time your shots with your squad mates.]|$[683:The first targets you mark are assigned to your squad and the final target is always yours.\n\nOnce the final target is marked a countdown will begin, take your shot when the timer says Fire!]", "left", 0, "", true, true, "");
                yield return OnboardingController.WaitForAdvance();
                ShowUIElements("Zoom Slider");
                SetHitPoints("Enemy01", 1.0f);
                SetHitPoints("Enemy02", 1.0f);
				
				AllowMarking(true);
				// DisableCrazyOnAlert(0) pairs with the TurnCrazyOnAlert(..., 0) calls that the
				// subscript made every frame.
				DisableCrazyOnAlert(0);		
				// This loop runs each frame while the sync shot is in progress. Because the text
				// call goes through RunOnce with the key "OnMyGo", it is not simply set on every
				// pass while both enemies are marked.
				while (SyncShotInProgress())
				{
                    if (IsMarked("Enemy01") && IsMarked("Enemy02"))
                    {
                        ShowUIElements("Fire Button");					
						if (RunOnce("OnMyGo"))
							SetTutorialText("$[313:Confirmed.  On my go.]", 5, 1); 
                    }
					yield return 0;
				}
				// On success the enemies' damage drops to 0.001 with a slower 1.5 aim timer, and
				// the squad member gets 0.95 damage and leaves cover to fight. On failure the
				// squad member loses AI-proofing, and the enemies get full 1.0 damage, a 0.005 aim
				// timer, hyper-alert vision and combat.
				if (SyncShotSuccessful())
                {
					SetDamage("Enemy01", 0.001f); 
					SetDamage("Enemy02", 0.001f);
					SetDamage("Squad01", 0.95f);
                    SetAimTimer("Enemy01", 1.5f);
                    SetAimTimer("Enemy02", 1.5f);
                    SetOffCover("Squad01");
                    EnableCombat("Squad01", true);
				}
				else
                {
                    SetAIProof("Squad01", false);
                    HyperAlertVision("Enemy01");
					HyperAlertVision("Enemy02");
                    SetOffCover("Squad01");
                    SetDamage("Enemy01", 1.0f);
                    SetDamage("Enemy02", 1.0f);
                    SetAimTimer("Enemy01", 0.005f);
                    SetAimTimer("Enemy02", 0.005f);
                    EnableCombat("Enemy01", true);
                    EnableCombat("Enemy02", true);
				}				
		}			
		
        while (!Wait(2.0f))
            yield return 0;
        // EnemyCountGreaterThan(0) is the end condition here instead of per-name IsAlive loops, so
        // the same wait serves both outcomes and the skipped branch.
        while (EnemyCountGreaterThan(0))
            yield return 0;
        SetTutorialText("$[314:Nice shooting.]", 4, 1);
        SetVictoryCamera("Enemy02", 1.0f, 0.5f, 0.5f, 8.0f, 0.75f);
        while (!Wait(3.0f))
            yield return 0;

        SetMissionSuccessful();
        yield return 0; 
    }
    #endregion
} // Vegas_Script

/// <summary>
/// A VIP hunt: Enemy01 is the golden-bullet target among three walkers, and its death alone ends
/// the mission through the subscript.
/// </summary>
public class Vegas_Primary_007 : DesignLib
{
    public Vegas_Primary_007() { }

    /// <summary>
    /// Waits for Enemy01 to die, pauses, then calls SetMissionSuccessful and KillAllScripts. This
    /// is the only place this mission succeeds, because MissionScript ends after the marking
    /// prompt.
    /// </summary>
    IEnumerator SubScript()
    {
		while (IsAlive("Enemy01"))
			yield return 0;
        while (!Wait(0.5f, 1))
			yield return 0;
		
		SetMissionSuccessful();
		KillAllScripts();
    }
	
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        AddEscapeWaypoint("WG_0172");
        // Here the intros play before any resource wait, and the squad spawns as soon as
        // Male_Swat_A is ready, before Male_Enemy_Basic_A is checked.
        while (PlayIntros())
            yield return 0;
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0163", 0.0f, false);
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0170", 0.0f, "WG_0169", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);

		// The subscript starts right after Enemy01 spawns, so a kill at any later step still ends
		// the mission.
		GameScript.LaunchSubscript(SubScript());

        SetAlertWaypoint("Enemy01", "WG_0172", 0.0f, "Hurry", true);
        SetVIP("Enemy01", "VIP");
        SetAsObjective("Enemy01");
        // Enemy01 is the VIP, objective and golden-bullet target; Enemy02 and Enemy03 spawn as
        // aggressive but are never made objectives, and nothing waits on their deaths.
        SetGoldenBulletTarget("Enemy01");
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0169", 0.0f, "WG_0167", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0327", 0.0f, "WG_0328", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);
        
        SetTutorialText("$[316:Some missions will require you to find and eliminate one or more high priority targets.]", 15, 1);
        // Routes are queued only after WaitOnMove returns true for all three enemies and a 2.0
        // wait passes, then staggered by 1.0 waits.
        while (!WaitOnMove("Enemy01"))
            yield return 0;
        while (!WaitOnMove("Enemy02"))
            yield return 0;
        while (!WaitOnMove("Enemy03"))
            yield return 0;
        while (!Wait(2.0f))
            yield return 0;
        AddLocation("Enemy01", "WG_0204", "Walk", 5.0f, false, false, 0.0f);
        AddLocation("Enemy01", "WG_0169", "Walk", 5.0f, false, false, 0.0f);
        while (!Wait(1.0f))
            yield return 0;
        AddLocation("Enemy02", "WG_0168", "Walk", 6.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WG_0167", "Walk", 6.0f, false, false, 0.0f);
        while (!Wait(1.0f))
            yield return 0;
        AddLocation("Enemy03", "WG_0327", "Walk", 3.0f, false, false, 0.0f);
        AddLocation("Enemy03", "WG_0328", "Walk", 3.0f, false, false, 0.0f);
        HyperAlertVision("Enemy01");
        AddLocation("Squad01", "WG_0166", "Hurry", 0.0f, true, false, 0.0f);

        while (!Wait(2.0f))
            yield return 0;
        SetTutorialText("Hold your optics over the tangos to mark them. Your target will be marked with a star.", 15, 1);

        // After Enemy01 is marked the last text is set and MissionScript returns, leaving the
        // subscript to finish the mission.
        while (!IsMarked("Enemy01"))
            yield return 0;

        SetTutorialText("$[317:That's your target. Take him down.]", 15, 1); 
        yield return 0; 
    }
    #endregion
} // Vegas_Script

/// <summary>
/// Two scripted snipers, with the optics mode unlocked and explained; they are put into combat only
/// after one of them is killed.
/// </summary>
public class Vegas_Primary_008 : DesignLib
{
    public Vegas_Primary_008() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        while (PlayIntros())
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Sniper_A"))
            yield return 0;
        // Both snipers use AIArchetype.Scripted and WB_ waypoints; Enemy01 moves once to WB_0045,
        // while Enemy02 goes to WB_0071 and back to WB_0036.
        Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WB_0106", 0.0f, "WB_0106", 0.0f, "Walk", AIController.PathingType.Once, true, false);
        AddLocation("Enemy01", "WB_0045", "Walk", 0.0f, false, true, 45.0f);
        Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WB_0036", 0.0f, "WB_0036", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);
        AddLocation("Enemy02", "WB_0071", "Walk", 0.0f, false, false, 0.0f);
        AddLocation("Enemy02", "WB_0036", "Walk", 0.0f, false, false, 0.0f);

        while (!Wait(0.2f))
            yield return 0;
        SetTutorialText("$[686:Watch out for hostile snipers.]", 2, 1);

        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        while (!Wait(2.25f))
            yield return 0;
        // UnlockThermal runs right before the onboarding that is passed "VisionMode", and the
        // script yields WaitForAdvance before the second panel.
        UnlockThermal();
		ShowOnboarding("$[684:The Optic Array combines sonar and infrared fields of vision with extrapolated US satellite telemetry creating a single visual readout that identifies all hostile threats, strategic advantages, and combat relevant elements in the field.\n\nPress the button to use it.]", "leftdown", 0, "VisionMode", true);
		yield return OnboardingController.WaitForAdvance();
        while (!Wait(0.2f))
			yield return 0;
		// This second onboarding is called once and not polled, so the script moves straight on to
		// watching the snipers.
		ShowOnboarding("$[685:Use Optics whle zoomed in to find hidden or well camouflaged threats.\n\nMarking is faster with your Optics active, mark discovered targets to locate them easier later during a mission.]", "left", 8);
        
        // Because of the &&, the loop ends as soon as either sniper dies. Combat is then enabled
        // on Enemy01 and, 1.0 later, on Enemy02, whichever one died, and both are then awaited.
        while (IsAlive("Enemy01") && IsAlive("Enemy02")) 
            yield return 0;
        while (!Wait(1.0f))
            yield return 0;
        EnableCombat("Enemy01", true);
        while (!Wait(1.0f))
            yield return 0;
        EnableCombat("Enemy02", true);
        while (IsAlive("Enemy01"))
            yield return 0;
        while (IsAlive("Enemy02"))
            yield return 0;
        while (!Wait(2.0f))
            yield return 0;

        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script

/// <summary>
/// A squad-supported hunt where only the VIP tech Enemy01 must die; three other enemies, one of
/// them a sniper, are added around it.
/// </summary>
public class Vegas_Primary_009 : DesignLib
{
    public Vegas_Primary_009() { }
    #region Mission Script
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0187", 0.0f, true);
        while (PlayIntros())
            yield return 0;
        while (!Wait(0.5f))
            yield return 0;

        SetTutorialText("$[322:The tangos have sent a tech out to close the main doors. Find him and take him out.]", 10, 1);
        // WG_0322 is added as an escape waypoint here and again after Enemy01 spawns, and it is
        // also Enemy01's alert waypoint.
        AddEscapeWaypoint("WG_0322");
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WG_0321", 0.0f, "WG_0317", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);
		HyperAlertVision("Enemy01");
        SetAlertWaypoint("Enemy01", "WG_0322", 0.0f, "Hurry", true);
        AddEscapeWaypoint("WG_0322");
        SetVIP("Enemy01", "VIP");
        SetAsObjective("Enemy01");
        SetGoldenBulletTarget("Enemy01");
        // Enemy02 is never given an AddLocation route; only its alert waypoint WG_0407 is set.
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0318", 50, "WG_0318", 50, "Walk", AIController.PathingType.Once, true, false);
        SetAlertWaypoint("Enemy02", "WG_0407", 0.0f, "Hurry", false);
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0319", 0.0f, "WG_0403", 0.0f, "Walk", AIController.PathingType.PingPong, true, false);
        SetAlertWaypoint("Enemy03", "WG_0119", 0.0f, "Hurry", false);
        while (!IsResourceReady("Male_Enemy_Sniper_A"))
            yield return 0;

        Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WG_0184", -70, "WG_0184", -70, "Walk", AIController.PathingType.Once, true, false);

        while (!Wait(5.0f))
            yield return 0;
        AddLocation("Enemy01", "WG_0321", "Walk", 3.0f, false, false, 0.0f);
        AddLocation("Enemy01", "WG_0317", "Walk", 8.0f, false, false, 0.0f);
        AddLocation("Enemy03", "WG_0319", "Walk", 5.0f, false, false, 0.0f);
        AddLocation("Enemy03", "WG_0403", "Walk", 5.0f, false, false, 0.0f);
        AddLocation("Enemy04", "WG_0186", "Hurry", 0.0f, false, false, 0.0f);
        
        // The sniper's combat is enabled only after WaitOnMove returns true for it, following its
        // "Hurry" move to WG_0186.
        while (!WaitOnMove("Enemy04"))
            yield return 0;

        EnableCombat("Enemy04", true);
        // Only Enemy01's death is awaited, so the mission succeeds even if Enemy02 to Enemy04 are
        // still alive.
        while (IsAlive("Enemy01"))
            yield return 0;
        while (!Wait(2.0f))
            yield return 0;

        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
} // Vegas_Script
