using UnityEngine;
using System.Collections;

// Mission script:  HostageRetrieval

public class Monastery_Primary_009 : DesignLib
{
	/// <summary>
	/// Whichever of Enemy01 or Enemy02 dies first turns the pair hostile: hostages stop being AI
	/// proof and Enemy01 aims at Hostage2.
	/// </summary>
	IEnumerator SubScript()
	{
		// Watch for first enemy headshot
		while (true)
		{
			if (HasRun("EnemiesAlert") == false)
			{
				foreach (var Enemy in GameScript.ForEachEnemy("Enemy01, Enemy02"))
				{
					// Exists keeps an enemy that has not been spawned yet from counting as dead.
					if (Exists(Enemy) && IsAlive(Enemy) == false)
					{
						RunOnce("EnemiesAlert");
						HyperAlertVision("Enemy02");
						SetAIProof("Hostage1", false);
						SetAIProof("Hostage2", false);
						EnableCombat("Enemy01", true);
						EnableCombat("Enemy02", true);
						SetAimTimer("Enemy01", 0.01f);
						SetDamage("Enemy01", 0.5f);
						SetTarget("Enemy01", "Hostage2");
						TurnCrazyOnAlert("Enemy01, Enemy02", 0);
					}
				}
				// This yield sits inside the flag check, so the loop yields twice per pass until
				// the event fires and once per frame after.
				yield return 0;
			}
			yield return 0;
		}
	}
	
	public override IEnumerator MissionScript()
	{
		// Set the camera
		SetCamera("Camera_Position_A", true, false);

		// Allow target marking
		AllowMarking(true);

		// Golden bullet
		AllowFinalBullet(false);

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Squad_C") == false)
		{
			yield return 0;
		}

		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Female_Squad_A") == false)
		{
			yield return 0;
		}

		// Spawn male squaddie
		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, 
			"WPG_0267", 20, false);

