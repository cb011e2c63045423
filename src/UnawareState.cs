/*
 * Walks an AIController through its waypoint list and waits at each stop. Tick watches the
 * PathController's transit flag. On the frame movement ends, StopMoving rolls a wait time and may
 * set a look-around angle. When the wait runs out, StartMoving picks the next index according to
 * the Pathing type and sends the path controller there. Subclasses such as ShootEnemyState reuse
 * this by calling CommonInit and base.Tick.
 */
using System;
using UnityEngine;

class UnawareState:AIState
{

	/// <summary>
	/// The facing recorded on first arrival. It is restored when LoopTeleport jumps back to the
	/// start.
	/// </summary>
	float m_FirstWPAngle;

	bool m_ReachedFirstLocation;

	protected PathController m_PathController;

	/// <summary>
	/// The step through the list, +1 or −1. PingPong flips it at either end.
	/// </summary>
	int m_IndexIncrement;

	float m_WaitTimer;

	bool m_WasMovingLastFrame;

	protected AIController Owner;

	/// <summary>
	/// True while no waypoint has been chosen (LocationIndex is −1). This makes the first
	/// StartMoving issue a move even if the index is unchanged.
	/// </summary>
	bool m_InitialMove;

	public UnawareState(){}

    public UnawareState(AIController _Owner, bool firstTime = false)
    {
        Owner = _Owner;
		
		m_PathController = Owner.Owner.PathController;

		CommonInit();
    }

	protected void CommonInit() 
	{
        m_ReachedFirstLocation = false;
   		m_IndexIncrement = 1;
		m_WaitTimer = 0f;
		m_WasMovingLastFrame = false;
		m_InitialMove = Owner.LocationIndex == -1;

	}
    
    public bool IsWaiting() {
        return m_WaitTimer > 0f;
    }

    public override bool Tick()
    {
		if(Owner.Waypoints.Count>0 && m_PathController!=null)
		{
			if(m_PathController.InTransit())
			{
				ContinueMoving();
				
			}
			else
			{
				if(m_WasMovingLastFrame)
				{
					StopMoving();
				}
				
	            m_WaitTimer -= ScriptManager.Instance.DeltaTime;

				if(m_WaitTimer <= 0f)
				{
		
					StartMoving();
				}
				else
				{
					Idle();
				}

			}

			// Recorded after any StartMoving call, so the next Tick can detect the frame on which
			// movement stops.
			m_WasMovingLastFrame = m_PathController.InTransit();
		}

        return true;
    }

	void Idle() 
	{
    }

    void StartMoving() 
	{
		int lastLocationIndex = Owner.LocationIndex;

		if(Owner.Waypoints.Count==1)
		{
			Owner.LocationIndex = 0;
		}
        else if((Owner.Pathing == AIController.PathingType.OnceThenHere || Owner.Pathing == AIController.PathingType.OnceThenRandom) && m_InitialMove) 
		{
			Owner.LocationIndex = 0;

		}
		else if(Owner.Pathing == AIController.PathingType.OnceThenRandom || Owner.Pathing == AIController.PathingType.Random)
		{
			// Rerolls until a different index comes up. A single waypoint never reaches this loop,
			// because the first branch handles it.
			while(lastLocationIndex==Owner.LocationIndex)
			{
            	Owner.LocationIndex = UnityEngine.Random.Range( 0, Owner.Waypoints.Count );	
			}
		}
		else
		{
		
			// This handles a step past either end. Loop sets the index to −step, so the step below
			// lands on 0. PingPong reverses direction; for example, with 3 waypoints, index 2 and
			// step +1, it turns to −1 and goes to index 1. LoopTeleport moves the actor to the
			// last entry of the first waypoint, restores the first facing and resets the index to
			// −1.
			if((Owner.LocationIndex + m_IndexIncrement >= Owner.Waypoints.Count || Owner.LocationIndex + m_IndexIncrement < 0))
			{
				if(Owner.Pathing == AIController.PathingType.LoopTeleport)
				{

					Owner.LocationIndex = -1;	// teleport to the top of the waypoint list

					var firstWp = Owner.Waypoints[0];
					string firstWpName = firstWp.Waypoints[firstWp.Waypoints.Length-1];

					Vector3 myRot = Owner.transform.rotation.eulerAngles;
					myRot.y = m_FirstWPAngle;
					Owner.transform.rotation = Quaternion.Euler(myRot);

					m_PathController.Teleport(firstWpName, WaypointManager.Instance.GetWaypointPosition(firstWpName));

				}

				if(Owner.Pathing == AIController.PathingType.Loop)
				{
					Owner.LocationIndex = -m_IndexIncrement;
				}
				else if(Owner.Pathing == AIController.PathingType.PingPong)
				{
					m_IndexIncrement = -m_IndexIncrement;
				}

			}

			Owner.LocationIndex += m_IndexIncrement;

			// The clamp keeps the index within 0..Count−1 for the Once and other pathing types,
			// which simply stay at the last waypoint.
			Owner.LocationIndex = System.Math.Max(0, Owner.LocationIndex);
			Owner.LocationIndex = System.Math.Min(Owner.LocationIndex, Owner.Waypoints.Count-1);
            
		}

		if(lastLocationIndex != Owner.LocationIndex || m_InitialMove) 
		{
			m_InitialMove = false;
			string moveType = Owner.Waypoints[Owner.LocationIndex].MovementType;

            if(string.IsNullOrEmpty(moveType))
            {
                m_PathController.SetMovementData(Owner.MovementType, true);
            }
            else
            {
                m_PathController.SetMovementData(moveType, true);
            }
            
			m_PathController.SetTargetWaypoint( Owner.Waypoints[Owner.LocationIndex].Waypoints, false );
			m_PathController.CrouchAtDestination = Owner.Waypoints[Owner.LocationIndex].Crouch;

			// If the controller is not in transit right after the target is set, arrival is
			// handled now rather than on a moving-to-stopped transition.
			if(!m_PathController.InTransit())
			{
				StopMoving();
			}
        }


    }

    void StopMoving() 
	{
		if(Owner.LocationIndex>=0)
		{
			m_WaitTimer = UnityEngine.Random.Range( Owner.Waypoints[Owner.LocationIndex].WaitRange.x, Owner.Waypoints[Owner.LocationIndex].WaitRange.y );
		}
        if(!m_ReachedFirstLocation)
		{
			m_ReachedFirstLocation = true;
			m_FirstWPAngle = Owner.transform.rotation.eulerAngles.y;
		}

		// Look-around applies when there is a wait to fill or when the actor stands at the last
		// waypoint.
		if(m_WaitTimer>0f || Owner.LocationIndex==Owner.Waypoints.Count-1)
		{
			if(Owner.Waypoints[Owner.LocationIndex].LookAround)
			{
				m_PathController.TargetAngle = UnityEngine.Random.Range(Owner.Waypoints[Owner.LocationIndex].AngleRange[0],Owner.Waypoints[Owner.LocationIndex].AngleRange[1]);
			}
		}

    }

    void ContinueMoving() {
    }
}
