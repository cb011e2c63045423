/*
 * Drives an engineer unit that walks to a defensive waypoint of its team's base and repairs that
 * base on a timer. On the tick that first resolves its base, it shields that base for TimedImmune
 * seconds and loads deck values. It then sets ShieldHitPoint on the three friendly bases, which
 * lets repairs lift HP above HitPoints up to MaxBaseHPFactor times it. Each later tick runs
 * FindBaseToFix to move between bases, CheckInterruptState to pause after movement or damage, and
 * FixBase to apply repairs, then updates the effect. Sound and particles change together through
 * ToggleRepairEffect.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class EngineerAIController : MPBaseAIController 
{
	[Tooltip("Repair base HP per X seconds")]
	public float TimedHPDelay;
	[Tooltip("The amount of HP when time off.")]
	public float TimedHPAmount;
	[Tooltip("Max HP when fixed up.Ex.Max HP = 150% base HP, input 1.5")]
	public float MaxBaseHPFactor;
	[Tooltip("Engineer will stop repairing X sec when it get hurt")]
	public float TimedInterruptDelay;
	[Tooltip("When engineer is first deployed, make origin base immune to damage for X seconds.")]
	public float TimedImmune;
	
	/// <summary>
	/// Seconds until the next repair pulse. It is reset to TimedHPDelay whenever the engineer is
	/// off its destination, moves or is hurt.
	/// </summary>
	private float RepairTimeLeft;
	private float InterruptTimeLeft = 0;
	/// <summary>
	/// HP seen at the last check; a lower current HP means the engineer was hurt since then.
	/// </summary>
	private float RefEngineerHP;

	private bool IsRegistered = false;
	private bool InterruptState = false;
	private bool IsInitialized = false;
	private int lane = 0;
	
	private MultiplayerMissionData.DefensiveNavInfo navPointInfo = null;
	private InteractiveObject CurrentBase = null;
	/// <summary>
	/// Base the engineer was first assigned to. It returns there from the main base while that base
	/// is alive and damaged.
	/// </summary>
	private InteractiveObject SpawnedBase = null;
	private InteractiveObject MainBase = null;
	private InteractiveObject FrontBase = null;
	private InteractiveObject MiddleBase = null;
	private List<string> MainBasePoints = null;
	private List<string> FrontBasePoints = null;
	private List<string> MiddleBasePoints = null;

	/// <summary>
	/// Name of the child transform the repair effect attaches to; when no such child is found, the
	/// engineer's own transform is used.
	/// </summary>
	public string hlprRepairEffect;
	public VfxEvent	RepairEffect;
	public string RepairSound;
	
	/// <summary>
	/// Cache key for the looping repair sound. It is built from the object name so each engineer
	/// has its own entry.
	/// </summary>
	private string RepairSoundID;
	private bool playingRepairSound = false;
	
	/// <summary>
	/// Current state of the repair effect; ToggleRepairEffect acts only when asked for the other
	/// state.
	/// </summary>
	private bool repairing = false;
	
	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);

		PrepareWP();
		PrepareVFX();

		// Baseline for damage detection in CheckInterruptState, starting at full HP.
		RefEngineerHP = Owner.HitPoints;
		InterruptTimeLeft = 0;
		lane = MultiplayerMission.SingletonInstance.SpawnLane;
		CurrentBase = null;
		IsInitialized = false;
		IsRegistered = false;
		InterruptState = false;
		repairing = false;
		
		PrepareRepairSound();
	}

	public override void Tick()
	{
		if(MultiplayerManager.Instance == null)
			return;
		
		UpdateMinimap();

		if(!EnableAI)
			return;
		
		if(CurrentState != null)
			CurrentState.Tick();

		// This is the first tick that resolves a base after spawn. It finds the base owning the
		// destination, remembers it as SpawnedBase, shields it for TimedImmune seconds and sets up
		// the repair caps.
		if(CurrentBase == null)
		{
			if(MainBasePoints.Contains(DestinationWP))
			{
				CurrentBase = MainBase;
			}
			
			else if(FrontBasePoints.Contains(DestinationWP))
			{
				CurrentBase = FrontBase;
			}
			
			else if(MiddleBasePoints.Contains(DestinationWP))
			{
				CurrentBase = MiddleBase;
			}

			SpawnedBase = CurrentBase;
			SpawnedBase.GetComponent<MPBase>().TriggerShield(TimedImmune);
			// Deck values must load before SetShieldForFriendlyBases, which reads MaxBaseHPFactor.
			GetEngineerData();
			SetShieldForFriendlyBases();
		}

		// FindBaseToFix runs first so a retarget made this tick is what the interrupt check and
		// FixBase act on.
		base.Tick();
		FindBaseToFix();
		CheckInterruptState();

		// Repair is skipped while the interrupt delay is still counting down after moving or being hurt.
		if(!InterruptState)
			FixBase();

		UpdateVFX();
	}

	private void PrepareVFX()
	{
		RepairEffect.Init(FindHelperNode(hlprRepairEffect), false, false, true);
	}
	
	private void CleanupVFX()
	{
		RepairEffect.CleanupEvent();
	}
	
	private void UpdateVFX()
	{
		RepairEffect.Tick(0);
	}
	
	private void PrepareRepairSound()
	{
		RepairSoundID = this.gameObject.name + " Repair";
		if (!string.IsNullOrEmpty(RepairSound))
		{
			// The sound is cached as a loop attached to this transform. With no RepairSound
			// configured, every sound helper here does nothing.
			AudioManager.Instance.CacheSound(RepairSoundID, RepairSound, Sound.AttachTo(this.transform), new Sound.Option(Sound.Loop));
		}
		
		playingRepairSound = false;
	}
	
	private void ClearRepairSound()
	{
		StopRepairSound();
		if (!string.IsNullOrEmpty(RepairSound))
		{
			AudioManager.Instance.ClearCachedSound(RepairSoundID);
		}
	}
	
	private void PlayRepairSound()
	{
		// playingRepairSound keeps play and stop from being issued twice in a row.
		if (!playingRepairSound && !string.IsNullOrEmpty(RepairSound))
		{
			AudioManager.Instance.PlayCachedSound(RepairSoundID);
			playingRepairSound = true;
		}
	}
	
	private void StopRepairSound()
	{
		if (playingRepairSound && !string.IsNullOrEmpty(RepairSound))
		{
			AudioManager.Instance.StopSound(RepairSoundID);
			playingRepairSound = false;
		}
	}
	
	private Transform FindHelperNode(string nodeName)
	{
		var node = Utils.RecursiveFind(this.transform, nodeName);
		return node != null ? node : this.transform;
	}
	
	/// <summary>
	/// Switches sound and particles together, and only when the requested state differs from the
	/// current one, so calling it every tick is harmless.
	/// </summary>
	private void ToggleRepairEffect(bool toggle)
	{
		if (toggle != repairing)
		{
			if (toggle)
			{
				PlayRepairSound();
			}
			else
			{
				StopRepairSound();
			}
			
			RepairEffect.ToggleParticles(toggle);
			
			repairing = toggle;
		}
	}
	
	private void PrepareWP()
	{
		// Rebuilt only when the pooled controller spawns for the other team.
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
	}

	/// <summary>
	/// Repairs only while standing on the destination waypoint; anywhere else the timer restarts,
	/// so each arrival needs a full delay. When the countdown ends, it stops the engineer, faces
	/// the base, plays the repair animation and effect, and requests a TimedHPAmount heal. Example:
	/// delay 2, amount 50 and 0.5 s frames give a 50 HP heal every fourth tick.
	/// </summary>
	private void FixBase()
	{
		if(Owner.PathController.CurrentWaypoint.Name == DestinationWP)
		{
			// GetEngineerData is a no-op if the values were already loaded in Tick this life.
			if(!IsRegistered)
			{
				GetEngineerData();
				RepairTimeLeft = TimedHPDelay;
				IsRegistered = true;
			}

			if(CurrentBase.CurrentHitPoints < CurrentBase.HitPoints + CurrentBase.ShieldHitPoint)
			{
				if(RepairTimeLeft > 0 && Owner.CurrentHitPoints > 0)
				{
					RepairTimeLeft -= ScriptManager.Instance.DeltaTime;
					
					// The heal is requested only while the owner is still registered among spawned
					// instances.
					if(RepairTimeLeft <= 0 && ScriptManager.Instance.SpawnedInstances.ContainsKey(Owner.name))
					{
						Owner.PathController.SetMovementData(null, true);
						this.transform.LookAt(CurrentBase.transform);
						Owner.SetAnimatorValue("PlayContextual", 2); //Play Context2
						
						ToggleRepairEffect(true);

						MultiplayerManager.Instance.IncreaseHP(Team, CurrentBase.Name, TimedHPAmount);
						RepairTimeLeft = TimedHPDelay;
					}
				}
			}
			else
			{
				Owner.SetAnimatorValue("PlayContextual", 0); //Stop
				Owner.SetAnimatorValue("TriggerSpecialIdle1", true);
				Owner.SetAnimatorValue("InMovement", false);
				
				ToggleRepairEffect(false);
			}
		}
		else
			RepairTimeLeft = TimedHPDelay;
	}

	/// <summary>
	/// ShieldHitPoint is the HP allowed above HitPoints. A factor of 1.5 on a 1000 HP base gives
	/// 500, so repairs cap at 1500, while a factor of 1 caps repair at plain HitPoints.
	/// </summary>
	private void SetShieldForFriendlyBases()
	{
		MainBase.ShieldHitPoint = (MaxBaseHPFactor - 1.0f) * MainBase.HitPoints;
		FrontBase.ShieldHitPoint = (MaxBaseHPFactor - 1.0f) * FrontBase.HitPoints;
		MiddleBase.ShieldHitPoint = (MaxBaseHPFactor - 1.0f) * MiddleBase.HitPoints;
	}

	private void CheckInterruptState()
	{
		// Any movement or HP loss restarts the repair timer and blocks repair for TimedInterruptDelay
		// seconds after it stops.
		if(Owner.PathController.IsMoving() || Owner.CurrentHitPoints < RefEngineerHP)
		{
			// Re-basing the reference HP means only new damage triggers the next interrupt.
			RefEngineerHP = Owner.CurrentHitPoints;
			RepairTimeLeft = TimedHPDelay;
			InterruptTimeLeft = TimedInterruptDelay;
			InterruptState = true;
			Owner.SetAnimatorValue("PlayContextual", 0); //Stop
			ToggleRepairEffect(false);
		}

		// The countdown starts in the same tick it is set, so a 3 s delay with 1 s frames clears
		// on the second tick after the last trigger.
		if(InterruptTimeLeft > 0)
			InterruptTimeLeft -= ScriptManager.Instance.DeltaTime;

		if(InterruptTimeLeft <= 0)
			InterruptState = false;
	}
	
	/// <summary>
	/// The effect and cached sound are torn down on death and rebuilt by OnSpawn. Clearing the
	/// flags makes the next life reload deck values.
	/// </summary>
	public override void OnDeath()
	{
		base.OnDeath();
		ToggleRepairEffect(false);
		
		RepairEffect.CleanupEvent();
		
		ClearRepairSound();
		
		IsInitialized = false;
		IsRegistered = false;
		InterruptState = false;
	}

	public override void Uninit()
	{
		base.Uninit();
		
		CleanupVFX();
	}

	//Support functions
	private void FindBaseToFix()
	{
		// Retargets only when the current base is fully repaired or destroyed. From the main base,
		// it returns to SpawnedBase if that base is alive and damaged. From a side base, it moves
		// to the main base if the side base fell or the main base is alive and damaged.
		if (CurrentBase == null) { return; }
		
		if(CurrentBase.CurrentHitPoints >= CurrentBase.HitPoints + CurrentBase.ShieldHitPoint || CurrentBase.CurrentHitPoints <= 0)
		{
			if(CurrentBase == MainBase)
			{
				if(SpawnedBase != MainBase)
				{
					List<string> waypoints = new List<string>();
					// The blue left and red right bases use the front waypoints; any other spawned
					// base is treated as the middle base.
					if(SpawnedBase.Name == "Blue_L_Base" || SpawnedBase.Name == "Red_R_Base")
					{
						waypoints = FrontBasePoints;
					}
					else
					{
						waypoints = MiddleBasePoints;
					}
					if(SpawnedBase.CurrentHitPoints < SpawnedBase.HitPoints + SpawnedBase.ShieldHitPoint && SpawnedBase.CurrentHitPoints > 0)
					{
						MovetoTargetBase(SpawnedBase, waypoints);
					}
				}
			}
			else
			{
				if(CurrentBase.CurrentHitPoints <= 0 || (MainBase.CurrentHitPoints < MainBase.HitPoints + MainBase.ShieldHitPoint && MainBase.CurrentHitPoints > 0))
				{
					MovetoTargetBase(MainBase, MainBasePoints);
				}
			}
		}
	}

	/// <summary>
	/// Changes base only when the target has a waypoint that no live drone operator, engineer or
	/// logistic expert is heading to; otherwise the engineer stays on its current base.
	/// </summary>
	private void MovetoTargetBase(InteractiveObject targetBase, List<string> targetBaseWP)
	{
		if(targetBase != null && targetBaseWP != null)
		{
			string transferWP = GetTransferPoints(targetBaseWP);
			if(transferWP == null)
				return;
			CurrentBase = targetBase;
			
			DestinationWP = transferWP;
			MandatoryWaypoint = DestinationWP.Split(',');
			SetState(new MPMoveState(this, DefaultMovementType));
			MyState = MPBaseAIController.State.GoingToDestination;

			Owner.SetAnimatorValue("PlayContextual", 0); //Stop
			ToggleRepairEffect(false);
		}
	}

	private string GetTransferPoints(List<string> sourceWaypoints)
	{
		// Removes waypoints that are the destination of any live drone operator, engineer or
		// logistic expert, this engineer included. It then picks a remaining one at random, or
		// returns null if none are left.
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
		
		return compensationWP[UnityEngine.Random.Range(0,compensationWP.Count)];
	}

	/// <summary>
	/// Reads the repair values from the deck slot holding this engineer's card, at that slot's
	/// level. The last matching slot wins, with no match the inspector values stay, and
	/// IsInitialized limits it to once per life.
	/// </summary>
	private void GetEngineerData()
	{
		if(!IsInitialized)
		{
			for(int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; ++i)
			{
				Inventory.Item deployCard = MultiplayerManager.Instance.decks[Team][i];
				if(deployCard != null && deployCard.baseCard != null && deployCard.baseCard.DeploymentName == Owner.GetDeploymentCard().DeploymentName)
				{
					TimedHPDelay = Owner.GetDeploymentCard().GetValue("TIMED HP DELAY", deployCard.level);
					TimedHPAmount = Owner.GetDeploymentCard().GetValue("TIMED HP AMOUNT", deployCard.level);
					MaxBaseHPFactor = Owner.GetDeploymentCard().GetValue("MAX BASE HP FACTOR", deployCard.level);
				}
			}
			IsInitialized = true;
		}
	}
}
