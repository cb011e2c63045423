using UnityEngine;
using System.Collections;

// Mission script:  FindTheVIP

public class Monastery_Primary_008 : DesignLib
{
	/// <summary>
	/// Polls every frame until both VIPs have been marked at least once; "Message1" shows when the
	/// first one is seen marked.
	/// </summary>
	IEnumerator SubScript()
	{
		while (true)
		{
			if (HasRun("Message2") == false)
			{
				// Check if both targets are marked
				SetBool("BothMarked", true);
				foreach (var Enemy in GameScript.ForEachEnemy("Enemy02, Enemy04"))
				{
					if (IsMarked(Enemy))
					{
						if (RunOnce("Message1"))
						{
							SetTutorialText("$[118:That's one.  Where's the other?]", 5, 0);
						}
					}
					else
					{
						SetBool("BothMarked", false);
					}
				}
				
				// Check for both marked
				if (GetBool("BothMarked"))
				{
					RunOnce("Message2");
					SetTutorialText(@"$[119:Careful now.  Do NOT let any of them escape.  " + 
						@"Once you start firing you'll need to act fast.]", 8, 0);
				}
			}
			yield return 0;
		}		
	}

	public override IEnumerator MissionScript()
	{
		// Set the camera
		SetCamera("Camera_Position_B", true, false);

		// Allow target marking
		AllowMarking(true);

		// Golden bullet
		AllowFinalBullet(true);
			
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Basic_A") == false)
		{
			yield return 0;
		}

		// First Enemy will be by the gate
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, 
			"WPG_0038", 280, "WPG_0038", 280, "Walk", 
			AIController.PathingType.Loop, false, false);
		// Each guard has its own alert waypoint, also added as an escape waypoint, so an alerted
		// guard runs for that exit.
		SetAlertWaypoint("Enemy01", "WPG_0011", 0, "Hurry", false);
		
		// Add escape waypoint
		AddEscapeWaypoint("WPG_0011");
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("SecurityCamera_A") == false)
		{
			yield return 0;
		}

		// Spawn the security camera
		SpawnProp("Cam01", "SecurityCamera_A", 
			new Vector3(40.00f, 11, 24.77f), 0, 0);
		
		// Wait for resources to be ready (if any have not been preloaded)
		while (IsResourceReady("Male_Enemy_Lieutenant_A") == false)
		{
			yield return 0;
		}
		
		// Second Enemy will be near the offices
		Spawn("Enemy02", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Runner, 
			"WPG_0923", 280, "WPG_0923", 280, "Walk", 
			AIController.PathingType.Loop, false, false);
		SetAlertWaypoint("Enemy02", "WPG_0925", 0, "Hurry", false);
		
		// Add escape waypoint
		AddEscapeWaypoint("WPG_0925");
		
		// Third Enemy will be the test subject
		Spawn("Enemy04", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Runner, 
			"WPG_0329", 280, "WPG_0329", 280, "Walk", 
			AIController.PathingType.Loop, false, false);
		SetAlertWaypoint("Enemy04", "WPG_0097", 0, "Hurry", false);
		
		// Add escape waypoint
		AddEscapeWaypoint("WPG_0097");

		// Wait for the intros to end
		while (PlayIntros())
		{
			yield return 0;
		}
		
		// Subscript to test VIPs
		GameScript.LaunchSubscript(SubScript());

		// Set tutorial directive to tell the player how to identify the target
		SetTutorialText(@"$[117:Looks like a full house.  Mark our guests and identify " + 
			@"the VIPs. Keep an eye on the extra security.]", 7, 0);
		
		// Mark the key army VIPs - these are important
		SetVIP("Enemy02", "LIEUTENANT");
		SetVIP("Enemy04", "LIEUTENANT");
		
		// Check for dead enemies
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy04");
		
		// Add a pause
		while (Wait(2, 0) == false)
		{
			yield return 0;
		}
		
		// Second enemy wanders up top side
		AddLocation("Enemy04", "WPG_0314", "Walk", 4, false);
		
		// Add a pause
		while (Wait(0.5f, 0) == false)
		{
			yield return 0;
		}

		// Third enemy wanders through offices - set locator into office area, and 
		// party hard
		AddLocation("Enemy02", "WPG_0911", "Walk", 5, false);
		
		// Add a pause
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}
		
		// First enemy moves to middle of yard
		AddLocation("Enemy01", "WPG_0833", "Walk", 5, false);
		
		// Add a pause
		while (Wait(1, 0) == false)
		{
			yield return 0;
		}

		// Second enemy wanders through offices - set locator into office area, and 
		// party hard
		AddLocation("Enemy04", "WPG_0825", "Walk", 3, false);

		// Third Enemy wanders into middle office - a great GB target - Its the other
		// VIP so GB him
		AddLocation("Enemy02", "WPG_0914", "Walk", 4, false);

		// First Enemy runs into VIP eating materling area - Have a hang out spot near 
		// him so you have a chance to mark him before shooting
		AddLocation("Enemy01", "WPG_0038", "Walk", 8, false);

		// Wander back out
		AddLocation("Enemy04", "WPG_0329", "Walk", 5, false);
		AddLocation("Enemy02", "WPG_0923", "Walk", 4, false);	

		
		// Wait for one enemy to die
		while ((IsAlive("Enemy02") == true) || (IsAlive("Enemy04") == true))
		{
			// Set golden bullet target
			if ((IsAlive("Enemy02") == false))
			{
				SetGoldenBulletTarget("Enemy04");
			}
			
			// Set golden bullet target
			if ((IsAlive("Enemy04") == false))
			{
				SetGoldenBulletTarget("Enemy02");
			}
			yield return 0;
		}

		// Pause at end of level
		while (Wait(2, 0) == false)
		{
			yield return 0;
		}
				
		// Mission is a success
		SetMissionSuccessful();
		yield return 0;
	}
}
