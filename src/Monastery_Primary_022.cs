/*
 * Scripts a pinned-down firefight in two waves, followed by a rooftop rocketeer. Two Fighter squad
 * members and four Fighter enemies spawn together. Combat is switched on for each of them in a
 * staggered order, and the script waits until no enemies remain. A second wave of three enemies
 * then hurries into position, the squad fights again, and a rocketeer targeting Squaddie2 appears.
 * The mission succeeds once the rocketeer is dead; the second wave does not have to be cleared
 * first.
 */
using UnityEngine;
using System.Collections;

/**
 * Mission script
 */
public class Monastery_Primary_022 : DesignLib
{

    /**
     *  Mission script
     */
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);

        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
        while (!IsResourceReady("Female_Squad_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }

        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Fighter, "WPG_0535", 180.0f, false);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Fighter, "WPG_0979", 180.0f, false);

        Spawn("Enemy01", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0525", 0.0f, false);
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0512", 0.0f, false);
        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0874", 0.0f, false);
        Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0498", 0.0f, false);

        // Enemies get 0.015 and the squad members 0.1, all set before any combat is enabled.
        SetDamage("Enemy01", 0.015f);
        SetDamage("Enemy02", 0.015f);
        SetDamage("Enemy03", 0.015f);
        SetDamage("Enemy04", 0.015f);

        SetDamage("Squaddie1", 0.1f);
        SetDamage("Squaddie2", 0.1f);

        while (PlayIntros()) { yield return 0; }
        while (!Wait(0.5f)) { yield return 0; }

        SetTutorialText("$[208:We're pinned down.  Drop any threats you can.]", 5.0f, 0);

        while (!Wait(0.1f)) { yield return 0; }

        // Combat is turned on one character at a time with gaps of 0.1 to 0.2 seconds, in the
        // order Squaddie1, Enemy01, Enemy02, Squaddie2, Enemy03, Enemy04.
        EnableCombat("Squaddie1", true);

        while (!Wait(0.2f)) { yield return 0; }

        EnableCombat("Enemy01", true);

        while (!Wait(0.1f)) { yield return 0; }

        EnableCombat("Enemy02", true);

        while (!Wait(0.1f)) { yield return 0; }

        EnableCombat("Squaddie2", true);

        while (!Wait(0.2f)) { yield return 0; }

        EnableCombat("Enemy03", true);

        while (!Wait(0.2f)) { yield return 0; }

        EnableCombat("Enemy04", true);

        while (EnemyCountGreaterThan(0)) { yield return 0; }

        // Squad combat stays off while the second wave moves in. It is switched back on only after
        // all three enemies have finished their moves.
        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0406", 0.0f, "WPG_0521", 0.0f, "Hurry", AIController.PathingType.Once, true, false);
        Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0724", 0.0f, "WPG_0572", 0.0f, "Hurry", AIController.PathingType.Once, true, false);
        Spawn("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0727", 0.0f, "WPG_0863", 0.0f, "Hurry", AIController.PathingType.Once, true, false);

        SetDamage("Enemy05", 0.015f);
        SetDamage("Enemy06", 0.015f);
        SetDamage("Enemy07", 0.015f);

        while (!WaitOnMove("Enemy05", 0)) { yield return 0; }
        while (!WaitOnMove("Enemy06", 0)) { yield return 0; }
        while (!WaitOnMove("Enemy07", 0)) { yield return 0; }

        EnableCombat("Squaddie1", true);
        EnableCombat("Squaddie2", true);

        while (!Wait(1.0f)) { yield return 0; }

        Spawn("Rocketeer01", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0185", 0.0f, "WPR_0039", 0.0f, "Run", AIController.PathingType.Once, true, false);
        SetTarget("Rocketeer01", "Squaddie2");
        // The rocketeer gets AI proofing and hyper alert vision, and the final bullet is allowed
        // from this point on.
        SetAIProof("Rocketeer01", true);
        HyperAlertVision("Rocketeer01");
        AllowFinalBullet(true);

        while (!Wait(2.0f)) { yield return 0; }

        SetTutorialText("$[209:Eyes up!  We've got an RPG on the roof!]", 5.0f, 0);
        // Two seconds after the rocketeer spawns, Squaddie1 marks it alongside the warning line.
        MarkEnemy("Squaddie1", "Rocketeer01", 0.0f);

        // Only the rocketeer is checked, so surviving second-wave enemies do not block success.
        while (IsAlive("Rocketeer01")) { yield return 0; }

        SetTutorialText("$[647:We're free and clear!]", 5.0f, -1);

        while (!Wait(3.0f)) { yield return 0; }

        SetMissionSuccessful();
        yield return 0;
    }
}
