/*
 * Runs a timed drone sequence through two rooms with two coroutines that share the
 * "UnderCountdown" flag. MissionScript spawns Player and the Target01 helper, starts the clock and
 * sets the flag. For each room it then moves the pair, spawns an enemy group, marks and damages
 * it, and waits until EnemyCountGreaterThan(0) turns false. SubScript, passed to
 * GameScript.LaunchSubscript first, fails the mission if the flag is set while the clock is not
 * running. Clearing the flag after the last group is what keeps the timer from failing a won run.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Drone_01 : DesignLib
{
	public IEnumerator SubScript()
	{
		// Checks once per frame and leaves only through the failure branch; while "UnderCountdown"
		// is false, a stopped clock is ignored.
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
		
		while(!IsResourceReady("Drone_Squad_FirstPerson")) { yield return 0; }
		while (!this.IsResourceReady("TargetHelper"))
		{
			yield return 0;
		}

		this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_001", 45f, "PDWP_001", 45f, "Drone", AIController.PathingType.Once, true, false);
		this.AttachCamera("Player");
		this.SetBulletTrailController("Player");
		this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_001", 0f, "PDLP_001", 0f, "Drone", AIController.PathingType.Once, true, false);
		
		this.ActivateTransform("ZoomSlider", false);//Offscreen
		this.SetClock(45f, false);
		this.SetBool("UnderCountdown", true);
        this.QueueNewTarget("Player", "PDWP_001", 0f, "Target01", 1f);
		while (!this.Wait(0.1f)) { yield return 0; }

		// (1)Aim at flashing lights//This is in my design document, but 'Flashing lights' is in the next room.
		this.AddLocation("Target01", "PDLP_002", "Drone", 0f, false, false, 0f);
		while (!this.Wait(0.5f)) { yield return 0; }
		// Target01 gets its next point before Player, with the 0.5f Wait between them; the second
		// room keeps the same target-then-drone order.
		this.AddLocation("Player", "PDWP_002", "Drone", 0f, false, false, 0f);

		// The barrel and enemy resources are awaited after SetClock, so any load time here passes
		// while the countdown flag is already set.
		while (!this.IsResourceReady("ExplosiveBarrelB")) { yield return 0; }
        this.SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(-27.3f, 0, 51.07f), 0, -90f);
        this.SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(-9.53f, 4, 17.25f), 45f, 0);
        this.SpawnProp("Barrel03", "ExplosiveBarrelB", new Vector3(-10.14f, 4, 17.47f), 0, -90f);
		
		while(!IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}
		while (!this.Wait(0.7f))
		{
			yield return 0;
		}
		
		this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0533", 45f, "WPG_0586", -90f, "Hurry", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy02", true);
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0860", 90f, "WPG_0866", -90f, "Walk", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy03", true);
		this.Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0939", 90f, "WPG_0875", -90f, "Hurry", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy04", true);
		this.AddLocation("Enemy04", "WPG_0875", string.Empty, 0f, false, false, 0f);
		this.AddLocation("Enemy02", "WPG_0586", string.Empty, 0f, false, false, 0f);
		
		while (!this.Wait(3.5f))
		{
			yield return 0;
		}
		this.MarkEnemy("Enemy02");
		this.MarkEnemy("Enemy03");
		this.MarkEnemy("Enemy04");
		this.SetDamage("Enemy02", 0.01f);
		this.SetDamage("Enemy03", 0.01f);
		this.SetDamage("Enemy04", 0.01f);
		while (!this.Wait(0.1f))
		{
			yield return 0;
		}

		// (2)Go down corridor
        this.QueueNewTarget("Player", "PDWP_002", 0f, "Target01", 1f);
		// Holds the script until Enemy02, Enemy03 and Enemy04 are all gone; if the clock stops
		// first, SubScript fails the mission while this loop is still waiting.
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		while (!this.Wait(1f))
		{
			yield return 0;
		}
		this.AddLocation("Target01", "PDLP_003", "Drone", 0f, false, false, 0f);
		while (!this.Wait(1f))
		{
			yield return 0;
		}
		this.AddLocation("Player", "PDWP_003", "Drone", 0f, false, false, 0f);
		// The second group spawns right after Player is sent on, with no WaitOnMove in between.
		this.Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0077", 90f, "WPR_0074", 90f, "Walk", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy05", true);
		this.Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0036", 90f, "WPR_0037", -90f, "Walk", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy06", true);
		this.Spawn("Enemy06b", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0185", 90f, "WPR_0045", -90f, "Hurry", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy06b", true);
		
		while (!this.Wait(2.5f))
		{
			yield return 0;
		}
		this.MarkEnemy("Enemy05");
		this.MarkEnemy("Enemy06");
		this.MarkEnemy("Enemy06b");
		this.SetDamage("Enemy05", 0.01f);
		this.SetDamage("Enemy06", 0.01f);
		this.SetDamage("Enemy06b", 0.01f);
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		// Cleared before the final 1.5f Wait; in the reverse order the clock could stop during
		// that wait and SubScript would fail a finished mission.
		this.SetBool("UnderCountdown", false);
		this.DeactivateLoseCondition(1);

		while (!this.Wait(1.5f))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield break;
	}
}
