/*
 * Scripts three sniper waves of one, two and two. Each wave spawns after no enemies remain from
 * the last one and a Wait(6) has passed, and the mission succeeds once the third wave is dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monastery_Primary_018:DesignLib {
    public override System.Collections.IEnumerator MissionScript()
    {

        SetCamera("Camera_Position_A", true, false);

        AllowMarking(true);
        AllowFinalBullet(false);

        // Only this one resource is awaited, and every enemy in this script uses it.
        while (!IsResourceReady("Male_Enemy_Sniper_A"))
        {
            yield return 0;
        }

        while (PlayIntros())
        {
            yield return 0;
        }

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        SetTutorialText("$[185:Watch the rooftops.]", 5, 0);

        while (!Wait(2))
        {
            yield return 0;
        }

        // spawn 1
        Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0055", 0, "WPR_0065", 0, "Run", AIController.PathingType.Once, true, false);

        // Only the first sniper waits to reach its end waypoint before EnableCombat, and the later
        // waves get no EnableCombat call.
        while (!WaitOnMove("Enemy01", 0))
        {
            yield return 0;
        }

        EnableCombat("Enemy01", true);

        while (EnemyCountGreaterThan(0))
        {
            yield return 0;
        }

        while (!Wait(6))
        {
            yield return 0;
        }

        // spawn 3,4
        Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0106", 0, "WPR_0104", 0, "Run", AIController.PathingType.Once, true, false);
        Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0121", 0, "WPR_0118", 0, "Run", AIController.PathingType.Once, true, false);

        while (EnemyCountGreaterThan(0))
        {
            yield return 0;
        }

        while (!Wait(6))
        {
            yield return 0;
        }

        // spawn 5,6
        Spawn("Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0004", 0, "WPR_0008", 0, "Run", AIController.PathingType.Once, true, false);
        Spawn("Enemy06", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0030", 0, "WPR_0037", 0, "Run", AIController.PathingType.Once, true, false);
        // The final bullet is allowed only for the third wave.
        AllowFinalBullet(true);

        while (EnemyCountGreaterThan(0))
        {
            yield return 0;
        }

        while (!Wait(2))
        {
            yield return 0;
        }

        SetMissionSuccessful();

        yield return 0;
    }
}
