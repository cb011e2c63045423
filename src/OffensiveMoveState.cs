/*
 * Moves an AI character to an offense waypoint and watches for targets on the way. The constructor
 * sets the path target and drops any cover. Once alertness reaches 100, each Tick first scans the
 * awareness list and hands off to ShootEnemyState for the nearest eligible opponent. Otherwise it
 * waits for travel to finish, turns to the stored angle, and then switches to the archetype's
 * alert or default state.
 */
using System.Collections.Generic;
using UnityEngine;

internal class OffensiveMoveState : AIState
{
	protected AIController Owner;
	protected PathController m_PathController;
	protected AlertnessController m_AlertnessController;
	private bool m_AllowEngagement;
	private float m_Angle;
	public OffensiveMoveState(AIController _Owner, string waypoint, float angle)
	{
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		m_AlertnessController = Owner.Owner.AlertnessController;
		m_Angle = angle;
		m_PathController.SetTargetWaypoint(waypoint, false);
		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).SetCover(CoverSide.None, false, 0f);
		}
	}

	public override bool Tick()
	{
		if (m_AlertnessController != null && m_AlertnessController.AlertnessLevel >= 100f)
		{
			// Holds a squared distance, so it is compared with sqrMagnitude and no square root is
			// taken.
			float closestDistance = 9999999f;
			Cover2.Value bestCover = Cover2.Value.Full;
			InteractiveObject target = null;
			foreach (KeyValuePair<string, AlertnessController.AwarenessEntry> entry in m_AlertnessController.Awareness)
			{
				InteractiveObject candidate = ScriptManager.Instance.SpawnedInstances[entry.Key];
				// A candidate must be on the other side, alive, not AI-proof and not fully
				// covered. Its cover must also be no worse than the current pick's, so each later
				// pick can only keep or tighten the cover level.
				if (candidate.Hostile != Owner.Owner.Hostile && candidate.CurrentHitPoints > 0f && !candidate.TargetController.AIProof && entry.Value.cover != Cover2.Value.Full && entry.Value.cover <= bestCover)
				{
					float sqrDistance = (candidate.transform.position - Owner.transform.position).sqrMagnitude;
					if (sqrDistance < closestDistance)
					{
						closestDistance = sqrDistance;
						bestCover = entry.Value.cover;
						target = candidate;
					}
				}
			}
			if (target != null)
			{
				Owner.Owner.PathController.ClearTargetWaypoint();
				Owner.SetState(new ShootEnemyState(Owner, target));
				return true;
			}
		}
		// Counts as arrived when there is no path controller or when travel has finished.
		bool arrived = m_PathController == null || !m_PathController.InTransit();
		if (arrived)
		{
			if (m_AlertnessController == null || m_AlertnessController.AlertnessLevel < 100f)
			{
				// The stored facing is applied only while not fully alert, and Tick keeps
				// returning early until the turn completes.
				m_PathController.TargetAngle = m_Angle;
				if (m_PathController.IsRotating())
				{
					return true;
				}
			}
			if (m_AlertnessController != null && m_AlertnessController.AlertnessLevel >= 100f)
			{
				Owner.SetState(Owner.Owner.Archetype.AlertState(Owner));
				return true;
			}
			Owner.SetState(Owner.Owner.Archetype.DefaultState(Owner));
			return true;
		}
		return true;
	}
}
