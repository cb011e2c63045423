/*
 * Runs a timed drone sequence in three stages with two coroutines that share the "UnderCountdown"
 * flag. MissionScript loads and places two barrels, spawns Player and Target01, waits for the
 * basic enemy resource, and then starts the 45f clock and sets the flag. Each stage moves Target01
 * and Player, spawns enemies with their damage set at once, marks them after fixed Waits, and
 * holds until EnemyCountGreaterThan(0) turns false. SubScript fails the mission if the flag is set
 * while the clock is not running; clearing the flag after the third stage ends that check.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Drone_05 : DesignLib
{
	public IEnumerator SubScript()
	{
		// Checks once per frame; the only way out of the loop is the failure branch, taken when
		// the flag is true and IsClockRunning is false.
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
		
		// The barrels are spawned before Player here, and both resource waits happen before
		// SetClock, so loading takes no time under the countdown flag.
		while (!this.IsResourceReady("ExplosiveBarrelB")){yield return 0;}

        this.SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(-5.4f, 0.25f, 43.7f), 30f, 0f);
        this.SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(-3.9f, 0, 43.6f), 0f, -90f);
        
        this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_012a", 160f, "PDWP_012a", 160f, "Drone", AIController.PathingType.Once, true, false);
        this.AttachCamera("Player");
        this.SetBulletTrailController("Player");
        this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_012a", 160f, "PDLP_012a", 160f, "Drone", AIController.PathingType.Once, true, false);
        this.ActivateTransform("ZoomSlider", false);//Offscreen
        while (!this.IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}
        this.SetClock(45f, false);
        this.SetBool("UnderCountdown", true);
        this.QueueNewTarget("Player", "PDWP_012a", 0f, "Target01", 1f);
        while (!this.Wait(0.1f)){ yield return 0;}
        
        // (1)Aim at flashing lights
        // Aim at flashing alarm lights (to the right)//This is in my design document, but 'Flashing lights' is in the next room.
        this.AddLocation("Target01", "PDLP_012", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.5f)){ yield return 0;}
        
        this.AddLocation("Player", "PDWP_012", "Drone", 0f, false, false, 0f);
        // Enemy02, Enemy03 and Enemy01 all start at WPG_0967, spawned 1f and then 0.5f apart, so
        // they leave from one point in turn.
        this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0967", 45f, "WPG_0958", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy02", true);
        this.SetDamage("Enemy02", 0.01f);
        while (!this.Wait(1f)){ yield return 0;}
        
        this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0967", 90f, "WPG_0957", 90f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy03", true);
        this.SetDamage("Enemy03", 0.01f);
        while (!this.Wait(0.5f)){ yield return 0;}
        
        // This resource check already passed before the clock started, so it returns at once.
        while(!this.IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}
        this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0967", 90f, "WPG_0615", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy01", true);
        this.SetDamage("Enemy01", 0.01f);
        while (!this.Wait(1f)){ yield return 0;}
        // Marking follows the spawn order Enemy02, Enemy03, Enemy01, with a 1f Wait before each
        // mark, so the last mark comes three Waits after Enemy01 spawns.
        this.MarkEnemy("Enemy02");
        while (!this.Wait(1f)){ yield return 0;}
        this.MarkEnemy("Enemy03");
        while (!this.Wait(1f)){ yield return 0;}
        this.MarkEnemy("Enemy01");
        while (EnemyCountGreaterThan(0)){yield return 0;}
        while (!this.Wait(1f)){ yield return 0;}

        // (2)Go down hall.. or ramp
        this.AddLocation("Target01", "PDLP_013", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.25f)) { yield return 0; }
        this.AddLocation("Player", "PDWP_013", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.2f)){ yield return 0;}
        this.Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0405", 0f, "WPG_0521", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy05", true);
        this.SetDamage("Enemy05", 0.01f);
        this.Spawn("Enemy06", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0371", 0f, "WPG_0512", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy06", true);
        this.SetDamage("Enemy06", 0.01f);
        this.Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0214", 0f, "WPG_0542", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy07", true);
        this.SetDamage("Enemy07", 0.01f);
        this.Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0391", 0f, "WPG_0519", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy08", true);
        this.SetDamage("Enemy08", 0.01f);
        while (!this.Wait(2f)){ yield return 0;}

        // All four hall enemies are marked together after one 2f Wait, unlike the staggered marks
        // of the first stage.
        this.MarkEnemy("Enemy05");
        this.MarkEnemy("Enemy06");
        this.MarkEnemy("Enemy07");
        this.MarkEnemy("Enemy08");
        while (EnemyCountGreaterThan(0)){ yield return 0;}
        while (!this.Wait(1f)){ yield return 0;}

        // (3)Read wall mural (mission special where you have to wait for 'defenders' to emerge)
        this.AddLocation("Player", "PDWP_014", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.5f)) { yield return 0; }
        this.AddLocation("Target01", "PDLP_014", "Drone", 0f, false, false, 0f);
        this.Spawn("Enemy09", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0349", 0f, "WPG_0316", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy09", true);
        this.SetDamage("Enemy09", 0.01f);
        this.Spawn("Enemy10", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0348", 0f, "WPG_0317", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy10", true);
        this.SetDamage("Enemy10", 0.01f);
        while (!this.Wait(1f)){ yield return 0;}
        // Enemy11 spawns at WPG_0349, the point Enemy09 used, one Wait after the first pair.
        this.Spawn("Enemy11", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0349", 0f, "WPG_0163", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy11", true);
        this.SetDamage("Enemy11", 0.01f);
        // This 4.5f Wait is the longest before any mark in this file, and it leaves the three
        // mural enemies unmarked for that whole span.
        while (!this.Wait(4.5f)){ yield return 0;}
        this.MarkEnemy("Enemy09");
        while (!this.Wait(0.5f)){ yield return 0;}
        this.MarkEnemy("Enemy10");
        while (!this.Wait(1.5f)){ yield return 0;}
        this.MarkEnemy("Enemy11");
        while (EnemyCountGreaterThan(0)){ yield return 0;}
        // Cleared before the closing Wait, so a clock that stops during it cannot make SubScript
        // fail a mission whose enemies are all gone.
        this.SetBool("UnderCountdown", false);
        this.DeactivateLoseCondition(1);
        while (!this.Wait(1f)){ yield return 0;}
        this.SetMissionSuccessful();
        yield break;
    }
}
