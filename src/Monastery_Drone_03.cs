/*
 * Runs a timed drone sequence through three rooms with two coroutines that share the
 * "UnderCountdown" flag. MissionScript hides ZoomSlider, spawns Player and Target01, starts the
 * clock and sets the flag. Each room then moves Target01 and Player, spawns an enemy group, marks
 * and damages it, and waits until EnemyCountGreaterThan(0) turns false before the next room
 * starts. SubScript fails the mission if the flag is set while the clock is not running, until
 * MissionScript clears it after the third group.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Drone_03 : DesignLib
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
		this.ActivateTransform("ZoomSlider", false);//Offscreen
		
		// Each of these one-line loops yields a frame per failed check, so the script stays on
		// this step until the condition flips; the Wait loops below work the same way with Wait's
		// result.
		while (!this.IsResourceReady("Drone_Squad_FirstPerson")){yield return 0;}
		while (!this.IsResourceReady("TargetHelper")){yield return 0;}
		
		this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_016", 45f, "PDWP_016", 45f, "Drone", AIController.PathingType.Once, true, false);
		this.AttachCamera("Player");
		this.SetBulletTrailController("Player");
		this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_016", 0f, "PDLP_016", 0f, "Drone", AIController.PathingType.Once, true, false);
		this.SetClock(40f, false);
		this.SetBool("UnderCountdown", true);
        this.QueueNewTarget("Player", "PDWP_006", 0f, "Target01", 1f);
		while (!this.Wait(0.1f)){ yield return 0; }

		// (1)Aim at flashing lights
		this.AddLocation("Target01", "PDLP_006", string.Empty, 0f, false, false, 0f);
		
		while (!this.Wait(1f)){yield return 0;}
		
		this.AddLocation("Player", "PDWP_006", "Drone", 0f, false, false, 0f);

		while (!this.IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}

		this.Spawn("E1_1", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0552", 90f, "WPG_0378", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_1", true);
		// Only the first pair, E1_1 and E1_2, gets PanicAttack; no later group does.
		this.PanicAttack("E1_1");

		this.Spawn("E1_2", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0284", 45f, "WPG_0306", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_2", true);
		this.PanicAttack("E1_2");
		
		while (!this.Wait(1f)){yield return 0;}
		this.MarkEnemy("E1_1");
		this.MarkEnemy("E1_2");
		this.SetDamage("E1_1", 0.01f);
		this.SetDamage("E1_2", 0.01f);
		while (!this.Wait(0.1f)){yield return 0;}

		// (2)Go down corridor
		while (EnemyCountGreaterThan(0)){yield return 0;}
		while (!this.Wait(0.1f)){yield return 0;}
		this.AddLocation("Target01", "PDLP_007", string.Empty, 0f, false, false, 0f);
		
		while (!this.Wait(1f)){yield return 0;}
		
		this.AddLocation("Player", "PDWP_007", "Drone", 0f, false, false, 0f);
		// From the second room on, enemies spawn only once WaitOnMove reports true for Player; the
		// first group spawns straight after Player is sent on.
		while (!this.WaitOnMove("Player", 0)){yield return 0;}

		this.Spawn("E1_3", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_1007", 45f, "WPG_0871", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_3", true);
		this.Spawn("E1_4", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0405", 90f, "WPG_0862", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_4", true);
		this.Spawn("E1_5", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0543", 90f, "WPG_0889", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_5", true);

		while (!this.Wait(1f)){yield return 0;}
		this.MarkEnemy("E1_3");
		this.MarkEnemy("E1_4");
		this.MarkEnemy("E1_5");
		this.SetDamage("E1_3", 0.01f);
		this.SetDamage("E1_4", 0.01f);
		this.SetDamage("E1_5", 0.01f);
		while (!this.Wait(0.1f)){yield return 0;}

		while (EnemyCountGreaterThan(0)){yield return 0;}
		while (!this.Wait(0.1f)){yield return 0;}
		this.AddLocation("Target01", "PDLP_008", string.Empty, 0f, false, false, 0f);
		while (!this.Wait(1f)){yield return 0;}
		this.AddLocation("Player", "PDWP_008", "Drone", 0f, false, false, 0f);
		while (!this.WaitOnMove("Player", 0)){yield return 0;}
		this.Spawn("E1_6", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0057", 90f, "WPR_0062", 90f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_6", true);
		this.Spawn("E1_7", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPR_0185", 90f, "WPR_0041", 0f, "Sprint", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("E1_7", true);

		while (!this.Wait(1f)){yield return 0;}
		this.MarkEnemy("E1_6");
		this.MarkEnemy("E1_7");
		this.SetDamage("E1_6", 0.01f);
		this.SetDamage("E1_7", 0.01f);
		// The third group, E1_6 and E1_7, is the last one counted before the flag is cleared.
		while (EnemyCountGreaterThan(0)){yield return 0;}
		// Cleared before the last Wait so that SubScript stops watching the clock once all three
		// groups are gone; otherwise the clock stopping during that wait would fail a finished
		// run.
		this.SetBool("UnderCountdown", false);
		this.DeactivateLoseCondition(1);
		
		while (!this.Wait(1f)){yield return 0;}
		
		this.SetMissionSuccessful();
		yield break;
	}
}