		// Spawn female squaddie
		Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, 
			"WPG_0842", 20, false);
		
		// Player is AI proof
		SetAIProof("Squaddie1", true);
		SetAIProof("Squaddie2", true);
			
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_A") == false)
		{
			yield return 0;
		}

		// Spawn first enemy
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WPG_0123", -50, false);
			
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_B") == false)
		{
			yield return 0;
		}
		
		// Set alert off so he stays hidden and not moving - 
		Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, 
			"WPG_0901", 165, false);
		// Only Enemy01 gets an alert waypoint; Enemy02 has none.
		SetAlertWaypoint("Enemy01", "WPG_0122", 180, "Hurry", false);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Female_Hostage_A") == false)
		{
			yield return 0;
		}
		
		// Add hostages
		Spawn("Hostage1", "Female_Hostage_A", AIArchetype.Scripted, "WPG_0347", 0, false);
		Spawn("Hostage2", "Female_Hostage_A", AIArchetype.Scripted, "WPG_0345", 0, false);	
	
		// Immortal Hottie
		GameScript.LaunchSubscript(SubScript());
		SetAIProof("Hostage1", true);
		SetAIProof("Hostage2", true);
	
		// Enemies are lower damage
		SetDamage("Enemy01", 0.2f);
		SetDamage("Enemy02", 0.2f);
		SetDamage("Squaddie1", 0.075f);
		SetDamage("Squaddie2", 0.075f);
	
		// Wait for the intros to end
		while (PlayIntros())
		{
			yield return 0;
		}

		// Wait for a bit before moving off cover
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Tell the player to wait
		SetTutorialText("$[125:Hold your fire until we get into position.]", 
			6, 0);
		
		// Wait for a bit before moving off cover
		while (Wait(1.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Advance carefully
		AddLocation("Squaddie1", "WPG_0273", "Run", 0, false);
		AddLocation("Squaddie2", "WPG_0152", "Run", 0, false);

		// Wait for the squaddie to reach the corner
		while (WaitOnMove("Squaddie2", 0) == false &&  
			WaitOnMove("Squaddie1", 0) == false)
		{
			yield return 0;
		}	
		
		// Squad moves behind the nearby cover
		MoveToCover("Squaddie1", CoverSide.Middle);
		
		// Squad moves behind the nearby cover
		while (WaitOnMove("Squaddie2", 0) == false &&  
			WaitOnMove("Squaddie2", 0) == false)
		{
			yield return 0;
		}	
		
		MoveToCover("Squaddie2", CoverSide.Middle);

		// Instruct the player to throw out some gold
		SetTutorialText("$[126:Drop the punto next to the hostages." +
			" We'll handle the other one.]", 6, 0);
			
		// Add some pause time for the player to look around
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}

		// Mark the enemy so gun - ho can shoot him
		MarkEnemy("Squaddie1", "Enemy01", 0.5f);
		
		// Wait for the enemy to die
		while (IsAlive("Enemy01"))
		{
			yield return 0;
		}
		
		// Squad mates can shoot at the pendejo now
		SetTarget("Squaddie1", "Enemy02");
		SetTarget("Squaddie2", "Enemy02");
		
		// Allow Attack
		EnableCombat("Squaddie1", true);
		EnableCombat("Squaddie2", true);
		
		// Wait for all the enemies to die
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		
		// Tell the player they have somewhere to be
		SetTutorialText("$[127:All clear.  On the move.]", 4, 0);
		
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");

		// Add some pause time for the player to look around
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}	
		
		
		// Cut out to the hostages and move along
		AddLocation("Squaddie1", "WPG_0120", "Run", 0, false);
		AddLocation("Squaddie2", "WPG_0122", "Run", 0, false);
		
		// Spawn the Sniper
		Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Fighter, 
			"WPR_0178", 0, "WPR_0136", 0, "Hurry", AIController.PathingType.Once, 
			true, false);
		
		// Add a pause
		while (Wait(1.5f, 0) == false)
		{
			yield return 0;
		}
	
		// Tell the player to carry the hostages to safety
		SetTutorialText("$[637:Sniper on the balcony.]", 4, 0);

		// Wait for the squaddie to reach the corner
		while (WaitOnMove("Squaddie1", 0) == false)
		{
			yield return 0;
		}	
		
		// Add a pause
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}
		
		// Tell the player to carry the hostages to safety
		SetTutorialText("$[641:Hostages retrieved. Oscar mike.]", 5, 0);

		// Allow the hostages to be shot
		SetAIProof("Hostage1", false);
		SetAIProof("Hostage2", false);
		
		// Add a pause
		while (Wait(0.1f, 0) == false)
		{
			yield return 0;
		}
		
		// Move the Cholos
		AddLocation("Squaddie1", "WPG_0254", "Run", 0, false);
		
		// Add a pause
		while (Wait(0.2f, 0) == false)
		{
			yield return 0;
		}
		
		AddLocation("Squaddie2", "WPG_0255", "Run", 0, false);
		
		// Add a pause
		while (Wait(2.0f, 0) == false)
		{
			yield return 0;
		}
		
		AddLocation("Hostage1", "WPG_0256", "Run", 0, false);
		
		// Add a pause
		while (Wait(1.0f, 0) == false)
		{
			yield return 0;
		}
		
		AddLocation("Hostage2", "WPG_0259", "Run", 0, false);
		
		// Add a pause
		while (Wait(1.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Spawn a pops 2P
		Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Fighter, 
			"WPG_0329", 0, "WPG_0071", -100, "Run", AIController.PathingType.Once, 
			true, false);
		SetTutorialText("$[638:Tango ahead of us! By the trucks on your left!]", 5, 0);
		// Called without a duration argument, unlike the other MarkEnemy calls.
		MarkEnemy("Squaddie1", "Enemy04");
		
		// Add a pause
		while (Wait(1.5f, 0) == false)
		{
			yield return 0;
		}
		
		// Add a pause
		while (WaitOnMove("Hostage2", 0) == false)
		{
			yield return 0;
		}
		
		// Add a pause
		while (Wait(2.0f, 0) == false)
		{
			yield return 0;
		}
		
		// Mission is a success
		SetMissionSuccessful();
		yield return 0;
	}
}
