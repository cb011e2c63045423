/*
 * Runs a unit that advances through funnel waypoints picked from its team's mine groups for its
 * lane and lays mines on the way. SetNextFunnelWaypoint first reads the card level and the LOADOUT
 * mine count. After that, it lays a mine unless the loadout is used up or the current waypoint
 * already holds one, and otherwise it returns the next funnel point. Laying stops the unit for
 * LayMineAnimDuration seconds and then spawns a Mine_Shared_A prop, whose MineAI gets radius and
 * damage from the card. The laying state is serialised after the base data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MineLayerAI : MPBaseAIController
{
	[Tooltip("Cover Waypoints won't be considered past the outpost limit position + padding limit (per lane)")]
	public string[] BlueOutpostLimit;

	[Tooltip("Cover Waypoints won't be considered past the outpost limit position + padding limit (per lane)")]
	public string[] RedOutpostLimit;

	[Tooltip("Waypoints group slice width")]
	public float GroupWidth;

	/// <summary>
	/// Counts laying attempts, so a lay that is cut short still uses up one mine of the loadout.
	/// </summary>
	private int MinesLaid;

	private int CardLevel;

	private int MinesLeft;

	/// <summary>
	/// Seconds left in the lay animation. Any value above zero means the unit is busy laying.
	/// </summary>
	private float LayingMine;

	private float LayingMineHP;

	public float LayMineAnimDuration = 1f;

	public override void Tick ()
	{
		base.Tick ();
		this.UpdateLayMineAnim ();
	}

	public override void FixDesyncMovement ()
	{
		// Position correction is skipped while laying, so the unit is not moved while it stands
		// still.
		if (this.LayingMine <= 0f)
		{
			base.FixDesyncMovement ();
		}
	}

	public override void OnSpawn (float angle, string waypoint)
	{
		this.CardLevel = 0;
		this.MinesLaid = 0;
		this.MinesLeft = 0;
		this.LayingMine = 0f;
		base.OnSpawn (angle, waypoint);
	}

	private void LayMine ()
	{
		this.MinesLaid++;
		//Analytics
		GameClient.Analytics.AnalyticsManager.valueStore.OnMineLaid (base.Team == MultiplayerManager.Instance.Team);
		this.LayingMineHP = base.Owner.CurrentHitPoints;
		this.LayingMine = this.LayMineAnimDuration;
		base.Owner.SetAnimatorValue ("PlayContextual", 1);
	}

	private void UpdateLayMineAnim ()
	{
		if (this.LayingMine > 0f)
		{
			// Clears movement data each frame of the lay, so the unit stays in place.
			base.Owner.PathController.SetMovementData (null, true);
			// A rise in hit points during the lay, such as from healing, cancels it. No mine
			// spawns and the unit moves on.
			if (this.LayingMineHP < base.Owner.CurrentHitPoints)
			{
				this.LayingMine = 0f;
				base.Owner.SetAnimatorValue ("PlayContextual", 0);
				base.SetState (new MPMoveState (this, base.DefaultMovementType));
			}
			else
			{
				this.LayingMine -= ScriptManager.Instance.DeltaTime;
				if (this.LayingMine <= 0f)
				{
					base.Owner.SetAnimatorValue ("PlayContextual", 0);
					// The name includes the running count, so each mine from this layer gets a
					// distinct key in SpawnedInstances.
					string mineName = base.Owner.Name + "_Mine" + this.MinesLaid;
					float mineRadius = base.Owner.GetDeploymentCard().GetValue ("MINE RADIUS", this.CardLevel);
					float mineDamage = base.Owner.GetDeploymentCard().GetValue ("MINE DAMAGE", this.CardLevel);
					MultiplayerMission.SingletonInstance.SpawnProp (mineName, "Mine_Shared_A", base.transform.position, 0f, 0f);
					InteractiveObject mine = ScriptManager.Instance.SpawnedInstances [mineName];
					MineAI mineAI = mine.AIController as MineAI;
					mineAI.InitializeValues (base.Owner, base.Owner.PathController.CurrentWaypoint, mineRadius, mineDamage);
					mine.Hostile = base.Owner.Hostile;
					mine.SetDeploymentCard (base.Owner.GetDeploymentCard(), true);
					mine.DeploymentIndex = base.Owner.DeploymentIndex;
					// The unit resumes toward the funnel point that GetFunnelWP last pushed.
					this.DestinationWP = this.FunnelPoints.Peek ();
					this.MandatoryWaypoint = this.DestinationWP.Split (new char[]
					{
						','
					});
					base.SetState (new MPMoveState (this, base.DefaultMovementType));
				}
			}
		}
	}

	private string GetFunnelWP ()
	{
		List<MultiplayerMissionData.MineGroup> mineGroups = (this.Lane != 1) ? MultiplayerMissionData.Instance.MinePoints [base.Team].Right : MultiplayerMissionData.Instance.MinePoints [base.Team].Left;
		// The seeds are used in rotation and seed Unity's random generator, so the same seed
		// always gives the same waypoint pick.
		int seed = this.FunnelPointSeeds [this.FunnelPointSeedIndex];
		this.FunnelPointSeedIndex = (this.FunnelPointSeedIndex + 1) % this.FunnelPointSeeds.Count;
		UnityEngine.Random.InitState (seed);
		for (int i = 0; i < mineGroups.Count; i++)
		{
			bool groupAhead = true;
			// Distances are measured from the last funnel point, or from the unit itself before
			// any point has been pushed.
			float lastFunnelX = base.Owner.transform.position.x;
			if (this.FunnelPoints.Count > 0)
			{
				Vector3 waypointPosition = WaypointManager.Instance.GetWaypointPosition (this.FunnelPoints.Peek ());
				lastFunnelX = waypointPosition.x;
			}
			for (int j = 0; j < mineGroups [i].Waypoints.Count; j++)
			{
				float waypointX = WaypointManager.Instance.GetWaypointPosition (mineGroups [i].Waypoints [j]).x;
				// A group counts as ahead only if all of its waypoints are past lastFunnelX: lower
				// x for team 0 and higher x for team 1. For example, with team 0 and lastFunnelX
				// 10, a group at x 8 and 9 is ahead, but a group at x 8 and 11 is not.
				if ((base.Team == 0 && waypointX >= lastFunnelX) || (base.Team == 1 && waypointX <= lastFunnelX))
				{
					groupAhead = false;
					break;
				}
			}
			if (groupAhead)
			{
				string funnelWaypoint = mineGroups [i].Waypoints [UnityEngine.Random.Range (0, mineGroups [i].Waypoints.Count)];
				this.FunnelPoints.Push (funnelWaypoint);
				return funnelWaypoint;
			}
		}
		// When no group lies ahead, the unit heads to the mission's offense waypoint for its lane.
		return MultiplayerMission.SingletonInstance.GetOffenseWaypoint (base.Team, this.Lane);
	}

	public override string SetNextFunnelWaypoint ()
	{
		if (this.LayingMine > 0f)
		{
			return null;
		}
		// CardLevel 0 means the deck has not been read yet, so this call only loads the loadout
		// and moves on.
		if (this.CardLevel == 0)
		{
			for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
			{
				Inventory.Item deckItem = MultiplayerManager.Instance.decks [base.Team] [i];
				if (deckItem != null && deckItem.baseCard != null && deckItem.baseCard.DeploymentName == base.Owner.GetDeploymentCard().DeploymentName)
				{
					this.CardLevel = deckItem.level;
					this.MinesLeft = (int)base.Owner.GetDeploymentCard().GetValue ("LOADOUT", this.CardLevel);
				}
			}
			return this.GetFunnelWP ();
		}
		// Lays no mine once the loadout is spent or when another mine already sits on this
		// waypoint.
		if (this.MinesLaid >= this.MinesLeft || (MineAI.MineWPs != null && MineAI.MineWPs.Contains (base.Owner.PathController.CurrentWaypoint.Name)))
		{
			return this.GetFunnelWP ();
		}
		this.LayMine ();
		return null;
	}

	public override void Serialize ()
	{
		base.Serialize ();
		PhotonHelper.Add (this.MinesLaid);
		PhotonHelper.Add (this.MinesLeft);
		PhotonHelper.Add (this.LayingMine);
		PhotonHelper.Add (this.LayingMineHP);
		PhotonHelper.Add (this.CardLevel);
	}

	public override void Deserialize ()
	{
		base.Deserialize ();
		PhotonHelper.Extract (out this.MinesLaid);
		PhotonHelper.Extract (out this.MinesLeft);
		PhotonHelper.Extract (out this.LayingMine);
		PhotonHelper.Extract (out this.LayingMineHP);
		PhotonHelper.Extract (out this.CardLevel);
	}
}
