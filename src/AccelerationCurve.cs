/*
 * Integrates a piecewise-constant rate over time: each node holds an Acceleration for Duration
 * seconds, and SpendTime adds rate × time to a running total that Reset seeds with its initial
 * value. Elapsed time can cross several nodes in one call. IsRunning turns false once the last
 * node's duration is used up.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AccelerationCurve
{
	[System.Serializable]
	public class AccelerationNode
	{
		public float Acceleration;
		public float Duration;
	}

	public List<AccelerationNode> Values;

	float m_Duration;
	int m_ValueIndex;
	float m_CumulatedValue;

	public void Reset(float initialValue = 0.0f)
	{
		m_CumulatedValue = initialValue;
		m_Duration = 0.0f;
		m_ValueIndex = 0;
	}

	public bool IsRunning()
	{
		return m_ValueIndex < Values.Count;
	}

	/// <summary>
	/// Crossing one node: Duration 1, m_Duration 0.8, _time 0.5 adds 0.2×a0 + 0.3×a1 and leaves
	/// m_Duration at 0.8−1+0.5 = 0.3 into the next node. Once every node is finished, the loop is
	/// skipped and the total stays the same.
	/// </summary>
	public float SpendTime(float _time)
	{
		float currentTime = _time;
		float accumulated = 0.0f;

		while(currentTime > 0.0f && m_ValueIndex<Values.Count)
		{
			float remaining = Values[m_ValueIndex].Duration - m_Duration;

			if (remaining >= currentTime)
			{
				accumulated += Values[m_ValueIndex].Acceleration * currentTime;
				currentTime = 0.0f;
			}
			else 
			{
				accumulated += Values[m_ValueIndex].Acceleration * remaining;
				currentTime -= remaining;
 				m_Duration -= Values[m_ValueIndex].Duration;
				m_ValueIndex++;
			}
		}

		m_Duration += _time;
		m_CumulatedValue += accumulated;

		return m_CumulatedValue;
	}
}
