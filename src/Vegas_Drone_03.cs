/*
 * Runs a timed drone-view mission in two waves. A scripted Player unit with the camera attached is
 * aimed at a TargetHelper unit and moved between waypoint pairs. SubScript runs alongside and
 * fails the mission while UnderCountdown is true and the clock is not running. MissionScript
 * clears that flag and lose condition 1 once the second wave is gone. It declares success and then
 * still moves the camera and target to a last waypoint pair.
 */
using UnityEngine;

// Classname: Vegas_Drone_03: DesignLib
public class Vegas_Drone_03 : DesignLib
{
	public Vegas_Drone_03()
	{
	}
	
	/// <summary>
	/// Polled each resumption; fails once and stops, or loops for the rest of the mission. The
	/// check is inert whenever UnderCountdown is false.
	/// </summary>
	public System.Collections.IEnumerator SubScript()
    {
        while (true)
        {
            if (GetBool("UnderCountdown") == true && IsClockRunning() == false)
            {
                SetMissionFailed("Out of time");
                yield break;
            }
            yield return 0.0f;
        }
    }

	public override System.Collections.IEnumerator MissionScript()
	{
		SetConsumableVisibility(false);
		GameScript.LaunchSubscript(SubScript());
		AllowMarking(false);
		AllowFinalBullet(false);
		
		while (!IsResourceReady("Drone_Squad_FirstPerson")) { yield return 0; }
		while (!IsResourceReady("TargetHelper")) { yield return 0; }

		Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_005", 180f, "PDWP_005", 180f, "Drone", AIController.PathingType.Once, true, false);
		AttachCamera("Player");
		SetBulletTrailController("Player");
		Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_005", 180f, "PDLP_005", 180f, "Drone", AIController.PathingType.Once, true, false);
		ActivateTransform("ZoomSlider", false);
		// SetClock comes before the flag is set, so SubScript never tests the clock with the flag
		// true before the clock has been set.
		SetClock(45f, false);
		SetBool("UnderCountdown", true);
		QueueNewTarget("Player", "PDWP_005", 0f, "Target01", 1f);

		// The first Wait here is 0.15, slightly longer than the 0.1 used in the other drone
		// missions.
		while (!Wait(0.15f, 0)) { yield return 0; }
		AddLocation("Target01", "PDLP_004", "Drone", 0f, false, false, 0f);
		while (!Wait(0.5f, 0)) { yield return 0; }
		AddLocation("Player", "PDWP_004", "Drone", 0f, false, false, 0f);
		// Instead of a fixed Wait after the opening move, the script polls WaitOnMove on Player,
		// so enemies spawn only after that check reports true.
		while (!WaitOnMove("Player", 0)) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Female_Enemy_Basic_A")) { yield return 0; }
		
		// Each first-wave enemy may target the player right at spawn. Marking and tuning follow
		// Enemy03's spawn with no Wait in between.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "BO_0025", 0f, "BO_0133", -90f, "Run", AIController.PathingType.Once, true, true);
		CanTargetPlayer("Enemy01", true);
		Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0093", 0f, "WG_0096", -90f, "Run", AIController.PathingType.Once, true, true);
		CanTargetPlayer("Enemy02", true);
		while (!Wait(1f, 0)) { yield return 0; }
		
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0108", 0f, "WB_0114", -90f, "Run", AIController.PathingType.Once, true, true);
		CanTargetPlayer("Enemy03", true);

		MarkEnemy("Enemy01");
		MarkEnemy("Enemy02");
		MarkEnemy("Enemy03");
		SetAimTimer("Enemy01", 1f);
		SetAimTimer("Enemy02", 1f);
		SetAimTimer("Enemy03", 1f);
		SetDamage("Enemy01", 0.01f);
		SetDamage("Enemy02", 0.01f);
		SetDamage("Enemy03", 0.01f);

		while (EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(1f, 0)) { yield return 0; }
		
		AddLocation("Target01", "PDLP_015", "Hurry", 0f, false, false, 0f);
		while (!Wait(0.5f, 0)) { yield return 0; }
		AddLocation("Player", "PDWP_015", "Hurry", 0f, false, false, 0f);
		while (!IsResourceReady("Female_Enemy_Basic_A")) { yield return 0; }
		while (!Wait(3f, 0)) { yield return 0; }

		// Four enemies spawn, spaced apart by Waits. Marking and tuning happen only after the last
		// spawn, so Enemy07 stays unmarked the longest.
		Spawn("Enemy07", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0130", 0f, "WB_0092", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0035", 0f, "WB_0069", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(3f, 0)) { yield return 0; }
		Spawn("Enemy05", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0122", 0f, "WB_0091", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0102", 0f, "WB_0093", 0f, "Hurry", AIController.PathingType.Once, true, false);

		MarkEnemy("Enemy07");
		MarkEnemy("Enemy04");
		MarkEnemy("Enemy05");
		MarkEnemy("Enemy06");
		SetDamage("Enemy07", 0.01f);
		SetDamage("Enemy04", 0.01f);
		SetDamage("Enemy05", 0.01f);
		SetDamage("Enemy06", 0.01f);
		SetAimTimer("Enemy04", 1f);
		SetAimTimer("Enemy05", 1f);
		SetAimTimer("Enemy06", 1f);
		SetAimTimer("Enemy07", 1f);
		CanTargetPlayer("Enemy07", true);
		CanTargetPlayer("Enemy04", true);
		CanTargetPlayer("Enemy05", true);
		CanTargetPlayer("Enemy06", true);

		while (EnemyCountGreaterThan(0)) { yield return 0; }
		// The flag is cleared and the lose condition deactivated before the closing Wait, so the
		// timer cannot fail the mission after the last kill.
		SetBool("UnderCountdown", false);
		DeactivateLoseCondition(1);
		
		while (!Wait(0.75f, 0)) { yield return 0; }
		// Success is declared first. The coroutine then keeps moving Target01, and after a Wait,
		// Player to the 017 waypoints.
		SetMissionSuccessful();
		AddLocation("Target01", "PDLP_017", "Hurry", 0f, false, false, 0f);
		while (!Wait(1f, 0)) { yield return 0; }
		AddLocation("Player", "PDWP_017", "Hurry", 0f, false, false, 0f);
	}
}
