/*
 * Runs a sniper mission in four waves of two snipers, all made from one sniper resource that is
 * awaited once at the start. In each wave both snipers spawn as Scripted, combat is enabled for
 * them one at a time after staggered Wait pauses, and the next wave spawns only after both are
 * dead. AllowFinalBullet stays off until the last pair, and the mission succeeds after a final
 * Wait(2f, 0).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_027 : DesignLib
{
	public Monastery_Primary_027()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		while (!IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}

		// Later waves spawn the same resource without a new readiness check and rely on this one.
		Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0091", 0f, false);
		Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0077", 0f, false);

		while (PlayIntros())
		{
			yield return 0;
		}

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		SetTutorialText("$[241:Watch the rooftops.]", 6f, 0);

		while (!Wait(3f, 0))
		{
			yield return 0;
		}

		// The first pair fights after Wait(3f) and then Wait(2.5f). Later pairs use 4 and 3, then
		// 4.5 and 2.5, then 3 and 2.75.
		EnableCombat("Enemy01", true);

		while (!Wait(2.5f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy02", true);

		// Each wave waits until both of its snipers are dead, in either kill order.
		while (IsAlive("Enemy01"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy02"))
		{
			yield return 0;
		}

		// From the second wave on, each pair has one sniper running a PathingType.Once path
		// between two waypoints and one spawned at a single fixed waypoint.
		Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0052", 0f, "WPR_0099", 0f, "Run", AIController.PathingType.Once, true, false);
		Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0126", 0f, false);

		while (!Wait(4f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy03", true);

		while (!Wait(3f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy04", true);

		while (IsAlive("Enemy03"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy04"))
		{
			yield return 0;
		}

		Spawn("Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0187", 0f, "WPR_0018", 0f, "Run", AIController.PathingType.Once, true, false);
		Spawn("Enemy06", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0118", 0f, false);
		SetTutorialText("$[242:Keep it up.  Another pair on the move.]", 5f, 0);

		while (!Wait(4.5f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy05", true);

		while (!Wait(2.5f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy06", true);

		while (IsAlive("Enemy05"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy06"))
		{
			yield return 0;
		}

		Spawn("Enemy07", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0136", 0f, false);
		Spawn("Enemy08", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0187", 0f, "WPR_0020", 0f, "Run", AIController.PathingType.Once, true, false);

		while (!Wait(3f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy07", true);

		while (!Wait(2.75f, 0))
		{
			yield return 0;
		}

		EnableCombat("Enemy08", true);
		// The final bullet is allowed only once the last sniper's combat is on.
		AllowFinalBullet(true);

		while (IsAlive("Enemy07"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy08"))
		{
			yield return 0;
		}

		while (!Wait(2f, 0))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
		yield break;
	}
}
