using UnityEngine;
using System;
using System.Collections.Generic;
using GameClient.Analytics;

/// <summary>
/// This controller enables an NPC to constantly face a target
/// </summary>
public class FaceTargetController : IOComponent
{
    [Tooltip("Targetting speed")]
    public float RotationSpeed;									                // Targetting speed
    [Tooltip("If set, only y angle will be changed")]
	public bool  LockY;								                            // If set, only y angle will be changed
    [Tooltip("If checked, will face attacker when shot")]
	public bool  FaceAttacker;                                                  // If checked, will face attacker when shot
    [Tooltip("Angle offset to apply when no target exists (1.0 = 45 degrees down)")]
    public float IdleOffset = 0f;                                               // Angle offset to apply when no target exists (1.0 = 45 degrees down)
    [Tooltip("Angle offset to apply when alertness is full (1.0 = 45 degrees down)")]
    public float AttackingOffset;                                               // Angle offset to apply when alertness is full (1.0 = 45 degrees down)
    [Tooltip("Autoface Target at spawn - giving it a full orientation on 1st frame")]
    public bool AutofaceTarget = true;                                          // Autoface Target at spawn

	private GameObject 			Target 		  = null;
	private Vector3 			TargetPosition;
	private List<QueuedTarget> 	QueuedTargets = null;								
	private List<string>	    KnownWaypoints= null;     

	private InteractiveObject   m_Attacker;										// Who the enemy believes is shooting
	private bool 				InitialSight  = false;

    private PathController      m_PathController;

    public override void Init()
    {
        QueuedTargets = new List<QueuedTarget>();
        KnownWaypoints = new List<string>();
        m_PathController = Owner.PathController;
    }

    public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);

		QueuedTargets.Clear();
		KnownWaypoints.Clear();
		m_Timer  	= 0;
		InitialSight= false;
	}

    private class QueuedTarget
	{
		public string  	  waypoint;
		public float	  timer;
		public GameObject target;
		public Vector3	  position;
		public float	  speed;
	}

	private float     m_Timer;


	/// <summary>
	/// Rotates the owner toward its current target.
	/// </summary>
	public override void Tick()
	{
		// An attacker with exactly zero hit points counts as gone, so a new one is picked once the
		// owner has taken damage.
		if( m_Attacker == null || m_Attacker.CurrentHitPoints == 0.0f )
		{
			if( Owner.CurrentHitPoints != Owner.HitPoints && FaceAttacker )
			{
				if (Owner.KilledBy == null)
                {
                    if (MultiplayerManager.Instance != null)
                    {
                        // In multiplayer the attacker is the player instance of the opposing side:
                        // a non-hostile owner looks at the enemy team, a hostile one at the local
                        // team.
                        m_Attacker = MultiplayerManager.Instance.GetPlayerInstance(!Owner.Hostile ? MultiplayerManager.Instance.EnemyTeam : MultiplayerManager.Instance.Team).Owner;
                    }
                    else
                    {
                        m_Attacker = Sniper.Instance.GetComponent<InteractiveObject>();
                    }
                }
				else
				{
					m_Attacker = Owner.KilledBy;
				}

				Target = m_Attacker.gameObject;
			}
		}

		if( QueuedTargets.Count > 0 )
        {			
			// Record every waypoint the path has reached, so a queued look waits until its
			// waypoint has been visited at least once.
			if( m_PathController != null && !KnownWaypoints.Contains( m_PathController.CurrentWaypoint.Name ) )
            {
				KnownWaypoints.Add(m_PathController.CurrentWaypoint.Name);
            }

			// Without a path controller the queue runs on time alone.
			if( m_PathController == null || KnownWaypoints.Contains( QueuedTargets[0].waypoint ) )
            {
				m_Timer += ScriptManager.Instance.DeltaTime;

				// Each queued entry waits its own timer, counted from when the previous entry
				// fired; the timer is reset after each pop.
				if( m_Timer >= QueuedTargets[0].timer )
                {
                    TargetPosition = QueuedTargets[0].position;
                    Target = QueuedTargets[0].target;
					
 					m_Timer = 0.0f;
					QueuedTargets.RemoveAt(0);
				}
            }
			// Haven't reached the waypoint where the alertness was supposed to
			// be triggered
			else
            {
				// The delay only starts counting once the waypoint is known; leaving it restarts
				// the wait from zero.
				m_Timer = 0;
            }
        }

			Vector3 targetPosition = TargetPosition;

			if( Target != null )
				targetPosition = Target.transform.position;
		// Vector3.zero means no target; a real target exactly at the world origin is ignored too.
		if (targetPosition != Vector3.zero)
		{
			Vector3 offsetVector = Vector3.zero;
			if (m_Attacker != null || Target != null)
			{
				// The downward offset scales with distance, so 1.0 lowers the aim by as much as
				// the target is far away: 45 degrees. At 10 units and 0.5 the point drops 5 units.
				offsetVector = -Vector3.up * (targetPosition - Owner.transform.position).magnitude * AttackingOffset;
			}
			else
			{
				offsetVector = -Vector3.up * (targetPosition - Owner.transform.position).magnitude * IdleOffset;
			}

			// Lerp blends the forward vectors by DeltaTime * RotationSpeed each tick; with 0.02 s
			// and speed 5 it closes 10% of the gap per frame.
			Owner.transform.forward = Vector3.Lerp(Owner.transform.forward, targetPosition + offsetVector - Owner.transform.position, ScriptManager.Instance.DeltaTime * RotationSpeed);

			if (LockY)
			{
				// Keeps only the yaw, removing any pitch or roll from the lerped direction.
				Owner.transform.localRotation = Quaternion.Euler(new Vector3(0f, Owner.transform.localEulerAngles.y, 0f));
			}

			Debug.DrawLine(Owner.transform.position, targetPosition, Color.blue);
		}

		// Snaps straight to the target once per spawn, even when the target position is zero.
		if (AutofaceTarget && !InitialSight)
        {
			InitialSight = true;
			Owner.transform.forward = targetPosition - Owner.transform.position;
		}
	}

	/// <summary>
	/// Enqueues a target the npc will look at while patrolling
	/// </summary>
	public void EnqueueTarget( string waypoint, float timer, GameObject target, float rotationSpeed )
	{
		// Object targets are stored with a zero position, so when popped Target drives the facing
		// and TargetPosition becomes zero.
		QueuedTarget qt = new QueuedTarget();
		qt.waypoint = waypoint;
		qt.timer   = timer;
		qt.target  = target;
		qt.position= Vector3.zero;
		qt.speed   = rotationSpeed;
		QueuedTargets.Add(qt);
	}

	/// <summary>
	/// Enqueues a target the npc will look at while patrolling
	/// </summary>
	public void EnqueueTarget( string waypoint, float timer, Vector3 position, float rotationSpeed )
	{
		QueuedTarget qt = new QueuedTarget();
		qt.waypoint= waypoint;
		qt.timer   = timer;
		qt.target  = null;
		qt.position= position;
		qt.speed   = rotationSpeed;
		QueuedTargets.Add(qt);
	}

	/// <summary>
	/// Sets the facing target.
	/// </summary>
	public void SetFacingTarget( InteractiveObject target )
	{
		// TargetPosition is kept; it is used again once Target is null.
		Target = target.gameObject;
	}

	/// <summary>
	/// Sets the facing target.
	/// </summary>
	public void SetFacingTarget( Vector3 target )
	{
		// Clears the object target so the fixed position takes effect.
		Target = null;
		TargetPosition = target;
	}
}
