using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// First tutorial round: a reduced base layout that walks the player through destroying an outpost,
/// the rival sniper and troop deployment, in that order.
/// </summary>
public class MultiplayerOnboarding_01 : MultiplayerMission
{
	// Checking to see if a mission is an onboarding mission.  Insures the mission can be skipped.
	public override bool IsOnboardingMission()
	{
		// Always true, so this round is treated as an onboarding round.
		return true;
	}
	
	// Main mission script.
	public override IEnumerator MissionScript()
	{
		// Disable the map during the onboarding.
		ToggleMapInteractable(false);

		// Return control to the script manager.
		return base.MissionScript();
	}
	
	// Populate the mission with assets (sniper, bases, etc.).
	protected override IEnumerator PopulateMission()
	{
		// Wait for all resources to load.
		while (!IsResourceReady("Player_PVP_A"))
		{
			// Yield to the next action or frame.
			yield return 0;
		}
	
		// Setup the spawn points and sniper.
		SpawnSniper(0);
		// Both teams get a sniper; team 0 is blue and team 1 is red, matching the base names
		// below.
		SpawnSniper(1);
		
		// Display the player healths so players can see it decrease.
		TugOWar.Instance.DisplayPlayerHealth();
	
		// Spawn player 1 bases.
		SpawnBase(0, true, "Blue_Main_Base", 0, 1f);
		// The blue left outpost is hidden, so only the right lane is in play for blue.
		HideOutpost("Blue_L_Base");
		// The fourth argument is the lane index: 0 for the main base, 1 for left, 2 for right.
		SpawnBase(0, false, "Blue_R_Base", 2, 1f);

		// Spawn player 2 bases.
		SpawnBase(1, true, "Red_Main_Base", 0, 0.5f);
		// The red bases start with uneven health (0.5 main, 1.5 right), unlike the blue ones at 1.
		HideOutpost("Red_L_Base");
		// OnboardObjectives waits on this base, so its name must match the string polled there.
		SpawnBase(1, false, "Red_R_Base", 2, 1.5f);
	}
	
	// Enabling the different HUD elements during the PVP round.
	protected override void EnableHUD()
	{
		// Make health and zoom GUI visible.
		ShowUIElements(new string[] {"Ammo"});
		// Each element is shown with its own call; the single-element arrays could also be merged
		// into one.
		ShowUIElements(new string[] {"Reload Button"});
		ShowUIElements(new string[] {"Fire Button"});
		ShowUIElements(new string[] {"Zoom Slider"});
		ShowUIElements(new string[] {"Visibility"});
	}
	
	// Fire off events related to drawing and updating the UI.
	protected override void UpdateUI()
	{
		
		// Update the clock.
		SetClock(Data.GameDuration * 60f, false);
		// The clock is reset to the full duration on every UI update and hidden, so time never
		// runs out in this round. For example, a GameDuration of 3 sets it to 180 seconds each
		// time.
		HideUIElements(new string[] {"Timer"});
	}
	
	// Turn on PVP mode for onboarding missions.
	protected override IEnumerator PVPOnboardingBehavior()
	{
		// Pause AutoDeploy spawns so they use whatever custom delay is desired.
		PauseAutoDeploySpawns(true);
		
		// Pause enemy AI so it doesn't interfere with the player.
		PauseTrainingAI(true);

		// Execute each onboarding phase.
		yield return OnboardOutposts();
		// The phases run in sequence, and each relies on the control and AI state left by the one
		// before it.
		yield return OnboardObjectives();
		// OnboardObjectives ends with controls locked; OnboardEnemySniper unlocks them at its end.
		yield return OnboardEnemySniper();
		// The AI and auto-deploy spawns stay paused until this phase finishes.
		yield return OnboardTroopDeployment();

	}
	
	// Onboard the player to what outposts are and how to destroy bases.
	IEnumerator OnboardOutposts()
	{
		// Stop multiplayer missions from being lost.
		LockPlayerControls(true);

		// Short delay before jumping into onboarding.
		yield return new WaitForSeconds(2f);

		////////////////// Blue Onboarding - Destroying Boss Base //////////////////

		// Setup the point of interest as the red base.
		SetPointOfInterest("Red_Main_Base", 1.5f, 0.5f, 3f, 12f, 0.6f, true);
	
		// Show the basic instructions tip box for PVP.
		while (ShowOnboarding("Our primary objective is destroying the enemy bases. To do that, you need to cover the advance of your troops.", "left", 0f, string.Empty, false, true))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}

