/// <summary>
/// Moves the AI to its mandatory waypoint whatever its alertness, using the alert movement type,
/// then reloads on an empty magazine or picks a target.
/// </summary>
internal class DefensiveMoveState : ForcedMoveState
{
	public DefensiveMoveState(AIController _Owner)
	{
		Init(_Owner, true);
		m_PathController.SetMovementData(Owner.AlertWaypointMovementType, true);
	}

	public override void ChangeStateOnWaypointReached()
	{
		if (Owner.Owner.CombatController.AmmoLeft == 0)
		{
			Owner.SetState(new ReloadState(Owner));
		}
		else
		{
			Owner.SetState(new PickTargetState(Owner));
		}
	}
}
