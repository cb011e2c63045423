using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This component handles the character movement along the specified path.
/// </summary>
public class PathController : IOComponent
{
    /// <summary>
    /// Keep track of segments occupied by AI characters...
    /// </summary>
    public static Dictionary<string, Segment> ExcludedSegments;


    /// <summary>
    /// Is this character using humanoid animations?
    /// </summary>
    public bool HumanoidAnimator = true;

    public List<Waypoint> Path;
    /// <summary>
    /// This can be set by other components to indicate that the character should limp for a while.
    /// </summary>
    [HideInInspector]
    public bool Limping;
    /// <summary>
    /// Used to add a slight offset in character movement and orientation.
    /// </summary>
    [HideInInspector]
    public Vector3 Offset;

    /// <summary>
    /// Amount of spin to apply to the character.
    /// </summary>
    public float TargetAngle;

    /// <summary>
    /// If this is not null, the character will adjust its movement behavior to satisfy these movement type parameters.
    /// </summary>
    [HideInInspector]
    public MovementType MovementData;

    /// <summary>
    /// Trigger the watched animation end and move on to the next animation.
    /// </summary>
    private bool WaitingForAnimEnd;

    /// <summary>
    /// normalized vector of current walk direction
    /// </summary>
    private Vector3 m_NormalizedVelocity;

    /// <summary>
    /// Current walk speed.
    /// </summary>
    private float m_CurrentSpeed;

    /// <summary>
    /// use this to determine the velocity vector
    /// </summary>
    private float m_MovingAngle;

    /// <summary>
    /// The current waypoint identifier.
    /// </summary>
    [HideInInspector]
    public Waypoint CurrentWaypoint;

    /// <summary>
    /// How long is the current segment
    /// </summary>
    private float m_SegmentMagnitude;

    /// <summary>
    /// The speed.
    /// </summary>
    private float[] m_SpeedThresholds;

    /// <summary>
    /// Ideally we want to tag (go through) waypoints by their exact position.
    /// But because waypoints are scripted, and waypoints can be
    /// dragged around in the editor, this could result in characters
    /// teleporting to different heights.
    /// </summary>
    private Vector3 m_LastTagPosition;

    /// <summary>
    /// This is the current busy waypoint for this character, set initially when the first path is goes through.
    /// </summary>
    private string m_BusyWaypoint;

    /// <summary>
    /// Sets to false after first path is executed.
    /// </summary>
    private bool m_NeverMoved;

    /// <summary>
    /// Time remaining before walking to the next waypoint.
    /// </summary>
    private float m_WaitForWaypoint;

    /// <summary>
    /// The previous waypoint that the character initially passed through.
    /// </summary>
    [HideInInspector]
    public string InterruptedPreviousWP;

    /// <summary>
    /// the next waypoint the character is destined for.
    /// </summary>
    [HideInInspector]
    public string InterruptedNextWP;

    /// <summary>
    /// The turn speed.
    /// </summary>
    private float m_TurnSpeed;

    /// <summary>
    /// These angle thresholds represent percentages of the release recovery angle.
    /// If the character has to turn at more than X%, apply speed reduction
    /// proportionally to the amount of turn and according to SharpAngleSpeedReduction.
    /// </summary>
    [TooltipAttribute("Delta angle from which the speed reduction is applied")]
    public Vector3 SharpAngleThresholds = new Vector3(30.0f, 60.0f, 90.0f);

    /// <summary>
    /// Used in conjunction with SharpAngleThresholds, these spin reductions apply to characters turning at sharp angles.
    /// </summary>
    [TooltipAttribute("Speed reduction factors, linked to SharpAngleThresholds")]
    public Vector3 SharpAngleSpeedReduction = new Vector3(1.5f, 4, 8);

    /// <summary>
    /// This will move the character into combat stance.
    /// If for some reason you want to move the character into a different
    /// movement type when going into combat (i.e. a limp), you can specify
    /// it here.
    /// </summary>
    [TooltipAttribute("Name of the movement type to use when going into combat")]
    public string CombatMovement = "Combat";

    [TooltipAttribute("Slow characters are always using the CombatMove and stay in battle stance")]
    public bool Slow = false;

    [HideInInspector]
    public bool CrouchAtDestination = false;
    
    /// <summary>
    /// Does the character use a FaceTargetController?
    /// </summary>
    private FaceTargetController m_FaceTargetController = null;
	
	/// <summary>
	/// For internal use only.
	/// </summary>
	private string[] m_SingleWaypoint = new string[1];

