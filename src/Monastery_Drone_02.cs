/*
 * Runs a timed drone sequence through two rooms with two coroutines that share the
 * "UnderCountdown" flag. MissionScript spawns Player and Target01, places barrels, starts the
 * clock and sets the flag. For each room it sends Target01 and then Player to their next points,
 * waits on WaitOnMove for Player, spawns an enemy pair or trio, marks and damages it, and waits
 * for EnemyCountGreaterThan(0) to turn false. SubScript fails the mission when the flag is set and
 * IsClockRunning returns false; MissionScript clears the flag after the last group.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Drone_02 : DesignLib
{
	public IEnumerator SubScript()
	{
		while (true)
		{
			if (GetBool("UnderCountdown"))
			{
				if (!IsClockRunning())
				{
					SetMissionFailed("Out of time");
					yield break;
				}
			}
			yield return 0f;
		}
	}

	public override IEnumerator MissionScript()
	{
		this.SetConsumableVisibility(false);
		GameScript.LaunchSubscript(this.SubScript());
		this.AllowMarking(false);
		this.AllowFinalBullet(false);
		
		while (!this.IsResourceReady("Drone_Squad_FirstPerson"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("TargetHelper"))
		{
			yield return 0;
		}
		
		// Player uses the shorter Spawn overload, while Target01 below is spawned with the full
		// path and movement arguments.
		this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_015", 0f, false);
		this.AttachCamera("Player");
		this.SetBulletTrailController("Player");
		this.ActivateTransform("ZoomSlider", false);//Offscreen
		this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_015", 0f, "PDLP_015", 0f, "Drone", AIController.PathingType.Once, true, false);

        // The barrels are spawned before SetClock, so their load time does not pass while the
        // countdown flag is set.
        while(!IsResourceReady("ExplosiveBarrelB")){yield return 0;}
        this.SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(57.078f, 0, 39.194f), 0, -90f);
        this.SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(58.066f, 0.305f, 39.088f), -32.75f, 0);
        this.SpawnProp("Barrel03", "ExplosiveBarrelB", new Vector3(23.31f, 0, 41.31f), 0f, -90f);

		this.SetClock(40f, false);
		this.SetBool("UnderCountdown", true);
        this.QueueNewTarget("Player", "PDWP_004", 0f, "Target01", 1f);
		while (!this.Wait(0.1f))
		{
			yield return 0;
		}

		// (1)Aim at flashing lights
		this.AddLocation("Target01", "PDLP_004", string.Empty, 0f, false, false, 0f);
		while (!this.Wait(1f))
		{
			yield return 0;
		}
		this.AddLocation("Player", "PDWP_004", "Drone", 0f, false, false, 0f);
		// This room's enemies spawn only after WaitOnMove reports true for Player; the second room
		// repeats this gate before its trio.
		while (!this.WaitOnMove("Player", 0))
		{
			yield return 0;
		}
		// The enemy resource is first awaited here, after the clock is set, so a slow load passes
		// while the countdown flag is set.
		while (!this.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		this.Spawn("E1_2", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0204", 45f, "WPG_0190", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_2", true);
		this.Spawn("E1_3", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0750", 45f, "WPG_0044", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_3", true);
		
		while (!this.Wait(1.5f))
		{
			yield return 0;
		}

		this.MarkEnemy("E1_2");
		this.MarkEnemy("E1_3");
		this.SetDamage("E1_2", 0.01f);
		this.SetDamage("E1_3", 0.01f);
		while (!this.Wait(0.1f))
		{
			yield return 0;
		}

		// (2)Go down corridor
        this.QueueNewTarget("Player", "PDWP_005", 0f, "Target01", 1f);
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		while (!this.Wait(0.1f))
		{
			yield return 0;
		}
		this.AddLocation("Target01", "PDLP_005", string.Empty, 0f, false, false, 0f);
		while (!this.Wait(1f))
		{
			yield return 0;
		}
		this.AddLocation("Player", "PDWP_005", "Drone", 0f, false, false, 0f);

		while (!this.WaitOnMove("Player", 0))
		{
			yield return 0;
		}
		this.Spawn("E1_4", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0390", 90f, "WPG_0898", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_4", true);
		this.Spawn("E1_5", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_1004", 90f, "WPG_0156", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_5", true);
		this.Spawn("E1_6", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0287", 90f, "WPG_0163", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_6", true);
		
		while (!this.Wait(1.5f))
		{
			yield return 0;
		}
		this.MarkEnemy("E1_4");
		this.MarkEnemy("E1_5");
		this.MarkEnemy("E1_6");
		this.SetDamage("E1_4", 0.01f);
		this.SetDamage("E1_5", 0.01f);
		this.SetDamage("E1_6", 0.01f);

		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		// Cleared before the closing Wait, so a clock that stops during that wait cannot make
		// SubScript fail the already won mission.
		this.SetBool("UnderCountdown", false);
		this.DeactivateLoseCondition(1);
		while (!this.Wait(1f))
		{
			yield return 0;
		}

		this.SetMissionSuccessful();
		yield break;
	}
}
