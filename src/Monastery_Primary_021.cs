/*
 * Scripts a mission with a single squad member and two rounds of synchronized shots, each against
 * a pair of enemies. SubScript keeps re-applying TurnCrazyOnAlert to both pairs until
 * MissionScript sets the "KillSubscript" flag, which it does as a sync shot starts. MissionScript
 * moves Squaddie1 into cover and starts a sync shot on Enemy01 and Enemy02. It then tunes damage
 * and aim timers depending on whether the shot succeeded. Once that pair dies, it moves up, spawns
 * Enemy03 and Enemy04 and repeats the pattern. Victory is declared only if Squaddie1 is still
 * alive at the last waypoint.
 */
using UnityEngine;
using System.Collections;

/**
 *  Mission script
 */
public class Monastery_Primary_021 : DesignLib
{

    /**
     * Subscript.
     */
    private IEnumerator SubScript() {
        // Re-applies the alert reaction every frame. It exits once a sync shot starts.
        while (!GetBool("KillSubscript")) {
            TurnCrazyOnAlert("Enemy01, Enemy02", 0);
            TurnCrazyOnAlert("Enemy03, Enemy04", 0);
            yield return 0; 
        }
    }

    /**
     *  Mission script
     */
    public override IEnumerator MissionScript()
    {
        GameScript.LaunchSubscript(SubScript());

        SetCamera("Camera_Position_A", true, false);
        // Marking stays off until the first sync shot begins, so targets cannot be tagged while
        // the squad member is still moving into position.
        AllowMarking(false);
        AllowFinalBullet(false);

        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }

        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0955", 0.0f, false);

        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0971", 230.0f, false);

        while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0812", 0.0f, false);

        SetJumpy("Enemy01");
        SetJumpy("Enemy02");

        SetDamage("Enemy01", 0.9f);
        SetDamage("Enemy02", 0.9f);

        while (PlayIntros()) { yield return 0; }
        while (!Wait(1.0f)) { yield return 0; }

        SetTutorialText("$[200:Hold your fire; moving into position.]", 5.0f, 0);
        AddLocation("Squaddie1", "WPG_0701", "Run", 0.0f, false, false, 0.0f);

        while (!WaitOnMove("Squaddie1", 0)) { yield return 0; }

        MoveToCover("Squaddie1", CoverSide.Right, false, 0.0f);
        SetTarget("Squaddie1", "Enemy01");

        SetTutorialText(string.Empty, -1.0f, -1);

        while (!Wait(1.5f)) { yield return 0; }

        // If StartSyncShot returns false, the whole block is skipped and the script just waits for
        // both enemies to die.
        if (StartSyncShot("Squaddie1", "Enemy01, Enemy02")) {
            // Sets the flag before DisableCrazyOnAlert, so SubScript's loop ends instead of
            // re-applying the alert reaction on a later frame.
            SetBool("KillSubscript", true);

            SetHitPoints("Enemy01", 1.0f);
            SetHitPoints("Enemy02", 1.0f);
            AllowMarking(true);
            DisableCrazyOnAlert(0);

            while (SyncShotInProgress()) {
                // The fire button and the confirmation line appear only once both targets are
                // marked. The "OnMyGo" key keeps the line from repeating on later frames.
                if (IsMarked("Enemy01") && IsMarked("Enemy02")) { 
                    ShowUIElements("Fire Button");
                    if (RunOnce("OnMyGo")) { SetTutorialText("$[313:Confirmed.  On my go.]", 5.0f, 0); }
                }
                yield return 0;
            };

            // On success the enemies get very low damage and a slow 1.5 aim timer. On failure
            // Squaddie1 loses AI proofing, and the enemies get hyper alert vision, a 0.005 aim
            // timer and combat.
            if (SyncShotSuccessful()) {
                SetDamage("Enemy01", 0.001f);
                SetDamage("Enemy02", 0.001f);
                SetDamage("Squaddie1", 0.95f);
                SetAimTimer("Enemy01", 1.5f);
                SetAimTimer("Enemy02", 1.5f);
                SetOffCover("Squaddie1");
                EnableCombat("Squaddie1", true);
            }
            else {
                SetAIProof("Squaddie1", false);
                HyperAlertVision("Enemy01");
                HyperAlertVision("Enemy02");
                SetOffCover("Squaddie1");
                SetAimTimer("Enemy01", 0.005f);
                SetAimTimer("Enemy02", 0.005f);
                EnableCombat("Enemy01", true);
                EnableCombat("Enemy02", true);
            }
        }

        while (IsAlive("Enemy01") || IsAlive("Enemy02")) { yield return 0; }

