using System;
using UnityEngine;

/// <summary>
/// Line-of-sight tests that rate a target as Open, Concealed or Full from up to three rays at its
/// top and sides.
/// </summary>
public class Cover2
{
	public enum Value
	{
		Open,
		Concealed,
		Full,
		CanSuppress
	};

	/// <summary>
	/// Shared static state written by every Calculate over three points; readers must check it
	/// right after their own call.
	/// </summary>
	public static bool CanSuppressFire = false;
    
	public static int k_EnvironmentLayer = (1 << LayerMask.NameToLayer("Environment")) + (1 << LayerMask.NameToLayer("Ground")) +(1 << LayerMask.NameToLayer("Game Objects"));

	/// <summary>
	/// Shared scratch buffer, so these calls are not reentrant.
	/// </summary>
	private static Vector3[] m_Pos = new Vector3[3];
    
	// The player target controller is different because sniper is sort of an non living entity and a different kind of TargetController has to be used
	public static Value Calculate(Vector3 source, Vector3 target, float topOffset, Vector2 leftOffset, Vector2 rightOffset, bool debug = false)
	{
		CanSuppressFire = false;
        
		// The sideways axis is perpendicular to the line of sight and horizontal, so left and
		// right offsets spread across the target as seen from the source.
		Vector3 offsetFromTarget = Vector3.Cross(new Vector3(0, 1, 0), (target - source)).normalized;
		m_Pos[0] = target + new Vector3(0, topOffset, 0);
		m_Pos[1] = target + new Vector3(0, leftOffset.y, 0) + offsetFromTarget * leftOffset.x;
		m_Pos[2] = target + new Vector3(0, rightOffset.y, 0) + offsetFromTarget * rightOffset.x;


		int faults = 0;
        
		for (int index = 0; index < 3; index++)
		{
            Value value = Calculate(source, m_Pos[index], debug, true);
			CanSuppressFire |= (value == Value.CanSuppress);
            
			// Value 0 is Open, so faults counts exposed rays, not blocked ones.
			faults += value == 0 ? 1 : 0;
		}
		if (faults == 0)
		{
			return Value.Full;		// all rays found a collider: fully covered
		}
		if (faults == 3)
		{
			return Value.Open;		// no rays found a collider: fully exposed
		}
		return Value.Concealed;		// some collided; some did not: partially concealed
	}

	public static Value Calculate(Vector3 source, TargetController target, float topOffset, Vector2 leftOffset, Vector2 rightOffset, bool debug = false)
	{
		CanSuppressFire = false;
        
		Vector3 position = target.transform.position;
		Vector3 offsetFromTarget = Vector3.Cross(new Vector3(0, 1, 0), (position - source)).normalized;

		m_Pos[0] = position + new Vector3(0, topOffset, 0);
		m_Pos[1] = position + new Vector3(0, leftOffset.y, 0) + offsetFromTarget * leftOffset.x;
		m_Pos[2] = position + new Vector3(0, rightOffset.y, 0) + offsetFromTarget * rightOffset.x;
			
		int faults = 0;
		for (int index = 0; index < 3; index++)
		{
			// When the first two rays disagree, the third is skipped; the result is Concealed
			// either way.
			if (index < 2 || faults != 1)
			{
                Value value = Calculate(source, m_Pos[index], debug, true, target.colliderGameObjects);
				CanSuppressFire |= (value == Value.CanSuppress);

				faults += value == 0 ? 1 : 0;
			}
			// If the top and left points coincide the offsets are degenerate and only one ray is
			// cast; faults is then 0 or 1, giving Full or Concealed.
			if (m_Pos[1] == m_Pos[0])
				break;
		}
		if (faults == 0)
		{
			return Value.Full;		// all rays found a collider: fully covered
		}
		if (faults == 3)
		{
			return Value.Open;		// no rays found a collider: fully exposed
		}
		return Value.Concealed;		// some collided; some did not: partially concealed
	}

    

    // added tolerance: the target position could be a little in the environment, celling it to always be covered - That's why a small amount will be added to the line tow check covera
    public static Value Calculate(Vector3 source, Vector3 target, bool debug, bool lookForSuppressFire = false, GameObject[] ignoredTargets = null )
    {
        RaycastHit hit;
        
        // The ray stops 0.005 short of the target so geometry touching the target point itself
        // does not count as cover.
        bool exposed = Physics.Raycast(source, target - source, out hit, (target - source).magnitude - 0.005f, k_EnvironmentLayer) == false;
        if ((exposed==false) && (ignoredTargets != null))
        {
            for (int i = 0; i < ignoredTargets.Length; i++)
                if (ignoredTargets[i] == hit.collider.gameObject)
                {
                    exposed = true;
                    break;
                }

        }
     
        if(debug)
            Debug.DrawLine(source, target, exposed == false ? Color.red : Color.green, 1);
        
        if (lookForSuppressFire)
        {
            if (exposed)
            {
                return Value.Open;
            }
            // A blocker within one unit of the target is close enough to suppress fire onto.
            if ((hit.point - target).sqrMagnitude <= 1)
            {
                return Value.CanSuppress;
            }
            return Value.Full;

        }
        
        return exposed ? Value.Open :	// no hit found: exposed
            Value.Full;					// found a hit: fully covered
    }
}
