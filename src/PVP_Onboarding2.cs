using UnityEngine;
using System.Collections;

/// <summary>
/// Haunter round 2: teaches the field, lane changes and how the enemy AI and sniper behave.
/// </summary>
public class PVP_Onboarding2 : MultiplayerMission
{

	// Onboarding variables.
	private bool friendlyTroopDeployed;
	/// <summary>
	/// Incremented on enemy deploys but never read.
	/// </summary>
	private int trooperCount;
	/// <summary>
	/// Set on the first enemy deploy; Onboarding2 waits on it.
	/// </summary>
	private bool troopDeployed;
	/// <summary>
	/// Only Callback_LaneChanged sets this, and it is never subscribed.
	/// </summary>
	private bool laneChanged;
	/// <summary>
	/// Reset on each run but never set.
	/// </summary>
	private bool unitKilled;
	/// <summary>
	/// Never written or read.
	/// </summary>
	private bool killedByPlayer;

	// Checking to see if a mission is an onboarding mission.  Insures the mission can be skipped.
	public override bool IsOnboardingMission()
	{
		// Always true, so this round is treated as an onboarding round.
		return true;
	}

	// Main mission script.
	public override IEnumerator MissionScript()
	{
		// Setup variables.
		friendlyTroopDeployed = false;
		// All the flags are reset on every run, since the handlers are static.
		troopDeployed = false;
		trooperCount = 0;
		laneChanged = false;
		unitKilled = false;
		
		// Return control to the script manager.
		return base.MissionScript();
	}
	
	// Enabling the different HUD elements during the PVP round.
	protected override void EnableHUD()
	{
		// Do things to generate the HUD in a custom, specific way.
		base.EnableHUD();
		
		// Turn off features that aren't used.
		HideUIElements(new string[] {"Field"});
		// The map stays non-interactable even after OnboardLaneChange shows the field.
		ToggleMapInteractable(false);
		// This name has no space, unlike "Lane Change" shown later in OnboardLaneChange.
		HideUIElements(new string[] {"LaneChange"});
	}
	
	/// <summary>
	/// Passes straight through to the base update.
	/// </summary>
	protected override void UpdateUI()
	{
		// Add specific UI updating behavior before clearing out the UI.
		
		// Then call the base function to clear the UI.
		base.UpdateUI();
	}

	// Onboard the player during the PVP round.
	protected override IEnumerator PVPOnboardingBehavior()
	{
		// Onboard the player to the map and lane changing.
		yield return Onboarding2();
	}
	
	// Populate the round validity with assets (sniper, bases, etc.).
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
		// The timer is paused right after the snipers spawn.
		SpawnSniper(1);
		
		// Toggle the timer being paused.
		ToggleTimerPaused(true);
		
		// Toggle the glinting off for the enemy.
		ToggleGlinting(1, false);
		
		// Change lanes so the game frames onboarding properly..
		ChangeSpawnLane(1);
		
		// Display the player healths so players can see it decrease.
		TugOWar.Instance.DisplayPlayerHealth();
		
	
		// Spawn player 1 bases.
		SpawnBase(0, false, "Blue_R_Base", 2, 1f);
		// Bases are spawned main-last here, the reverse of round 1; the lane indexes are the same.
		SpawnBase(0, false, "Blue_L_Base", 1, 1f);
		// The main base is spawned last for blue.
		SpawnBase(0, true, "Blue_Main_Base", 0, 1f);

