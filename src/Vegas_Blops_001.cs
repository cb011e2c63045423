/*
 * Scripts a mission as one coroutine, MissionScript. Each loop yields a frame until assets are
 * loaded, a unit dies, a waypoint is reached or a wait ends. Two squad members clear two
 * patrolling guards, then enemies and hostage civilians run out of the same spawn point. Each of
 * the three enemies heads for one of the escape waypoints registered at the start. A final wave
 * fights the squad, and the mission succeeds once no enemies remain and a 4 s wait has passed.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Blops_001 : DesignLib
{
	public Vegas_Blops_001()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		// Final bullet stays off until the last wave; it is turned on only when the squads start
		// fighting that wave.
		AllowFinalBullet(false);

		while (!IsResourceReady("Male_Swat_A"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Female_Hostage_A"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Hostage_A"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Female_Hostage_B"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Hostage_B"))
		{
			yield return 0;
		}

		// These three waypoints are exactly the destinations later given to Enemy01, Enemy02 and
		// Enemy03.
		AddEscapeWaypoint("WC_0051");
		AddEscapeWaypoint("WC_0044");
		AddEscapeWaypoint("WC_0047");

		while (PlayIntros())
		{
			yield return 0;
		}

		SetTutorialText("$[419:Ok. We've got to get inside to see what's going on. \n\nTake out those guards to clear our path.]", 10f, 1);

		Spawn("Squad01", "Male_Swat_A", AIArchetype.Scripted, "WG_0146", 0f, false);
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Scripted, "WG_0147", 0f, false);
		// Both guards patrol back and forth, and each gets two extra patrol stops below after the
		// squad has moved up.
		Spawn("Guard01", "Female_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0204", 0f, "WG_0204", 0f, "Walk", AIController.PathingType.PingPong, true, false);
		Spawn("Guard02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0362", 0f, "WG_0362", 0f, "Walk", AIController.PathingType.PingPong, true, false);
		SetAlertWaypoint("Guard02", "WG_0364", 0f, "Hurry", false);

		AddLocation("Squad01", "WG_0465", "VaultToHurry", 0f, true, false, 0f);

		while (!Wait(0.3f))
		{
			yield return 0;
		}

		AddLocation("Squad02", "WG_0466", "VaultToHurry", 0f, true, false, 0f);
		AddLocation("Squad01", "WG_0377", "Hurry", 0f, true, false, 0f);
		AddLocation("Squad02", "WG_0378", "Hurry", 0f, true, false, 0f);
		NearSighted("Guard01");
		NearSighted("Guard02");
		AddLocation("Guard01", "WG_0257", "Walk", 4f, false, false, 0f);
		AddLocation("Guard01", "WG_0204", "Walk", 4f, false, false, 0f);
		AddLocation("Guard02", "WG_0249", "Walk", 4f, false, false, 0f);
		AddLocation("Guard02", "WG_0362", "Walk", 4f, false, false, 0f);
		SetAsObjective("Guard01");
		SetAsObjective("Guard02");

		// The guards are awaited in a fixed order. If Guard02 dies first, this loop still waits
		// for Guard01, and the Guard02 loop after it exits at once.
		while (IsAlive("Guard01"))
		{
			yield return 0;
		}

		SetTutorialText("$[420:Advancing.]", 5f, 1);
		SetDamage("Squad01", 0.05f);
		SetDamage("Squad02", 0.05f);
		AddLocation("Squad01", "WG_0336", "Hurry", 0f, true, false, 0f);
		AddLocation("Squad02", "WG_0338", "Hurry", 0f, true, false, 0f);

		while (IsAlive("Guard02"))
		{
			yield return 0;
		}
		SetTutorialText("$[421:Advancing.]", 5f, 1);
		AddLocation("Squad01", "WG_0383", "Hurry", 0f, false, false, 0f);
		AddLocation("Squad02", "WG_0382", "Hurry", 0f, false, false, 0f);

		// Each squad member vaults only on reaching its own waypoint, so the two advance
		// independently.
		while (!WaitOnEnterWP("Squad01", "WG_0251", 0))
		{
			yield return 0;
		}

		SetMovementData("Squad01", "VaultToHurry");
		AddLocation("Squad01", "WG_0384", "Hurry", 0f, true, false, 0f);

		while (!WaitOnEnterWP("Squad02", "WG_0250", 0))
		{
			yield return 0;
		}

		SetMovementData("Squad02", "VaultToHurry");
		AddLocation("Squad02", "WG_0385", "Hurry", 0f, true, false, 0f);

		while (!WaitOnEnterWP("Squad01", "WG_0249", 0))
		{
			yield return 0;
		}

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		EnableWaypointLock(false);

		while (!Wait(1.5f))
		{
			yield return 0;
		}

		// The three enemies and seven civilians all spawn at WC_0001. The civilians are given
		// other destinations (WC_0050, WC_0035, WC_0054), so only the enemies run to the escape
		// waypoints.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAsObjective("Enemy01");
		Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAsObjective("Enemy02");
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAsObjective("Enemy03");
		Spawn("Civilian01", "Female_Hostage_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian01", true);
		AddLocation("Civilian01", "WC_0050", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1.5f))
		{
			yield return 0;
		}

		Spawn("Civilian02", "Male_Hostage_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian02", true);
		AddLocation("Civilian02", "WC_0050", "RunSlowly", 0f, true, false, 0f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		// Enemy01 is sent off only after the first two civilians have started moving, so it leaves
		// mixed in with them. Enemy02 and Enemy03 are released the same way later.
		AddLocation("Enemy01", "WC_0051", "RunSlowly", 0f, false, false, 0f);
		SetTutorialText("$[423:There are tangos mixed in with those civilians but we don't have a clear shot. \n\nKill the tangos before they can escape.]", 10f, 1);

		while (!Wait(1f))
		{
			yield return 0;
		}

		Spawn("Civilian03", "Male_Hostage_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian03", true);
		AddLocation("Civilian03", "WC_0035", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1f))
		{
			yield return 0;
		}

		Spawn("Civilian04", "Female_Hostage_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian04", true);
		AddLocation("Civilian04", "WC_0054", "RunSlowly", 0f, true, false, 0f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		AddLocation("Enemy02", "WC_0044", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1f))
		{
			yield return 0;
		}

		Spawn("Civilian05", "Male_Hostage_B", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian05", true);
		AddLocation("Civilian05", "WC_0050", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1.5f))
		{
			yield return 0;
		}

		Spawn("Civilian06", "Female_Hostage_B", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian06", true);
		AddLocation("Civilian06", "WC_0050", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1f))
		{
			yield return 0;
		}

		Spawn("Civilian07", "Male_Hostage_A", AIArchetype.Watcher_Runner, "WC_0001", 0f, false);
		SetAIProof("Civilian07", true);
		AddLocation("Civilian07", "WC_0035", "RunSlowly", 0f, false, false, 0f);

		while (!Wait(1.5f))
		{
			yield return 0;
		}

		AddLocation("Enemy03", "WC_0047", "Hurry", 0f, false, false, 0f);

		// Holds until the enemy count reaches zero, then starts the reinforcement phase.
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}

		SetTutorialText("Looks like they're going to try to fight their way out. We need back up!", 8f, -1);
		AddLocation("Squad01", "WG_0384", "Hurry", 0f, true, false, 0f);

		while (!WaitOnEnterWP("Squad01", "WG_0384", 0))
		{
			yield return 0;
		}

		SetMovementData("Squad01", "VaultToHurry");
		AddLocation("Squad01", "WG_0410", "Hurry", 0f, true, false, 0f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		AddLocation("Squad02", "WG_0385", "Hurry", 0f, true, false, 0f);

		while (!WaitOnEnterWP("Squad02", "WG_0385", 0))
		{
			yield return 0;
		}

		SetMovementData("Squad02", "VaultToHurry");
		AddLocation("Squad02", "WG_0365", "Hurry", 0f, true, false, 0f);
		// The reinforcement wave is spawned while Squad01 and Squad02 are still moving, and all
		// five are set as objectives.
		Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WC_0001", 0f, "WC_0021", 0f, "Hurry", AIController.PathingType.Once, true, false);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WC_0001", 0f, "WC_0019", 0f, "Hurry", AIController.PathingType.Once, true, false);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		Spawn("Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WG_0322", 0f, "WG_0265", 0f, "Walk", AIController.PathingType.Once, true, false);
		Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0302", 0f, "WG_0452", 0f, "Hurry", AIController.PathingType.Once, true, false);
		Spawn("Enemy07", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0303", 0f, "WG_0201", 0f, "Hurry", AIController.PathingType.Once, true, false);
		SetAsObjective("Heavy01");
		SetAsObjective("Enemy04");
		SetAsObjective("Enemy05");
		SetAsObjective("Enemy06");
		SetAsObjective("Enemy07");

		// Both squad members must reach their final waypoints before their combat is switched on,
		// so they do not fight while still moving into position.
		while (!WaitOnEnterWP("Squad01", "WG_0410", 0))
		{
			yield return 0;
		}

		while (!WaitOnEnterWP("Squad02", "WG_0365", 0))
		{
			yield return 0;
		}

		EnableCombat("Squad01", true);
		EnableCombat("Squad02", true);
		AllowFinalBullet(true);

		// Success follows only once no enemies remain and a further 4 s wait has passed.
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}

		while (!Wait(4f))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
	}
}
