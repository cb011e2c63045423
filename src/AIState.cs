/*
 * Base AI state: a Tick that returns false tells AIController to choose a replacement.
 */
using UnityEngine;

public class AIState
{
	public bool IsAlertState;

	public virtual void OnDelete()
	{
	}

	public virtual bool Tick()
	{
		return true;
	}

	public virtual void OnHurt(bool forceCover)
	{
	}
}
