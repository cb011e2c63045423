/// <summary>
/// Draws a laser from the owner's mark bone to the target's while the state is active: the
/// constructor enables and sizes it, Tick moves it every frame and OnDelete turns it off. Without a
/// laser on the owner, nothing is drawn.
/// </summary>
internal class MarkEnemyState : AIState
{
	private UnityEngine.Transform m_HeadTransform;
	private UnityEngine.Transform m_TargetTransform;
	private Laser m_Laser;
	private UnityEngine.Vector3 m_Offset;

	public MarkEnemyState(InteractiveObject Owner, InteractiveObject Target)
	{
		m_HeadTransform = Owner.MarkingController.MarkBone.transform;
		m_TargetTransform = Target.MarkingController.MarkBone.transform;
		// The start point is moved 0.2 units toward the target, along the direction fixed at
		// creation.
		m_Offset = (m_TargetTransform.position - m_HeadTransform.position).normalized * 0.2f;
		m_Laser = (Owner as Character).Laser;
		if (m_Laser != null)
		{
			m_Laser.enabled = true;
			m_Laser.laserConfig.beamWidth = new UnityEngine.Vector2(0.05f, 0.05f);
			m_Laser.Move(m_HeadTransform.position, m_TargetTransform.position, false);
		}
	}

	public override bool Tick()
	{
		UpdateLaserPosition();
		return true;
	}

	public override void OnDelete()
	{
		if (m_Laser != null)
		{
			m_Laser.enabled = false;
		}
	}

	protected void UpdateLaserPosition()
	{
		if (m_Laser != null)
		{
			m_Laser.Move(m_HeadTransform.position + m_Offset, m_TargetTransform.position, false);
		}
	}
}
