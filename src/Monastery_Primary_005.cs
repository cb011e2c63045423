using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Mission script:  StealthKillIntro

public class Monastery_Primary_005 : DesignLib
{
	/// <summary>
	/// Runs alongside MissionScript every frame for the whole mission; it never exits, so every
	/// hint here is guarded by HasRun/RunOnce to fire at most once.
	/// </summary>
	IEnumerator SubScript()
	{
		while (true)
		{
			// Exists is checked first so the test only counts a junction box that was spawned and
			// then destroyed, not one that has not been spawned yet.
			if (Exists("JunctionBox01") && IsAlive("JunctionBox01") == false)
			{
				// Repeats every frame once the box is gone, so both enemies keep getting
				// PanicAttack for the rest of the mission.
				PanicAttack("Enemy01");
				PanicAttack("Enemy02");
			}
			
			// Both enemy checks share the one "HeHeardYou" flag, so whichever alerts first shows
			// the hint and the other is then skipped.
			if (HasRun("HeHeardYou") == false)
			{
				if (Exists("Enemy01") && IsAlert("Enemy01") && IsAlive("Enemy01"))
				{
					RunOnce("HeHeardYou");
					SetTutorialText("$[94:Shit, he heard you. Drop him quick!]", 
						5.0f, 0);
				}
				if (Exists("Enemy02") && IsAlert("Enemy02") && IsAlive("Enemy02"))
				{
					RunOnce("HeHeardYou");
					SetTutorialText("$[94:Shit, he heard you. Drop him quick!]", 
						5.0f, 0);
				}
			}
			// Four enemies are spawned; a count of 3 while Enemy04 exists means exactly one has
			// been taken down. Exists keeps this from firing before the spawns finish.
			if (HasRun("NiceOneDown") == false && Exists("Enemy04") && EnemyCountEquals(3))
			{
				RunOnce("NiceOneDown");
				SetTutorialText("$[905:Nice. One down!]", 4.0f, 0);
			}
			
			// Yield once per frame so the loop polls without blocking the main script.
			yield return 0;
		}
	}
	
	/// <summary>
	/// Each spawn waits on its own resource check, so spawn order stays fixed even when assets load
	/// late.
	/// </summary>
	public override IEnumerator MissionScript()
	{
		// Start the sub script
		GameScript.LaunchSubscript(SubScript());

		// Set the camera
		SetCamera("Camera_Position_A", true, false);

		// Allow target marking
		AllowMarking(true);

		// Golden bullet
		AllowFinalBullet(true);

		// Add escape waypoint
		AddEscapeWaypoint("WPG_0264");
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("HangarDoor_A") == false)
		{
			yield return 0;
		}

