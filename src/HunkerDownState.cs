/// <summary>
/// Holds the AI in full cover for a set time, then clears the flag, fires the leave animation and
/// moves to reloading on an empty magazine or to target picking otherwise.
/// </summary>
internal class HunkerDownState : AIState
{
	private AIController Owner;
	private float HunkerDownTimer;

	public HunkerDownState(AIController _Owner, float time)
	{
		Owner = _Owner;
		HunkerDownTimer = time;
		Owner.Owner.CombatController.InFullCover = true;
		Owner.Owner.SetAnimatorTrigger("EnterFullCover");
	}

	public override bool Tick()
	{
		HunkerDownTimer -= ScriptManager.Instance.DeltaTime;
		if (HunkerDownTimer <= 0f)
		{
			Owner.Owner.CombatController.InFullCover = false;
			Owner.Owner.SetAnimatorTrigger("LeaveFullCover");
			if (Owner.Owner.CombatController.AmmoLeft == 0)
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
