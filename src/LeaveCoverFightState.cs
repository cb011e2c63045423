/// <summary>
/// Moves an AI out of cover into the fighting position chosen by EnterCoverFightState. The
/// constructor ends full cover if it was hunkering, then sets a crouch or stand pose or starts a
/// one-unit strafe right or left. Tick waits for any strafe, then stores the position and duration
/// on the combat controller, restores combat movement and switches to target picking.
/// </summary>
internal class LeaveCoverFightState : BaseCoverFightState
{
	private float m_FightDuration;
	private float m_TargetAngle;
	private CombatController.CoverPosition m_FightPosition;

	public LeaveCoverFightState(AIController _Owner, CombatController.CoverPosition fightPosition, CombatController.CoverPosition coverPosition, float duration)
	{
		BaseInit(_Owner);
		m_FightDuration = duration;
		// Current yaw, used as the crouch cover angle so the AI keeps its facing.
		m_TargetAngle = Owner.transform.eulerAngles.y;
		m_FightPosition = fightPosition;
		if (coverPosition == CombatController.CoverPosition.Hunker)
		{
			Owner.Owner.SetAnimatorValue("FullCover", false);
			Owner.Owner.SetAnimatorTrigger("LeaveFullCover");
		}
		switch (m_FightPosition)
		{
		case CombatController.CoverPosition.Crouch:
			(Owner.Owner as Character).SetCover(CoverSide.Middle, true, m_TargetAngle);
			break;
		case CombatController.CoverPosition.Stand:
			(Owner.Owner as Character).SetOffCover();
			break;
		case CombatController.CoverPosition.Right:
			if (coverPosition == CombatController.CoverPosition.Hunker || coverPosition == CombatController.CoverPosition.Crouch)
			{
				Owner.Owner.PathController.SetMovementData("CoverStrafe_R", true);
			}
			else
			{
				Owner.Owner.PathController.SetMovementData("Strafe_R", true);
			}
			// transform.right is a unit vector, so the step is one unit to the right; passing
			// false sets StrafingDirection to 1.
			SetStrafeDestination(Owner.Owner.transform.position + Owner.Owner.transform.right, false);
			break;
		case CombatController.CoverPosition.Left:
			if (coverPosition == CombatController.CoverPosition.Hunker || coverPosition == CombatController.CoverPosition.Crouch)
			{
				Owner.Owner.PathController.SetMovementData("CoverStrafe_L", true);
			}
			else
			{
				Owner.Owner.PathController.SetMovementData("Strafe_L", true);
			}
			SetStrafeDestination(Owner.Owner.transform.position - Owner.Owner.transform.right, true);
			break;
		default:
			// Any other position falls back to standing, and Stand is what Tick stores.
			m_FightPosition = CombatController.CoverPosition.Stand;
			(Owner.Owner as Character).SetOffCover();
			break;
		}
	}

	public override bool Tick()
	{
		// Positions that start no strafe leave the timer at zero from BaseInit, so Strafe returns
		// false on the first tick.
		if (Strafe())
		{
			return true;
		}
		// The fight position and duration reach the combat controller only after the move ends.
		Owner.Owner.CombatController.FightDuration = m_FightDuration;
		Owner.Owner.CombatController.FightPosition = m_FightPosition;
		Owner.Owner.PathController.SetMovementData(Owner.Owner.PathController.CombatMovement, true);
		Owner.SetState(new PickTargetState(Owner));
		return true;
	}
}
