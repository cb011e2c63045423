/*
 * Runs a logistics unit that earns deployment points (team Mana) for its side and falls back when
 * the base it guards is lost. On its first AI tick it pays FirstBonusDPAmount. After that it pays
 * TimedBonusDPAmount each time a countdown of TimedBonusDPDelay seconds runs out, and each payout
 * also plays an animation, shows particles, updates the HUD and reports to analytics. The bonus
 * values are read from the unit's deployment card at its deck level, once per life. Tick finds the
 * guarded base from the destination waypoint, and CheckFallBack sends the unit to a main-base
 * waypoint when that base reaches zero hit points.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class LogisticExpertAIController : MPBaseAIController
{
	[Tooltip("gives Bonus points per X seconds")]
	public float TimedBonusDPDelay;

	[Tooltip("the amount of bonus points when time off.")]
	public float TimedBonusDPAmount;

	[Tooltip("the amount of bonus points when killing.")]
	public float KillBonusDPAmount;

	[Tooltip("Y % chance of getting 'KillBonusDPAmount'")]
	public float KillBonusDPChance;

	[Tooltip("first bonus DP gained when LE is spawning")]
	private float FirstBonusDPAmount;

	private float BonusTimeLeft;

	private bool IsRegistered;

	private bool IsInitialized;

	private bool FirstDPGained;

	/// <summary>
	/// Seconds left during which playingAnim leaves PlayContextual alone, so the payout animation
	/// (value 2) can play; a timed payout sets it to 1.
	/// </summary>
	private float watingforplayingAnim;

	private MultiplayerMissionData.DefensiveNavInfo navPointInfo;

	/// <summary>
	/// Base this unit guards, looked up in Tick from whichever waypoint list holds DestinationWP;
	/// CheckFallBack watches its hit points.
	/// </summary>
	private InteractiveObject CurrentBase;

	private List<string> MainBasePoints;

	private List<string> FrontBasePoints;

	private List<string> MiddleBasePoints;

	private string WalkAroundPoints;

	private float TimedHUDDelay;
	protected MultiplayerMissionData Data;

	public string hlprDPEffect;

	public VfxEvent DPEffect;

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn (angle, waypoint);
		// Waypoint lists are built again only when the pooled unit spawns for the other team.
		if (this.navPointInfo != ((base.Team != 0) ? MultiplayerMissionData.Instance.RedDefensiveNavInfo : MultiplayerMissionData.Instance.BlueDefensiveNavInfo))
		{
			this.navPointInfo = ((base.Team != 0) ? MultiplayerMissionData.Instance.RedDefensiveNavInfo : MultiplayerMissionData.Instance.BlueDefensiveNavInfo);
			this.MainBasePoints = new List<string> ();
			this.MainBasePoints.AddRange (this.navPointInfo.MainBaseWaypoints);
			this.FrontBasePoints = new List<string> ();
			this.FrontBasePoints.AddRange (this.navPointInfo.FrontBaseWaypoints);
			this.MiddleBasePoints = new List<string> ();
			this.MiddleBasePoints.AddRange (this.navPointInfo.MiddleBaseWaypoints);
		}
		// A pooled unit keeps state from its last life, so the bonus flags and the base are reset
		// here and the first bonus is paid again.
		this.PrepareVFX ();
		this.CurrentBase = null;
		this.IsRegistered = false;
		this.IsInitialized = false;
		this.FirstDPGained = false;
		this.watingforplayingAnim = 0f;
	}

	public override void Tick ()
	{
		if (MultiplayerManager.Instance == null)
		{
			return;
		}
		base.UpdateMinimap ();
		if (!this.EnableAI)
		{
			return;
		}
		if (this.CurrentState != null)
		{
			this.CurrentState.Tick ();
		}
		// Team 0 maps to the Blue bases and any other team to Red. Front points map to Blue_L_Base
		// or Red_R_Base, and middle points to Blue_R_Base or Red_L_Base.
		if (this.CurrentBase == null)
		{
			if (this.MainBasePoints.Contains (this.DestinationWP))
			{
				this.CurrentBase = ((base.Team != 0) ? ScriptManager.Instance.SpawnedInstances ["Red_Main_Base"] : ScriptManager.Instance.SpawnedInstances ["Blue_Main_Base"]);
			}
			else if (this.FrontBasePoints.Contains (this.DestinationWP))
			{
				this.CurrentBase = ((base.Team != 0) ? ScriptManager.Instance.SpawnedInstances ["Red_R_Base"] : ScriptManager.Instance.SpawnedInstances ["Blue_L_Base"]);
			}
			else if (this.MiddleBasePoints.Contains (this.DestinationWP))
			{
				this.CurrentBase = ((base.Team != 0) ? ScriptManager.Instance.SpawnedInstances ["Red_L_Base"] : ScriptManager.Instance.SpawnedInstances ["Blue_R_Base"]);
			}
		}
		// CheckFallBack reads CurrentBase, so the lookup above has to run before it.
		base.Tick ();
		this.CheckFallBack ();
		this.CheckGainBonusDP ();
		this.UpdateVFX ();
		this.playingAnim ();
	}

	private void PrepareVFX ()
	{
		this.DPEffect.Init (this.FindHelperNode (this.hlprDPEffect), false, false, true);
	}

	private void CleanupVFX ()
	{
		this.DPEffect.CleanupEvent ();
	}

	private void UpdateVFX ()
	{
		this.DPEffect.Tick (0f);
	}

	private Transform FindHelperNode (string nodeName)
	{
		Transform transform = base.transform.RecursiveFind (nodeName);
		// Falls back to the unit's own transform when no child has that name, so the effect still
		// has an anchor.
		return (!(transform != null)) ? base.transform : transform;
	}

	private void RegisterDPBonus ()
	{
		this.GetBonusDPData ();
		// Must follow GetBonusDPData, because that call overwrites TimedBonusDPDelay with the card
		// value.
		this.BonusTimeLeft = this.TimedBonusDPDelay;
		this.IsRegistered = true;
	}

	public override void OnDeath ()
	{
		base.OnDeath ();
		this.IsRegistered = false;
		this.IsInitialized = false;
		this.FirstDPGained = false;
		this.DPEffect.CleanupEvent ();
	}

	public override void Uninit ()
	{
		base.Uninit ();
		this.CleanupVFX ();
		this.IsRegistered = false;
	}

	private void CheckFallBack ()
	{
		// Once the guarded base is destroyed, the unit switches to its own main base and runs to a
		// free main-base waypoint.
		if (this.CurrentBase.CurrentHitPoints <= 0f)
		{
			this.CurrentBase = ((base.Team != 0) ? ScriptManager.Instance.SpawnedInstances ["Red_Main_Base"] : ScriptManager.Instance.SpawnedInstances ["Blue_Main_Base"]);
			base.MyState = MPBaseAIController.State.GoingToDestination;
			// GetTransferPoints returns null when every main-base point is taken, so a shared
			// main-base point is picked instead.
			this.DestinationWP = this.GetTransferPoints (this.MainBasePoints) ?? this.MainBasePoints [UnityEngine.Random.Range (0, this.MainBasePoints.Count)];
			// A destination can hold several comma-separated waypoint names, and all of them
			// become mandatory stops.
			this.MandatoryWaypoint = this.DestinationWP.Split (new char[]
			{
				','
			});
			base.SetState (new MPMoveState (this, "Run"));
		}
	}

	private void CheckGainBonusDP ()
	{
		// The first bonus is paid on the first tick after spawn, without waiting for the timer.
		if (!this.FirstDPGained)
		{
			if (!this.IsRegistered)
			{
				this.RegisterDPBonus ();
			}
			MultiplayerManager.Instance.GetPlayerInstance (base.Team).Mana += this.FirstBonusDPAmount;
			base.Owner.SetAnimatorValue ("PlayContextual", 2);
			this.DPEffect.ToggleParticles (true);
			this.HUDOnDPBar (this.FirstBonusDPAmount);
			this.FirstDPGained = true;
			//Analytics
			GameClient.Analytics.AnalyticsManager.valueStore.OnManaEarned(base.Team != MultiplayerManager.Instance.Team, FirstBonusDPAmount);
			GameClient.Analytics.AnalyticsManager.valueStore.OnDeploymentPointsGenerated(FirstBonusDPAmount, MultiplayerManager.Instance.Team == base.Team);
		}
		else if (this.BonusTimeLeft > 0f)
		{
			this.BonusTimeLeft -= ScriptManager.Instance.DeltaTime;
		}
		else
		{
			MultiplayerManager.Instance.GetPlayerInstance (base.Team).Mana += this.TimedBonusDPAmount;
			base.Owner.SetAnimatorValue ("PlayContextual", 2);
			this.DPEffect.ToggleParticles (true);
			this.HUDOnDPBar (this.TimedBonusDPAmount);
			this.BonusTimeLeft = this.TimedBonusDPDelay;
			// Holds the payout animation for one second before playingAnim goes back to idle or
			// walk values.
			this.watingforplayingAnim = 1f;
			//Analytics
			GameClient.Analytics.AnalyticsManager.valueStore.OnManaEarned(base.Team != MultiplayerManager.Instance.Team, TimedBonusDPAmount);
			GameClient.Analytics.AnalyticsManager.valueStore.OnDeploymentPointsGenerated(TimedBonusDPAmount, MultiplayerManager.Instance.Team == base.Team);
		}
	}

	private void playingAnim ()
	{
		// PlayContextual is set to 1 when the unit stands at its destination and to 0 while it
		// moves.
		if (this.watingforplayingAnim <= 0f)
		{
			if (this.AtDestination)
			{
				base.Owner.SetAnimatorValue ("PlayContextual", 1);
			}
			else
			{
				base.Owner.SetAnimatorValue ("PlayContextual", 0);
			}
		}
		else
		{
			this.watingforplayingAnim -= ScriptManager.Instance.DeltaTime;
		}
	}

	private void HUDOnDPBar (float value)
	{
		if (base.Team == MultiplayerManager.Instance.Team)
		{
			// Only the local player's team sees the HUD text, and the value is truncated, so 2.7
			// shows as "+2".
			string arg = "+" + (int)value;
			TugOWar.Instance.displayLogisticHUD (arg);
		}
	}

	private string GetTransferPoints (List<string> sourceWaypoints)
	{
		// Works on a copy, so the caller's list is not changed. It removes the destination of each
		// living drone operator, engineer or logistics unit among the spawned instances. For
		// example, with points A, B and C and a live engineer bound for B, the pick is A or C.
		List<string> compensationWP = new List<string> ();
		compensationWP.AddRange (sourceWaypoints);
		Dictionary<string, InteractiveObject>.Enumerator enumerator = ScriptManager.Instance.SpawnedInstances.GetEnumerator ();
		while (enumerator.MoveNext ())
		{
			InteractiveObject IO = enumerator.Current.Value;
			DroneOperatorPVPAIController drone = IO.GetComponent<DroneOperatorPVPAIController> ();
			EngineerAIController engineer = IO.GetComponent<EngineerAIController> ();
			LogisticExpertAIController logistic = IO.GetComponent<LogisticExpertAIController> ();
			if (IO.CurrentHitPoints > 0f && drone != null && compensationWP.Contains (drone.DestinationWP))
			{
				compensationWP.Remove (drone.DestinationWP);
			}
			if (IO.CurrentHitPoints > 0f && engineer != null && compensationWP.Contains (engineer.DestinationWP))
			{
				compensationWP.Remove (engineer.DestinationWP);
			}
			if (IO.CurrentHitPoints > 0f && logistic != null && compensationWP.Contains (logistic.DestinationWP))
			{
				compensationWP.Remove (logistic.DestinationWP);
			}
		}
		// Returns null when every point is taken, and the caller then falls back to any point.
		return (compensationWP.Count != 0) ? compensationWP [UnityEngine.Random.Range (0, compensationWP.Count)] : null;
	}

	private void GetBonusDPData ()
	{
		if (!this.IsInitialized)
		{
			// Scans the team's troop deck for the card with this unit's deployment name. If
			// several slots match, the last one wins; if none match, the fields keep their
			// inspector values.
			for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
			{
				Inventory.Item item = MultiplayerManager.Instance.decks [base.Team] [i];
				if (item != null && item.baseCard != null && item.baseCard.DeploymentName == base.Owner.GetDeploymentCard().DeploymentName)
				{
					this.TimedBonusDPDelay = base.Owner.GetDeploymentCard().GetValue ("TIMED BONUS DP DELAY", item.level);
					this.TimedBonusDPAmount = base.Owner.GetDeploymentCard().GetValue ("TIMED BONUS DP AMOUNT", item.level);
					this.KillBonusDPAmount = base.Owner.GetDeploymentCard().GetValue ("KILL BONUS DP AMOUNT", item.level);
					this.KillBonusDPChance = base.Owner.GetDeploymentCard().GetValue ("KILL BONUS DP CHANCE", item.level);
					this.FirstBonusDPAmount = base.Owner.GetDeploymentCard().GetValue ("FIRST BONUS DP AMOUNT", item.level);
				}
			}
			this.IsInitialized = true;
		}
	}
}
