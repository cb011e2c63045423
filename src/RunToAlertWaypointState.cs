/*
 * Runs an AI to its alert waypoint with the configured movement type. On arrival it either turns
 * to the alert angle or crouches into middle cover at that angle, then marks the waypoint reached
 * and switches to the archetype's alert state.
 */
using UnityEngine;

internal class RunToAlertWaypointState : AIState
{
	private AIController Owner;
	private PathController m_PathController;
	public RunToAlertWaypointState(AIController _Owner)
	{
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		m_PathController.SetMovementData(Owner.AlertWaypointMovementType, true);
		// AlertWaypoint is split on commas, so it can list several waypoint names.
		m_PathController.SetTargetWaypoint(Owner.AlertWaypoint.Split(','), false);
		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).SetCover(CoverSide.None, false, 0f);
		}
	}

	public override bool Tick()
	{
		base.Tick();
		bool arrived = m_PathController == null || !m_PathController.InTransit();
		if (arrived)
		{
			// When crouching, the angle goes to SetCover below instead of to the path controller.
			if (!Owner.CrouchAtAlertWaypoint)
			{
				m_PathController.TargetAngle = Owner.AlertWaypointAngle;
			}
			if (m_PathController.IsRotating())
			{
				return true;
			}
			if (Owner.Owner is Character && Owner.CrouchAtAlertWaypoint)
			{
				(Owner.Owner as Character).SetCover(CoverSide.Middle, true, Owner.AlertWaypointAngle);
			}
			Owner.ReachedAlertWaypoint = true;
			Owner.SetState(Owner.Owner.Archetype.AlertState(Owner));
		}
		return true;
	}
}
