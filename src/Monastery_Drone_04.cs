/*
 * Runs a timed drone sequence in three stages with two coroutines that share the "UnderCountdown"
 * flag. MissionScript waits for the drone, helper and basic enemy resources and spawns Player and
 * Target01, and only then starts the 45f clock and sets the flag. Each stage moves Target01 and
 * Player, spawns enemies and sets their damage at spawn time, marks them, and waits until
 * EnemyCountGreaterThan(0) turns false; in the first two stages the marks are spread out with
 * Waits between them. SubScript fails the mission if the flag is set while the clock is not
 * running; MissionScript clears the flag after the third stage.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Drone_04 : DesignLib
{
	public IEnumerator SubScript()
	{
		// Polls once per frame; the loop has no exit except the failure branch.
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

        this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_009", 160f, "PDWP_009", 160f, "Drone", AIController.PathingType.Once, true, false);
        this.AttachCamera("Player");
        this.SetBulletTrailController("Player");
        this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_009", 160f, "PDLP_009", 160f, "Drone", AIController.PathingType.Once, true, false);
        this.ActivateTransform("ZoomSlider", false);//Offscreen
        // The basic enemy resource is awaited before SetClock, so its load time does not pass
        // under the countdown flag.
        while (!this.IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}
        this.SetClock(45f, false);
        this.SetBool("UnderCountdown", true);
        this.QueueNewTarget("Player", "PDWP_009", 0f, "Target01", 1f);
        while (!this.Wait(0.1f)){yield return 0;}
        
        // (1)Aim at flashing lights
        // Aim at flashing alarm lights (to the right)//This is in my design document, but 'Flashing lights' is in the next room.
        this.AddLocation("Target01", "PDLP_010", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.5f)){yield return 0;}

        this.AddLocation("Player", "PDWP_010", "Drone", 0f, false, false, 0f);
        while (!this.Wait(1.5f)){yield return 0;}

        // In this file SetDamage follows each Spawn directly, rather than waiting until the group
        // is marked.
        this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0911", 45f, "WPG_0744", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy02", true);
        this.SetDamage("Enemy02", 0.01f);
        while (!this.Wait(1f)){yield return 0;}

        this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0910", 90f, "WPG_0054", 90f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy03", true);
        this.SetDamage("Enemy03", 0.01f);
        while (!this.Wait(0.5f)){yield return 0;}
        // Male_Enemy_Basic_A was confirmed ready before SetClock and has just been used for
        // Enemy02 and Enemy03, so this loop only repeats if IsResourceReady has turned false since
        // then.
        while(!this.IsResourceReady("Male_Enemy_Basic_A")){yield return 0;}
        this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0096", 90f, "WPG_0018", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy01", true);
        this.SetDamage("Enemy01", 0.01f);
        
        // Marks are staggered: Enemy02 now, Enemy01 after a 0.5f Wait and Enemy03 after a further
        // 1.5f Wait, so the order differs from the spawn order of Enemy02, Enemy03, Enemy01.
        this.MarkEnemy("Enemy02");
        while (!this.Wait(0.5f)){yield return 0;}
        this.MarkEnemy("Enemy01");
        while(!this.Wait(1.5f)){yield return 0;}
        this.MarkEnemy("Enemy03");

        while (EnemyCountGreaterThan(0)){yield return 0;}
        while(!this.Wait(1f)){yield return 0;}

        // (2)Go down hall
        while(!this.Wait(0.1f)){yield return 0;}
        this.AddLocation("Target01", "PDLP_011", "Drone", 0f, false, false, 0f);
        while(!this.Wait(1f)){yield return 0;}
        this.AddLocation("Player", "PDWP_011", "Drone", 0f, false, false, 0f);
        // The hall group spawns straight after Player is sent to PDWP_011, without WaitOnMove.
        this.Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0289", 0f, "WPG_0268", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy05", true);
        this.SetDamage("Enemy05", 0.01f);
        this.Spawn("Enemy06", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0377", 0f, "WPG_0159", 0f, "Run", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy06", true);
        this.SetDamage("Enemy06", 0.01f);
        this.Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0160", 0f, "WPG_0164", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy07", true);
        this.SetDamage("Enemy07", 0.01f);
        while (!this.Wait(2.5f)){yield return 0;}

        this.MarkEnemy("Enemy05");
        while (!this.Wait(0.5f)){yield return 0;}

        this.MarkEnemy("Enemy07");
        while(!this.Wait(0.5f)){yield return 0;}

        this.MarkEnemy("Enemy06");
        while (EnemyCountGreaterThan(0)){yield return 0;}
        while(!this.Wait(1f)){yield return 0;}

        // (3)Read wall mural (mission special where you have to wait for 'defenders' to emerge)
        this.AddLocation("Target01", "PDLP_011a", "Drone", 0f, false, false, 0f);
        while (!this.Wait(1f)){ yield return 0;}
        
        this.Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0349", 0f, "WPG_0105", 0f, "Hurry", AIController.PathingType.Once, true, false);
        this.CanTargetPlayer("Enemy08", true);
        this.SetDamage("Enemy08", 0.01f);
        this.Spawn("Enemy09", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0348", 0f, "WPG_0107", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy09", true);
        this.SetDamage("Enemy09", 0.01f);
        while (!this.Wait(1f)) { yield return 0; }
        
        // Enemy10 spawns at WPG_0349, the same point as Enemy08, one Wait later.
        this.Spawn("Enemy10", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0349", 0f, "WPG_0078", 0f, "Hurry", AIController.PathingType.Once, true, true);
        this.CanTargetPlayer("Enemy10", true);
        this.SetDamage("Enemy10", 0.01f);
        
        this.AddLocation("Player", "PDWP_011a", "Drone", 0f, false, false, 0f);
        while (!this.Wait(0.5f)){ yield return 0;}
        
        this.MarkEnemy("Enemy08");
        this.MarkEnemy("Enemy09");
        this.MarkEnemy("Enemy10");
        while (EnemyCountGreaterThan(0)){ yield return 0;}
        // Cleared before the final Wait, so a clock that stops during that Wait no longer reaches
        // SetMissionFailed in SubScript.
        this.SetBool("UnderCountdown", false);
        this.DeactivateLoseCondition(1);
        while (!this.Wait(1f)){ yield return 0;}
        this.SetMissionSuccessful();
        yield break;
    }
}
