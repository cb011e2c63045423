using UnityEngine;
using System.Collections;

/*
        MISSION "Synchronization"

            This mission introduces the concept of synchronized shots.

        CONCEPT

            The squadmates need to synch their shots on multiple targets.

        EXTERNAL OBJECTS

        ?2. "OP1.104:WPG_0466"
                Point on compound wall where an enemy will be initially.  -35 degrees.

        ?3. "OP1.104:WPG_0643"
                Left Squad member start position.

        ?4. "OP1.104:WPG_0644"
                Right Squad member start position.

        ?5. "OP1.104:WPG_0877"
                Point on a roof where an enemy will be initially.  -25 degrees.

        ?6. "OP1.104:WPG_0878"
                Point on a roof where an enemy will be initially.  70 degrees.

        ?7. "OP1.104:WPG_0406"
                Second enemy start position.

        ?8. "OP1.104:WPG_0454"
                Left squad member first position after the first sync shot.

        ?9. "OP1.104:WPG_0408"
                Right squad member first position after the first sync shot.

        ?10. "OP1.104:WPG_0566"
                 Target end position for the second group of targets.

        ?11. "OP1.104:WPG_0496"
                 Second group enemy position.

        ?12. "OP1.104:WPG_0561"
                 Second group enemy position.

        ?13. "OP1.104:WPG_0722"
                 Third enemy start position.

        ?14. "OP1.104:WPG_0727"
                 Fourth enemy start position.

        ?15. "OP1.104:WPG_0453"
                 Left squad member second position after the second sync shot.

 */
public class Monastery_Primary_019 : DesignLib {

    /// <summary>
    /// Runs every frame for the whole mission, re-applying the alert reaction to both enemy groups.
    /// Naming Enemy03 to Enemy05 before they spawn is harmless only if TurnCrazyOnAlert tolerates
    /// absent names.
    /// </summary>
    private IEnumerator SubScript() {
        while (true) {
            TurnCrazyOnAlert("Enemy01, Enemy02", 0);
            TurnCrazyOnAlert("Enemy03, Enemy04, Enemy05", 0);
            yield return 0;
        }
    }

