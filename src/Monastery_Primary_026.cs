/*
 * Scripts an escort mission. After the intros, two hostages and the two-member squad spawn already
 * running along waypoint paths, while a rocketeer and then a sniper spawn. Once both of that first
 * pair are dead, a second rocketeer and sniper spawn, the rocketeer's combat is enabled after a
 * pause, and the squad and hostages are sent to their exit locations. The mission succeeds once
 * EnemyCountGreaterThan(0) returns false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_026 : DesignLib
{
	public Monastery_Primary_026()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		// The intros play here, before any spawn, so every actor appears after them.
		while (PlayIntros())
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Hostage"))
		{
			yield return 0;
		}

		// Both hostages share the Male_Hostage resource awaited just above.
		Spawn("Hostage01", "Male_Hostage", AIArchetype.Scripted, "WPG_0367", 0f, "WPG_0162", 0f, "Run", AIController.PathingType.Once, true, false);
		Spawn("Hostage02", "Male_Hostage", AIArchetype.Scripted, "WPG_0998", 0f, "WPG_0317", 0f, "Run", AIController.PathingType.Once, true, false);

		while (!IsResourceReady("Male_Squad_C"))
		{
			yield return 0;
		}

		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0755", 0f, "WPG_0164", 0f, "Run", AIController.PathingType.Once, true, false);

		while (!IsResourceReady("Female_Squad_A"))
		{
			yield return 0;
		}

		Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0758", 0f, "WPG_0163", 0f, "Run", AIController.PathingType.Once, true, false);

		while (!IsResourceReady("Male_Enemy_Rocketeer_A"))
		{
			yield return 0;
		}

		Spawn("Rocketeer01", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0153", 0f, "WPR_0156", 180f, "Walk", AIController.PathingType.Once, true, false);
		SetTutorialText("$[234:We're going to make a break for it. Cover us.]", 6f, 0);

		while (!Wait(3f, 0))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}

		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0172", 0f, "WPR_0169", 0f, "Run", AIController.PathingType.Once, true, false);

		// Only Squaddie1's move is awaited, so Squaddie1 alone decides when the RPG check below
		// runs.
		while (!WaitOnMove("Squaddie1", 0))
		{
			yield return 0;
		}

		if (IsAlive("Rocketeer01"))
		{
			SetTutorialText("$[235:RPG on the tower!]", 5f, 0);
		}

		// These two loops wait until both Rocketeer01 and Sniper01 are dead, in either order.
		while (IsAlive("Rocketeer01"))
		{
			yield return 0;
		}

		while (IsAlive("Sniper01"))
		{
			yield return 0;
		}

		// There is no readiness check here because both resources were already awaited earlier.
		Spawn("Rocketeer02", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0011", 0f, "WPR_0015", 0f, "Run", AIController.PathingType.Once, true, false);
		Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0117", 0f, false);

		while (!Wait(4f, 0))
		{
			yield return 0;
		}

		EnableCombat("Rocketeer02", true);
		SetTutorialText("$[236:Another RPG blocking our exit!]", 4f, 0);
		AddLocation("Squaddie1", "WPG_1002", "Run", 0f, false, false, 0f);
		AddLocation("Squaddie2", "WPG_1001", "Run", 0f, false, false, 0f);
		AddLocation("Hostage01", "WPG_1000", "Run", 0f, false, false, 0f);
		AddLocation("Hostage02", "WPG_0999", "Run", 0f, false, false, 0f);

		// This wait checks no named actor; it ends only when EnemyCountGreaterThan(0) returns
		// false.
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}

		SetTutorialText("$[237:We're free and clear.  Fall back to base.]", 6f, 0);

		while (!Wait(4f, 0))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
		yield break;
	}
}
