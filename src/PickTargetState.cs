/*
 * Decides the next combat state for a fully alert AI. The constructor forces alertness to 100 and
 * stops any leaning. Each Tick either counts down a one-second reassessment delay or runs
 * PickTarget. PickTarget asks the TargetPriority component for a target. Outside multiplayer it
 * falls back, in order, to flanking, suppressing fire, the next offense waypoint and patrol, and
 * it waits a second before trying again whenever no target was returned.
 */
using UnityEngine;

internal class PickTargetState : AIState
{
	private AIController Owner;
	private float ReassessTimer;
	private CombatController cc;
	private TargetPriority TargetPriority;
	/// <summary>
	/// Squared distance of the nearest suppressable target found so far. Because it is a field and
	/// is never reset between calls, a later pick must be closer than every earlier one.
	/// </summary>
	private float closestRange = 9999999f;
	private float clusterRadius = 25f;
	public PickTargetState(AIController _Owner)
	{
		Owner = _Owner;
		Owner.Owner.AlertnessController.AlertnessLevel = 100f;

		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).StopLeaning();
		}
		cc = Owner.Owner.CombatController;
	}

	public override bool Tick()
	{
		if (ReassessTimer > 0f)
		{
			ReassessTimer -= ScriptManager.Instance.DeltaTime;
			return true;
		}
		PickTarget();
		return true;
	}

	private bool PickTarget()
	{
		InteractiveObject target = null;
		TargetPriority = Owner.GetComponent<TargetPriority>();
		if (TargetPriority != null)
		{
			target = TargetPriority.PickTarget();
			if (target != null)
			{
				// The sniper gets its own laser-sweep state only when this unit carries a
				// PlayerSnipingController; otherwise the sniper is shot like any other enemy.
				if (target == Sniper.Instance.GetComponent<InteractiveObject>() && Owner.GetComponent<PlayerSnipingController>() != null)
				{
					Owner.SetState(new ShootAtSniperState(Owner));
				}
				else
				{
					Owner.SetState(new ShootEnemyState(Owner, target));
				}
				return true;
			}
			if (MultiplayerManager.Instance == null)
			{
				if (CheckForFlanking())
				{
					return true;
				}
				if (CheckForSupressing())
				{
					return true;
				}
				if (CheckForWaypoint())
				{
					return true;
				}
				GoPatrol();
			}
			// Reached only when no target came back, so the timer is armed whether or not GoPatrol
			// changed the state.
			if (target == null)
			{
				MarkForReassessment();
			}
		}
		return false;
	}

	private bool CheckForFlanking()
	{
		// Flanking applies when an offense waypoint exists and the previous target is still alive
		// and targetable; it is chosen only if that target's last attacker was someone else.
		if (cc.HasOffenseWaypoint() && cc.PreviousTarget != null && cc.PreviousTarget.CurrentHitPoints > 0f && !cc.PreviousTarget.TargetController.AIProof)
		{
			InteractiveObject lastAttacker = cc.PreviousTarget.CombatController.LastAttacker;
			if (lastAttacker != Owner.Owner)
			{
				// The step value is passed to an empty method and has no effect on the move.
				GoToNextOffenseWaypoint(5);
				return true;
			}
		}
		return false;
	}

	private bool CheckForSupressing()
	{
		InteractiveObject suppressTarget = null;
		for (int i = 0; i < TargetPriority.knownOutOfSight.Count; i++)
		{
			InteractiveObject candidate = TargetPriority.knownOutOfSight[i];
			if (TargetPriority.suppressable.Contains(candidate))
			{
				float sqrDistance = (candidate.transform.position - Owner.transform.position).sqrMagnitude;
				if (sqrDistance < closestRange)
				{
					closestRange = sqrDistance;
					suppressTarget = candidate;
				}
			}
		}
		if (suppressTarget != null)
		{
			Owner.SetState(new ShootEnemyState(Owner, suppressTarget));
			return true;
		}
		return false;
	}

	private bool CheckForWaypoint()
	{
		if (cc.HasOffenseWaypoint())
		{
			GoToNextOffenseWaypoint(8);
			return true;
		}
		return false;
	}

	private void GoPatrol()
	{
		if (Owner.Owner.AlertnessController.AlertnessLevel == 0f)
		{
			Owner.SetState(new PatrolState(Owner));
		}
	}

	private void MarkForReassessment()
	{
		ReassessTimer = 1f;
	}

	private void OffenseWayPointStoryLine(int step)
	{
	}

	private void GoToNextOffenseWaypoint(int step)
	{
		string name;
		float angle;
		string movementData;
		Owner.Owner.CombatController.GetNextOffenseWaypoint(out name, out angle, out movementData);
		// With no next waypoint the current state stays in place, even though the caller still
		// reports success.
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		OffenseWayPointStoryLine(step);
		if (!string.IsNullOrEmpty(movementData))
		{
			Owner.Owner.PathController.SetMovementData(movementData, true);
		}
		Owner.SetState(new OffensiveMoveState(Owner, name, angle));
	}
}
