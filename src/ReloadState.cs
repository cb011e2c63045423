/// <summary>
/// Plays the reload animation for the combat controller's reclip time. It then refills AmmoLeft
/// from Ammo and hands control to PickTargetState, while OnDelete clears the animation flag if the
/// state is left early.
/// </summary>
internal class ReloadState : AIState
{
	private AIController Owner;
	private float ReloadTime;
	public ReloadState(AIController _Owner)
	{
		Owner = _Owner;
		if (!(ReloadTime > 0f) || Owner.Owner.CombatController.ReclipTime == 0f)
		{
			ReloadTime = Owner.Owner.CombatController.ReclipTime;
			Owner.Owner.SetAnimatorValue("Reload", true);
		}
	}

	public override void OnDelete()
	{
		base.OnDelete();
		Owner.Owner.SetAnimatorValue("Reload", false);
	}

	public override bool Tick()
	{
		ReloadTime -= ScriptManager.Instance.DeltaTime;
		if (ReloadTime <= 0f)
		{
			Owner.Owner.SetAnimatorValue("Reload", false);
			Owner.Owner.CombatController.AmmoLeft = Owner.Owner.CombatController.Ammo;
			Owner.SetState(new PickTargetState(Owner));
		}
		return true;
	}
}
