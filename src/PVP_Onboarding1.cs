using UnityEngine;
using System.Collections;

/// <summary>
/// Haunter round 1: teaches deployment, enemy bases, zooming and shooting, then trooper and player
/// deaths.
/// </summary>
public class PVP_Onboarding1 : MultiplayerMission
{
	// Onboarding variables.
	private float example_EnemyUnharmedTimer;
	/// <summary>
	/// Set by Callback_ScoutDeployed but never polled; the deploy tip gates on ShowOnboarding
	/// instead.
	/// </summary>
	private bool scoutDeployed;
	/// <summary>
	/// Set on each enemy deploy but never read.
	/// </summary>
	private bool enemyUnitDeployed;
	/// <summary>
	/// Set when an enemy base falls; OnboardEnemy waits on it.
	/// </summary>
	private bool baseDestroyed;
	/// <summary>
	/// Counts enemy deploys minus player kills of friendly NPCs; OnboardEnemy waits for it to pass
	/// 2.
	/// </summary>
	private int trooperCount;
	/// <summary>
	/// Never written or read; the callback parameter of the same name shadows it.
	/// </summary>
	private bool killedByPlayer;
	/// <summary>
	/// Set on the first player kill; OnboardKilling waits on it.
	/// </summary>
	private bool trooperKilled;
	/// <summary>
	/// Set when the local player dies; OnboardKilling waits on it.
	/// </summary>
	private bool playerKilled;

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
		// All the flags are reset on every run, since the handlers are static and may fire again.
		scoutDeployed = false;
		enemyUnitDeployed = false;
		baseDestroyed = false;
		trooperCount = 0;
		trooperKilled = false;
		playerKilled = false;

