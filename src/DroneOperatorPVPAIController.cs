/*
 * Drives a drone operator unit in PVP. It walks to a defensive waypoint of its team's base, stops
 * there to launch drones on a timer, and falls back to the main base when the base it guards is
 * destroyed. Each Tick resolves which base the destination belongs to, runs the base movement
 * logic, then CheckFallBack and then CheckDroneSpawn. The first launch uses a flying-path spawn
 * location. Later launches start at the operator's current waypoint, under names built from a
 * static counter shared by every operator. Launched drone names are kept so OnDeath can destroy
 * those drones when AllDronesDrop is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class DroneOperatorPVPAIController : MPBaseAIController
{
	[Tooltip("spawn an additional drone every X seconds")]
	public float TimedDroneSpawn;
	[Tooltip("spawn first drone in Y seconds when a DO is spawned")]
	public float TimedFirstDroneSpawn;
	[Tooltip("the level of drones were spwaned by DO")]
	public int DroneLevel;
	[Tooltip("All related drones drop when the Drone operator is dead.")]
	public bool AllDronesDrop;
	
	private float TimedFirstDroneSpawnTL;
	/// <summary>
	/// Seconds left until the next timed launch. It is reset to TimedDroneSpawn on every launch
	/// attempt and counted down only in IsReadyToSpawn.
	/// </summary>
	private float TimedDroneSpawnTL;
	/// <summary>
	/// Set once CheckDroneSpawn has loaded the deck values; cleared on spawn and on death so each
	/// life reloads them.
	/// </summary>
	private bool IsRegistered = false;
	private bool FirstDroneSpawned = false;
	/// <summary>
	/// True while the operator may play its working animation at the destination. It is false from
	/// the start of a launch until the drone appears or the launch is dropped.
	/// </summary>
	private bool workStatus = false;
	/// <summary>
	/// Shared by all operator instances of both teams, so timed drone names stay distinct: a blue
	/// launch named Blue_DODrone0 followed by a red one gives Red_DODrone1. Uninit resets it to 0.
	/// </summary>
	private static int g_droneIndex = 0;
	/// <summary>
	/// Name of the drone being waited for. CheckDroneSpawn polls SpawnedInstances for it, and this
	/// placeholder text means no drone is pending.
	/// </summary>
	private string DroneName = "New Drone is not show up, wait";
	/// <summary>
	/// Names of all drones launched in the current life; OnDeath matches spawned instances against
	/// this list.
	/// </summary>
	private List<string> RelatedDronesName;
	
	private MultiplayerMissionData.DefensiveNavInfo navPointInfo = null;
	private InteractiveObject CurrentBase = null;
	private InteractiveObject MainBase = null;
	private InteractiveObject FrontBase = null;
	private InteractiveObject MiddleBase = null;
	/// <summary>
	/// Waypoint list of CurrentBase; it switches to MainBasePoints on fall back.
	/// </summary>
	private List<string> CurrentBaseWP = null;
	private List<string> MainBasePoints = null;
	private List<string> FrontBasePoints = null;
	private List<string> MiddleBasePoints = null;

	private string SpawnWP = null;

	public override void OnSpawn(float angle, string waypoint)
	{
		SpawnWP = waypoint;
		base.OnSpawn(angle, waypoint);

		// Base waypoints and base objects are looked up again only when the pooled controller
		// spawns for the other team; later spawns on the same team reuse them.
		if(navPointInfo != (Team == 0 ? MultiplayerMissionData.Instance.BlueDefensiveNavInfo : MultiplayerMissionData.Instance.RedDefensiveNavInfo))
		{
			navPointInfo = Team == 0 ? MultiplayerMissionData.Instance.BlueDefensiveNavInfo : MultiplayerMissionData.Instance.RedDefensiveNavInfo;
			MainBasePoints = new List<string>();
			MainBasePoints.AddRange(navPointInfo.MainBaseWaypoints);
			FrontBasePoints = new List<string>();
			FrontBasePoints.AddRange(navPointInfo.FrontBaseWaypoints);
			MiddleBasePoints = new List<string>();
			MiddleBasePoints.AddRange(navPointInfo.MiddleBaseWaypoints);
			MainBase = (Team == 0 ? ScriptManager.Instance.SpawnedInstances["Blue_Main_Base"] : ScriptManager.Instance.SpawnedInstances["Red_Main_Base"]);
			FrontBase = (Team == 0 ? ScriptManager.Instance.SpawnedInstances["Blue_L_Base"] : ScriptManager.Instance.SpawnedInstances["Red_R_Base"]);
			MiddleBase = (Team == 0 ? ScriptManager.Instance.SpawnedInstances["Blue_R_Base"] : ScriptManager.Instance.SpawnedInstances["Red_L_Base"]);
		}

		// Per-life reset. A null CurrentBase makes the next Tick resolve the base again from the
		// new DestinationWP.
		RelatedDronesName = new List<string>();
		CurrentBase = null;
		FirstDroneSpawned = false;
		IsRegistered = false;
		workStatus = true;
	}

	public override void Uninit()
	{
		g_droneIndex = 0;

		base.Uninit();
	}

	public override void Tick()
	{
		if(MultiplayerManager.Instance == null)
			return;
		
		// The minimap is updated even while the AI is disabled.
		UpdateMinimap();

		if(!EnableAI)
			return;

		if(CurrentState != null)
			CurrentState.Tick();

		// If the destination is in none of the three lists, CurrentBase stays null and the match
		// is tried again next tick.
		if(CurrentBase == null)
		{
			if(MainBasePoints.Contains(DestinationWP))
			{
				CurrentBase = MainBase;
				CurrentBaseWP = MainBasePoints;
			}
			
			else if(FrontBasePoints.Contains(DestinationWP))
			{
				CurrentBase = FrontBase;
				CurrentBaseWP = FrontBasePoints;
			}
			
			else if(MiddleBasePoints.Contains(DestinationWP))
			{
				CurrentBase = MiddleBase;
				CurrentBaseWP = MiddleBasePoints;
			}
		}
		
		// CheckFallBack reads the base resolved above, and drone launching runs after the base
		// movement update.
		base.Tick();
		CheckFallBack();
		CheckDroneSpawn();
	}

	/// <summary>
	/// Runs the launch cycle each tick. It loads deck values once, starts a launch when ready,
	/// restores the move-to-destination state once the pending drone shows up, and picks the idle
	/// or working animation.
	/// </summary>
	private void CheckDroneSpawn()
	{
		//First initialization stuff
		if(!IsRegistered)
		{
			GetDroneOperatorData();
			
			// GetDroneOperatorData has just overwritten TimedDroneSpawn when a matching deck card
			// exists, so the countdown starts from the card's level value.
			TimedDroneSpawnTL = TimedDroneSpawn;
			TimedFirstDroneSpawnTL = TimedFirstDroneSpawn;

			IsRegistered = true;
		}
		
		//Check drone timing spawn
		if(IsReadyToSpawn())
		{
			//Stop SpawnShip and do PlayContextual
			StopAndPlayAnim();

			//Reset timer
			TimedDroneSpawnTL = TimedDroneSpawn;

			// With no spawns left, the launch is dropped and the operator heads back to its
			// destination. The first-drone step then counts as done, so later attempts wait for
			// the timer.
			if(MultiplayerMission.SingletonInstance.GetSpawnsRemaining(Team) >= 1)
			{
				GameClient.Analytics.AnalyticsManager.valueStore.OnDroneLaunched(Team == MultiplayerManager.Instance.Team);
				DroneSpawn();
			}
			else
			{
				Owner.SetAnimatorValue("PlayContextual", 0); // 0: Stop
				
				// Each comma-separated name in DestinationWP becomes a mandatory waypoint.
				MandatoryWaypoint = DestinationWP.Split(',');
				SetState(new MPMoveState(this, "Run"));
				MyState = MPBaseAIController.State.GoingToDestination;
				
				FirstDroneSpawned = true;
				workStatus = true;
			}
		}
		
		//Check drone spawned
		if(ScriptManager.Instance.SpawnedInstances.ContainsKey(DroneName))
		{
			//Do stuff after spawning drone
			Owner.SetAnimatorValue("PlayContextual", 0); // 0: Stop
			
			// The name reverts to the placeholder below, so this block runs once per drone.
			MandatoryWaypoint = DestinationWP.Split(',');
			SetState(new MPMoveState(this, "Run"));
			MyState = MPBaseAIController.State.GoingToDestination;
			DroneName = "New Drone is not show up, wait";
			
			workStatus = true;
		}

		// Moving always stops the contextual animation. Context 2 plays only when the operator is
		// idle at the destination with no launch in progress.
		if(Owner.PathController.IsMoving())
		{
			Owner.SetAnimatorValue("PlayContextual", 0); // 0: Stop
		}
		else if(workStatus && AtDestination)
		{
			Owner.SetAnimatorValue("PlayContextual", 2); // 2: Play Context2
		}
	}

	/// <summary>
	/// Returns true at once while the first drone is still pending. Otherwise it counts down by the
	/// frame delta and fires at zero if the owner is still spawned and alive. Example:
	/// TimedDroneSpawn 10 with 0.5 s frames fires on the 20th call after a reset.
	/// </summary>
	private bool IsReadyToSpawn()
	{
		if(!FirstDroneSpawned)
			return true;

		if(TimedDroneSpawnTL > 0)
			TimedDroneSpawnTL -= ScriptManager.Instance.DeltaTime;
		
		if(TimedDroneSpawnTL <= 0 && ScriptManager.Instance.SpawnedInstances.ContainsKey(Owner.name)
            && Owner.CurrentHitPoints > 0)
		{
			return true;
		}
			
		return false;
	}

	/// <summary>
	/// Halts the path and plays context 1 as the launch animation only when the team can still
	/// spawn. Clearing workStatus keeps context 2 from playing until the drone appears.
	/// </summary>
	private void StopAndPlayAnim()
	{
		workStatus = false;
		Owner.PathController.SetMovementData(null, true);
		if(MultiplayerMission.SingletonInstance.GetSpawnsRemaining(Team) >= 1)
		{
			Owner.SetAnimatorValue("PlayContextual", 1); // 1: Play Context1
		}
	}

	/// <summary>
	/// Spawns one drone from the card related to the operator's deck slot, and only while the
	/// operator is alive.
	/// </summary>
	private void DroneSpawn()
	{
		if (Owner.CurrentHitPoints > 0)
		{
			int deckIndex = Owner.DeploymentIndex;
			Card droneCard = MultiplayerMission.SingletonInstance.decks[Team][deckIndex].baseCard.RelatedCard;
			// Random seed passed to SpawnGrunt together with the spawn data.
			int randomMissileSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			float armor = ValueManager.Instance["Manual Deploy Troop Armor"];

			string spawnwp = string.Empty;

			// For the first drone, the name comes from the mission and the position from a
			// flying-path spawn location. The flag is set even when no location is found, so a
			// first drone is never retried.
			if(!FirstDroneSpawned)
			{
				DroneName = MultiplayerMission.SingletonInstance.GetFreeName(Team);
				if(MultiplayerMission.SingletonInstance.GetSpawnLocation(Team, UnitCard.PathSelections.FlyingPath, 0, out spawnwp, true))
				{
					RelatedDronesName.Add(DroneName);
					// The drone's spawn time is the current game time plus one second.
					MultiplayerManager.Instance.SpawnGrunt(Team, deckIndex, armor, DroneLevel, DroneName, spawnwp, (droneCard.ServerData as UnitCardServerData).MovementType,(MultiplayerManager.Instance.GameTime() + 1f), randomMissileSeed, true);
				}

				FirstDroneSpawned = true;
			}
			else
			{
				// Later drones start at the operator's own current waypoint.
				spawnwp = Owner.PathController.CurrentWaypoint.Name;
				DroneName = (Team == 0 ? "Blue" : "Red");
				DroneName += "_DODrone" + g_droneIndex;
				++g_droneIndex;
				
				RelatedDronesName.Add(DroneName);
				// The name and counter advance on every client, but only the client whose local
				// team matches issues the spawn.
				if(MultiplayerManager.Instance.Team == Team)
				{
					MultiplayerManager.Instance.SpawnGrunt(Team, deckIndex, armor, DroneLevel, DroneName, spawnwp, (droneCard.ServerData as UnitCardServerData).MovementType,(MultiplayerManager.Instance.GameTime() + 1f), randomMissileSeed, true);
				}
			}
		}
	}

	/// <summary>
	/// When the guarded base is destroyed, the operator switches to the main base and moves to one
	/// of its waypoints that no live drone operator, engineer or logistic expert is already heading
	/// to.
	/// </summary>
	private void CheckFallBack()
	{
		if(CurrentBase.CurrentHitPoints <= 0)
		{
			CurrentBase = MainBase;
			CurrentBaseWP = MainBasePoints;
			
			// GetTransferPoints returns null when every waypoint is taken; the operator then keeps
			// its current destination.
			string transferWP = GetTransferPoints(CurrentBaseWP);
			if(transferWP != null)
			{
				DestinationWP = transferWP;
				MandatoryWaypoint = DestinationWP.Split(',');
				SetState(new MPMoveState(this, "Run"));
				MyState = MPBaseAIController.State.GoingToDestination;
			}
		}
	}

	//NetworkSync
	public override void OnDeath()
	{
		// When enabled, each live spawned instance named in RelatedDronesName takes a hit equal to
		// its full HitPoints.
		if(AllDronesDrop && RelatedDronesName != null)
		{
			foreach(KeyValuePair<string, InteractiveObject> kvFlyer in ScriptManager.Instance.SpawnedInstances)
			{
				InteractiveObject IO = kvFlyer.Value;
				//==NetworkSync==
				if(RelatedDronesName.Contains(IO.Name) && IO.CurrentHitPoints > 0)
				{
					float dmg = IO.HitPoints;
					var ray = new Ray(Vector3.zero, Vector3.zero);
					var fc = IO.GetComponent<FlyingCharacter>();
					fc.Hit(dmg, null, ray, string.Empty, false, false, true);

					// For an enemy operator, each dropped drone decrements the local player's
					// personal kill count and subtracts KillManaReward from team 1 - Team.
					if(Team != MultiplayerManager.Instance.Team)
					{
						MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.personalKills--;
						
						MultiplayerMission.SingletonInstance.AddMana(1 - Team, -MultiplayerMissionData.Instance.KillManaReward);
					}
				}
			}
		}
		
		base.OnDeath();
		// Cleared after base.OnDeath, so the next life reloads deck values and launches its first
		// drone on its first tick.
		FirstDroneSpawned = false;
		IsRegistered = false;
	}

	//Support funtions
	private string GetTransferPoints(List<string> sourceWaypoints)
	{
		// Copies the candidates, then removes each one that is the DestinationWP of a live drone
		// operator, engineer or logistic expert, this one included. Example: candidates A, B and C
		// with a live engineer heading to B leave A or C.
		List<string> compensationWP = new List<string>();
		compensationWP.AddRange(sourceWaypoints);

		foreach(KeyValuePair<string, InteractiveObject> instance in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject IO = instance.Value;
			DroneOperatorPVPAIController drone = IO.GetComponent<DroneOperatorPVPAIController>();
			EngineerAIController engineer = IO.GetComponent<EngineerAIController>();
			LogisticExpertAIController logistic = IO.GetComponent<LogisticExpertAIController>();

			if(IO.CurrentHitPoints > 0 && drone != null && compensationWP.Contains(drone.DestinationWP))
			{
				compensationWP.Remove(drone.DestinationWP);
			}

			if(IO.CurrentHitPoints > 0 && engineer != null && compensationWP.Contains(engineer.DestinationWP))
			{
				compensationWP.Remove(engineer.DestinationWP);
			}
			if(IO.CurrentHitPoints > 0 && logistic != null && compensationWP.Contains(logistic.DestinationWP))
			{
				compensationWP.Remove(logistic.DestinationWP);
			}
		}
		
		if(compensationWP.Count == 0)
			return null;
		
		// The int overload of Random.Range excludes its upper bound, so the index always falls
		// inside the list.
		return compensationWP[UnityEngine.Random.Range(0,compensationWP.Count)];
	}

	/// <summary>
	/// Scans the team's deck for the slot holding this operator's card and reads the values at that
	/// slot's level. A later matching slot overrides an earlier one, and with no match the
	/// inspector values stay.
	/// </summary>
	private void GetDroneOperatorData()
	{
		for(int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; ++i)
		{
			Inventory.Item deployCard = MultiplayerManager.Instance.decks[Team][i];
			if(deployCard != null && deployCard.baseCard != null && deployCard.baseCard.DeploymentName == Owner.GetDeploymentCard().DeploymentName)
			{
				TimedDroneSpawn = Owner.GetDeploymentCard().GetValue("TIMED DRONE SPAWN", deployCard.level);
				DroneLevel = (int)Owner.GetDeploymentCard().GetValue("DRONE LEVEL", deployCard.level);
			}
		}
	}

	/// <summary>
	/// Empty overrides: this controller writes and reads no extra state.
	/// </summary>
	public override void Serialize()
	{
	}

	public override void Deserialize()
	{
	}
}
