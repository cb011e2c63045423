/*
 * Runs a base-defence wave. Once the base prop and the rocketeer model are loaded, it places the
 * base and spawns one rocketeer before the intros, then three more at 6f intervals afterwards. It
 * reports success when no enemies remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_031 : DesignLib
{
	public override IEnumerator MissionScript()
	{
        SetCamera("Camera_Position_A", true);
        AllowMarking(false);
        AllowFinalBullet(false);

        while (!IsResourceReady("PVE_Base"))
            yield return 0;

        while (!IsResourceReady("Male_Enemy_Rocketeer_A"))
            yield return 0;

        // The base is placed at the fixed position (18.5, 0, 43) before the intros play.
        SpawnProp("Base", "PVE_Base", new Vector3(18.5f, 0f, 43f), 0f, 0f);

        Spawn("Enemy01", "Male_Enemy_Rocketeer_A", AIArchetype.Scripted, "WPR_0191", 0f, "WPR_0065", 0f, "Hurry");

        while (PlayIntros())
            yield return 0;

        SetTutorialText("The enemy soldiers are armed with rocket launchers. They will do a lot of damage to your base. Eliminate them quickly.", 15f, -1);
        while (!Wait(6f))
            yield return 0;

        Spawn("Enemy02", "Male_Enemy_Rocketeer_A", AIArchetype.Scripted, "WPR_0187", 0f, "WPR_0020", 0f, "Hurry");
        while (!Wait(6f))
            yield return 0;

        Spawn("Enemy03", "Male_Enemy_Rocketeer_A", AIArchetype.Scripted, "WPR_0177", 0f, "WPR_0139", 0f, "Hurry");
        while (!Wait(6f))
            yield return 0;

        Spawn("Enemy03", "Male_Enemy_Rocketeer_A", AIArchetype.Scripted, "WPR_0178", 0f, "WPR_0136", 0f, "Hurry");

        // Final bullet is enabled only after the last spawn. The script then waits for zero
        // enemies and a 2f pause.
        AllowFinalBullet(true);
        while (EnemyCountGreaterThan(0))
            yield return 0;

        while (!Wait(2f))
            yield return 0;

        SetMissionSuccessful();

        yield return 0;
    }
}