		// Clear Point of Interest.
		ClearPointOfInterest();

		// Start autodeploy spawning.
		PauseAutoDeploySpawns(false);
		
		// Asynchronously yield until onboarding is progressed to the next phase.
		while (CinematicCameraBusy())
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Restore player control.
		LockPlayerControls(false);
	}
	
	// Onboard the player on how to complete the mission objectives.
	IEnumerator OnboardObjectives()
	{
		// Show the objective tip box.
		while (ShowOnboarding("Take down all hostiles so you can destroy the base!", "left", 5f, string.Empty, false, false))
		{
			// Yield so onboarding is responsive.
			yield return 0;
		}

		// Wait until the enemy right base is destroyed to continue.
		while (OutpostAlive("Red_R_Base"))
		{
			// Yield so onboarding is responsive.
			yield return null;

		}

		// Disable HUD.
		DisableHUD();
		
		// Zoom back out.
		Unzoom();

		// Show the first objective complete tip box.
		while (ShowOnboarding("First objective complete! Solid shooting, operator.", "left", 1.5f, string.Empty, false, false))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Wait until the sniper is idle.
		while (!IsSniperIdle())
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Take control away from the players again.
		LockPlayerControls(true);
	}

	// Onboard the player on the per-round sniper they play against.
	IEnumerator OnboardEnemySniper()
	{
		////////////////// Red Onboarding - Shooting Blue Ground Troops //////////////////
		
		// Unpause the enemy AI using the training script.
		PauseTrainingAI(false);
		
		// Delay a short moment before pausing the training AI.
		yield return new WaitForSeconds(1f);
		
		// Even though it allows the AI to spawn, pause it and pretend its working.
		PauseTrainingAI(true);
		
		// Show the first enemy tip box.
		ShowOnboarding("It looks like their squadron has a commander as well. Be careful - they can shoot troops and take cover just like you can.", "left", 0f, string.Empty, false, false);
		
		// Setup the point of interest as the red sniper.
		SetPointOfInterest("RedSniper", 1.5f, 0.5f, 3f, 4f, 0.6f, true);
		
		// Wait a short moment before continuing.
		yield return new WaitForSeconds(0.25f);
		// ThePlague runs while the point of interest is on the red sniper, before auto-deploy
		// spawns are paused again.
		ThePlague();
		
		// Pause all auto spawning temporarily so no troops spawn.
		PauseAutoDeploySpawns(true);

		// Wait until the player clears the onboarding.
		while (ShowOnboarding("It looks like their squadron has a commander as well. Be careful - they can shoot troops and take cover just like you can.", "left", 0f, string.Empty, false, true))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}

		// Clear Point of Interest.
		ClearPointOfInterest();

		// Show the tip box to shoot the opposing sniper.
		ShowOnboarding("Shoot the opposing sniper and buy your troops some time!", "left", -1f, string.Empty, false, false);
		
		// Delay a short moment before enabling the HUD.
		yield return new WaitForSeconds(1f);

		////////////////// Blue Onboarding - Shooting Ground Troops //////////////////
		
		// Enable HUD.
		EnableHUD();
		
		// Unlock player controls allowing them to shoot.
		LockPlayerControls(false);
	}

	// Onboard the player on how to queue troop spawns to support their squad.
	IEnumerator OnboardTroopDeployment()
	{
		// Wait until the enemy is no longer alive.
		while (IsEnemyAlive())
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Pause the enemy AI using the training script.
		PauseTrainingAI(true);
		
		// Delay 1 second to build anticipation.
		yield return new WaitForSeconds(1f);

		// Re-enable the reinforcement button.
		ShowUIElements(new string[] {"Reinforcement"});

		// Show prompt to enable troop deployment.
		while (ShowOnboarding("It's time to push for the final base. Every shot you make increases your deployment points. Spend them to deploy speciality units and turn the tide of battle!", "left", 0f, "Reinforcement", true, false))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		//////////////////Red Onboarding - Set pattern to default //////////////////
		
		// Unpause the AI.
		PauseTrainingAI(false);

		// Restart auto deploy spawning.
		PauseAutoDeploySpawns(false);

		// Control for victory.
		yield return new WaitForSeconds(5f);
		
		//////////////////Tutorial Complete //////////////////		
	}
}
