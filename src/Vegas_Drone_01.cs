/*
 * Runs a timed drone-view mission. A scripted Player unit with the camera attached is aimed at a
 * TargetHelper unit, and both are moved between waypoints while two waves of marked enemies are
 * cleared. SubScript runs alongside MissionScript and fails the mission when the UnderCountdown
 * flag is set and the clock is not running. MissionScript sets the clock, then the flag. Once the
 * last wave is gone, it clears the flag and deactivates lose condition 1 before declaring success.
 */
using UnityEngine;

// Classname: Vegas_Drone_01: DesignLib
public class Vegas_Drone_01 : DesignLib
{
	public Vegas_Drone_01()
	{
	}
	
	/// <summary>
	/// Polls once per resumption and acts only while UnderCountdown is true, so a stopped clock
	/// before the flag is set or after it is cleared never fails the mission. After one failure it
	/// ends with yield break; otherwise it loops for the rest of the mission.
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
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }

		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0029", 90f, "WB_0026", 0f, "Walk", AIController.PathingType.Once, false, true);
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0030", 45f, "WB_0025", -90f, "Walk", AIController.PathingType.Once, true, false);
		
		Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_001", 180f, "PDWP_001", 180f, "Drone", AIController.PathingType.Once, true, false);
		AttachCamera("Player");
		SetBulletTrailController("Player");
		Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_001", 180f, "PDLP_001", 180f, "Drone", AIController.PathingType.Once, true, false);
		ActivateTransform("ZoomSlider", false);
		// SetClock runs before UnderCountdown is set, so SubScript's first check with the flag
		// true comes after the clock has been set.
		SetClock(45f, false);
		SetBool("UnderCountdown", true);
		QueueNewTarget("Player", "PDWP_001", 0f, "Target01", 1f);
		while (!Wait(0.1f, 0)) { yield return 0; }
		// Target01 moves first and Player follows after a short Wait, so the target Player was
		// queued onto leads the camera unit.
		AddLocation("Target01", "PDLP_002", "Drone", 0f, false, false, 0f);
		while (!Wait(0.5f, 0)) { yield return 0; }
		AddLocation("Player", "PDWP_002", "Drone", 0f, false, false, 0f);
		while (!Wait(2.5f, 0)) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }

		CanTargetPlayer("Enemy01", true);
		CanTargetPlayer("Enemy02", true);
		while (!Wait(1f, 0)) { yield return 0; }

		while (!IsResourceReady("Female_Enemy_Basic_A")) { yield return 0; }
		Spawn("Enemy03", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0012", 90f, "WB_0011", -90f, "Run", AIController.PathingType.Once, true, false);
		CanTargetPlayer("Enemy03", true);
		while (!Wait(2.5f, 0)) { yield return 0; }

		// Marking, the aim timer and the reduced damage are applied only after the Waits that
		// follow the spawns. In this wave, CanTargetPlayer was already enabled earlier.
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
		
		AddLocation("Target01", "PDLP_003", "Hurry", 0f, false, false, 0f);
		while (!Wait(1f, 0)) { yield return 0; }
		AddLocation("Player", "PDWP_003", "Hurry", 0f, false, false, 0f);
		while (!Wait(3f, 0)) { yield return 0; }
		
		Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0002", 0f, "WB_0031", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0003", 0f, "WB_0032", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0003", 0f, "WB_0034", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		
		// In this second wave, CanTargetPlayer is enabled last, after marking and tuning.
		MarkEnemy("Enemy05");
		MarkEnemy("Enemy06");
		MarkEnemy("Enemy07");
		SetAimTimer("Enemy05", 1f);
		SetAimTimer("Enemy06", 1f);
		SetAimTimer("Enemy07", 1f);
		SetDamage("Enemy05", 0.01f);
		SetDamage("Enemy06", 0.01f);
		SetDamage("Enemy07", 0.01f);
		CanTargetPlayer("Enemy05", true);
		CanTargetPlayer("Enemy06", true);
		CanTargetPlayer("Enemy07", true);

		while (EnemyCountGreaterThan(0)) { yield return 0; }
		// Clearing UnderCountdown before the closing Wait keeps SubScript from failing the mission
		// if the clock stops during that pause.
		SetBool("UnderCountdown", false);
		DeactivateLoseCondition(1);
		while (!Wait(2.5f, 0)) { yield return 0; }
		SetMissionSuccessful();
	}
}