		// Return control to the script manager.
		return base.MissionScript();
	}
	
	// Enabling the different HUD elements during the PVP round.
	protected override void EnableHUD()
	{
		// Turn on characteristics that cannot be turned off.
		ShowUIElements(new string[] {"Player Info"});
		// Zoom stays hidden until OnboardZoomAndShoot shows it.
		HideUIElements(new string[] {"Zoom Slider"});
	}
	
	/// <summary>
	/// The clock is pinned and hidden before the base update runs.
	/// </summary>
	protected override void UpdateUI()
	{
		// Clamp clock to the round duration.
		SetClock(Data.GameDuration * 60f, false);
		// Hidden on every update, so the timer never appears in this round.
		HideUIElements(new string[] {"Timer"});
		
		// Add specific UI updating behavior before clearing out the UI.
		
		// Then call the base function to clear the UI.
		base.UpdateUI();
	}
	
	// Onboard the player during the StartRound.
	protected override void StartRound(float roundDuration)
	{
		// The base StartRound may show the zoom slider, so it is hidden again afterwards.
		base.StartRound(roundDuration);
		// Zoom is only revealed during OnboardZoomAndShoot.
		HideUIElements(new string[] {"Zoom Slider"});
	}
	
	// Onboard the player during the PVP round.
	protected override IEnumerator PVPOnboardingBehavior()
	{		
		// Show opening tips for basic deployment.
		yield return Onboarding1();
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
		// Enemy glint is turned off straight after both snipers spawn.
		SpawnSniper(1);
		
		// Toggle the glinting off for the enemy.
		ToggleGlinting(1, false);
		
		// Display the player healths so players can see it decrease.
		TugOWar.Instance.DisplayPlayerHealth();
	
		// Spawn player 1 bases.
		SpawnBase(0, true, "Blue_Main_Base", 0, 1f);
		// Blue lanes 1 and 2 are both present in this round, unlike round 01.
		SpawnBase(0, false, "Blue_L_Base", 1, 1f);
		SpawnBase(0, false, "Blue_R_Base", 2, 1f);

		// Spawn player 2 bases - set health to 0.3 so they lose by main base.
		SpawnBase(1, true, "Red_Main_Base", 0, 0.3f);
		// Every red base starts at 0.3 health, so few hits destroy one.
		SpawnBase(1, false, "Red_L_Base", 1, 0.3f);
		// Red lane 2 also starts at 0.3 health.
		SpawnBase(1, false, "Red_R_Base", 2, 0.3f);
	}
	
	// Haunter Onboarding 1.
	IEnumerator Onboarding1()
	{	
		// The AI stays paused until OnboardEnemy sees a red base fall.
		PauseTrainingAI(true);
		// Spawns start in lane 1 (left), which matches the Red_L_Base point of interest.
		ChangeSpawnLane(1);
		
		// Delay a short moment for the player to see the bases as is.
		while(!Wait(2.0f, 0))
		{
			// Yield so flow control asset is responsive.
			yield return 0;
		}
	
		// Queue showing the player how to do troop deployment.
		yield return OnboardDeployment();
		
		// Queue showing the player how to deal with an enemy.
		yield return OnboardEnemy();
		
		// Queue showing the player how to zoom & shoot.
		yield return OnboardZoomAndShoot();
		
		// Queue showing the player how to kill hostile units and that it can kill you.
		yield return OnboardKilling();
	}

	
	// Onboard the player on how to deploy units.
	IEnumerator OnboardDeployment()
	{		
		// Controls stay locked through the deploy tip and unlock once it is done.
		LockPlayerControls(true);
	
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box to deal with deployment.
		while (ShowOnboarding("$[699]|$[1315]", "center", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		
		// Delay a bit before switching the point of interest to give the player time to look around.
		yield return new WaitForSeconds(0.25f);

		// Setup the point of interest as the red outpost.
		SetPointOfInterest("Red_L_Base", 1.5f, 0.5f, 3f, 12f, 0.6f, true);
	
		// Delay a bit more while the cinematic plays.
		yield return new WaitForSeconds(2f);

		// Raise the player's mana so they can deploy units.
		AddMana(0, 15f);
		
		////////////////// Blue Onboarding - Deploying Unit //////////////////
	
		// Show the deployment button.
		ShowUIElements(new string[] {"Reinforcement"});
		
		// Setting up deploying.
		OnboardingEventManager.Event_UnitDeployed += new OnboardingEventManager.UnitDeployed(Callback_ScoutDeployed);
		
		// Show tip box to deploy scouts.
		while (ShowOnboarding("$[705]", "center", 0f, "Reinforcement", true, false))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);
		
		
		// Remove the point of interest.
		ClearPointOfInterest();
		
		// Let the player onboard with the UI before giving them control.
		LockPlayerControls(false);
		
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box to explain the outcome of their deploy command.
		while (ShowOnboarding("$[985]|$[1316]", "center", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);


	}

	/// <summary>
	/// Waits for the player to destroy an enemy base, then lets the AI flood troops before
	/// explaining them.
	/// </summary>
	IEnumerator OnboardEnemy()
	{
		// Setup the events to watch for, in this case BaseDestroyed.
		OnboardingEventManager.Event_BaseDestroyed += new OnboardingEventManager.BaseDestroyed(Callback_BaseDestroyed);
		
		// Wait until an enemy base has been destroyed.
		while(!baseDestroyed)
		{
			// Yield so the onboarding step can respond.
			yield return 0;			
		}
		
		// Unlock the enemy from Spawn Manager control.
		PauseTrainingAI(false);
		
		// Add a little mana so he spawns faster.
		SetPlayerMana(2, 12);
		
		// Setup the events to watch for, in this case UnitDeployed.
		OnboardingEventManager.Event_UnitDeployed += new OnboardingEventManager.UnitDeployed(Callback_UnitDeployed);
		
		// Wait for several troopers spawned to allow the player to kill them.
		while (trooperCount <= 2)
		{			
			// Yield so the onboarding step can respond.
			yield return 0;			
		}

		// Remove super spawn mana.
		SetPlayerMana(2, 0);

		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box to deal with deployment.
		while (ShowOnboarding("$[703]|$[1317]", "center", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);
	}
	
	// Onboard the player on how to zoom and shoot enemies.
	IEnumerator OnboardZoomAndShoot()
	{
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		//////////////////Tutorial 2: Zooming and Shooting //////////////////	
		
		// Show zoom button.
		ShowUIElements(new string[] {"Zoom Slider"});
		
		// Show tip box to deal with zooming.
		ShowOnboarding("$[687]", "top", 0f, "Zoom Slider", true, false);
		
		// Wait until the player zooms the scope.
		while (!Sniper.Instance.IsZoomed())
		{
			// Yield so onboarding is responsive.
			yield return 0;			
		}
		
		// Advance the onboarding trigger.
		AdvanceOnboardingTrigger();

		// Show fire button, ammo, and reload button.
		ShowUIElements(new string[] {"Visibility"});
		// Fire, ammo and reload are revealed together after the player first zooms.
		ShowUIElements(new string[] {"Fire Button"});
		// Revealed together with the fire button.
		ShowUIElements(new string[] {"Ammo"});
		// Revealed together with the fire button.
		ShowUIElements(new string[] {"Reload Button"});
		
		
		// Show tip box to make sure player knows how to fire.
		while (ShowOnboarding("$[688]", "top", 0f, "Fire Button", false, false))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);
		
		// Allow the player to zoom all the way in.
		LockPlayerControls(false);
	}
	
	// Onboard the player on how to shoot guys and how it hurts them.
	IEnumerator OnboardKilling()
	{
		// Setup the events to watch for, in this case FriendlyNPCDeath.
		OnboardingEventManager.Event_FriendlyNPCDeath += new OnboardingEventManager.FriendlyNPCDeath(Callback_FriendlyNPCDeath);
		
		// Wait until a trooper has been killed by the player.
		while(!trooperKilled)
		{
			// Yield so the onboarding step can respond.
			yield return 0;			
		}
		
		// Setup the point of interest as the red sniper.
		SetPointOfInterest("RedSniper", 1.5f, 0.5f, 3f, 12f, 0.6f, true);
	
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box to deal with the enemy sniper.
		while (ShowOnboarding("$[986]|$[1318]", "left", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);


		
		// Remove the point of interest.
		ClearPointOfInterest();
		
		// Setup the events to watch for, in this case PlayerDeath.
		OnboardingEventManager.Event_PlayerDeath += new OnboardingEventManager.PlayerDeath(Callback_PlayerDeath);
		
		// Wait until the player has been killed.
		while(!playerKilled)
		{
			// Yield so the onboarding step can respond.
			yield return 0;			
		}
		
		// Prevent the game from switching the empty mission.
		yield return PauseMission(1f);
		
		// Show tip box to deal with the player's death.
		while (ShowOnboarding("$[987]", "left", 0f, string.Empty, true, true))
		{			
			// Yield so onboarding is responsive.
			yield return null;
		}
		
		// Unpause the game.
		yield return UnpauseMission(1f);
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

	// Callback for when the player deploys a scout.
	private void Callback_ScoutDeployed(string unit, int team)
	{
		// Add logic to do something in response to a part of the ui being clicked on, in this case deploying a scout.
		if(team == MultiplayerManager.Instance.Team)
		{
			// Mark that the scout was deployed.
			scoutDeployed = true;
		}
	}
	
	// Callback for when a unit is deployed.
	private void Callback_UnitDeployed(string unit, int team)
	{
		// Add logic to do something in response to a unit being deployed, in this case the enemy.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// Mark that an enemy unit has been deployed.
			enemyUnitDeployed = true;
			// Paired with the decrement in Callback_FriendlyNPCDeath. For example, 4 deploys and 1
			// kill leave 3, which ends the wait in OnboardEnemy.
			trooperCount++;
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
			// Only the local player's death counts; the rival sniper's death is ignored.
			playerKilled = true;
		}
	}
	
	// Callback for when an NPC troopers are killed.
	private void Callback_FriendlyNPCDeath(string name, bool killedByPlayer)
	{
		// Add logic to do something in response to an enemy troopers being killed.
		if(killedByPlayer)
		{
			// Decrements on any player kill, whatever the victim's team, so the count can go
			// negative.
			trooperCount--;
			// Stays set after the first kill, which releases the wait in OnboardKilling.
			trooperKilled = true;
		}
	}

	// Callback for when a base is destroyed.
	private void Callback_BaseDestroyed(int team, int lane)
	{
		// Add logic to do something in response to a base being destroyed, in this case the enemy.
		// Ex: Hook into the UI and flash/darken buttons that reference enemy bases, locking the onboarding until a specific action is done.
		// Could also be used with a check on the player team to clear a first base with specific unit(s), then signal onto the next stage.
		if(team == MultiplayerManager.Instance.EnemyTeam)
		{
			// If enemy team, mark the base as destroyed.
			baseDestroyed = true;
		}
	}

	
#endregion

}
