/*
 * Spawns five sniper enemies one after another, each running to its own waypoint. The mission
 * succeeds two seconds after all enemies are gone. The first snipers are spaced by fixed waits of
 * one and eight seconds. Enemy04 and Enemy05 each wait until the sniper before them has finished
 * its move. The final bullet is allowed only after the last sniper has spawned.
 */
using UnityEngine;
using System.Collections;

/**
 *  Mission script
 */
public class Monastery_Primary_023 : DesignLib
{

    /**
     *  Mission script
     */
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_B", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);
        // SmokeColumn starts inactive, and nothing in this script turns it back on.
        ActivateTransform("SmokeColumn", false);

        while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0; }
        while (PlayIntros()) { yield return 0; }
        while (!Wait(0.5f)) { yield return 0; }

        SetTutorialText("$[213:Let's light these assholes up.]", 5.0f, 0);

        // Enemy01 is given a comma-separated pair of waypoints as its path.
        Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPG_0944", 0.0f, "WPG_0945, WPG_0950", 0.0f, "Run", AIController.PathingType.Once, true, false);
        while (!Wait(1.0f)) { yield return 0; }
        Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0190", 0.0f, "WPR_0167", 0.0f, "Run", AIController.PathingType.Once, true, false);
        while (!Wait(8.0f)) { yield return 0; }
        Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0185", 0.0f, "WPR_0046", 0.0f, "Run", AIController.PathingType.Once, true, false);
        while (!WaitOnMove("Enemy03", 0)) { yield return 0; }
        Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0049", 0.0f, "WPR_0050", 0.0f, "Run", AIController.PathingType.Once, true, false);
        while (!WaitOnMove("Enemy04", 0)) { yield return 0; }
        Spawn("Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0093", 0.0f, "WPR_0094", 0.0f, "Run", AIController.PathingType.Once, true, false);

        AllowFinalBullet(true);

        while (EnemyCountGreaterThan(0)) { yield return 0; }

        while (!Wait(2.0f)) { yield return 0; }        

        SetMissionSuccessful();
        yield return 0;
    }
}