		// Spawn the hangar door
		SpawnProp("HangarDoor", "HangarDoor_A", 
			new Vector3(40.2108f, 0.0f, 24.7394f), 0.0f, 0.0f);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("JunctionBox_A") == false)
		{
			yield return 0;
		}

		// Spawn the junction box
		ActivateJunctionBox("JunctionBox01", "JunctionBox_A", "HangarDoor");

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_A") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, 
			"WPG_0835", 45, false);
		// The alert waypoint is where this enemy runs once alerted; it is also registered as an
		// escape waypoint below.
		SetAlertWaypoint("Enemy01", "WPG_0097", 0, "Hurry", false);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_B") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Runner, 
			"WPG_0819", 200, false);
		SetAlertWaypoint("Enemy02", "WPG_0011", 0, "Hurry", false);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Squad_C") == false)
		{
			yield return 0;
		}

		// Spawn a squad
		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, 
			"WPG_0281", 180, false);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Squad_A") == false)
		{
			yield return 0;
		}

		// Spawn a squad
		Spawn("Squaddie2", "Male_Squad_A", AIArchetype.Scripted, 
			"WPG_0272", 180, false);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_C") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Watcher_Runner, 
			"WPG_0925", -90, false);
		SetAlertWaypoint("Enemy03", "WPG_0080", 0, "Hurry", false);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_VIP") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy04", "Male_Enemy_Basic_VIP", AIArchetype.Watcher_Runner, 
			"WPG_0912", 180, false);
		// Enemy03 and Enemy04 share the same alert waypoint, WPG_0080.
		SetAlertWaypoint("Enemy04", "WPG_0080", 0, "Hurry", false);		
		
		// Player is AI proof
		SetAIProof("Squaddie1", true);
		// Squad stays AI proof for the whole mission; nothing here turns it off.
		SetAIProof("Squaddie2", true);
		
		// Set damage (levle 1)
		SetDamage("Squaddie1", 0.2f);
		SetDamage("Squaddie2", 0.2f);
		
		// Set the enemies as near-sighted
		NearSighted("Enemy03");
		// Only the two office enemies are near-sighted, so the pair the player meets first keeps
		// normal sight.
		NearSighted("Enemy04");
		
		// Add escape waypoints
		AddEscapeWaypoint("WPG_0097");
		AddEscapeWaypoint("WPG_0011");
		AddEscapeWaypoint("WPG_0080");

		// Wait for the intros to end
		while (PlayIntros())
		{
			yield return 0;
		}
		
		// Start the timer
		while (Wait(2, 0) == false)
		{
			yield return 0;
		}

		// Add a small amount of delay between text
		SetTutorialText(@"$[93:Intel says four hostiles are on duty. " + 
			@"You need to drop each one when they're isolated.]", 8, 0);
		
		// Move team mates behind the nearby cover
		AddLocation("Squaddie1", "WPG_0339", "Run", 0, false, false);
		AddLocation("Squaddie2", "WPG_0328", "Run", 0, false, false);
		
		// Wait untill team-mates reach their positions
		while (WaitOnMove("Squaddie2", 0) == false)
		{
			yield return 0;
		}
		
		// Enemies return to cover
		AddLocation("Enemy01", "WPG_0323", "Walk", 0, false, false);
		AddLocation("Enemy02", "WPG_0009", "Walk", 0, false, false);
		
		// No transitions happen faster than 0.5 secs
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Squaddies go to cover
		MoveToCover("Squaddie1", CoverSide.Middle, false);
		MoveToCover("Squaddie2", CoverSide.Middle, false);
		
		// Wait until the enemies escape
		while (EnemyCountGreaterThan(2))
		{
			yield return 0;
		}
		
		SetTutorialText(@"$[96:There should be two in the office but we don't " +
			@"have eyes on them.]", 5, 0);

		// No transitions happen faster than 0.5 secs
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Squaddies step away from cover
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");

		// No transitions happen faster than 0.5 secs
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Squaddies get on other side of cover
		AddLocation("Squaddie1", "WPG_0066", "Run", 0, false, true, -90);
		AddLocation("Squaddie2", "WPG_0075", "Run", 0, false, true, 90);

		// Squad1 moves behind the nearby cover
		while (WaitOnMove("Squaddie1", 0) == false)
		{
			yield return 0;
		}
		
		MoveToCover("Squaddie1", CoverSide.Middle, false);

		// Squad2 moves behind the nearby cover
		while (WaitOnMove("Squaddie2", 0) == false)
		{
			yield return 0;
		}
		
		MoveToCover("Squaddie2", CoverSide.Middle, false);
		
		// Wait until the player has destroyed the trigger
		if (IsAlive("JunctionBox01"))
		{
			SetTutorialText(@"$[634:Shoot the control panel to open the door " +
				@"and draw the other targets out.]", 5, 0);
		}
		while (IsAlive("JunctionBox01"))
		{
			yield return 0;
		}
		
		// Spread out a little in intro area
		AddLocation("Enemy03", "WPG_0104", "Walk", 0, false, false);
		AddLocation("Enemy04", "WPG_0089", "Walk", 0, false, false);
		
		// Wait until the enemies have all escaped
		while (EnemyCountGreaterThan(1))
		{
			yield return 0;
		}
		
		// Squaddies step away from cover
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		
		while (Wait(0.1f, 0) == false)
		{
			yield return 0;
		}

		// Squaddies get on other side of cover
		AddLocation("Squaddie1", "WPG_0065", "Hurry", 0, false, false);
		AddLocation("Squaddie2", "WPG_0082", "Hurry", 0, false, false);

		// Squad1 moves behind the nearby cover
		while (WaitOnMove("Squaddie1", 0) == false)
		{
			yield return 0;
		}

		// Squad2 moves behind the nearby cover
		while (WaitOnMove("Squaddie2", 0) == false)
		{
			yield return 0;
		}
		
		// Player can now attack
		EnableCombat("Squaddie1", true);
		EnableCombat("Squaddie2", true);

		// Wait until the level is cleared
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}

		// Level clear
		SetTutorialText(string.Empty, -1, -1);
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		SetTutorialText("$[635:Free and clear.]", 4, 0);
		
		// Wait before finishing the level
		while (Wait(3, 0) == false)
		{
			yield return 0;
		}

		// Mission succeeded
		SetMissionSuccessful();
		yield return 0;
	}

}
