/*
 * Runs a timed drone-view mission in three waves. A scripted Player unit carries the camera and is
 * aimed at a TargetHelper unit, and both are moved to a new waypoint pair before each wave after
 * the first. SubScript runs alongside and fails the mission once UnderCountdown is true while the
 * clock is not running. After the last wave, MissionScript clears the flag and deactivates lose
 * condition 1 before declaring success.
 */
using UnityEngine;

// Classname: Vegas_Drone_02: DesignLib
public class Vegas_Drone_02 : DesignLib
{
	public Vegas_Drone_02()
	{
	}
	
	/// <summary>
	/// Checks once per resumption. The flag gates the check, so the clock only matters between
	/// SetBool(true) and SetBool(false). It stops after a single failure.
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

		Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PHWP_001", 180f, "PHWP_001", 180f, "Drone", AIController.PathingType.Once, true, false);
		AttachCamera("Player");
		SetBulletTrailController("Player");
		Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PHLP_001", 180f, "PHLP_001", 180f, "Drone", AIController.PathingType.Once, true, false);
		ActivateTransform("ZoomSlider", false);
		// The clock is set before the flag turns true, so SubScript cannot act on the flag before
		// the clock has been set.
		SetClock(45f, false);
		SetBool("UnderCountdown", true);
		QueueNewTarget("Player", "PHWP_001", 0f, "Target01", 1f);

		while (!Wait(0.1f, 0)) { yield return 0; }
		AddLocation("Target01", "PHLP_002", "Drone", 0f, false, false, 0f);
		while (!Wait(0.5f, 0)) { yield return 0; }
		AddLocation("Player", "PHWP_002", "Drone", 0f, false, false, 0f);
		while (!Wait(2.5f, 0)) { yield return 0; }
		// The enemy resource is awaited only after the opening move, so spawns cannot begin until
		// both the move Waits and loading are done.
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		
		// Enemy01 passes false, true as its last two Spawn arguments, while every other enemy in
		// this file passes true, false.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0172", 0f, "WG_0327", 0f, "Run", AIController.PathingType.Once, false, true);
		CanTargetPlayer("Enemy01", true);
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0363", 0f, "WG_0451", 0f, "Run", AIController.PathingType.Once, true, false);
		CanTargetPlayer("Enemy02", true);
		while (!Wait(1f, 0)) { yield return 0; }

		MarkEnemy("Enemy01");
		MarkEnemy("Enemy02");
		SetAimTimer("Enemy01", 1f);
		SetAimTimer("Enemy02", 1f);
		SetDamage("Enemy01", 0.01f);
		SetDamage("Enemy02", 0.01f);

		while (EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(1f, 0)) { yield return 0; }
		
		// Each new wave starts with the same pattern: Target01 moves, then Player after a Wait,
		// then another Wait before enemies spawn.
		AddLocation("Target01", "PHLP_003", "Hurry", 0f, false, false, 0f);
		while (!Wait(1f, 0)) { yield return 0; }
		AddLocation("Player", "PHWP_003", "Hurry", 0f, false, false, 0f);
		// The female resource is checked here because Enemy04 is the first unit to use it.
		while (!IsResourceReady("Female_Enemy_Basic_A")) { yield return 0; }
		while (!Wait(3f, 0)) { yield return 0; }
		
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0124", 0f, "WB_0128", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		Spawn("Enemy04", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0124", 0f, "WB_0126", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		
		// Enemies are marked and tuned only after the spawn Waits, and they may target the player
		// only after that, unlike the first wave.
		MarkEnemy("Enemy03");
		MarkEnemy("Enemy04");
		SetAimTimer("Enemy03", 1f);
		SetAimTimer("Enemy04", 1f);
		SetAimTimer("Enemy03", 1f);
		SetDamage("Enemy03", 0.01f);
		SetDamage("Enemy04", 0.01f);
		CanTargetPlayer("Enemy03", true);
		CanTargetPlayer("Enemy04", true);

		while (EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(1f, 0)) { yield return 0; }
		
		// Third waypoint pair, reached the same way as the second before the final two enemies
		// spawn.
		AddLocation("Target01", "PHLP_004", "Hurry", 0f, false, false, 0f);
		while (!Wait(1f, 0)) { yield return 0; }
		AddLocation("Player", "PHWP_004", "Hurry", 0f, false, false, 0f);
		while (!Wait(3f, 0)) { yield return 0; }
		
		Spawn("Enemy05", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0175", 0f, "WG_0416", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0175", 0f, "WG_0415", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		
		MarkEnemy("Enemy05");
		MarkEnemy("Enemy06");
		SetAimTimer("Enemy05", 1f);
		SetAimTimer("Enemy06", 1f);
		SetDamage("Enemy05", 0.01f);
		SetDamage("Enemy06", 0.01f);
		CanTargetPlayer("Enemy05", true);
		CanTargetPlayer("Enemy06", true);

		while (EnemyCountGreaterThan(0)) { yield return 0; }

		// The flag is cleared as soon as the count reaches zero, before the closing Wait, so a
		// clock stop during that pause cannot fail the mission.
		SetBool("UnderCountdown", false);
		DeactivateLoseCondition(1);
		while (!Wait(2.5f, 0)) { yield return 0; }
		SetMissionSuccessful();
	}
}
