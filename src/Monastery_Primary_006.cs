using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Mission script:  RefugeesDefense

public class Monastery_Primary_006 : DesignLib
{
	/// <summary>
	/// The truck is spawned only after both courtyard enemies die, so the next wave starts on that
	/// event and not on a timer.
	/// </summary>
	public override IEnumerator MissionScript()
	{
		// Set the camera
		SetCamera("Camera_Position_A", true, false);

		// Allow target marking
		AllowMarking(true);

		// Golden bullet
		AllowFinalBullet(false);

		// Add escape waypoint
		AddEscapeWaypoint("WPG_0405");

		// Wait for the intros to end
		while (PlayIntros())
		{
			yield return 0;
		}

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_A") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, 
			"WPG_0492", 180, "WPG_0492", 180, "Walk", AIController.PathingType.Once, 
			true, false);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_B") == false)
		{
			yield return 0;
		}

		// Spawn an enemy
		Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Fighter, 
			"WPG_0489", 180, "WPG_0489", 180, "Walk", AIController.PathingType.Once, 
			true, false);
		
		// Spawn a squaddie
		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Fighter, 
			"WPG_0725", 0, "WPG_0725", 0, "Walk", AIController.PathingType.Once, 		
			true, false);
			
		// Set active squad weak player
		SetAimTimer("Squaddie1", 0.2f);

		// Tutorial message
		SetTutorialText(@"$[101:I'm pinned in the courtyard " +
			@"and I'm almost out of ammo.  A little help?]", 6, 0);
		
		// Set the active squad ammo
		SetAmmo("Squaddie1", 10, false);
		
		// Set low damage for enemies
		SetDamage("Enemy01", 0.015f);
		// Enemy damage is kept very low so the weak squaddie survives the first fight.
		SetDamage("Enemy02", 0.015f);
		
		// Set weak-mode player
		SetDamage("Squaddie1", 0.085f);

		// Wait until the enemies are clear
		while (IsAlive("Enemy01") || IsAlive("Enemy02"))
		{
			yield return 0;
		}
		
		// Start the engine		
		Spawn("Truck01", "EuroTruck", AIArchetype.Scripted, 
			"WPRoad_0028", 180, "WPRoad_0030", -110, "PickupTruck", 
			AIController.PathingType.Once, true, false);
		// The second argument matches the truck's movement style given to Spawn above.
		StartEngine("Truck01", "PickupTruck");
		
		// Wait a few seconds
		while (Wait(3, 0) == false)
			yield return 0;

		// Tutorial message
		SetTutorialText("$[102:More incoming.  " + 
			"Keep them from reaching the door!]", 10, 0);

		// Wait a few seconds
		while (Wait(1, 0) == false)
			yield return 0;

		// Spawn a group of enemies that run across
		Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Scripted, 
			"WPG_0870", 180, "WPG_0405", 180, "Run", 
			AIController.PathingType.Once, true, false);
		
		// Player is AI proof
		SetAIProof("Enemy03", true);
		
		// Mark enemy
		MarkEnemy("Squaddie1", "Enemy03", 2);

		// Wait until the enemies are clear
		while (IsAlive("Enemy03"))
		{
			yield return 0;
		}
		
		// Spawn the heavy
		Spawn("Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Watcher_Agressive, 
			"WPG_0870", 180, "WPG_0796", 180, "Walk", AIController.PathingType.Once, 
			true, false);
		
		// Player is AI proof
		SetAIProof("Heavy01", true);
		
		// Hit points
		SetHitPoints("Heavy01", 450);
		
		// Move the heavy to a aggressive position
		AddLocation("Heavy01", "WPG_0497", "Walk", 0, false);
		
		// Squad does not shoot until the heavy is in position
		EnableCombat("Squaddie1", false);
		
		// Timeout
		while (Wait(2, 0) == false)
			yield return 0;
			
		// Mark Enemy
		MarkEnemy("Squaddie1", "Heavy01", 3);
		
		// Play tutorial text:
		SetTutorialText("$[103:Chingado!  That asshole has a goddamned minigun!]", 
			6, 0);
			
		// Timeout
		while (Wait(3, 0) == false)
			yield return 0;
			
		// Allow the Heavy to be attacked
		SetAIProof("Heavy01", false);
		EnableCombat("Squaddie1", true);
		// Squaddie damage drops from 0.085 to 0.002 while the heavy is fought, so the minigun
		// cannot finish the mission by itself.
		SetDamage("Squaddie1", 0.002f);
		SetDamage("Heavy01", 0.02f);
		// The final bullet is allowed only for the heavy, the last enemy left alive.
		AllowFinalBullet(true);
		
		// Wait until the heavy is dead
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}	

		// Player can respond
		EnableCombat("Squaddie1", false);
		AddLocation("Squaddie1", "WPG_0404", "Hurry", 0, false);
		
		// Timeout
		while (Wait(1, 0) == false)
			yield return 0;

		// Mission is a success
		SetMissionSuccessful();
		yield return 0;
	}
}
