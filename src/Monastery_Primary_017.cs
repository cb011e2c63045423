/*
 * Scripts a timed defence: two squad members fight from their spawn points while a 60-second clock
 * runs and nine enemies are fed in one at a time. Each spawn is followed by a Wait, then a hold
 * while more than two enemies remain, so no more than three are alive just after a spawn. The
 * mission ends when the clock value is no longer above zero or no enemies remain, and either way
 * leads to success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monastery_Primary_017:DesignLib {
    public override System.Collections.IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);

        AllowMarking(true);
        AllowFinalBullet(false);

        while (!IsResourceReady("Male_Squad_C"))
        {
            yield return 0;
        }

        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0702", 0, false);

        while (!IsResourceReady("Male_Squad_B"))
        {
            yield return 0;
        }

        Spawn("Squaddie2", "Male_Squad_B", AIArchetype.Scripted, "WPG_0971", 0, false);

        // Squad damage is set to 0.025, half the 0.05 given to most of the enemies below.
        SetDamage("Squaddie1", 0.025f);
        SetDamage("Squaddie2", 0.025f);

        while (PlayIntros())
        {
            yield return 0;
        }

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        SetTutorialText("$[181:My guys are pinned.  Keep them upright until support arrives.]", 6, 0);

        // The squad takes cover, then after Wait(3f) leaves it with combat enabled, and only then
        // does the clock start.
        MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);
        MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);

        while (!Wait(3f))
        {
            yield return 0;
        }

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        EnableCombat("Squaddie1", true);
        EnableCombat("Squaddie2", true);

        SetClock(60f, false);

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0287", 0, "WPG_0245", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy01", 0.05f);

        while (!Wait(3))
        {
            yield return 0;
        }

        // With Enemy01 alone this check passes at once. Later, if a spawn brings the count to
        // three, the script holds here until one of them dies.
        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0314", 0, "WPG_0200", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy02", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0286", 0, "WPG_0781", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy03", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        // The snipers Enemy04 and Enemy07 get no SetDamage call, and Enemy08 further down is
        // spawned as Scripted rather than Fighter.
        Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0193", 0, "WPR_0152", 0, "Run", AIController.PathingType.Once, true, false);

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy05", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0314", 0, "WPG_0242", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy05", 0.05f);

        while (!Wait(5))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy06", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0767", 0, "WPG_0228", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy06", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy07", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPG_0287", 0, "WPG_0767", 0, "Run", AIController.PathingType.Once, true, false);
        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0313", 0, "WPG_0242", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy08", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        Spawn("Enemy09", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0320", 0, "WPG_0247", 0, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy09", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (EnemyCountGreaterThan(2))
        {
            yield return 0;
        }

        // This loop is reached only after the ninth spawn. It ends when UIManager.Instance.Clock
        // is no longer above 0 or no enemies remain, so success can come with enemies still alive
        // once time runs out.
        while (UIManager.Instance.Clock > 0f && EnemyCountGreaterThan(0))
        {
            yield return 0;
        }

        SetVictoryCamera("Squaddie1", 1f, 0.5f, 0.5f, 1f, 0.75f);

        while (!Wait(3))
        {
            yield return 0;
        }

        SetMissionSuccessful();

        yield return 0;
    }
}