    /// <summary>
    /// We override this property to get the secondary target waypoint for movement type purpose.
    /// This returns null if the character is not assigned a secondary target waypoint.
    /// </summary>
    /// <value>
    /// The next waypoint.
    /// </value>
    public Waypoint NextWaypoint
    {
        get
        {
            // Returns the first remaining path node, or null when the path is empty.
            if (this.Path.Count > 0)
            {
                return this.Path[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Returns another character whose claimed segment blocks travel from wp1 to wp2, or null when
    /// none does.
    /// </summary>
    public static InteractiveObject IsSegmentBusy( InteractiveObject mover, string wp1, string wp2 )
    {
        var enumerator = ExcludedSegments.GetEnumerator();
        while( enumerator.MoveNext() )
        {
            var segment = enumerator.Current.Value;
            if ( segment.Matches( wp1, wp2 ) )
            {
                // The mover's own claim is ignored, so a character never blocks itself.
                if ( mover != null && enumerator.Current.Key == mover.Name )
                    continue;
                // Returns the first other character found. The dictionary key must name a spawned
                // instance, or this lookup throws.
                return ScriptManager.Instance.SpawnedInstances[ enumerator.Current.Key ];
            }
        }
	
        return null;
    }
	
    /// <summary>
    /// Returns a character blocking the destination, either by claiming it or by being a living
    /// opponent with a claimed waypoint within radius of it.
    /// </summary>
    public static InteractiveObject IsSegmentBusy( string destination, bool hostile, float radius )
	{
        Vector3 wpPos = WaypointManager.Instance.GetWaypointPosition( destination );
        var enumerator = ExcludedSegments.GetEnumerator();
        while( enumerator.MoveNext() )
        {
            var claimant = ScriptManager.Instance.SpawnedInstances[ enumerator.Current.Key ];
            var segment = enumerator.Current.Value;

            // Any claim with the destination as its target, or any single-waypoint claim on it,
            // makes it busy whatever the hostility.
            if ( segment.Matches( null, destination ))
                return claimant;

            // Only living characters on the other side block by distance. A waypoint of their
            // claim within radius of the destination counts, compared squared.
            if ( claimant.Hostile != hostile && claimant.CurrentHitPoints > 0 )
			{
				for( int i = 0; i < segment.Waypoints.Length; i++ )
				{
					float dist = (WaypointManager.Instance.GetWaypointPosition( segment.Waypoints[i] ) - wpPos).sqrMagnitude;
					if ( dist <= radius*radius )
						return claimant;
				}
			}
        }
          
        return null;
    }

    public void SetMovementData( string moveType, bool updateMoveAnim = true )
    {
              
		if ( string.IsNullOrEmpty( moveType ) )
        {
            this.Owner.SetAnimatorValue( "MovementType", 0 );
            this.MovementData = null;
        }
        else
        {
            // The lookup throws if moveType is not a registered movement type. A Limp override
            // takes priority over a Slow override.
            var mvmtData = MovementType.s_MovementTypeList[ moveType ];
			
			// apply any overrides...
			if ( mvmtData.LimpOverride && this.Limping )
				mvmtData = MovementType.s_MovementTypeList[ "Limp" ];
			else if ( mvmtData.SlowOverride && this.Slow )
				mvmtData = MovementType.s_MovementTypeList[ this.CombatMovement ];
			
            this.MovementData = mvmtData;
            if (this.MovementData != null)
            {
                if (updateMoveAnim)
                {
                    if (this.HumanoidAnimator)
                    {
                        this.Owner.SetAnimatorValue("MovementType", (int)this.MovementData.Anim);
                    }
                    
                    // Resets the animation watch so Move starts waiting for the new movement
                    // type's watched animation.
                    this.WaitingForAnimEnd = false;
                }
            }
        }
    }

    /// <summary>
    /// Computes the normalized velocity vector.
    /// </summary>
    /// <param name='unityAngle'>
    /// Spin angle in unity space.
    /// </param>
    protected void ComputeNormalizedVelocity( float unityAngle )
    {
        // Converts the Unity yaw, where 0 faces +z and angles grow clockwise, into a math angle.
        // For example, 90 degrees gives radAngle 0, so x is -1 and the velocity is (1, 0, 0),
        // facing +x.
        double radAngle = (Mathf.PI * (90.0f - unityAngle)) / 180.0;
        double sinAngle = Math.Sin( radAngle );
        double cosAngle = Math.Cos( radAngle );
        float x = (float) -cosAngle;
        float z = (float) sinAngle;
        // x was negated above and is negated again here, so the result is (sin yaw, 0, cos yaw).
        this.m_NormalizedVelocity = new Vector3( -x, 0, z );
        this.m_NormalizedVelocity.Normalize();
    }

    /// <summary>
    /// Gets the spin angle to face the next waypoint in the path.
    /// </summary>
    /// <returns>
    /// The path target spin.
    /// </returns>
    private float GetPathTargetAngle()
    {
        return Utils.GetAngleToPosition( transform.position, this.Path[ 0 ].Position + Offset );
    }

    /// <summary>
    /// Updates the walk animator according to the current movement type, and any turn speed.
    /// Does not update when the character is under a face target controller.
    /// </summary>
    private void UpdateWalkAnimator()
    {
        if (this.HumanoidAnimator)
        {
            // compute MoveSpeed which is in the [0, 1] range...            
            float moveSpeed = 0;
            // With four speed thresholds each band covers a quarter of the [0,1] MoveSpeed range.
            // A speed halfway between Walk and RunSlowly maps to 0.25 + 0.125 = 0.375. Speeds
            // above Sprint add every band, so the result saturates at 1.
            float segmentLength = 1.0f / this.m_SpeedThresholds.Length;
            if (this.MovementData != null && this.MovementData.IsCombatMove )
            {
                // we're in combat move here, which has its own animation speed computed from the max combat speed...
                segmentLength = 1.0f;
                // Combat moves use one band scaled by the combat movement's MaxSpeed, so MoveSpeed
                // reaches 1 at full combat speed.
                moveSpeed += this.m_CurrentSpeed / MovementType.s_MovementTypeList[this.CombatMovement].MaxSpeed;
            }
            else
            {
                // if we're not in state combat move, use the default computation...
                for (int i = 0; i < this.m_SpeedThresholds.Length; i++)
                {
                    if (this.m_CurrentSpeed <= this.m_SpeedThresholds[i])
                    {
                        if (i == 0)
                        {
                            moveSpeed += this.m_CurrentSpeed / this.m_SpeedThresholds[i] * segmentLength;
                        }
                        else
                        {
                            moveSpeed += (this.m_CurrentSpeed - this.m_SpeedThresholds[i - 1]) / (this.m_SpeedThresholds[i] - this.m_SpeedThresholds[i - 1]) * segmentLength;
                        }
                        
                        break;
                    }
                    
                    moveSpeed += segmentLength;
                }
            }
            
            // Turn-in-place animation is only driven when MoveSpeed is under a third of one band.
            // Once moving faster, the turn blend is eased back toward 0.
            float minMovingThreshold = segmentLength / 3;
            
            this.Owner.SetAnimatorValue("MoveSpeed", moveSpeed);
            
            // adjust turn speed according to spin angle...
            float diffAngle = this.TargetAngle - this.Owner.transform.rotation.eulerAngles.y;
            // Wraps the difference into [-180, 180] so the turn goes the short way. For example, a
            // target of 10 and a current yaw of 350 give -340, which becomes +20.
            if (Math.Abs(diffAngle) > 180)
            {
                if( diffAngle < 0 )
                    diffAngle += 360;
                else
                    diffAngle -= 360;      
            }
            
            if (Math.Abs(diffAngle) < 0.1f)
            {
                diffAngle = 0;
            }
            
            float targetTurnSpeed = 0;
            if ((diffAngle == 0) || (moveSpeed > minMovingThreshold))
            {
                targetTurnSpeed = 0;
            }
            else
            {
                // Only the sign of the error is kept, so the target turn speed is -1, 0 or +1
                // whatever the size of the angle.
                targetTurnSpeed = diffAngle / (Math.Abs(diffAngle));
            }
            
            // Eases toward the target with a rate of about 10 per second, not an instant jump, so
            // the animator blend stays smooth.
            this.m_TurnSpeed += (targetTurnSpeed - this.m_TurnSpeed) * ScriptManager.Instance.DeltaTime * 10;
            this.Owner.SetAnimatorValue("TurnSpeed", this.m_TurnSpeed);   
        }
    }
    
    /// <summary>
    /// Performs the character movement.
    /// </summary>
    public bool Move()
    {
        if ( this.MovementData == null )
        {
            // With no movement type the character coasts to a stop at 10 units per second squared.
            // The return value is true while still moving, as on the normal path.
            this.m_CurrentSpeed = Math.Max( this.m_CurrentSpeed - 10 * ScriptManager.Instance.DeltaTime, 0 );
            this.UpdateWalkAnimator();

            return this.m_CurrentSpeed > 0;
        }

        {
            var trans = this.transform;
            Vector3 pos = trans.position;

            bool inTransit = this.InTransit();
            if (inTransit)
            {
                float wpAngle = this.GetPathTargetAngle();
                this.m_MovingAngle = Utils.RotateTowardsAngle(this.m_MovingAngle, wpAngle, this.MovementData.RotationSpeed);
                float angleDelta = Utils.GetAngleDifference(wpAngle, this.m_MovingAngle);
            
                if (this.MovementData.RotateAlongMovement)
                {
                    this.TargetAngle = this.m_MovingAngle;
                }
            
                // Compute a [1 - speed multiplier]
                float targetSpeedReductionFactor = ( this.m_CurrentSpeed == 0 || angleDelta > 10 ) ? 1 : ( this.MovementData.MaxSpeed / (this.m_CurrentSpeed * 2 ));
				
                // Thresholds are checked in ascending order, so only the highest one exceeded
                // picks the brake multiplier. Below the first threshold the character accelerates
                // instead.
                if (angleDelta > this.SharpAngleThresholds[0] * targetSpeedReductionFactor)
                {
                    float speedReductionFactor = this.SharpAngleSpeedReduction[0];
                    if (angleDelta > this.SharpAngleThresholds[1] * targetSpeedReductionFactor)
                    {
                        speedReductionFactor = this.SharpAngleSpeedReduction[1];
                        if (angleDelta > this.SharpAngleThresholds[2] * targetSpeedReductionFactor)
                        {
                            speedReductionFactor = this.SharpAngleSpeedReduction[2];
                        }
                    }

                    this.m_CurrentSpeed = Math.Max(this.m_CurrentSpeed - this.MovementData.RunDecceleration * speedReductionFactor * ScriptManager.Instance.DeltaTime, 0);
                }
                else
                {
                    this.m_CurrentSpeed = Math.Min( this.m_CurrentSpeed + this.MovementData.Acceleration * ScriptManager.Instance.DeltaTime, this.MovementData.MaxSpeed );
                }
                
                this.ComputeNormalizedVelocity(this.m_MovingAngle);
            }
            else
            {
                this.m_CurrentSpeed = Math.Max(this.m_CurrentSpeed - this.MovementData.BreakDecceleration * ScriptManager.Instance.DeltaTime, 0);
            }

            pos += this.m_NormalizedVelocity * this.m_CurrentSpeed * ScriptManager.Instance.DeltaTime; 
            
            if (this.Path.Count > 0)
            {
                // t is the remaining horizontal distance to the next waypoint as a fraction of the
                // segment length. It is 1 at the last tagged position and 0 at the target. Height
                // is then blended between the two ends rather than taken from the waypoint. For
                // example, 3 units left of a 12-unit segment gives t = 0.25, so the height is 75%
                // of the way to the target.
                float t = this.m_SegmentMagnitude == 0 ? 0 :
                    (new Vector2(this.Path[0].Position.x - pos.x, this.Path[0].Position.z - pos.z).magnitude / this.m_SegmentMagnitude);

                // Only the height is overridden. X and z come from the velocity step, so the
                // character follows the line between waypoints vertically without snapping to a
                // dragged waypoint height.
                pos = new Vector3(pos.x, Mathf.Lerp(this.Path[0].Position.y, this.m_LastTagPosition.y, t), pos.z);
                
                // test if this character has reached the next target waypoint...
                if ( (pos - (this.Path[0].Position + this.Offset)).sqrMagnitude <=
                    this.MovementData.TagDistance * this.MovementData.TagDistance )
                {
                    this.m_NeverMoved = false;
                    this.CurrentWaypoint = this.Path[0];
                    // Records where the character really was when it tagged the waypoint, not the
                    // waypoint's own position, so the height blend on the next segment starts from
                    // the real height.
                    this.m_LastTagPosition = this.Owner.transform.position;
                    this.InterruptedPreviousWP = this.Path[0].Name;

                    // only callback when we actually hit the waypoint!
                    ScriptManager.Instance.OnEnterWP(this.name, this.Path[0].Name);

                    if (this.Path.Count > 1)
                    {
						InteractiveObject busySegment = null;
						
						// only do collision detection in multiplayer...
						if (MultiplayerManager.Instance != null)
                    	    busySegment = IsSegmentBusy( this.Owner, this.CurrentWaypoint.Name, this.Path[ 1].Name );
						
                        if ( busySegment == null )
                        {
                            // The tagged waypoint is dropped only when the next segment is free.
                            // Otherwise PickAlternatePath builds a new route, or clears the path
                            // if there is none.
                            this.Path.RemoveAt(0);
                            this.m_SegmentMagnitude = new Vector2(this.Path[0].Position.x - m_LastTagPosition.x, this.Path[0].Position.z - m_LastTagPosition.z).magnitude;
                            this.InterruptedNextWP = this.Path[0].Name;

                            if (string.IsNullOrEmpty(this.Owner.name))
                            {
                                Debug.Break();
                            }

                            // Claims the new segment under the owner's name. Each character holds
                            // at most one entry, so this replaces its previous claim.
                            ExcludedSegments[this.Owner.name] = new Segment(this.CurrentWaypoint.Name, this.Path[0].Name);
                        }
                        else if ( busySegment.PathController.Path.Count > 0 && busySegment.PathController.Path[ 0 ] == this.CurrentWaypoint )
                        {
                            this.PickAlternatePath();
                        }
                        else
                        {
                            this.PickAlternatePath();
                        }
                    }
                    else
                    {
                        // The final waypoint was reached. The path becomes empty, so InTransit
                        // turns false and the braking branch takes over next tick.
                        this.Path.RemoveAt(0);
                        this.m_SegmentMagnitude = new Vector2(this.CurrentWaypoint.Position.x - m_LastTagPosition.x, this.CurrentWaypoint.Position.z - m_LastTagPosition.z).magnitude;
                        if (string.IsNullOrEmpty(this.Owner.name))
                        {
                            Debug.Break();
                        }

                        // only allow collisions when going into special animation zones...
                        ExcludedSegments[this.Owner.name] = new Segment(this.CurrentWaypoint.Name);                        
                    }
                }
            }
            else if (this.CurrentWaypoint != null)
            {
                float t = this.m_SegmentMagnitude == 0 ? 0 :
                    (new Vector2(this.CurrentWaypoint.Position.x - pos.x, this.CurrentWaypoint.Position.z - pos.z).magnitude / this.m_SegmentMagnitude);

                pos = new Vector3(pos.x, Mathf.Lerp(this.CurrentWaypoint.Position.y, m_LastTagPosition.y, t), pos.z);
            }
            
            // finalize the position...
            trans.position = pos;
            
            // check for anim completion...
            if (this.HumanoidAnimator && this.Owner.Animator!=null)
            {
                // Two-phase check: first wait until the watched animation starts playing, then
                // switch to the follow-up movement type as soon as the animator leaves that state.
                if (this.WaitingForAnimEnd)
                {
                    AnimatorStateInfo info = this.Owner.Animator.GetCurrentAnimatorStateInfo(0);
                    // test if the anim was changed or interrupted, and move onto the next anim if it was.
                    if (!info.IsName(this.MovementData.WatchedAnimationName))
                    {
                        this.SetMovementData(this.MovementData.FollowUpMovement.Name);
                    }
                }
                else
                {
                    AnimatorStateInfo info = this.Owner.Animator.GetCurrentAnimatorStateInfo(0);
                    if (info.IsName(this.MovementData.WatchedAnimationName))
                    {
                        this.WaitingForAnimEnd = true;
                    }
                }
            }
        }

        this.UpdateWalkAnimator();

        // Apply rotation only if we don't have a face target controller (otherwise it conflicts with character animations)...
        if (this.m_FaceTargetController == null)
        {
            var trans = this.transform;
            Vector3 rot = trans.rotation.eulerAngles;
            float rotY = Utils.RotateTowardsAngle( rot.y, this.TargetAngle, this.MovementData.RotationSpeed);
            trans.rotation = Quaternion.Euler(new Vector3(rot.x, rotY, rot.z));            
        }
        
        return this.m_CurrentSpeed > 0;
    }
    
    /// <summary>
    /// Clears the busy waypoint, and frees it for use by other AI characters.
    /// </summary>
    private void ClearBusyWaypoint()
    {
        // remove the set busy waypoint, if any...
        if (!string.IsNullOrEmpty(this.m_BusyWaypoint))
        {
            WaypointManager.Instance.BusyWaypoints.Remove(this.m_BusyWaypoint);
            this.m_BusyWaypoint = string.Empty;
        }
    }

    /// <summary>
    /// Sets the busy waypoint.
    /// This is used to allow only 1 character to move to a waypoint at a given time.
    /// </summary>
    /// <param name='waypoint'>
    /// Waypoint identifier to occupy.
    /// </param>
    public void SetBusyWaypoint( string waypoint, bool allowDuplicate = false )
    {
        // The previous claim is always released first, even when the new waypoint turns out to be
        // taken and this returns without claiming it.
        this.ClearBusyWaypoint();

        // Escape waypoints are never claimed, so any number of characters may share them.
        if (!ScriptManager.Instance.EscapeWaypoints.Contains(waypoint))
        {
            if ( WaypointManager.Instance.BusyWaypoints.ContainsKey( waypoint ) )
            {
                return;
            }
            
            this.m_BusyWaypoint = waypoint;
            // m_BusyWaypoint is recorded even when locking is disabled. ClearBusyWaypoint then
            // calls Remove on a key that may be absent, which has no effect.
            if ( WaypointManager.Instance.EnableWaypointLock )
                 WaypointManager.Instance.BusyWaypoints.Add(waypoint, this.Owner);
        }
    }

    /// <summary>
    /// Determines whether the specified waypoint is busy or not.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is waypoint busy the specified waypoint; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='waypoint'>
    /// Waypoint to check.
    /// </param>
    private bool IsWaypointBusy(string waypoint)
    {
        // if the escape waypoints are in use, don't bother wasting time computing the striation...
        if (ScriptManager.Instance.EscapeWaypoints.Contains(waypoint))
        {
            return false;
        }
            
        // A waypoint held by this same owner is not busy for it.
        if ( WaypointManager.Instance.BusyWaypoints.ContainsKey( waypoint) && 
            WaypointManager.Instance.BusyWaypoints[waypoint] != this.Owner )
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Clears the current target waypoints, and stays at the current waypoint.
    /// </summary>
    public void ClearTargetWaypoint()
    {
        // re-occupy the current waypoint...
        this.SetBusyWaypoint( this.CurrentWaypoint.Name );
        
        this.Path.Clear();
    }
    
    /// <summary>
    /// Sets the target waypoint to the destination provided.
    /// </summary>
    /// <returns>
    /// <c>true</c>, if target waypoint was set, <c>false</c> otherwise.
    /// </returns>
    /// <param name='waypoint'>
    /// Target waypoint name.
    /// </param>
    public bool SetTargetWaypoint(string waypoint, bool avoidBusySegments = false)
    {
		// Reuses one shared array to avoid allocating per call. The overload trims it in place, so
		// it must not be kept by the callee across calls.
		m_SingleWaypoint[0] = waypoint;
        return SetTargetWaypoint(m_SingleWaypoint, avoidBusySegments);
    }

    /// <summary>
    /// Sets the target waypoint to the destination provided, prefering any path that passes
    /// by the specified waypoints and excluding any other unspecified path.
    /// </summary>
    /// <returns>
    /// <c>true</c>, if target waypoint was set, <c>false</c> otherwise.
    /// </returns>
    /// <param name='waypoint'>
    /// Target waypoint name.
    /// </param>
    public bool SetTargetWaypoint(string[] waypoints, bool avoidBusySegments = false)
    {
        // ignore for no path...
        if (this.MovementData == null)
        {
            // Returns success without pathing when there is no movement type, so callers treat a
            // stopped character as having accepted the order.
            return true;
        }

        // The first path after spawn ignores busy segments, since the spawn claim would otherwise
        // block the character's own start.
        if (this.m_NeverMoved)
        {
            avoidBusySegments = false;
        }
        
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = waypoints[i].Trim(new char[] { ' ' });
        }
            
        // Only the final destination is checked for being claimed. Waypoints passed along the way
        // are not.
        if (this.IsWaypointBusy(waypoints[waypoints.Length - 1]))
            return false;
        
        if ( MultiplayerManager.Instance != null )
            MultiplayerManager.Instance.AssignDestination( this.Owner.name, waypoints );
            
		Segment excludeSegment = null;
		if (avoidBusySegments)        
        {
            // Throws KeyNotFoundException if this owner has no claim. OnSpawn always adds one, so
            // this only happens after OnDeath.
            excludeSegment = ExcludedSegments[this.Owner.Name];        
        }            

        if (this.CurrentWaypoint == null)
        {
            return false;
        }
        
        // validate the InterruptedNextWP value, because if the character is at WP1 (current) moving to WP2
        // but it is requested to move to WP1 only, it will not pass through WP2 if we don't clear out that
        // value...
        if ( ( ( (this.CurrentWaypoint.Position + this.Offset) - this.transform.position).sqrMagnitude <= 
              this.MovementData.InitialTagDistance * this.MovementData.InitialTagDistance ) )
        {
            this.InterruptedNextWP = this.CurrentWaypoint.Name;
        }
        
        List<Waypoint> outPath = WaypointManager.Instance.GetPath(this.InterruptedNextWP, waypoints, excludeSegment);
        if ( outPath == null )
            return false;
        
        // Mid-segment, a second route from the waypoint just left is also computed, and the better
        // of the two is kept.
        if ( this.InterruptedNextWP != this.InterruptedPreviousWP )
        {
            List<Waypoint> backupPath = WaypointManager.Instance.GetPath(this.InterruptedPreviousWP, waypoints, excludeSegment);
            if (backupPath != null && backupPath.Count > 0)
            {
                if (outPath.Contains(backupPath[0]))
                {
                    // e.g. on way to WP1 from WP2, there's no other path but through WP1
                    outPath = backupPath;
                }                
                else if (backupPath.Contains(outPath[0]))
                {
                    // on way to WP2 from WP1 and requested to go to WP2 again, so let's not do anything...
                }                
                // e.g. on way to WP2 from WP1, with intent to go back to WP2 from either direction, but on the way
                // to WP1 the next waypoint is actually closer to WP2...
                else
                {
                    Vector3 targetPos = WaypointManager.Instance.GetWaypointPosition( waypoints[ waypoints.Length - 1 ] );
                    Vector3 backupDist = backupPath[0].Position - targetPos;
                    if (backupDist.sqrMagnitude < (outPath[0].Position - targetPos).sqrMagnitude)
                    {
                        // closest path wins if enabled...
                        outPath = backupPath;
                    }
                }
            }
        }
        
        if (outPath.Count > 0)
        {
            // reoccupy the spot we're headed towards...
            this.SetBusyWaypoint( outPath[ outPath.Count - 1 ].Name );
            
            // only remove the first path if it's not busy nor the same as our current position...
            if ( ( ( (outPath[0].Position + this.Offset) - this.transform.position).sqrMagnitude <= 
                        this.MovementData.InitialTagDistance * this.MovementData.InitialTagDistance ) &&
                outPath.Count > 1)
            {
                outPath.RemoveAt(0);
            }            
            
            this.Path = outPath;
            if ( this.Path.Count > 0 )
            {
                this.m_SegmentMagnitude = new Vector2(this.Path[0].Position.x - m_LastTagPosition.x, this.Path[0].Position.z - m_LastTagPosition.z).magnitude;
                this.InterruptedPreviousWP = this.Path[ 0 ].Name;
                this.InterruptedNextWP = this.Path[ 0 ].Name;
                if ( string.IsNullOrEmpty( this.Owner.name ) )
                {
                    Debug.Break();
                }

                ExcludedSegments[ this.Owner.name ] = new Segment( this.CurrentWaypoint.Name, this.Path[ 0 ].Name );
            }

            // set the animation for path movement...
            if (this.HumanoidAnimator)
            {
                this.Owner.SetAnimatorValue("InMovement", true);
                this.Owner.SetAnimatorValue("Leaning", false);
            }
            
            // Movement heading restarts from the body's current yaw, so the walk turns smoothly
            // from where the character faces.
            this.m_MovingAngle = this.Owner.transform.rotation.eulerAngles.y;
            
            InteractiveObject busySegment = null;
            if ( MultiplayerManager.Instance != null )
            {
                busySegment = IsSegmentBusy( this.Owner, this.CurrentWaypoint.Name, outPath[ 0].Name );
            }

            if (busySegment != null)
            {
                // False here means the path is set but its first segment is claimed by someone
                // else. PickAlternatePath relies on this to report that no free route exists.
                return false;
            }

            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Rotates towards the specified waypoint, and update its movement type if provided.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the rotation is complete.
    /// </returns>
    /// <param name='waypoint'>
    /// Target waypoint.
    /// </param>
    /// <param name='movementAnim'>
    /// Movement anim.
    /// </param>
    /// <param name='stationary'>
    /// Should the character stand in place?
    /// </param>
    public void RotateTowards(string waypoint, string movementAnim, bool stationary)
    {        
        if (movementAnim != null)
        {
            this.SetMovementData(movementAnim);
            
            // set the animation for path movement...
            if (this.HumanoidAnimator)
            {
                this.Owner.SetAnimatorValue("InMovement", true);
            }
        }
    }

    /// <summary>
    /// Teleport the character to the defined waypoint name.
    /// Note: Only used by waypoint teleport action.
    /// </summary>
    /// <param name="waypoint">Waypoint name</param>
    /// <param name="position">World position</param>
    public void Teleport(string waypoint, Vector3 position)
    {
        if (this.IsWaypointBusy(waypoint))
            return;
        
        this.SetBusyWaypoint(waypoint);
        // Throws if the name's CRC is not in the graph.
        this.CurrentWaypoint = WaypointManager.Instance.Graph[Waypoint.CalculateCRC(waypoint)];
        this.m_LastTagPosition = this.CurrentWaypoint.Position;
        this.InterruptedPreviousWP = waypoint;
        this.InterruptedNextWP = waypoint;
        this.transform.position = position;
    }

    public void SetCoverWaypoint(string waypoint)
    {
    }

    /// <summary>
    /// Determines whether this instance is in transit.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is in transit; otherwise, <c>false</c>.
    /// </returns>
    public bool InTransit()
    {
        bool inTransit = this.Path.Count > 0;
        return inTransit;
    }
    
    /// <summary>
    /// Determines whether this instance is moving.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is moving; otherwise, <c>false</c>.
    /// </returns>
    public bool IsMoving()
    {
        return this.m_CurrentSpeed > 0;
    }
    
    /// <summary>
    /// Determines whether this instance is rotating.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is rotating; otherwise, <c>false</c>.
    /// </returns>
    public bool IsRotating()
    {
        // ignore when under any face control...
        if (this.m_FaceTargetController != null)
        {
            return false;
        }

        var euler = this.transform.rotation.eulerAngles;
        // Both angles are normalised first, so for example 360 and 0 count as the same heading.
        return (Mathf.Abs(Utils.AdjustAngle(this.TargetAngle) - Utils.AdjustAngle(euler.y)) > 0.001f);
    }

    /// <summary>
    /// Init this component.
    /// </summary>
    public override void Init()
    {
        this.Path = new List<Waypoint>();
        // Order matters: UpdateWalkAnimator assumes these speeds rise from Walk to Sprint.
        this.m_SpeedThresholds = new float[] {
            MovementType.s_MovementTypeList["Walk"].MaxSpeed,
            MovementType.s_MovementTypeList["RunSlowly"].MaxSpeed,
            MovementType.s_MovementTypeList["Run"].MaxSpeed,
            MovementType.s_MovementTypeList["Sprint"].MaxSpeed
        };

        this.m_FaceTargetController = this.Owner.GetComponent<FaceTargetController>();
        this.InterruptedNextWP = null;
        this.CurrentWaypoint = null;
    }

    /// <summary>
    /// Consistent specified-rate updates for the component.
    /// Character movement is computed here.
    /// </summary>
    public override void Tick()
    {
        // if not in transit, don't touch anything...
        bool moving = this.Move();
        if (this.HumanoidAnimator)
        {
            this.Owner.SetAnimatorValue("InMovement", moving);
        }
        
        // if we have somehow reached the destination have to hide, then crouch...
        if ( this.CrouchAtDestination )
        {
            // Crouches only once fully settled: no path, no speed, and facing the target angle.
            // The flag is consumed even when the owner is not a Character.
            if ( !this.InTransit() && !this.IsMoving() && !this.IsRotating() )
            {
                // only crouch for AI hostiles...
                this.CrouchAtDestination = false;
                if (this.Owner is Character)
                {
                    ( this.Owner as Character).SetCover( CoverSide.Middle );
                }
            }
        }
    }

    /// <summary>
    /// Raises the spawn event.
    /// </summary>
    /// <param name='angle'>
    /// Rotation angle around the y axis.
    /// </param>
    /// <param name='waypoint'>
    /// Starting waypoint.
    /// </param>
    public override void OnSpawn(float angle, string waypoint)
    {
        // wait for waypoint...
        this.m_WaitForWaypoint = 0.0f;
        
        // set default battle stance animation parameters...
        this.Owner.SetAnimatorValue("AlwaysInBattleStance", this.Slow);

        this.Limping = false;
        this.m_NeverMoved = true;

        this.m_CurrentSpeed = 0;
        this.SetMovementData(null);
        this.m_MovingAngle = angle;

        if (string.IsNullOrEmpty(waypoint))
        {
            // if there's no specified waypoint, go to closest one...
            int currentCrc = WaypointManager.Instance.GetClosestWaypoint(this.Owner.transform.position);
            this.CurrentWaypoint = WaypointManager.Instance.Graph[currentCrc];
        }
        else
        {
            this.CurrentWaypoint = WaypointManager.Instance.Graph[Waypoint.CalculateCRC(waypoint)];
        }        
            
        this.m_LastTagPosition = this.CurrentWaypoint.Position;
        this.InterruptedPreviousWP = this.CurrentWaypoint.Name;
        this.InterruptedNextWP = this.CurrentWaypoint.Name;
        
        // ExcludedSegments is static and shared by all characters. It is created lazily by the
        // first spawn and dropped by any Uninit, which clears every character's claims at once.
        if ( ExcludedSegments == null )
            ExcludedSegments = new Dictionary<string, Segment>( );
        
        if ( string.IsNullOrEmpty( this.Owner.name ) )
        {
            Debug.Break();
        }

        // The spawn waypoint is claimed as a single-waypoint segment, so others cannot route
        // through it.
        ExcludedSegments[ this.Owner.name ] = new Segment( this.CurrentWaypoint.Name );        
    }
    
    /// <summary>
    /// Raises the death event.
    /// </summary>
    public override void OnDeath()
    {
        this.ClearBusyWaypoint();
        
        // Removing the claim lets other characters path through where this one died.
        ExcludedSegments.Remove( this.Owner.name );
    }

    /// <summary>
    /// Uninit this component.
    /// </summary>
    public override void Uninit()
    {
        base.Uninit();

        // Other instances still calling Move or SetTargetWaypoint after this point would find the
        // shared dictionary null.
        ExcludedSegments = null;
    }

    /// <summary>
    /// Called when encountering a busy waypoint, creates a new path...
    /// </summary>
    private void PickAlternatePath( )
    {
        string debugChoicesString = this.Owner.Name + ": Attempting to pick an alternate path. Path was: ";
        for (int i = 0; i < this.Path.Count; i++)
            debugChoicesString += this.Path[i].Name + ( i >= this.Path.Count - 1 ? string.Empty : ", " );

        // Re-paths to the same final waypoint while avoiding the segment this character already
        // claims. A false result clears the path, so the character stops where it is.
        if (SetTargetWaypoint(this.Path[this.Path.Count - 1].Name, true))
        {
            debugChoicesString = this.Owner.Name + ": New Path is: ";
            for (int i = 0; i < this.Path.Count; i++)
                debugChoicesString += this.Path[i].Name + ( i >= this.Path.Count - 1 ? string.Empty : ", " );
        }
        else
        {
            debugChoicesString = this.Owner.Name + ": No alternate path.";
            this.Path.Clear();
        }
    }

    public override void Serialize()
    {
        // Field order here must match Deserialize exactly. CRC 0 is used as the marker for "none".
        PhotonHelper.Add(this.Path.Count);
        for (int i = 0; i < this.Path.Count; i++)
            PhotonHelper.Add( this.Path[ i ].CRC );

        PhotonHelper.Add(this.TargetAngle);
        PhotonHelper.Add(this.m_CurrentSpeed);
        PhotonHelper.Add(this.CurrentWaypoint != null ? this.CurrentWaypoint.CRC : 0);
        PhotonHelper.Add(!string.IsNullOrEmpty(this.InterruptedPreviousWP) ? Waypoint.CalculateCRC(this.InterruptedPreviousWP) : 0);
        PhotonHelper.Add(!string.IsNullOrEmpty(this.InterruptedNextWP) ? Waypoint.CalculateCRC(this.InterruptedNextWP) : 0);
        PhotonHelper.Add(!string.IsNullOrEmpty(this.m_BusyWaypoint) ? Waypoint.CalculateCRC(this.m_BusyWaypoint) : 0);
        PhotonHelper.Add(this.m_TurnSpeed);
    }

    public override void Deserialize()
    {
        int temp;
        int count;
        PhotonHelper.Extract(out count);
        this.Path.Clear();
        for (int i = 0; i < count; i++)
        {
            PhotonHelper.Extract(out temp);
            // Replaces the existing Path with the received one. Each CRC must exist in the
            // graph, or this lookup throws.
            this.Path.Add(WaypointManager.Instance.Graph[temp]);
        }

        PhotonHelper.Extract(out this.TargetAngle);
        PhotonHelper.Extract(out this.m_CurrentSpeed);
        PhotonHelper.Extract(out temp);
        this.CurrentWaypoint = (temp != 0) ? WaypointManager.Instance.Graph[temp] : null;
        PhotonHelper.Extract(out temp);
        this.InterruptedPreviousWP = (temp != 0) ? WaypointManager.Instance.Graph[temp].Name : string.Empty;
        PhotonHelper.Extract(out temp);
        this.InterruptedNextWP = (temp != 0) ? WaypointManager.Instance.Graph[temp].Name : string.Empty;
        PhotonHelper.Extract(out temp);
        this.m_BusyWaypoint = (temp != 0) ? WaypointManager.Instance.Graph[temp].Name : string.Empty;
        PhotonHelper.Extract(out this.m_TurnSpeed);        

        // The velocity is rebuilt from the facing angle, since the heading itself is not sent.
        this.ComputeNormalizedVelocity(this.TargetAngle);
        this.m_LastTagPosition = (this.CurrentWaypoint != null) ? this.CurrentWaypoint.Position : this.Owner.transform.position;
        // The height blend restarts from the current waypoint, or from the character's own
        // position when there is none.
        this.m_SegmentMagnitude = 0;
        if (this.Path.Count > 0)
        {
            this.m_SegmentMagnitude = new Vector2(this.Path[0].Position.x - m_LastTagPosition.x, this.Path[0].Position.z - m_LastTagPosition.z).magnitude;
            // Assumes a MultiplayerManager exists whenever data is received over the network.
            MultiplayerManager.Instance.AssignDestination(this.Owner.name, new string[] { this.Path[ this.Path.Count - 1 ].Name });
        }

        this.m_MovingAngle = this.TargetAngle;
    }

    /// <summary>
    /// Segment structure.
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// The waypoint IDs.
        /// </summary>
        public string[] Waypoints;

        public int[] CRCs;

        /// <summary>
        /// Initializes a new single instance of the <see cref="Segment"/> class.
        /// </summary>
        public Segment(string wp)
        {
            this.Waypoints = new string[1];
            this.Waypoints[0] = wp;
            this.CRCs = new int[1];
            this.CRCs[0] = Waypoint.CalculateCRC(wp);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Segment"/> class.
        /// </summary>
        public Segment(string from, string to)
        {
            this.Waypoints = new string[2];
            this.Waypoints[0] = from;
            this.Waypoints[1] = to;            
            this.CRCs = new int[2];
            this.CRCs[0] = Waypoint.CalculateCRC(from);
            this.CRCs[1] = Waypoint.CalculateCRC(to);
        }
        
        /// <summary>
        /// Parameters are waypoint names, compared by exact string equality.
        /// </summary>
        public bool Matches(string from, string to )
        {
            // A single-waypoint segment marks a character parked on one waypoint, so it matches
            // any segment touching that waypoint at either end.
            if (this.Waypoints.Length == 1)
            {
                return ( from == this.Waypoints[0] || to == this.Waypoints[0] );
            }
            else
            {
                // A two-waypoint segment matches any mover heading to the same destination, or one
                // running the same segment in reverse. A mover going the same way from a different
                // start, or leaving the destination, does not match.
                return ( to == this.Waypoints[1] || ( from == this.Waypoints[1] && to == this.Waypoints[0] ) );
            }
        }
        public bool Matches(int from, int to )
        {
            if (this.CRCs.Length == 1)
            {
                return ( from == this.CRCs[0] || to == this.CRCs[0] );
            }
            else
            {
                // Same rule as the string overload, on CRCs instead of names. Both overloads
                // depend on CRCs being filled in the same order as Waypoints.
                return ( to == this.CRCs[1] || ( from == this.CRCs[1] && to == this.CRCs[0] ) );
            }
        }
    }
}
