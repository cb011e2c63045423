/// <summary>
/// Walks the AI to its mandatory waypoints and then chooses its next state. Init points the path
/// controller at the mandatory list and drops any cover. Each Tick may divert to the alert waypoint
/// at full alertness, trims reached waypoints from the front of the list, and on arrival turns to
/// the required angle when below full alertness before calling ChangeStateOnWaypointReached, which
/// subclasses override.
/// </summary>
internal class ForcedMoveState : AIState
{
	protected AIController Owner;
	protected PathController m_PathController;
	protected AlertnessController m_AlertnessController;
	/// <summary>
	/// When true, full alertness does not divert or change the move.
	/// </summary>
	private bool m_IgnoreAlertness;

	/// <summary>
	/// Lets subclasses set the fields themselves, through Init or directly.
	/// </summary>
	public ForcedMoveState()
	{
	}

	public ForcedMoveState(AIController _Owner, bool ignoreAlertness = false)
	{
		Init(_Owner, ignoreAlertness);
	}

	protected void Init(AIController _Owner, bool ignoreAlertness = false)
	{
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		m_AlertnessController = Owner.Owner.AlertnessController;
		if (m_PathController != null)
		{
			m_PathController.SetTargetWaypoint(Owner.MandatoryWaypoint, false);
		}
		m_IgnoreAlertness = ignoreAlertness;
		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).SetCover(CoverSide.None, false, 0f);
		}
	}

	private void InitialPhaseDone()
	{
		Owner.ReachedFirstWaypoint = true;
	}

	public override bool Tick()
	{
		base.Tick();
		// At alertness 100 or more the move either switches to the alert movement type or, when an
		// alert waypoint is set, not yet reached and no first waypoint is required, marks the
		// first phase done and runs to the alert waypoint.
		if (!m_IgnoreAlertness && m_AlertnessController != null && m_AlertnessController.AlertnessLevel > 0f && m_AlertnessController.AlertnessLevel >= 100f)
		{
			if (Owner.RequireFirstWaypoint || string.IsNullOrEmpty(Owner.AlertWaypoint) || Owner.ReachedAlertWaypoint)
			{
				m_PathController.SetMovementData(Owner.AlertWaypointMovementType, true);
			}
			else
			{
				InitialPhaseDone();
				Owner.SetState(new RunToAlertWaypointState(Owner));
			}
		}
		// Drops the head of the list once it is the current waypoint, never below one entry; e.g.
		// [A, B, C] becomes [B, C] when A is reached, while [C] stays.
		if (m_PathController != null && m_PathController.CurrentWaypoint != null && Owner.MandatoryWaypoint.Length > 1 && m_PathController.CurrentWaypoint.Name == Owner.MandatoryWaypoint[0])
		{
			string[] remaining = new string[Owner.MandatoryWaypoint.Length - 1];
			for (int i = 1; i < Owner.MandatoryWaypoint.Length; i++)
			{
				remaining[i - 1] = Owner.MandatoryWaypoint[i];
			}
			Owner.MandatoryWaypoint = remaining;
		}
		// Arrival means no path controller or not in transit.
		bool arrived = m_PathController == null || !m_PathController.InTransit();
		if (arrived)
		{
			if (m_AlertnessController == null || m_AlertnessController.AlertnessLevel < 100f)
			{
				m_PathController.TargetAngle = Owner.MandatoryWaypointAngle;
				if (m_PathController.IsRotating())
				{
					return true;
				}
			}
			InitialPhaseDone();
			ChangeStateOnWaypointReached();
		}
		return true;
	}

	/// <summary>
	/// Default follow-up: the archetype's alert state at full alertness, its default state below
	/// it, or a run to an alert waypoint that is set but not yet reached.
	/// </summary>
	public virtual void ChangeStateOnWaypointReached()
	{
		if (string.IsNullOrEmpty(Owner.AlertWaypoint) || m_AlertnessController.AlertnessLevel < 100f || Owner.ReachedAlertWaypoint)
		{
			if (m_AlertnessController != null && m_AlertnessController.AlertnessLevel >= 100f)
			{
				Owner.SetState(Owner.Owner.Archetype.AlertState(Owner));
			}
			else
			{
				Owner.SetState(Owner.Owner.Archetype.DefaultState(Owner));
			}
		}
		else
		{
			Owner.SetState(new RunToAlertWaypointState(Owner));
		}
	}
}
