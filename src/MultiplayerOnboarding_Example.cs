using UnityEngine;
using System.Collections;

/// <summary>
/// Template round that shows how to subscribe to and unsubscribe from OnboardingEventManager
/// events.
/// </summary>
public class MultiplayerOnboarding_Example : MultiplayerMission
{
	// Onboarding variables.
	private float example_EnemyUnharmedTimer;
	/// <summary>
	/// Set by Callback_UnitDeployed and polled by ExampleOnboardingStep.
	/// </summary>
	private bool example_EnemyUnitDeployed;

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
		example_EnemyUnharmedTimer = 0f;
		// Reset on every run, so a repeated round does not inherit state.
		example_EnemyUnitDeployed = false;

		// Return control to the script manager.
		return base.MissionScript();
	}
	
	// Enabling the different HUD elements during the PVP round.
	protected override void EnableHUD()
	{
		// Do things to generate the HUD in a custom, specific way.
		
		// Then call the base function to show the HUD.
		base.EnableHUD();
	}
	
	/// <summary>
	/// The base UI update runs last, after any custom behaviour.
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
		// A single step; the round's onboarding ends when this step ends.
		yield return ExampleOnboardingStep();
	}

	/// <summary>
	/// The subscript runs alongside this step. Handlers added here are static, so they outlive the
	/// step unless removed.
	/// </summary>
	IEnumerator ExampleOnboardingStep()
	{
		// Launch a script to control the enemy behavior.
		GameScript.LaunchSubscript(ExampleEnemyOnboarding());

		// Setup the events to watch for, in this case BaseDestroyed and UnitDeployed.
		OnboardingEventManager.Event_BaseDestroyed += new OnboardingEventManager.BaseDestroyed(Callback_BaseDestroyed);
		// Unsubscribing with a new delegate works because delegates compare equal when they share
		// the same target and method.
		OnboardingEventManager.Event_UnitDeployed += new OnboardingEventManager.UnitDeployed(Callback_UnitDeployed);
		
		// Wait until an enemy unit has been deployed.
		while(!example_EnemyUnitDeployed)
		{
			// Yield so the onboarding step can respond.
			yield return null;
		}
		
		// Remove the callback for an enemy unit being deployed.
		OnboardingEventManager.Event_UnitDeployed -= new OnboardingEventManager.UnitDeployed(Callback_UnitDeployed);
		
		// Start listening for vantage changes.
		OnboardingEventManager.Event_VantageChanged += new OnboardingEventManager.VantageChanged(Callback_VantageChanged);
		
		// Start listening for the player dying.
		OnboardingEventManager.Event_PlayerDeath += new OnboardingEventManager.PlayerDeath(Callback_PlayerDeath);
		
		// Yield one more frame before finishing the step.
		yield return null;
	}

	// An example of a subscript to make the enemy behave in a specific way.
	IEnumerator ExampleEnemyOnboarding()
	{
		// The loop only ends after 45 seconds in a row without the enemy being shot. The reset
		// comes from Callback_PlayerShot, which is never subscribed here.
		bool stayInLoop = true;
		while (stayInLoop)
		{
			// Update the enemy behavior by counting how long they've been unharmed for.
			example_EnemyUnharmedTimer += ScriptManager.Instance.DeltaTime;
			
			// After 45 seconds, allow the script completion conditions to exit this script.
			if(example_EnemyUnharmedTimer >= 45.0f)
			{
				// The loop still yields once more before it exits.
				stayInLoop = false;
			}
			
			// Yield because else this loop will infinitely run!
			yield return null;
		}
	}

#region Events

	// These functions want to hook into the functionality that can only be set into the OnboardingEventManager.  Use these as an example to track events during the onboarding and start the next listening event as needed.

	// ----------------// Player Actions //---------------- //

	// Callback for when a player shoots.
	private void Callback_PlayerShot(int team)
	{
		// Add logic to do something in response to a player shooting someone, in this case the enemy.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// Reset the enemy unharmed timer.
			example_EnemyUnharmedTimer = 0f;
		}		
	}

	// ----------------// UI Actions //---------------- //

	// Callback for when a unit is deployed.
	private void Callback_UnitDeployed(string unit, int team)
	{
		// Add logic to do something in response to a unit being deployed, in this case the enemy.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// Mark that an enemy unit has been deployed.
			example_EnemyUnitDeployed = true;
		}
	}
	
	// Callback for when a lane is changed.
	private void Callback_VantageChanged(int team, int newVantage)
	{
		// Add logic to do something in response to a vantage changing, in this case the enemy changing lanes.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// Stop listening for vantage changes.
			OnboardingEventManager.Event_VantageChanged -= new OnboardingEventManager.VantageChanged(Callback_VantageChanged);
		}
	}
	
	
	// ----------------// Gameplay Events //---------------- //

	// Callback for when the player dies.
	private void Callback_PlayerDeath(int team)
	{
		// Add logic to do something in response to the player dying, in this case any time the player dies.
		if(team == MultiplayerManager.Instance.Team)
		{
		}
	}

	// Callback for when a base is destroyed.
	private void Callback_BaseDestroyed(int team, int lane)
	{
		// Add logic to do something in response to a base being destroyed, in this case the enemy.
		// Ex: Hook into the UI and flash/darken buttons that reference enemy bases, locking the onboarding until a specific action is done.
		// Could also be used with a check on the player team to clear a first base with specific unit(s), then signal onto the next stage.
		if(team == MultiplayerManager.Instance.Team)
		{
			// If player team, do something to them.
			if(team == 0)
			{
			
			}
		}
		else
		{
			// If enemy team, do something to them.
			if(team == 0)
			{
			
			}
		}
	}

#endregion

}
