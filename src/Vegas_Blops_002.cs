/*
 * Runs a staged hostage rescue as two coroutines. SubScript, launched first, checks three enemy
 * groups on every pass. MissionScript loads resources, spawns seven enemies and four hostages,
 * then clears the groups in the order 0, 2, 1 through three synchronized shots. Each shot passes
 * its group index to DisableCrazyOnAlert, and its outcome picks one of two tuning branches.
 * Between steps the script polls IsAlive, Wait or WaitOnEnterWP and yields on each pass, so the
 * next step starts only once the condition holds. The mission ends when no enemies remain.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Blops_002 : DesignLib
{
    //***************** SUBSCRIPT *****************
    private IEnumerator SubScript()
    {
        // Loops with one yield per pass and no exit, so the three group checks are re-run on every
        // resumption for as long as the coroutine is driven.
        while (true)
        {
            // The second argument is a group index, and the matching sync shot later passes the
            // same index to DisableCrazyOnAlert: 0 for Enemy01/02, 1 for Enemy03/04/07 and 2 for
            // Enemy05/06. When the check returns true, that group's hostage loses the AIProof flag
            // set at spawn, and each of its enemies gets an aim timer of 0.75.
            if (TurnCrazyOnAlert("Enemy01, Enemy02", 0))
            {
                SetAIProof("Hostage01", false);
                SetAimTimer("Enemy01", 0.75f);
                SetAimTimer("Enemy02", 0.75f);
            }

            // Hostage02 is not released by any group check here; only the failed branch of the
            // third sync shot clears its flag.
            if (TurnCrazyOnAlert("Enemy03, Enemy04, Enemy07", 1))
            {
                SetAIProof("Hostage03", false);
                SetAimTimer("Enemy03", 0.75f);
                SetAimTimer("Enemy04", 0.75f);
                SetAimTimer("Enemy07", 0.75f);
            }

            if (TurnCrazyOnAlert("Enemy05, Enemy06", 2))
            {
                SetAIProof("Hostage04", false);
                SetAimTimer("Enemy05", 0.75f);
                SetAimTimer("Enemy06", 0.75f);
            }

            yield return 0;
        }
    }

    //***************** MAIN SCRIPT *****************
    public override IEnumerator MissionScript()
    {
        GameScript.LaunchSubscript(SubScript());

        SetCamera("Camera_Position_A", true, false);
        // Marking stays off until a sync shot starts; AllowMarking(true) is called only inside the
        // StartSyncShot blocks.
        AllowMarking(false);
		AllowFinalBullet(false);

        // load 
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        // The four resource waits run in sequence, so spawning begins only after every model used
        // below reports ready.
        while (!IsResourceReady("Male_Hostage_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Sniper_A"))
            yield return 0;

        // spawn hostiles
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0037", -45.0f, false);
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0040", -45.0f, false);
        Spawn("Hostage01", "Male_Hostage_A", AIArchetype.Scripted, "BO_0039", 0.0f, false);
        Spawn("Hostage02", "Male_Hostage_A", AIArchetype.Scripted, "BO_0041", 0.0f, false);
        // Hostages start AIProof; only the subscript or a failed sync shot clears the flag.
        SetAIProof("Hostage01", true);
        SetAIProof("Hostage02", true);

        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0036", 0.0f, false);
        Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0035", 0.0f, false);
        Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0033", 0.0f, false);
        Spawn("Hostage03", "Male_Hostage_A", AIArchetype.Scripted, "BO_0034", 0.0f, false);
        SetAIProof("Hostage03", true);
        Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0029", 0.0f, false);
        Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0032", 0.0f, false);
        Spawn("Hostage04", "Male_Hostage_A", AIArchetype.Scripted, "BO_0031", 0.0f, false);
        SetAIProof("Hostage04", true);

        // All seven enemies start at damage 0.5; a failed sync shot raises its own targets to 1.0.
        SetDamage("Enemy01", 0.5f);
        SetDamage("Enemy02", 0.5f);
        SetDamage("Enemy03", 0.5f);
        SetDamage("Enemy04", 0.5f);
        SetDamage("Enemy05", 0.5f);
        SetDamage("Enemy06", 0.5f);
        SetDamage("Enemy07", 0.5f);

        // wait for intro
        while (PlayIntros())
            yield return 0;

        SetTutorialText("$[431:They're covering all entry points and holding hostages. \n\nWe'll play this safe and rescue the hotages one by one, starting with the hotel entrance on the left.]", 12.0f, 1);

        // Squad02 paths once from BO_0042 to BO_0049; the wait below polls for that same end point
        // before the first shot is offered.
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0042", 0.0f, "BO_0049", -45.0f, "Hurry", AIController.PathingType.Once, false, true);
        SetAIProof("Squad02", true);
        SetDamage("Squad02", 0.45f);

        while (!WaitOnEnterWP("Squad02", "BO_0049", 0))
            yield return 0;

        // If StartSyncShot returns false, the whole block is skipped and Enemy01/02 keep their
        // spawn tuning, but the IsAlive waits after it still hold the script until both are dead.
        if (StartSyncShot("Squad02", "Enemy01, Enemy02"))
        {
            AllowMarking(true);
            DisableCrazyOnAlert(0);
            SetBool("KillSubscript", true);

            SetHitPoints("Enemy01", 1.0f);
            SetHitPoints("Enemy02", 1.0f);

            while (SyncShotInProgress())
            {
                // RunOnce is last in the && chain, so it is evaluated only on passes where both
                // targets are marked.
                if (IsMarked("Enemy01") && IsMarked("Enemy02") && RunOnce("OnMyGo"))
                {
                    SetTutorialText("$[387:Confirmed.  On my go.]", 5.0f, 1);
                }

                yield return 0;
            }

            // The branches mirror each other. On failure the hostage is released, the enemies get
            // aim 0.30 and damage 1.0, and Squad02 gets aim 10.0 and damage 0.01. On success
            // Squad02 gets aim 0.1 and damage 0.5, and the enemies get aim 10.0. Both paths then
            // open combat.
            if (!SyncShotSuccessful())
            {
                SetAIProof("Hostage01", false);
                PanicAttack("Enemy01");
                PanicAttack("Enemy02");
                SetAimTimer("Squad02", 10.0f);
                HyperAlertVision("Enemy01");
                HyperAlertVision("Enemy02");
                SetAimTimer("Enemy01", 0.30f);
                SetAimTimer("Enemy02", 0.30f);
                SetDamage("Enemy01", 1.0f);
                SetDamage("Enemy02", 1.0f);
                SetDamage("Squad02", 0.01f);
            }
            else
            {
                SetAimTimer("Squad02", 0.1f);
                SetDamage("Squad02", 0.5f);
                SetAimTimer("Enemy01", 10.0f);
                SetAimTimer("Enemy02", 10.0f);
            }

            SetOffCover("Squad02");
            EnableCombat("Squad02", true);
            EnableCombat("Enemy01", true);
            EnableCombat("Enemy02", true);
        }

        // The two waits run back to back, so the script continues only once both are dead,
        // whichever dies first.
        while (IsAlive("Enemy01"))
            yield return 0;

        while (IsAlive("Enemy02"))
            yield return 0;

        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "BO_0131", 90.0f, true);
        SetDamage("Squad01", 0.45f);
        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);

        while (!Wait(0.5f, 0))
            yield return 0;

        SetTutorialText("$[433:Nicely done! Moving up.]", 3.0f, 1);
        AddLocation("Squad02", "BO_0070", string.Empty, 0.0f, false, false, 0.0f);

        while (!Wait(3.5f, 0))
            yield return 0;

        SetTutorialText("$[434:Now assist my squad mate with the hostiles over at the street entrance to the far right.]", 6.0f, 1);

        while (!Wait(1.0f, 0))
            yield return 0;

        // Same sync-shot pattern, with Squad01 against group 2; a failed shot releases Hostage04.
        if (StartSyncShot("Squad01", "Enemy05, Enemy06"))
        {
            AllowMarking(true);
            DisableCrazyOnAlert(2);
            SetBool("KillSubscript", true);

            SetHitPoints("Enemy05", 1.0f);
            SetHitPoints("Enemy06", 1.0f);

            while (SyncShotInProgress())
            {
                if (IsMarked("Enemy05") && IsMarked("Enemy06") && RunOnce("OnMyGo"))
                {
                    SetTutorialText("$[387:Confirmed.  On my go.]", 5.0f, 1);
                }

                yield return 0;
            }

            if (!SyncShotSuccessful())
            {
                SetAIProof("Hostage04", false);
                PanicAttack("Enemy05");
                PanicAttack("Enemy06");
                SetAimTimer("Squad01", 10.0f);
                HyperAlertVision("Enemy05");
                HyperAlertVision("Enemy06");
                SetAimTimer("Enemy05", 0.3f);
                SetAimTimer("Enemy06", 0.3f);
                SetDamage("Enemy05", 1.0f);
                SetDamage("Enemy06", 1.0f);
                SetDamage("Squad01", 0.01f);
            }
            else
            {
                SetAimTimer("Squad01", 0.1f);
                SetDamage("Squad01", 0.5f);
                SetAimTimer("Enemy05", 10.0f);
                SetAimTimer("Enemy06", 10.0f);
            }

            SetOffCover("Squad01");
            EnableCombat("Squad01", true);
            EnableCombat("Enemy05", true);
            EnableCombat("Enemy06", true);
        }

        while (IsAlive("Enemy05"))
            yield return 0;

        while (IsAlive("Enemy06"))
            yield return 0;

        SetAIProof("Squad01", true);

        while (!Wait(0.5f, 0))
            yield return 0;

        // Squad01 sprints toward BO_0067, but its arrival is checked only after both snipers are
        // dead.
        AddLocation("Squad01", "BO_0067", "Sprint", 0.0f, false, false, 0.0f);

        while (!Wait(1.0f, 0))
            yield return 0;

        SetTutorialText("$[436:Great work, now keep him covered while he moves into position near me.]", 6.0f, 1);

        while (!Wait(1.0f, 0))
            yield return 0;

        // Sniper01 paths once to WB_0069 and gets combat only on arrival. Sniper02 spawns only
        // after Sniper01 dies, so the snipers come one at a time.
        Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0074", 0.0f, "WB_0069", 0.0f, "Hurry", AIController.PathingType.Once, true, false);

        while (!WaitOnEnterWP("Sniper01", "WB_0069", 0))
            yield return 0;

        EnableCombat("Sniper01", true);

        while (IsAlive("Sniper01"))
            yield return 0;

        Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0102", 0.0f, "WB_0099", 0.0f, "Hurry", AIController.PathingType.Once, true, false);

        while (!WaitOnEnterWP("Sniper02", "WB_0099", 0))
            yield return 0;

        EnableCombat("Sniper02", true);

        while (IsAlive("Sniper02"))
            yield return 0;

        while (!WaitOnEnterWP("Squad01", "BO_0067", 0))
            yield return 0;

        while (!Wait(1.0f, 0))
            yield return 0;

        SetTutorialText("$[437:OK, we're both in position, lets finish this!]", 3.0f, 1);

        while (!Wait(1.0f, 0))
            yield return 0;

        // Both squads share the last shot on group 1. A failed shot releases Hostage02 and
        // Hostage03 together and applies the 0.3 / 1.0 / 0.01 / 10.0 tuning to all five
        // characters.
        if (StartSyncShot("Squad01, Squad02", "Enemy03, Enemy04, Enemy07"))
        {
            AllowMarking(true);
            DisableCrazyOnAlert(1);
            SetBool("KillSubscript", true);

            SetHitPoints("Enemy03", 1.0f);
            SetHitPoints("Enemy04", 1.0f);
            SetHitPoints("Enemy07", 1.0f);

            while (SyncShotInProgress())
            {
                if (IsMarked("Enemy03") && IsMarked("Enemy04") && IsMarked("Enemy07") && RunOnce("OnMyGo"))
                {
                    SetTutorialText("$[387:Confirmed.  On my go.]", 5.0f, 1);
                }

                yield return 0;
            }

            if (!SyncShotSuccessful())
            {
                SetAIProof("Hostage02", false);
                SetAIProof("Hostage03", false);
                PanicAttack("Enemy03");
                PanicAttack("Enemy04");
                PanicAttack("Enemy07");
                SetAimTimer("Squad01", 10.0f);
                SetAimTimer("Squad02", 10.0f);
                HyperAlertVision("Enemy03");
                HyperAlertVision("Enemy04");
                HyperAlertVision("Enemy07");
                SetAimTimer("Enemy03", 0.3f);
                SetAimTimer("Enemy04", 0.3f);
                SetAimTimer("Enemy07", 0.3f);
                SetDamage("Enemy03", 1.0f);
                SetDamage("Enemy04", 1.0f);
                SetDamage("Enemy07", 1.0f);
                SetDamage("Squad01", 0.01f);
                SetDamage("Squad02", 0.01f);
            }
            else
            {
                SetAimTimer("Squad01", 0.1f);
                SetAimTimer("Squad02", 0.1f);
                SetDamage("Squad01", 0.5f);
                SetDamage("Squad02", 0.5f);
                SetAimTimer("Enemy03", 10.0f);
                SetAimTimer("Enemy04", 10.0f);
                SetAimTimer("Enemy07", 10.0f);
            }

            SetOffCover("Squad01");
            SetOffCover("Squad02");
            EnableCombat("Squad01", true);
            EnableCombat("Squad02", true);
            EnableCombat("Enemy03", true);
            EnableCombat("Enemy04", true);
            EnableCombat("Enemy07", true);
        }

        // Uses the overall enemy count rather than named IsAlive checks, so any surviving enemy
        // holds up the ending.
        while (EnemyCountGreaterThan(0))
            yield return 0;

        while (!Wait(0.25f, 0))
            yield return 0;

        // The squads walk off while the victory camera frames Hostage02; success is declared after
        // Wait(2.0) without waiting for the walks to finish.
        AddLocation("Squad01", "BO_0074", "Walk", 0.0f, false, false, 0.0f);
        AddLocation("Squad02", "BO_0073", "Walk", 0.0f, false, false, 0.0f);
        SetVictoryCamera("Hostage02", 1.0f, 0.5f, 1.0f, 7.0f, 0.75f);

        while (!Wait(2.0f, 0))
            yield return 0;

        SetMissionSuccessful();

        yield return 0;
    }
}
