/// <summary>
/// Runs a timed sideways step for the cover-fight states: BaseInit must run first to set the owner
/// and key-point list, SetStrafeDestination fills four key points and starts the strafe animation,
/// and each Strafe call moves the owner along them until 0.67 seconds have passed.
/// </summary>
internal class BaseCoverFightState : AIState
{
	private const float StrafeDuration = 0.67f;
	protected AIController Owner;
	protected float m_MoveDuration;

	private System.Collections.Generic.List<UnityEngine.Vector3> KeyPoints;

	protected void BaseInit(AIController _Owner)
	{
		Owner = _Owner;
		m_MoveDuration = 0f;
		KeyPoints = new System.Collections.Generic.List<UnityEngine.Vector3>();
	}

	protected void SetStrafeDestination(UnityEngine.Vector3 position, bool left)
	{
		m_MoveDuration = StrafeDuration;
		KeyPoints.Clear();
		KeyPoints.Add(Owner.transform.position);
		KeyPoints.Add(Owner.transform.position + 0.15f * (position - Owner.transform.position));
		KeyPoints.Add(Owner.transform.position + 0.85f * (position - Owner.transform.position));
		KeyPoints.Add(position);
		Owner.Owner.SetAnimatorValue("Strafing", true);
		Owner.Owner.SetAnimatorValue("StrafingDirection", left ? -1 : 1);
	}

	protected bool Strafe()
	{
		if (m_MoveDuration > 0f)
		{
			m_MoveDuration -= ScriptManager.Instance.DeltaTime;
			// Time is split 20/60/20 while distance is split 15/70/15, so the step starts and ends
			// slowly; e.g. 0.067 s in, m_MoveDuration is 0.603 and t is 0.5, halfway to the 15%
			// point.
			if (m_MoveDuration > 0.536f)
			{
				Owner.transform.position = UnityEngine.Vector3.Lerp(KeyPoints[0], KeyPoints[1], (StrafeDuration - m_MoveDuration) / 0.134f);
			}
			else if (m_MoveDuration < 0.134f)
			{
				// On the last tick m_MoveDuration can drop below zero and push t past 1, but
				// Vector3.Lerp clamps it, so the owner lands exactly on the destination.
				Owner.transform.position = UnityEngine.Vector3.Lerp(KeyPoints[2], KeyPoints[3], (0.134f - m_MoveDuration) / 0.134f);
			}
			else
			{
				Owner.transform.position = UnityEngine.Vector3.Lerp(KeyPoints[1], KeyPoints[2], (0.536f - m_MoveDuration) / 0.40200004f);
			}
			if (m_MoveDuration <= 0f)
			{
				Owner.Owner.SetAnimatorValue("Strafing", false);
			}
			return true;
		}
		return false;
	}
}
