/// <summary>
/// Puts an AI into cover, waits there, then starts the step out to fight. The constructor either
/// applies the cover pose at once or, when coming from a left or right fighting position, first
/// strafes back to the current waypoint. Tick runs that strafe, spends the wait turning to the
/// cover angle, then turns to the fight angle and hands the fighting position, chosen at entry from
/// the combat controller, to LeaveCoverFightState.
/// </summary>
internal class EnterCoverFightState : BaseCoverFightState
{
	private float WaitDuration;
	private float TargetAngle;
	private PathController m_PathController;
	private CombatController.CoverPosition m_CoverPosition;
	private CombatController.CoverPosition m_FightPosition;
	private float m_FightAngle;
	private float m_FightDuration;

	public EnterCoverFightState(AIController _Owner, CombatController.CoverPosition coverPosition, float angle, float duration)
	{
		CommonInit(_Owner, coverPosition, angle, duration);
		ApplyCoverAction();
	}

	public EnterCoverFightState(AIController _Owner, CombatController.CoverPosition coverPosition, float angle, float duration, CombatController.CoverPosition fromFightingPosition)
	{
		CommonInit(_Owner, coverPosition, angle, duration);
		// Coming back from a side position, the AI strafes the opposite way to its current
		// waypoint; the cover action waits until Tick sees the strafe end.
		if (fromFightingPosition == CombatController.CoverPosition.Left)
		{
			if (coverPosition == CombatController.CoverPosition.Hunker || coverPosition == CombatController.CoverPosition.Crouch)
			{
				Owner.Owner.PathController.SetMovementData("CoverStrafe_R", true);
			}
			else
			{
				Owner.Owner.PathController.SetMovementData("Strafe_R", true);
			}
			SetStrafeDestination(Owner.Owner.PathController.CurrentWaypoint.Position, false);
		}
		else if (fromFightingPosition == CombatController.CoverPosition.Right)
		{
			if (coverPosition == CombatController.CoverPosition.Hunker || coverPosition == CombatController.CoverPosition.Crouch)
			{
				Owner.Owner.PathController.SetMovementData("CoverStrafe_L", true);
			}
			else
			{
				Owner.Owner.PathController.SetMovementData("Strafe_L", true);
			}
			SetStrafeDestination(Owner.Owner.PathController.CurrentWaypoint.Position, true);
		}
		else
		{
			ApplyCoverAction();
		}
	}

	private void ApplyCoverAction()
	{
		switch (m_CoverPosition)
		{
		case CombatController.CoverPosition.Hunker:
			(Owner.Owner as Character).SetCover(CoverSide.Middle, true, TargetAngle);
			Owner.Owner.SetAnimatorValue("EnterFullCover", true);
			break;
		case CombatController.CoverPosition.Crouch:
			(Owner.Owner as Character).SetCover(CoverSide.Middle, true, TargetAngle);
			break;
		case CombatController.CoverPosition.Stand:
			(Owner.Owner as Character).SetOffCover();
			break;
		default:
			// Any other position is stored as Hunker, so LeaveCoverFightState later receives
			// Hunker and clears the full-cover flag.
			m_CoverPosition = CombatController.CoverPosition.Hunker;
			Owner.Owner.SetAnimatorTrigger("EnterFullCover");
			Owner.Owner.SetAnimatorValue("FullCover", true);
			break;
		}
		// Every application of cover refills the magazine.
		Owner.Owner.CombatController.AmmoLeft = Owner.Owner.CombatController.Ammo;
	}

	private void CommonInit(AIController _Owner, CombatController.CoverPosition coverPosition, float angle, float duration)
	{
		BaseInit(_Owner);
		WaitDuration = duration;
		TargetAngle = angle;
		m_CoverPosition = coverPosition;
		m_PathController = Owner.Owner.PathController;
		// The next fighting position, angle and duration are fixed here at entry and passed on
		// when the wait ends.
		m_FightPosition = Owner.Owner.CombatController.GetFightingPosition(out m_FightAngle, out m_FightDuration);
	}

	public override bool Tick()
	{
		if (Strafe())
		{
			// Strafe still returns true on the tick that takes the timer to zero or below, so the
			// cover action runs once, at the end of the strafe.
			if (m_MoveDuration <= 0f)
			{
				ApplyCoverAction();
			}
			return true;
		}
		WaitDuration -= ScriptManager.Instance.DeltaTime;
		// After the wait the AI turns to the fight angle first, and the state change is held back
		// until rotation stops; with no path controller it happens at once.
		if (WaitDuration <= 0f)
		{
			if (m_PathController != null)
			{
				m_PathController.TargetAngle = m_FightAngle;
				if (m_PathController.IsRotating())
				{
					return true;
				}
			}
			Owner.SetState(new LeaveCoverFightState(Owner, m_FightPosition, m_CoverPosition, m_FightDuration));
		}
		else if (m_PathController != null)
		{
			// While waiting, the AI keeps turning toward the cover angle.
			m_PathController.TargetAngle = TargetAngle;
			if (m_PathController.IsRotating())
			{
				return true;
			}
		}
		return true;
	}
}
