/// <summary>
/// Plays a hit reaction and then routes the AI back into its behaviour. The constructor drops lean
/// and full cover, starts the hit animation and switches to a hurt movement type; Refresh replays
/// the reaction for further hits; Tick waits for the animator's Hurt flag to clear, then restores
/// movement and chooses the next state.
/// </summary>
internal class HurtState : AIState
{
	private AIController Owner;
	/// <summary>
	/// Full-cover flag from before the hit, passed to the defense-waypoint check.
	/// </summary>
	private bool WasInFullCover;
	/// <summary>
	/// Movement type before the hit, restored when the hurt animation ends; stays null without a
	/// path controller.
	/// </summary>
	private MovementType PreviousMoveType;

	public HurtState(AIController _Owner, bool legWound)
	{
		Owner = _Owner;
		if (Owner.Owner is Character)
		{
			(Owner.Owner as Character).StopLeaning();
		}
		if (Owner.Owner.CombatController != null)
		{
			WasInFullCover = Owner.Owner.CombatController.InFullCover;
			Owner.Owner.CombatController.InFullCover = false;
		}
		string movement = "Hurt";
		if (legWound)
		{
			movement = "HitLeg";
			Owner.Owner.SetAnimatorTrigger("HitLeg");
		}
		else
		{
			Owner.Owner.SetAnimatorTrigger("OnHit");
		}
		// Random.Range with int bounds excludes the maximum, so this picks variant 0, 1 or 2.
		Owner.Owner.SetAnimatorValue("HurtAnim", UnityEngine.Random.Range(0, 3));
		Owner.Owner.SetAnimatorValue("Hurt", true);
		Owner.Owner.SetAnimatorValue("VerticalAimPercentage", 0f);
		Owner.Owner.SetAnimatorValue("LateralAimPercentage", 0f);
		if (Owner.Owner.PathController != null)
		{
			PreviousMoveType = Owner.Owner.PathController.MovementData;
			Owner.Owner.PathController.SetMovementData(movement, true);
		}
		Owner.Owner.SetAnimatorValue("Shooting", false);
	}

	/// <summary>
	/// Replays the reaction for a further hit; PreviousMoveType is left alone, so the movement from
	/// before the first hit is still what gets restored.
	/// </summary>
	public void Refresh(bool legWound)
	{
		string movement = "Hurt";
		if (legWound)
		{
			movement = "HitLeg";
			Owner.Owner.SetAnimatorTrigger("HitLeg");
		}
		else
		{
			Owner.Owner.SetAnimatorTrigger("OnHit");
		}
		Owner.Owner.SetAnimatorValue("HurtAnim", UnityEngine.Random.Range(0, 3));
		Owner.Owner.SetAnimatorValue("Hurt", true);
		if (Owner.Owner.PathController != null)
		{
			Owner.Owner.PathController.SetMovementData(movement, true);
		}
	}

	public override bool Tick()
	{
		// Damage accumulated while hurt is discarded on every tick.
		Owner.Owner.TargetController.ResetCumulatedDamage();
		// Nothing happens until the Hurt animator flag is false; the checks below run in priority
		// order and the first match picks the next state.
		if (!Owner.Owner.Animator.GetBool("Hurt"))
		{
			if (PreviousMoveType != null)
			{
				Owner.Owner.PathController.SetMovementData(PreviousMoveType.Name, true);
			}
			if (!Owner.ReachedFirstWaypoint)
			{
				Owner.SetState(new ForcedMoveState(Owner, true));
				return true;
			}
			CombatController combat = Owner.Owner.CombatController;
			if (!Owner.ReachedAlertWaypoint && !string.IsNullOrEmpty(Owner.AlertWaypoint))
			{
				Owner.SetState(new RunToAlertWaypointState(Owner));
				return true;
			}
			// Health fraction and the earlier full-cover flag decide whether to fall back; a
			// non-empty waypoint name becomes the only mandatory waypoint.
			if (combat.HasDefenseWaypoint() && Owner.Owner.CombatController.ShouldGoToNextDefenseWaypoint(Owner.Owner.CurrentHitPoints / Owner.Owner.HitPoints, WasInFullCover))
			{
				string defenseWaypoint;
				float defenseAngle;
				Owner.Owner.CombatController.GetNextDefenseWaypoint(out defenseWaypoint, out defenseAngle);
				if (!string.IsNullOrEmpty(defenseWaypoint))
				{
					Owner.MandatoryWaypoint = new string[] { defenseWaypoint };
					Owner.MandatoryWaypointAngle = defenseAngle;
					Owner.SetState(new DefensiveMoveState(Owner));
					return true;
				}
			}
			// At the last defense waypoint, with cover available from its attackers, the AI
			// hunkers down for 4 seconds.
			if (combat.LastDefenseWaypoint == Owner.Owner.PathController.CurrentWaypoint.Name && combat.CanITakeCoverFromMyAttackers())
			{
				Owner.SetState(new HunkerDownState(Owner, 4f));
				return true;
			}
			if (combat.AmmoLeft == 0)
			{
				Owner.SetState(new ReloadState(Owner));
				return true;
			}
			Owner.SetState(new PickTargetState(Owner));
			return true;
		}
		return true;
	}
}
