/*
 * Runs a small combat encounter. Optional squad fighters, chosen by the three UseSquaddie flags,
 * spawn with waypoints, a set damage value and tripled vision range, and four aggressive watcher
 * enemies are placed with defense and offense waypoints. When the enemy count first moves off
 * four, a second group of two fighters and a heavy spawns. The mission succeeds 2.5 seconds after
 * no enemies remain, and squad and enemy damage both come from the two locals at the top.
 */
using System.Collections;
using UnityEngine;

public class Monastery_CombatTest : DesignLib
{
    #region Member Data
    public bool UseSquaddie1;
    public bool UseSquaddie2;
    public bool UseSquaddie3;
    #endregion

    #region Public Functions
    public Monastery_CombatTest() { }

    public override IEnumerator MissionScript()
    {
        // The loops below write enemyDamage straight to each enemy's CombatController.Damage,
        // while squadDamage goes through SetDamage; squad members get three times the enemy value.
        float enemyDamage = 0.01f;
        float squadDamage = 0.03f;

        SetCamera("Camera5", true, false);
        AllowMarking(false);
        AllowFinalBullet(true);

        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
        while (!IsResourceReady("Male_Squad_A")) { yield return 0; }
        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }

        // Every Instance call for a squad member sits inside the same flag check as that member's
        // Spawn.
        if (UseSquaddie1)
        {
            Spawn("Squaddie1", "Male_Squad_A", AIArchetype.Fighter, "WPG_0276", 180f, "WPG_0152", 180f, "Run", AIController.PathingType.Once, true, false);
            Instance("Squaddie1").CombatController.AssignDefenseWaypoint("WPG_0158", 0f, 0.5f, 0.5f);
            Instance("Squaddie1").CombatController.AssignOffenseWaypoint("WPG_0069", -135f);
            SetDamage("Squaddie1", squadDamage);
            // Multiplying the vector by 3 scales each component, so a value of 10 on one axis
            // becomes 30.
            Instance("Squaddie1").AlertnessController.VisionRange *= 3f;
        }

        if (UseSquaddie2)
        {
            Spawn("Squaddie2", "Male_Squad_C", AIArchetype.Fighter, "WPG_0247", 180f, "WPG_0274", 180f, "Run", AIController.PathingType.Once, true, false);
            Instance("Squaddie2").CombatController.AssignOffenseWaypoint("WPG_0325", -135f);
            SetDamage("Squaddie2", squadDamage);
            Instance("Squaddie2").AlertnessController.VisionRange *= 3f;
        }

        if (UseSquaddie3)
        {
            Spawn("Squaddie3", "Male_Squad_A", AIArchetype.Fighter, "WPG_0263", 180f, "WPG_0273", 180f, "Run", AIController.PathingType.Once, true, false);
            SetDamage("Squaddie3", squadDamage);
            Instance("Squaddie3").AlertnessController.VisionRange *= 3f;
        }

        {
            Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0834", 0f, "WPG_0834", 0f, "Walk", AIController.PathingType.Once, true, false);
            Instance("Enemy01").CombatController.AssignDefenseWaypoint("WPG_0058", 0f, 0.5f, 0.5f);
            Instance("Enemy01").CombatController.AssignOffenseWaypoint("WPG_0171", -90f);
            Instance("Enemy01").CombatController.AssignOffenseWaypoint("WPG_0314", -90f);

            Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0848", 90f, "WPG_0848", 90f, "Walk", AIController.PathingType.Once, true, false);
            Instance("Enemy02").AIController.AlertWaypoint = "WPG_0105";
            Instance("Enemy02").CombatController.AssignDefenseWaypoint("WPG_0076", 0f, 0.6f, 0.6f);
            SetupTalk("Enemy02", 1f, 4f, 3000f);

            Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0847", -90f, "WPG_0847", -90f, "Walk", AIController.PathingType.Once, true, false);
            Instance("Enemy03").AIController.AlertWaypoint = "WPG_0078";
            Instance("Enemy03").CombatController.AssignDefenseWaypoint("WPG_0050", 0f, 0.6f, 0.6f);
            Instance("Enemy03").CombatController.AssignDefenseWaypoint("WPG_0913", 0f, 0.25f, 0.25f);
            (Instance("Enemy03").GetComponent<TalkController>() as TalkController).TalkChances = 1f;

            Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0355", 90f, "WPG_0355", 90f, "Walk", AIController.PathingType.Once, true, false);
            SetLeaning("Enemy04");
            Instance("Enemy04").CombatController.AssignDefenseWaypoint("WPG_0113", 90f, 1f, 1f);
            Instance("Enemy04").CombatController.AssignOffenseWaypoint("WPG_0300", 90f);

            
        }

        {
            // The name is built as "Enemy0" + i, which gives Enemy01 to Enemy04 here; the pattern
            // only yields the right name for single-digit i.
            for (int i = 1; i <= 4; ++i)
            {
                Instance("Enemy0" + i).CombatController.Damage = enemyDamage;
            }

            // The loop keeps yielding while exactly four enemies exist, so the second group spawns
            // on the first pass after the count changes, for example when one enemy is killed and
            // the count drops to three.
            while (EnemyCountEquals(4)) { yield return 0; }

            Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0057", 0f, "WPR_0065", 0f, "Run", AIController.PathingType.Once, true, false);
            HyperAlertVision("Enemy05");

            Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0093", 0f, "WPG_0849", 0f, "Run", AIController.PathingType.Once, true, false);
            Instance("Enemy06").CombatController.AssignOffenseWaypoint("WPG_0847", 0f);
            Instance("Enemy06").CombatController.AssignOffenseWaypoint("WPG_0763", 0f);

            // Heavy01 is not matched by the "Enemy0" loop below, so its damage is not set by this
            // script.
            Spawn("Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Watcher_Agressive, "WPG_0340", 0f, "WPG_0142", 0f, "Walk", AIController.PathingType.Once, true, false);
            HyperAlertVision("Heavy01");
            AddLocation("Heavy01", "WPG_0155", "", 0f, false, false, 0f);
        }

        // Covers Enemy05 and Enemy06, which were spawned just above.
        for (int i = 5; i <= 6; ++i)
        {
            Instance("Enemy0" + i).CombatController.Damage = enemyDamage;
        }

        // Success needs the enemy count at zero, followed by a 2.5-second wait polled through
        // Wait.
        while (EnemyCountGreaterThan(0)) { yield return 0; }

        while (!Wait(2.5f)) { yield return 0; }
        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
}
