/*
 * Patrol behaviour built on UnawareState. The constructor sets up the path and alertness
 * references, runs the shared init and clears the shooting animator flag. Tick runs the base logic
 * and returns false once alertness reaches 100.
 */
using UnityEngine;

internal class PatrolState : UnawareState
{
	private AlertnessController m_AlertnessController;
	public PatrolState(AIController _Owner)
	{
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		m_AlertnessController = Owner.Owner.AlertnessController;
		CommonInit();
		Owner.Owner.SetAnimatorValue("Shooting", false);
	}

	public override bool Tick()
	{
		base.Tick();
		if (m_AlertnessController != null && m_AlertnessController.AlertnessLevel > 0f && m_AlertnessController.AlertnessLevel >= 100f)
		{
			return false;
		}
		return true;
	}
}
