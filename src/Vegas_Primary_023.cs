/*
 * Drives one mission as a coroutine that yields until each condition holds. It loads resources and
 * plays intros, then spawns two squad members, a walking enemy and two snipers as objectives. A
 * second wave of three enemies is released once Enemy01 dies. Each squad member then moves in two
 * legs, switching movement data between them, and has AI-proofing turned off once both have been
 * sent on. Success follows when the enemy count reaches zero, the squad is sent to final
 * waypoints, and two seconds have passed after the victory camera is set.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_023 : DesignLib
{
	public Vegas_Primary_023()
	{
	}

	private IEnumerator SubScript()
	{
		for (;;)
		{
			this.TurnCrazyOnAlert("Enemy02, Enemy03, Enemy04", 0);
			yield return 0;
		}
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(false);
		while (!this.IsResourceReady("Male_Swat_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Female_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Hostage_A"))
		{
			yield return 0;
		}
		while (this.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[377:We've got high hostile presence at the street entrance, let's get in there and take em out!]", 8f, -1);
		this.Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0223", -90f, false);
		this.AddLocation("Squad01", "WG_0222", "Hurry", -90f, true, false, 0f);
		this.Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0065", 90f, false);
		this.AddLocation("Squad02", "WG_0066", "Hurry", 90f, true, false, 0f);
		// Enemy01 is spawned with Once pathing and one extra location, WG_0006, so its route is a
		// single walk rather than a loop.
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0096", 0f, "WG_0096", -30f, "Walk", AIController.PathingType.Once, true, false);
		this.AddLocation("Enemy01", "WG_0006", "Walk", 0f, false, false, 0f);
		this.SetAsObjective("Enemy01");
		this.SetAlertWaypoint("Enemy01", "WG_0080", 90f, "Hurry", true);
		this.Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0110", 0f, "WB_0110", -35f, "Hurry", AIController.PathingType.Once, true, false);
		this.Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0113", 0f, "WB_0113", 35f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Sniper01");
		this.SetAsObjective("Sniper02");
		// The second wave waits only on Enemy01; the snipers may still be alive.
		while (this.IsAlive("Enemy01"))
		{
			yield return 0;
		}
		this.SetTutorialText("$[378:More inbound!]", 4f, -1);
		// Enemy02 and Enemy03 share spawn point WG_0096 but head to different waypoints; Enemy04
		// follows from the same point one second later.
		this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0096", 0f, "WG_0217", -30f, "Hurry", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy03", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0096", 0f, "WG_0211", -30f, "Hurry", AIController.PathingType.Once, true, false);
		// Each alert waypoint has its own angle (45, -45, 0); Enemy02 and Enemy04 pass true as the
		// last flag, Enemy03 passes false.
		this.SetAlertWaypoint("Enemy02", "WG_0219", 45f, "Hurry", true);
		this.SetAlertWaypoint("Enemy03", "WG_0210", -45f, "Hurry", false);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy04", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0096", 0f, "WG_0213", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAlertWaypoint("Enemy04", "WG_0214", 0f, "Hurry", true);
		this.SetAsObjective("Enemy02");
		this.SetAsObjective("Enemy03");
		this.SetAsObjective("Enemy04");
		// Squad02 moves first; Squad01 is sent only after Squad02 enters WG_0071.
		this.AddLocation("Squad02", "WG_0071", "Hurry", 0f, false, false, 0f);
		while (!this.WaitOnEnterWP("Squad02", "WG_0071", 0))
		{
			yield return 0;
		}
		// SetMovementData is applied between the two legs, after WG_0071 is entered and before
		// WG_0064 is queued with its 90-degree angle.
		this.SetMovementData("Squad02", "VaultToHurry");
		this.AddLocation("Squad02", "WG_0064", "Hurry", 0f, true, true, 90f);
		this.AddLocation("Squad01", "WG_0221", "Hurry", 0f, false, false, 0f);
		while (!this.WaitOnEnterWP("Squad01", "WG_0221", 0))
		{
			yield return 0;
		}
		this.SetMovementData("Squad01", "VaultToHurry");
		this.AddLocation("Squad01", "WG_0046", "Hurry", 0f, true, true, -90f);
		this.SetAIProof("Squad01", false);
		this.SetAIProof("Squad02", false);
		// The count covers every enemy, so both snipers and all of the second wave must be dead.
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[379:All tangos down!.]", 6f, -1);
		this.AddLocation("Squad01", "WG_0044", "Hurry", 0f, false, false, 0f);
		this.AddLocation("Squad02", "WG_0003", "Hurry", 0f, false, false, 0f);
		// The victory camera targets Enemy04, from the last wave.
		this.SetVictoryCamera("Enemy04", 3.5f, 0.5f, 1f, 6f, 0.75f);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
