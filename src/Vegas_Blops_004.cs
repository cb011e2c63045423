/*
 * Runs a two-part mission: first clearing guards and two security-camera props, then defending the
 * group that comes out from an ambush. MissionScript advances by polling IsAlive, WaitOnMove and
 * Wait, yielding on each pass, and switches the squads' AIProof flag around their moves. SubScript
 * is launched only after Enemy03 and Enemy04 exist. It shares the KillSubscript flag with the main
 * script and stops once the main script sets that flag at the start of the sync shot.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Blops_004 : DesignLib
{
    //***************** SUBSCRIPT *****************
    private IEnumerator SubScript()
    {
        // The flag is checked first on each pass, so once MissionScript sets it, the coroutine
        // ends on its next resumption without touching the enemies again.
        while (true)
        {
            if (GetBool("KillSubscript"))
                yield break;

            // Group index 0 pairs with DisableCrazyOnAlert(0) in the sync-shot block; the return
            // value is ignored here.
            TurnCrazyOnAlert("Enemy03, Enemy04", 0);

            // If Enemy03 dies before the shot, both squads lose AIProof and Enemy04 gets hyper
            // alert vision and damage 1.0; the next block is the mirror case. Each block yields,
            // so a pass with both enemies dead yields three times.
            if (!IsAlive("Enemy03"))
            {
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                HyperAlertVision("Enemy04");
                SetDamage("Enemy04", 1.0f);
                yield return 0;
            }

            if (!IsAlive("Enemy04"))
            {
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                HyperAlertVision("Enemy03");
                SetDamage("Enemy03", 1.0f);
                yield return 0;
            }

            yield return 0;
        }
    }

    //***************** MAIN SCRIPT *****************
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
		AllowFinalBullet(false);

        // load 
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        while (!IsResourceReady("SecurityCamera_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;

        while (!Wait(1.0f, 0))
            yield return 0;

        EnableWaypointLock(false);

        // wait for intros to play
        while (PlayIntros())
            yield return 0;

        // objective tutorial
        SetTutorialText("$[454:We need to get to the door on the other side of this building. Take out guards and security cameras to clear us a path.]", 12.0f, 1);

        // the heroes show up
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0131", 0.0f, true);
        // Squads start at damage 0.1 with AIProof on; the script turns the flag off while they
        // move and back on while they hold a position.
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0130", 0.0f, true);
        SetDamage("Squad01", 0.1f);
        SetDamage("Squad02", 0.1f);
        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);

        // create baddies
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "BO_0009", 0.0f, false);

        // create security cams
        SpawnProp("Cam01", "SecurityCamera_A", new Vector3(-20.872f, 7.739f, 40.830f), 0.0f, 0.0f);
        // The cameras are props placed at literal world positions rather than waypoint names; both
        // are registered as objectives alongside Enemy01.
        SpawnProp("Cam02", "SecurityCamera_A", new Vector3(-19.469f, 4.889f, 20.45f), 90.0f, 0.0f);
        SetAsObjective("Cam01");
        SetAsObjective("Cam02");
        SetAsObjective("Enemy01");

        while (!Wait(1.0f, 0))
            yield return 0;

        // make dude walk out and destroy squad, once
        AddLocation("Enemy01", "BO_0019", "Walk", 0.0f, false, false, 0.0f);

        // wait for enemy to be killed
        while (IsAlive("Enemy01"))
            yield return 0;

        SetAIProof("Squad01", false);
        AddLocation("Squad01", "BO_0009", "Hurry", 0.0f, true, true, 90.0f);
        SetAIProof("Squad02", false);
        AddLocation("Squad02", "BO_0010", "Hurry", 0.0f, true, true, 90.0f);

        // create another baddy
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "BO_0020", 0.0f, false);
        SetAsObjective("Enemy02");

        while (!Wait(1.0f, 0))
            yield return 0;

        // move him out
        AddLocation("Enemy02", "BO_0022", "Walk", 0.0f, false, false, 0.0f);

        // The two move waits are sequential, so both squads must arrive before AIProof is
        // restored.
        while (!WaitOnMove("Squad01", 0))
            yield return 0;

        while (!WaitOnMove("Squad02", 0))
            yield return 0;

        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);

        while (IsAlive("Enemy02"))
            yield return 0;

        // move heroes
        AddLocation("Squad01", "BO_0003", "Hurry", 0.0f, true, true, -45.0f);
        SetAIProof("Squad01", false);
        AddLocation("Squad02", "BO_0004", "Hurry", 0.0f, true, true, -45.0f);
        SetAIProof("Squad02", false);

        // wait
        while (!WaitOnMove("Squad01", 0))
            yield return 0;

        while (!WaitOnMove("Squad02", 0))
            yield return 0;

        // Marking is turned off before the pair appears and turned back on only inside the
        // sync-shot block.
        AllowMarking(false);
        SetTutorialText("$[455:Wait for the tangos to exit the building. Synchronize fire to take them down fast.]", 10.0f, 1);

        // create two wandering enemies
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0014", 0.0f, "BO_0015", 30.0f, "Walk", AIController.PathingType.Once, true, false);
        SetAsObjective("Enemy03");
        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);

        while (!Wait(1.5f, 0))
            yield return 0;

        Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0014", 0.0f, "BO_0002", 60.0f, "Walk", AIController.PathingType.Once, true, false);
        // Launched only after both group-0 enemies are spawned.
        GameScript.LaunchSubscript(SubScript());
        SetAsObjective("Enemy04");

        while (!WaitOnMove("Enemy03", 0))
            yield return 0;

        while (!WaitOnMove("Enemy04", 0))
            yield return 0;

        if (StartSyncShot("Squad01, Squad02", "Enemy03, Enemy04"))
        {
            AllowMarking(true);
            DisableCrazyOnAlert(0);
            // From here the subscript exits, so a kill during the shot no longer triggers its
            // hardening blocks.
            SetBool("KillSubscript", true);
            SetHitPoints("Enemy03", 1.0f);
            SetHitPoints("Enemy04", 1.0f);

            while (SyncShotInProgress())
            {
                if (IsMarked("Enemy03") && IsMarked("Enemy04") && RunOnce("OnMyGo"))
                {
                    SetTutorialText("$[456:Confirmed.  On my go.]", 5.0f, 0);
                }

                yield return 0;
            }

            // Only failure is handled. The enemies get aim 0.01 and damage 1.0, and the squads
            // drop to damage 0.01 and lose AIProof. On success the squads keep damage 0.1 and the
            // AIProof set before the pair spawned.
            if (!SyncShotSuccessful())
            {
                PanicAttack("Enemy03");
                PanicAttack("Enemy04");
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                HyperAlertVision("Enemy03");
                HyperAlertVision("Enemy04");
                SetAimTimer("Enemy03", 0.01f);
                SetAimTimer("Enemy04", 0.01f);
                SetDamage("Enemy03", 1.0f);
                SetDamage("Enemy04", 1.0f);
                SetDamage("Squad01", 0.01f);
                SetDamage("Squad02", 0.01f);
            }

            SetOffCover("Squad01");
            SetOffCover("Squad02");
            EnableCombat("Enemy03", true);
            EnableCombat("Enemy04", true);
            EnableCombat("Squad01", true);
            EnableCombat("Squad02", true);
        }

        // Counts every enemy, so the exit walk starts only when none remain.
        while (EnemyCountGreaterThan(0))
            yield return 0;

        SetTutorialText("$[457:All clear. We're moving in.]", 6.0f, -1);
        SetMovementData("Squad01", "VaultToHurry");
        AddLocation("Squad01", "BO_0014", "Hurry", 0.0f, false, false, 0.0f);
        SetMovementData("Squad02", "VaultToHurry");
        AddLocation("Squad02", "BO_0014", "Hurry", 0.0f, false, false, 0.0f);

        while (!WaitOnMove("Squad01", 0))
            yield return 0;

        // Each squad is unspawned as soon as its own walk to BO_0014 completes.
        GameScript.Unspawn("Squad01");

        while (!WaitOnMove("Squad02", 0))
            yield return 0;

        GameScript.Unspawn("Squad02");

        while (!Wait(5.0f, 0))
            yield return 0;

        SetTutorialText("$[458:We've got Dr. Li. We're on our way out.]", 8.0f, 1);

        // big entrance
        Spawn("Squad03", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0014", 0.0f, false);
        // Squad03, Squad04 and DrLi spawn at BO_0014, where the first squads walked in, staggered
        // by waits of 1.0 and 0.5.
        AddLocation("Squad03", "BO_0017", "Hurry", 0.0f, false, false, 0.0f);

        while (!Wait(1.0f, 0))
            yield return 0;

        Spawn("Squad04", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0014", 0.0f, false);
        AddLocation("Squad04", "BO_0018", "Hurry", 0.0f, false, false, 0.0f);

        while (!Wait(0.5f, 0))
            yield return 0;

        Spawn("DrLi", "Female_Hostage_A", AIArchetype.Watcher_Runner, "BO_0014", 0.0f, false);
        AddLocation("DrLi", "BO_0016", "Hurry", 0.0f, false, false, 0.0f);

        while (!Wait(1.0f, 0))
            yield return 0;

        while (!WaitOnMove("Squad01", 0))
            yield return 0;

        while (!WaitOnMove("Squad02", 0))
            yield return 0;

        // create tangos red dot to alley
        Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WG_0135", 0.0f, false);
        // Enemy05 and Enemy06 start at WG_0135, separated by Wait(2.0), and Enemy07 starts at
        // BO_0025. All three are Scripted and get combat only after their own move completes.
        AddLocation("Enemy05", "WG_0132", "Hurry", 0.0f, false, false, 0.0f);
        SetAsObjective("Enemy05");

        while (!Wait(2.0f, 0))
            yield return 0;

        Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WG_0135", 0.0f, false);
        AddLocation("Enemy06", "WG_0427", "Hurry", 0.0f, false, false, 0.0f);
        SetAsObjective("Enemy06");

        while (!Wait(0.5f, 0))
            yield return 0;

        // create tango behind squad heading out
        Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Scripted, "BO_0025", 0.0f, false);
        AddLocation("Enemy07", "BO_0026", "Hurry", 0.0f, false, false, 0.0f);
        SetAsObjective("Enemy07");

        // wait until they're ready
        while (!WaitOnMove("Enemy05", 0))
            yield return 0;

        // ambush!
        SetTutorialText("$[459:We're under attack! Take these mercs out!]", 6.0f, -1);
        // Combat is switched on in stages: Enemy05 first, the escort squads once they reach
        // BO_0027 and BO_0028, then Enemy06 and Enemy07 as each arrives.
        EnableCombat("Enemy05", true);
        AddLocation("Squad03", "BO_0027", "Hurry", 0.0f, true, false, 0.0f);
        AddLocation("Squad04", "BO_0028", "Hurry", 0.0f, true, false, 0.0f);
        AddLocation("DrLi", "BO_0162", "Hurry", 0.0f, true, false, 0.0f);

        while (!WaitOnMove("Squad03", 0))
            yield return 0;

        while (!WaitOnMove("Squad04", 0))
            yield return 0;

        EnableCombat("Squad03", true);
        EnableCombat("Squad04", true);

        while (!WaitOnMove("Enemy06", 0))
            yield return 0;

        EnableCombat("Enemy06", true);

        while (!WaitOnMove("Enemy07", 0))
            yield return 0;

        EnableCombat("Enemy07", true);
        // Final bullet, disabled at mission start, is allowed only once the last ambusher has
        // combat enabled.
        AllowFinalBullet(true);

        while (EnemyCountGreaterThan(0))
            yield return 0;

        while (!Wait(3.0f, 0))
            yield return 0;

        SetMissionSuccessful();

        yield return 0;
    }
}
