using UnityEngine;
using System.Collections;

/// <summary>
/// Second tutorial round: introduces the clock, the win condition, the map and vantage points one
/// at a time, with the game paused.
/// </summary>
public class MultiplayerOnboarding_02 : MultiplayerMission
{
	/// <summary>
	/// Until GameClockOnboarding sets this, UpdateUI keeps resetting and hiding the clock.
	/// </summary>
	bool enableClock;
	
	// Checking to see if a mission is an onboarding mission.
	public override bool IsOnboardingMission()
	{
		// Always true, so this round is treated as an onboarding round.
		return true;
	}	

	// Main mission script.
	public override IEnumerator MissionScript()
	{
		// Start with the clock disabled.
		enableClock = false;
		
		// Disable the map during the onboarding.
		ToggleMapInteractable(false);
	
		// Return control to the script manager.
		return base.MissionScript();
	}
	
	// Enabling the different HUD elements during the PVP round.
	protected override void EnableHUD()
	{
		// Make health and zoom GUI visible.
		ShowUIElements(new string[] {"Visibility"});
		// Single-element arrays, one per element; the order of these calls does not matter.
		ShowUIElements(new string[] {"Ammo"});
		ShowUIElements(new string[] {"Reload Button"});
		ShowUIElements(new string[] {"Fire Button"});
		ShowUIElements(new string[] {"Zoom Slider"});
		
		// Show the deploy button for wave deploy.
		ShowUIElements(new string[] {"Reinforcement"});
	}
	
	// Fire off events related to drawing and updating the UI.
	protected override void UpdateUI()
	{
		// Don't update the UI elements if the clock should be disabled.
		if (!enableClock)
		{
			// Update the clock.
			SetClock(Data.GameDuration * 60f, false);
			// Hiding the timer on every update keeps it out of view until GameClockOnboarding
			// turns it on.
			HideUIElements(new string[] {"Timer"});
		}
		else
		{
			// If not part of PVP mode.
			if (UIManager.Instance.HUD.activeInHierarchy == false && UIManager.Instance.Clock > 0)
			{
	   			// The clock is only advanced here when the HUD object is inactive and time
	   			// remains.
	   			UIManager.Instance.UpdateClock();            
			}
	
			// Runs every update once the clock is enabled, whatever the HUD state.
			UpdateSeizureClock();
			
			// Runs every update once the clock is enabled.
			Sniper.Instance.UpdateShootButton();
		}
	}

	// Turn on PVP mode for onboarding missions.
	protected override IEnumerator PVPOnboardingBehavior()
	{
		// The AI stays paused for all four steps and is released only after the mission is
		// unpaused.
		PauseTrainingAI(true);
		
		// Every step below runs while the mission is paused.
		yield return PauseMission(1f);
	
		// Onboard different PVP behaviors.
		yield return GameClockOnboarding();
		// Each step waits one second before showing its element, so the tips do not stack.
		yield return WinOnboarding();
		// MapOnboarding switches the map off again when it finishes; VantageOnboarding switches it
		// back on.
		yield return MapOnboarding();
		// The last step; it leaves the map interactable.
		yield return VantageOnboarding();
			
		// Paired with the PauseMission at the start of this method.
		yield return UnpauseMission(1f);
		
		// Released last, so the AI only acts once the whole sequence has finished.
		PauseTrainingAI(false);
	}

	/// <summary>
	/// Shows the timer and turns on real clock updates before the tip explains them.
	/// </summary>
	IEnumerator GameClockOnboarding()
	{		
		// Short gap before the timer appears.
		yield return new WaitForSeconds(1f);

		// Turn the game clock on.
		ShowUIElements(new string[] {"Timer"});
		// From here on, UpdateUI stops resetting the clock and starts updating it.
		enableClock = true;
		
		// Show the onboarding.
		while (ShowOnboarding("$[704]", "left", 0f, "Timer", true, true))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
	}
	
	/// <summary>
	/// Reveals the player info panel and points the tip at it.
	/// </summary>
	IEnumerator WinOnboarding()
	{	
		// Short gap before the panel appears.
		yield return new WaitForSeconds(1f);
		
		// Make player info initially visible.
		ShowUIElements(new string[] {"Player Info"});
		
		// Show the onboarding.
		while (ShowOnboarding("$[701]", "left", 0f, "Player Info", true, true))
		{
			// Yield so onboarding is responsive.
			yield return null;
		}
	}
	
	/// <summary>
	/// The map can only be opened while this tip is showing.
	/// </summary>
	IEnumerator MapOnboarding()
	{
		// Short gap before the field appears.
		yield return new WaitForSeconds(1f);
		
		// Make field info initially visible.
		ShowUIElements(new string[] {"Field"});	
		
		// Allow the map to be opened.
		ToggleMapInteractable(true);
		
		// Show the onboarding.
		while (ShowOnboarding("$[699]", "right", 0f, "Field", true, false))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Disable the map before returning control to the player.
		ToggleMapInteractable(false);
	}
	
	/// <summary>
	/// Shows the lane and vantage buttons, with the two outer vantage buttons kept hidden.
	/// </summary>
	IEnumerator VantageOnboarding()
	{
		// Short gap before the buttons appear.
		yield return new WaitForSeconds(1f);
	
		// Make buttons visible.
		ShowUIElements(new string[] {"Lane Change"});
		// Shown as a group, then the outer two are hidden individually.
		ShowUIElements(new string[] {"Vantage Points"});
		// Only the inner vantage points are introduced in this step.
		HideUIElements(new string[] {"Vantage ExLeft"});
		// Hidden together with ExLeft.
		HideUIElements(new string[] {"Vantage ExRight"});
		
		// The tip is anchored to "Vantage Right", which is not among the elements shown here.
		while (ShowOnboarding("$[700]", "left", 0f, "Vantage Right", true, false))
		{			
			// Lock the vantage point for 1 second at a time.
			TugOWar.Instance.LockVantage(0, 1f);
			// Locked again on every frame with a one-second duration, so both teams' vantage stays
			// locked until the tip closes and releases within a second after it.
			TugOWar.Instance.LockVantage(1, 1f);
		
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Allow the map to be opened back up after the onboarding.
		ToggleMapInteractable(true);
	}
}
