/*
 * Drives one AI character through a single current AIState and a list of waypoint destinations.
 * Tick runs the current state each frame. When that state's Tick returns false, it picks the next
 * state: a ForcedMoveState until ReachedFirstWaypoint is set; then, at alertness 100 or more, the
 * archetype's alert state, or RunToAlertWaypointState first if an alert waypoint is named and not
 * yet reached; otherwise the archetype's default state. SetState calls OnDelete on the outgoing
 * state. The class also keeps pre-rolled aim delays and a cycle of seeds for reseeding
 * UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIController : IOComponent
{
	public enum PathingType
	{
		Once = 0,
		Loop = 1,
		PingPong = 2,
		OnceThenRandom = 3,
		Random = 4,
		LoopTeleport = 5,
		OnceThenHere = 6
	}

	[HideInInspector]
	public List<PointOfInterest> Waypoints;

	[Tooltip("How the character will proceed through his list of locations")]
	public PathingType Pathing;

	public AIState CurrentState;

	[HideInInspector]
	public bool EnableAI;

	[HideInInspector]
	public string MovementType;

	[HideInInspector]
	public bool RanToCover;

	[HideInInspector]
	public string[] MandatoryWaypoint;

	[HideInInspector]
	public float MandatoryWaypointAngle;

	[HideInInspector]
	public bool RequireFirstWaypoint;

	[HideInInspector]
	public bool ReachedFirstWaypoint;

	[HideInInspector]
	public int LocationIndex;

	[HideInInspector]
	public string AlertWaypoint;

	[HideInInspector]
	public bool ReachedAlertWaypoint;

	[HideInInspector]
	public float AlertWaypointAngle;

	[HideInInspector]
	public string AlertWaypointMovementType = "Hurry";

	[HideInInspector]
	public bool CrouchAtAlertWaypoint;

	private List<float> AimDelays;

	private int RandomDelayIndex;

	private List<int> SyncRandomValues;

	private int SyncRandomIndex;

	public override void OnSpawn(float angle, string waypoint)
	{
		// Starts empty, so GetAimDelay rolls a fresh random delay until SetAimDelays fills the
		// list.
		AimDelays = new List<float>();
		RandomDelayIndex = 0;
		LocationIndex = -1;
		EnableAI = true;
		ClearLocations();
		ReachedFirstWaypoint = false;
		ReachedAlertWaypoint = false;
		MovementType = "Walk";
	}

	public void SetState(AIState state)
	{
		if (CurrentState != null)
		{
			CurrentState.OnDelete();
		}
		CurrentState = state;
	}

	public void ClearLocations()
	{
		Waypoints.Clear();
	}

	public void AddLocation(string waypoint, string movementType, float wait, bool lookAround, float angle = 0f, bool crouchAtDestination = false)
	{
		PointOfInterest pointOfInterest = new PointOfInterest();
		pointOfInterest.Waypoints = new string[1];
		pointOfInterest.Waypoints[0] = waypoint;
		// Wait and angle become zero-width ranges, so a wait of 2 gives a WaitRange of (2, 2).
		pointOfInterest.WaitRange = new Vector2(wait, wait);
		pointOfInterest.LookAround = lookAround;
		pointOfInterest.AngleRange = new Vector2(angle, angle);
		pointOfInterest.MovementType = movementType;
		pointOfInterest.Crouch = crouchAtDestination;
		Waypoints.Add(pointOfInterest);
	}

	public void AddLocation(string[] waypoints, string movementType, float wait, bool lookAround, float angle = 0f, bool crouchAtDestination = false)
	{
		PointOfInterest pointOfInterest = new PointOfInterest();
		// Keeps the caller's array itself, so later changes to that array show up in this entry.
		pointOfInterest.Waypoints = waypoints;
		pointOfInterest.WaitRange = new Vector2(wait, wait);
		pointOfInterest.LookAround = lookAround;
		pointOfInterest.AngleRange = new Vector2(angle, angle);
		pointOfInterest.MovementType = movementType;
		pointOfInterest.Crouch = crouchAtDestination;
		Waypoints.Add(pointOfInterest);
	}

	public virtual void SetCombatMode(bool fighting)
	{
		if (fighting)
		{
			if (Owner.AlertnessController != null)
			{
				// 100 is the level Tick treats as alert, so entering combat also steers later
				// state picks to the alert branch.
				Owner.AlertnessController.AlertnessLevel = 100f;
			}
			SetState(new PickTargetState(this));
		}
		else
		{
			if (Owner.AlertnessController != null)
			{
				Owner.AlertnessController.AlertnessLevel = 0f;
			}
			SetState(new PatrolState(this));
		}
	}

	public void SetTarget(InteractiveObject io)
	{
		Owner.CombatController.OverrideTarget = io;
	}

	public override void Tick()
	{
		if (!EnableAI)
		{
			return;
		}
		// A state's Tick returning false means it is finished and must be replaced.
		if (CurrentState != null && !CurrentState.Tick())
		{
			if (!ReachedFirstWaypoint)
			{
				SetState(new ForcedMoveState(this, false));
			}
			else if (Owner.AlertnessController != null && Owner.AlertnessController.AlertnessLevel >= 100f)
			{
				if (ReachedAlertWaypoint || string.IsNullOrEmpty(AlertWaypoint))
				{
					SetState(Owner.Archetype.AlertState(this));
				}
				else
				{
					SetState(new RunToAlertWaypointState(this));
				}
			}
			else
			{
				SetState(Owner.Archetype.DefaultState(this));
			}
		}
	}

	public virtual void MarkForDeath(Vector3 trajectory, float distance)
	{
		Sniper.Instance.AddCasuality(base.Owner, trajectory, distance);
		base.Owner.KilledBy = null;
	}

	public void OnHurt(bool forceCover)
	{
		if (CurrentState != null)
		{
			CurrentState.OnHurt(forceCover);
		}
	}

	public void SetAimDelays()
	{
		// Appends 30 delays in [0.9, 1.35]; calling it again lengthens the cycle rather than
		// replacing it.
		for (int i = 0; i < 30; i++)
		{
			AimDelays.Add(UnityEngine.Random.Range(0.9f, 1.35f));
		}
	}

	public void SetSyncRandomValues()
	{
		SyncRandomIndex = 0;
		SyncRandomValues = new List<int>();
		for (int i = 0; i < 20; i++)
		{
			// The integer upper bound is exclusive, so int.MaxValue itself is never a seed.
			SyncRandomValues.Add(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
		}
	}

	/// <summary>
	/// Needs SetSyncRandomValues first. Reseeds Unity's global generator with the next stored seed,
	/// so every later Random call draws a sequence fixed by that seed; after 20 calls the seeds
	/// repeat from the first.
	/// </summary>
	public void SyncRandom()
	{
		UnityEngine.Random.InitState(SyncRandomValues[SyncRandomIndex]);
		SyncRandomIndex = (SyncRandomIndex + 1) % SyncRandomValues.Count;
	}

	public float GetAimDelay()
	{
		if (AimDelays.Count == 0)
		{
			return UnityEngine.Random.Range(0.9f, 1.35f);
		}
		float result = AimDelays[RandomDelayIndex];
		// Cycles through the stored delays: with 30 entries, index 29 is returned and the index
		// wraps to 0.
		RandomDelayIndex = (RandomDelayIndex + 1) % AimDelays.Count;
		return result;
	}
}