		// Spawn player 2 bases.
		SpawnBase(1, false, "Red_R_Base", 2, 0.3f);
		// Every red base starts at 0.3 health.
		SpawnBase(1, false, "Red_L_Base", 1, 0.3f);
		// The main base is spawned last for red.
		SpawnBase(1, true, "Red_Main_Base", 0, 0.3f);
	}
	
	// Onboard the player about the game field.
	IEnumerator Onboarding2()
	{		
		// Give the player a bit of mana to help them during onboarding.
		SetPlayerMana(2, 4);
	
		// Pause the enemy AI using the training script.
		PauseTrainingAI(true);

		// Setup the events to watch for, in this case UnitDeployed.
		OnboardingEventManager.Event_UnitDeployed += new OnboardingEventManager.UnitDeployed(Callback_TroopDeployed);
		
		// Wait until a troop is deployed before doing lane changing.
		while (!troopDeployed)
		{			
			// Yield so onboarding is responsive.
			yield return 0;			
		}
		
		// Show the player how to change lanes.
		yield return OnboardLaneChange();

		// Have the player aggro the AI so it behaves proactively.
		yield return OnboardEnemyAI();

	}
	
	// Onboard the player on how to change spawn lanes.
	IEnumerator OnboardLaneChange()
	{
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Make sure the field is visible.
		ToggleMapInteractable(false);
		// The field and the lane button are shown before the tips that refer to them.
		ShowUIElements(new string[] {"Field"});
		// Named with a space, matching the anchor of the following tip.
		ShowUIElements(new string[] {"Lane Change"});
		
		// Show tip box to switch lanes.
		while (ShowOnboarding("$[1112]", "center", 0f, string.Empty, false, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}

		// Show tip box to switch lanes.
		while (ShowOnboarding("$[1321]", "right", 0f, "Lane Change", true, false))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);

	}

	// Onboard the player on how the AI plays.
	IEnumerator OnboardEnemyAI()
	{
		// Wait until a friendly unit has been deployed.
		while(!friendlyTroopDeployed)
		{
			// Yield so the onboarding step can respond.
			yield return 0;			
		}
	
		// Allow them to spawn some basic troopers.
		yield return new WaitForSeconds(5f);

		// Keep troopers from dying during this part of onboarding.
		ToggleAIUnkillable(true);

		// Un-pause the training AI.
		PauseTrainingAI(false);
		
		// Delay a bit before killing troops so they aren't spawned dead.
		yield return new WaitForSeconds(1f);
		
		// Kill the first available unit of the player's team.
		Kill(GetFirstAvailableUnit(MultiplayerManager.Instance.Team));
		
		// Re-pause the training AI.
		PauseTrainingAI(true);
		
		// Delay a bit before locking the player controls.
		yield return new WaitForSeconds(1f);

		// Make sure the player can't used any cancel mechanic.
		LockPlayerControls(true);
		
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box for troopers spawning and sniper not being deployed.
		while (ShowOnboarding("$[1113]", "center", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}

		// Allow troopers to be killed again.
		ToggleAIUnkillable(false);
		
		// Undo player control locking.
		LockPlayerControls(false);

		// Setup the point of interest as the enemy sniper.
		SetPointOfInterest("RedSniper", 1.5f, 0.5f, 3f, 5f, 0.6f, true);
		
		// Wait a bit before showing the sniper hint so the player can see whats up
		yield return new WaitForSeconds(3f);

		// Show sniper explanation tip box.
		while (ShowOnboarding("$[1322]", "center", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Enable AI to start spawning units.
		PauseTrainingAI(false);

		// Remove the point of interest.
		ClearPointOfInterest();

		// Enable glinting again.
		ToggleGlinting(1, true);

		// Allow Mission reset.
		yield return UnpauseMission(1f);
	}

		
#region Events

	// These functions want to hook into the functionality that can only be set into the OnboardingEventManager.  Use these as an example to track events during the onboarding and start the next listening event as needed.

	// ----------------// Player Actions //---------------- //
	
	// Callback for when a trooper is deployed.
	private void Callback_TroopDeployed(string unit, int team)
	{
		// Add logic to do something in response to a trooper being deployed.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// Mark that the enemy trooper was deployed.
			troopDeployed = true;
			// Only enemy deploys set troopDeployed; any other team sets friendlyTroopDeployed
			// instead.
			trooperCount++;
		}
		else
		{
			// Releases the wait at the start of OnboardEnemyAI.
			friendlyTroopDeployed = true;
		}
	}

	// ----------------// UI Actions //---------------- //
	
	// Callback for when a lane is changed.
	private void Callback_LaneChanged(int team)
	{
		// Add logic to do something in response to a lane changing, in this case the player changing lanes.
		if(team == MultiplayerManager.Instance.Team)
		{
			// Only the local player's lane changes count.
			laneChanged = true;
		}
	}

#endregion

}