    /**
     *  Mission.
     * 
     */
    public override IEnumerator MissionScript() {
        GameScript.LaunchSubscript(SubScript());
        SetCamera("Camera_Position_B", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);

        // All four enemy models must be loaded before any Spawn, including the VIPBlind model that
        // is only used for the second group.
        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_VIPBlind")) { yield return 0; }

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0466", -35.0f, false);
        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0877", -25.0f, false);
        Spawn("Enemy06", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0878", 70.0f, false);

        // Made stupid, jumpy and low-damage so a botched first sync shot stays survivable in this
        // teaching mission.
        SetStupid("Enemy01");
        SetStupid("Enemy02");
        SetStupid("Enemy06");

        SetDamage("Enemy01", 0.3f);
        SetDamage("Enemy02", 0.3f);
        SetDamage("Enemy06", 0.3f);

        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
        while (!IsResourceReady("Male_Squad_B")) { yield return 0; }

        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0643", 0.0f, false);
        Spawn("Squaddie2", "Male_Squad_B", AIArchetype.Scripted, "WPG_0644", 0.0f, false);

        MoveToCover("Squaddie1", CoverSide.Middle, false, 0.0f);
        MoveToCover("Squaddie2", CoverSide.Middle, false, 0.0f);

        // Intros play only after both squadmates are spawned and moving to cover, so the scene is
        // already set when control returns.
        while (PlayIntros()) { yield return 0; }
        while (!Wait(0.5f)) { yield return 0; }

        SetTutorialText("$[643:We need to synchronize our attacks to avoid being spotted.]", 5.0f, 0);
        while (!Wait(5.0f)) { yield return 0; }

        // Set only after the tutorial line has had its five seconds.
        SetJumpy("Enemy01");
        SetJumpy("Enemy02");
        SetJumpy("Enemy06");

        // The body runs only when the sync shot starts; otherwise the script falls straight
        // through to waiting for all enemies to die.
        if (StartSyncShot("Squaddie1, Squaddie2", "Enemy01, Enemy02, Enemy06")) {
            AllowMarking(true);
            // Called once the shot is armed, so the subscript's crazy-on-alert reaction no longer
            // applies during the coordinated shot.
            DisableCrazyOnAlert(0);

            // A hit point value of 1.0 on every target lets each synchronized bullet drop its
            // target.
            SetHitPoints("Enemy01", 1.0f);
            SetHitPoints("Enemy02", 1.0f);
            SetHitPoints("Enemy06", 1.0f);

            while (SyncShotInProgress()) { yield return 0; }

            // On a failed sync the survivors get sharp vision and a 0.1 second aim time, while
            // squad damage drops to 0.01 so the firefight stays winnable.
            if (!SyncShotSuccessful()) {
                HyperAlertVision("Enemy01");
                HyperAlertVision("Enemy02");
                HyperAlertVision("Enemy06");

                SetAimTimer("Enemy01", 0.1f);
                SetAimTimer("Enemy02", 0.1f);
                SetAimTimer("Enemy06", 0.1f);

                SetDamage("Squaddie1", 0.01f);
                SetDamage("Squaddie2", 0.01f);
            }

            SetOffCover("Squaddie1");
            SetOffCover("Squaddie2");

            EnableCombat("Squaddie1", true);
            EnableCombat("Squaddie2", true);
        }

        // Waits for every enemy alive to die, whichever branch ran above.
        while (EnemyCountGreaterThan(0)) { yield return 0; }

        // Clears any tutorial line still showing before the next one.
        SetTutorialText(string.Empty, 0.5f, -1);
        EnableCombat("Squaddie1", false);

        while (!Wait(0.1f)) { yield return 0; }

        SetTutorialText("$[644:Oscar Mike.]", 4.0f, 0);

        EnableCombat("Squaddie2", false);

        AddLocation("Squaddie1", "WPG_0454", "Run", 0.0f, false, false, 0.0f);
        AddLocation("Squaddie2", "WPG_0408", "Run", 0.0f, false, false, 0.0f);

        // Squaddie1 takes cover as soon as it arrives and is not held back waiting for Squaddie2.
        while (!WaitOnMove("Squaddie1", 0)) { yield return 0; }

        MoveToCover("Squaddie1", CoverSide.Middle, false, 0.0f);

        while (!WaitOnMove("Squaddie2", 0)) { yield return 0; }

        MoveToCover("Squaddie2", CoverSide.Middle, false, 0.0f);

        SetTutorialText("$[645:Wait for our targets to get into position so we can take them all out at once.]", 7.0f, 0);

        // Enemy03 walks once from WPG_0406 to WPG_0566 and ends facing 120 degrees; Enemy04 and
        // Enemy05 walk to the second group positions, so the shot lines up only once they stop.
        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0406", 0.0f, "WPG_0566", 120.0f, "Walk", AIController.PathingType.Once, true, false);
        Spawn("Enemy04", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0722", 0.0f, "WPG_0496", 0.0f, "Walk", AIController.PathingType.Once, true, false);
        Spawn("Enemy05", "Male_Enemy_Basic_VIPBlind", AIArchetype.Watcher_Agressive, "WPG_0727", 0.0f, "WPG_0561", 0.0f, "Walk", AIController.PathingType.Once, true, false);

        SetStupid("Enemy03");
        SetStupid("Enemy04");
        SetStupid("Enemy05");

        // This second sync shot never calls AllowMarking again and relies on marking still being
        // on from the mission start.
        if (StartSyncShot("Squaddie1, Squaddie2", "Enemy03, Enemy04, Enemy05")) {
            DisableCrazyOnAlert(0);

            SetHitPoints("Enemy03", 1.0f);
            SetHitPoints("Enemy04", 1.0f);
            SetHitPoints("Enemy05", 1.0f);

            while (SyncShotInProgress()) { yield return 0; }

            if (!SyncShotSuccessful()) {
                HyperAlertVision("Enemy03");
                HyperAlertVision("Enemy04");
                HyperAlertVision("Enemy05");

                SetAimTimer("Enemy03", 0.1f);
                SetAimTimer("Enemy04", 0.1f);
                SetAimTimer("Enemy05", 0.1f);

                SetDamage("Squaddie1", 0.01f);
                SetDamage("Squaddie2", 0.01f);
            }

            SetOffCover("Squaddie1");
            SetOffCover("Squaddie2");

            EnableCombat("Squaddie1", true);
            EnableCombat("Squaddie2", true);
        }

        while (EnemyCountGreaterThan(0)) { yield return 0; }

        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        SetTutorialText("$[646:All clear. Heading in.]", 5.0f, 0);

        // Squaddie2 returns to WPG_0408, the point it already reached after the first shot.
        AddLocation("Squaddie1", "WPG_0453", "Run", 0.0f, false, false, 0.0f);
        AddLocation("Squaddie2", "WPG_0408", "Run", 0.0f, false, false, 0.0f);

        // Both squadmates must finish moving before the victory camera, then three seconds pass
        // before success.
        while (!WaitOnMove("Squaddie1", 0)) { yield return 0; }
        while (!WaitOnMove("Squaddie2", 0)) { yield return 0; }

        SetVictoryCamera("Squaddie1", 1.0f, 0.35f, 0.5f, 1.0f, 0.5f);

        while (!Wait(3.0f)) { yield return 0; }

        SetMissionSuccessful();
        yield return 0;
    }
}
