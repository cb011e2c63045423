using UnityEngine;
using System.Collections;

// Mission script:  Snipers

public class Monastery_Primary_007 : DesignLib
{
	public override IEnumerator MissionScript()
	{
		// Set the camera
		SetCamera("Camera_Position_A", true, false);

		// Allow target marking
		AllowMarking(true);

		// Golden bullet
		AllowFinalBullet(false);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("ExplosiveBarrelB") == false)
		{
			yield return 0;
		}

		// Spawn barrels
		SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(17.71f, 0, 18.68f), 0, -90);
		SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(13.85f, 0, 19.30f), 0, -90);
		// The third barrel sits at 0.25 height with a 35 pitch, unlike the two upright barrels at
		// -90 yaw.
		SpawnProp("Barrel03", "ExplosiveBarrelB", new Vector3(13.13f, 0.25f, 19.21f), 35f, 0); 
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Lieutenant_A") == false)
		{
			yield return 0;
		}

		// Spawn a couple of enemies
		Spawn("Enemy02", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Agressive, 
			"WPG_0145", 0, false);
		// Enemy02 is a lieutenant set to lean against a post; SetDeathAnim below matches his death
		// to that pose.
		SetAlertWaypoint("Enemy02", "WPG_0078", 0, "Hurry", false);
		
		// Enemy can target player
		CanTargetPlayer("Enemy02", true);

		// Lean against a post
		SetLeaning("Enemy02");

		// Always re-lean
		SetDeathAnim("Enemy02", DeathAnim.Leaning);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Squad_C") == false)
		{
			yield return 0;
		}

		// Spawn squad
		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, 
			"WPG_0404", 20, false);

		// Set active squad weak player
		SetAimTimer("Squaddie1", 0.2f);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Sniper_A") == false)
		{
			yield return 0;
		}

		// Spawn an sniper
		Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, 
			"WPR_0065", -30, false);
		
		// Spawn an sniper
		Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, 
			"WPR_0136", 0, false);
		
		// Fall on death
		SetDeathAnim("Enemy03", DeathAnim.Falling);		
		
		// Set the sniper as the objective
		SetAsObjective("Enemy01");
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy03");

		// Given the snipers an extra long ear
		SetHearingRange("Enemy01", new Vector3(5.0f, 15.0f, 30.0f));
		SetFullFastAlert("Enemy01");
		SetHearingRange("Enemy03", new Vector3(5.0f, 25.0f, 40.0f));
		SetFullFastAlert("Enemy03");
		
		// Make sure the Enemy will fire if discovered
		SetHearingRange("Enemy02", new Vector3(3.0f, 3.0f, 3.0f));
		SetSelfAlertness("Enemy02", 10.0f);

		// Wait for the intros to end
		while (PlayIntros())
		{
			yield return 0;
		}

		// There are sniper somewhere
		SetTutorialText(@"$[107:Eyes on one patrol and probably more on the roof.  " + 
			@"Clear me a path.]", 8, 0);
		
		// Wait for the intros to end
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}
		
		// Tell the squad to sprint around the corner
		AddLocation("Squaddie1", "WPG_0395", "Sprint", 0, false);
		
		// Wait until the squad has reached the corner
		while (WaitOnEnterWP(
			"Squaddie1","WPG_0395", 0) == false)
		{
			yield return 0f;
		}
		
		// Check if the enemy is around the corner
		if (IsAlive("Enemy02"))
		{
			// Move behind the nexr cover
			MoveToCover("Squaddie1", CoverSide.Right, true, 23);
			
			// Peek out Right
			PlayCoverAnim("Squaddie1", CoverAnim.MoveOut_R);
			
			// Wait for a timeout - hopefully enough time to sight the player
			while (Wait(1.5f, 0) == false)
			{
				yield return 0;
			}
			
			// Stop peeking
			PlayCoverAnim("Squaddie1", CoverAnim.None);
			
			// Wait until the enemies clear from the area
			while (IsAlive("Enemy02"))
			{
				yield return 0;
			}		
		}

		// Walk off cover
		SetOffCover("Squaddie1");
		// A very short wait lets SetOffCover take effect before the new move order.
		while (Wait(0.01f, 0) == false)
		{
			yield return 0;
		}
		// Move towards behind the wall
		AddLocation("Squaddie1", "WPG_0118", "Run", 0, false);

		// Check if there are any enemies around the corner
		if (IsAlive("Enemy03"))
		{
			// Tell the player there is a sniper around the corneror
			SetTutorialText(@"$[108:Sniper!]", 5, 0);

			// Wait for the squaddie to reach the corner
			while (WaitOnMove(
				"Squaddie1", 0) == false)
			{
				yield return 0;
			}

			// Move behind the nexr cover
			MoveToCover("Squaddie1", CoverSide.Right, false);
			
			// Wait for the peek move to complete
			while (Wait(0.15f, 0) == false)
			{
				yield return 0;
			}
		
			// Peek out Right
			PlayCoverAnim("Squaddie1", CoverAnim.MoveOut_R);
			
			// Wait for a timeout - hopefully enough time to sight the player
			while (Wait(1.5f, 0) == false)
			{
				yield return 0;
			}
			
			// Stop peeking
			PlayCoverAnim("Squaddie1", CoverAnim.None);
			
			// Wait until the enemies clear from the area
			while (IsAlive("Enemy03"))
			{
				yield return 0;
			}		
		}
		
		// First sniper takes a shot and loses the player
		if (IsAlive("Enemy01"))
		{
			// Clears the "Sniper!" hint before the next one so both lines do not overlap.
			SetTutorialText(string.Empty, -1, -1);
			while (Wait(0.25f, 0) == false)
			{
				yield return 0;
			}			
			// Tell the player there is a sniper around the corneror
			SetTutorialText(@"$[109:Sniper, up top!]", 5, 0);
			
			
			// Wait until the enemies clear from the area
			while (IsAlive("Enemy01"))
		{
			yield return 0;
		}			

		}
		
		// Walk off cover
		SetOffCover("Squaddie1");

		// Add a pause
		while (Wait(1.0f, 0) == false) yield return 0;
		
		// Snipers start to discover player location
		// Spawn a sniper
		Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Fighter, 
			"WPR_0177", 0, "WPR_0140", -90, "Walk", AIController.PathingType.Once, 
			true, false);

		// Range shots
		SetAsObjective("Enemy04");
		
		// Wait until the walk to the other place
		while (Wait(0.25f, 0) == false)
		{
			// A short wait before WaitOnMove lets the walk order start, so the check does not pass
			// before the sniper moves.
			yield return 0;
		}		
		while (WaitOnMove("Enemy04", 0) == false)
		{
			yield return 0;
		}
		
		// Tell the player there is a sniper discovering shots up top
		SetTutorialText(@"$[636:Another Sniper, upper level!]", 4, 0);

		// Wait for the squaddie to reach the corner
		while (WaitOnMove(
			"Squaddie1", 0) == false)
		{
			yield return 0;
		}

		// Check if there are any enemies around the corner
		if (IsAlive("Enemy04"))
		{
			// Move behind the nexr cover
			MoveToCover("Squaddie1", CoverSide.Right, false);
			
			// Wait for the peek move to complete
			while (Wait(0.15f, 0) == false)
			{
				yield return 0;
			}
		
			// Peek out Right
			PlayCoverAnim("Squaddie1", CoverAnim.Hold_R);
			
			// Wait for a timeout - hopefully enough time to sight the player
			while (Wait(1.2f, 0) == false)
			{
				yield return 0;
			}
			
			// Stop peeking
			PlayCoverAnim("Squaddie1", CoverAnim.None);
			
			// Pause
			while (Wait(1.0f, 0) == false)
			{
				yield return 0;
			}		
			
			// Wait until the enemies clear from the area
			while (IsAlive("Enemy04"))
			{
				yield return 0;
			}		
		}
		
		// Walk off cover
		SetOffCover("Squaddie1");
		
		// Add a pause
		while (Wait(0.25f, 0) == false) yield return 0;

		// Tell the player sniper is clear
		SetTutorialText("$[110:Looks clear, gonna make a run for it!]", 5, 0);
		// The squaddie is AI proof during the open run and loses it only once behind the house.
		SetAIProof("Squaddie1", true);
		
		// Move towards behind the wall
		AddLocation("Squaddie1", "WPG_0791", "Run", 0, false);

		// Wait for the squaddie to reach the corner
		while (WaitOnEnterWP(
			"Squaddie1", "WPG_0791", 0) == false)
		{
			yield return 0;
		}
		
		// Spawn a big team without Heavy for some real fire power
		// Squad A - 2p
		Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Fighter, 
			"WPG_0350", 0, "WPG_0345, WPG_0079", 90, "Run", 
			AIController.PathingType.Once, true, false);
		Spawn("Enemy06", "Male_Enemy_Basic_C", AIArchetype.Fighter, 
			"WPG_0351", 0, "WPG_0120, WPG_1006", 90, "Run", 
			AIController.PathingType.Once, true, false);
			
		// Set the alert to zero
		SetAlertWaypoint("Enemy05", "WPG_1005", 0, "Hurry", true);
		SetAlertWaypoint("Enemy06", "WPG_1006", 0, "Hurry", true);	

		SetDamage("Enemy05", 0.035f);
		SetDamage("Enemy06", 0.035f);

		// Make sure to capture the enemies before they reach the player
		SetAsObjective("Enemy05");
		SetAsObjective("Enemy06");
		
		// Move the squaddie around the house so he can start shooting at the enemies when
		// they are standing on the door
		AddLocation("Squaddie1", "WPG_0064", "Hurry", 0, false);
		AddLocation("Squaddie1", "WPG_0050", "Hurry", 0, false);
		
		// Wait for the squaddie to reach position
		while (Wait(0.25f, 0) == false) yield return 0;
		
		// Tell the player he has to react fast to the two new groups of enemies that are 
		// rushing towards him
		SetTutorialText(@"$[111:More, hostiles on my Six!]", 5, 0);

		// Wait for the squaddie to reach the corner
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Wait for the squaddie to reach the corner
		while (WaitOnMove(
			"Squaddie1", 0) == false)
		{
			yield return 0;
		}	
		
	
		// Remove AI Proof
		SetAIProof("Squaddie1", false);
	
	
		// Add a pause
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
	
		// Move behind the next cover
		MoveToCover("Squaddie1", CoverSide.Right, true, -90);
		
		// Pause 2nd
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Player opens fire and should use his area fire skill to take down 
		// multiple enemies
		SetDamage("Squaddie1", 0.01f);
		EnableCombat("Squaddie1", true);		

		// Wait until the level is cleared
		while (IsAlive("Enemy05"))
		{
			yield return 0;
		}
		
		// Wait until the level is cleared
		while (IsAlive("Enemy06"))
		{
			yield return 0;
		}

		// Player stops firing
		EnableCombat("Squaddie1", false);

		// Timeout
		while (Wait(2, 0) == false)
		{
			yield return 0;
		}
		
		// Victory camea for the spectacular shooting
		EnableCombat("Squaddie1", false);
		// EnableCombat is already off above; this repeat keeps the squaddie from firing during the
		// victory camera.
		SetVictoryCamera("Squaddie1", 1.0f, 1.0f, 1.0f, 3.1f, 0.65f);
		
		// Timeout
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}
		
		// Walk off cover and send the player ahead
		SetOffCover("Squaddie1");

		// Wait on the enemy to die
		while (Wait(0.2f, 0) == false)
		{
			yield return 0;
		}	
				
		// Tell the player no more enemeies
		SetTutorialText("$[110:Looks clear, gonna make a run for it.]", 5, -1);
		
		// Move towards behind the wall
		AddLocation("Squaddie1", "WPG_0911", "Sprint", 1, false);

		// Wait for the squaddie to reach the corner
		while (WaitOnEnterWP(
			"Squaddie1", "WPG_0911", 0) == false)
		{
			yield return 0;
		}
		
		// Mission is 
		SetMissionSuccessful();
		yield return 0;
	}
}