        SetDamage("Squaddie1", 0.1f);
        // Marking is turned off between rounds and turned back on only after the second pair has
        // reached its waypoints.
        AllowMarking(false);

        while (!Wait(1.0f)) { yield return 0; }

        SetTutorialText("$[201:Tangos down.  Moving up.]", 4.0f, 0);

        while (!Wait(1.0f)) { yield return 0; }

        EnableCombat("Squaddie1", false);

        while (!Wait(0.1f)) { yield return 0; }

        AddLocation("Squaddie1", "WPG_0180", "Run", 0.0f, false, false, 0.0f);
        // Enemy03 reuses Male_Enemy_Basic_A, which was already waited for before Enemy01, so it
        // spawns with no check. Only Enemy04's model needs the wait that follows.
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0001", 180.0f, false);
        while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }
        Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0010", 0.0f, false);
        SetStupid("Enemy03");
        SetStupid("Enemy04");
        SetDamage("Enemy03", 0.9f);
        SetDamage("Enemy04", 0.9f);
        AddLocation("Enemy03", "WPG_0817", "Walk", 0.0f, false, false, 0.0f);
        AddLocation("Enemy04", "WPG_0336", "Walk", 0.0f, false, false, 0.0f);

        while (!WaitOnMove("Squaddie1", 0)) { yield return 0; }

        MoveToCover("Squaddie1", CoverSide.Right, false, 0.0f);

        while (!Wait(1.0f)) { yield return 0; }

        SetTutorialText("$[202:Shit.  Eyes on two hostiles.  Hold you fire until we both have a clean shot.]", 5.0f, 0);

        // Both enemies must finish walking to their waypoints, plus 1.5 seconds, before marking is
        // allowed again.
        while (!WaitOnMove("Enemy03", 0)) { yield return 0; }
        while (!WaitOnMove("Enemy04", 0)) { yield return 0; }
        while (!Wait(1.5f)) { yield return 0; }

        AllowMarking(true);

        if (StartSyncShot("Squaddie1", "Enemy03, Enemy04")) {
            SetBool("KillSubscript", true);

            SetHitPoints("Enemy03", 1.0f);
            SetHitPoints("Enemy04", 1.0f);
            AllowMarking(true);
            DisableCrazyOnAlert(0);

            while (SyncShotInProgress()) {
                if (IsMarked("Enemy03") && IsMarked("Enemy04")) {
                    // Uses a separate key, "OnMyGo2", so this round's confirmation plays once even
                    // though "OnMyGo" was already used. No fire button is shown in this round.
                    if (RunOnce("OnMyGo2")) { SetTutorialText("$[313:Confirmed.  On my go.]", 5.0f, 0); }
                }
                yield return 0;
            };

            if (SyncShotSuccessful()) {
                SetDamage("Enemy03", 0.001f);
                SetDamage("Enemy04", 0.001f);
                SetDamage("Squaddie1", 0.95f);
                SetAimTimer("Enemy03", 1.5f);
                SetAimTimer("Enemy04", 1.5f);
                SetOffCover("Squaddie1");
                EnableCombat("Squaddie1", true);
            }
            else {
                SetAIProof("Squaddie1", false);
                HyperAlertVision("Enemy03");
                HyperAlertVision("Enemy04");
                SetOffCover("Squaddie1");
                SetAimTimer("Enemy03", 0.005f);
                SetAimTimer("Enemy04", 0.005f);
                EnableCombat("Enemy03", true);
                EnableCombat("Enemy04", true);
            }
        }

        while (EnemyCountGreaterThan(0)) { yield return 0; }

        EnableCombat("Squaddie1", false);

        while (!Wait(0.1f)) { yield return 0; }

        AddLocation("Squaddie1", "WPG_0174", "Run", 0.0f, false, false, 0.0f);

        while (!WaitOnMove("Squaddie1", 0)) { yield return 0; }

        // If Squaddie1 is dead, the coroutine ends here without calling SetMissionSuccessful.
        if (IsAlive("Squaddie1")) {
            SetTutorialText("$[203:All clear.  I owe you one, amigo.]", 5.0f, 0);
            while (!Wait(2.0f)) { yield return 0; }
            AddLocation("Squaddie1", "WPG_0909", "Run", 0.0f, false, false, 0.0f);
            SetVictoryCamera("Squaddie1", 1.0f, 1.0f, 1.0f, 0.5f, 0.15f);
            while (!Wait(2.0f)) { yield return 0; }
            SetMissionSuccessful();
        }
        yield return 0;
    }
}
