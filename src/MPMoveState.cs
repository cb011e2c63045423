/// <summary>
/// Moves the AI along its mandatory waypoint list with a given movement type, Run by default, and
/// out of cover. Its Tick only trims the reached head of the list; it never checks arrival or
/// alertness and never changes state itself.
/// </summary>
internal class MPMoveState : ForcedMoveState
{
	public MPMoveState(AIController _Owner, string movementType = "Run")
	{
		// Fields are set directly rather than through Init, so m_IgnoreAlertness stays false and
		// SetTargetWaypoint gets true instead of false.
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		m_AlertnessController = Owner.Owner.AlertnessController;
		if (m_PathController != null)
		{
			m_PathController.SetTargetWaypoint(Owner.MandatoryWaypoint, true);
			m_PathController.SetMovementData(movementType, true);
		}
		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).SetCover(CoverSide.None, false, 0f);
		}
	}

	public override bool Tick()
	{
		if (m_PathController != null && m_PathController.CurrentWaypoint != null && Owner.MandatoryWaypoint.Length > 1 && m_PathController.CurrentWaypoint.Name == Owner.MandatoryWaypoint[0])
		{
			string[] remaining = new string[Owner.MandatoryWaypoint.Length - 1];
			for (int i = 1; i < Owner.MandatoryWaypoint.Length; i++)
			{
				remaining[i - 1] = Owner.MandatoryWaypoint[i];
			}
			Owner.MandatoryWaypoint = remaining;
		}
		return true;
	}
}
