/*
 * Defines movement tuning assets and makes them findable by name. Each MovementType adds itself to
 * the shared static s_MovementTypeList under its Name when Unity enables it, so scripts can look a
 * movement up by name once the asset has loaded. MovementRepository is a component that just holds
 * a list of these assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovementRepository : MonoBehaviour
{
    public List< MovementType > MovementTypes;
}

public class MovementType : ScriptableObject
{
    [Tooltip("Name that will be referenced in scripting.")]
    public string Name;

    [Tooltip("Maximum moving speed (meter/second).")]
    public float MaxSpeed;

    [Tooltip("Acceleration (meter/second/second).")]
    public float Acceleration;

    [Tooltip("Decceleration while hitting a sharp corner (meter/second/second).")]
    public float RunDecceleration;

    [Tooltip("Decceleration when reaching destination (meter/second/second).")]
    public float BreakDecceleration;

    [Tooltip("Rotation Speed (degrees/second).")]
    public float RotationSpeed;

	[Tooltip("Rotation Speed used to rotate the model for forced rotations when not using RotateAlongMovement (degrees/second). Normally ignored and left at 0.")]
    public float ForcedModelRotationSpeed;

    [Tooltip("Distance at which the waypoint is considered as crossed.")]
    public float TagDistance;

    [Tooltip("If true, the model will rotate towards its movement vector. If false, the model will keep the same orientation (like a cloud of flies).")]
    public bool RotateAlongMovement;

    [Tooltip("Distance at which the first waypoint can be ignored when setting a new path.")]
    public float InitialTagDistance;

    [Tooltip("Character animation to use while moving.")]
    public EMovementAnim Anim;

    [Tooltip("Switch Movement once the animation is done playing.")] 
    public MovementType FollowUpMovement;

    [Tooltip("Animation that needs to end for [FollowUpMovement] to trigger.")] 
    public string WatchedAnimationName;

    [Tooltip("Use 2-stage movement blending (walk/idle) instead of 4-stage (sprint/run/walk/idle")] 
    public bool IsCombatMove;
	
	[Tooltip("If true, limp overrides this animation")] 
	public bool LimpOverride = false;
	
	[Tooltip("If true, slow enemies override this animation with the combat move")] 
	public bool SlowOverride = false;

	/// <summary>
	/// Shared by all MovementType assets and created on the first enable. Entries are never removed
	/// here, and an asset whose Name matches an earlier one replaces it.
	/// </summary>
	public static Dictionary< string, MovementType > s_MovementTypeList;

    void OnEnable()
    {
        if( s_MovementTypeList == null )
        {
            s_MovementTypeList = new Dictionary< string, MovementType >();
        }
        // A null Name makes the indexer throw ArgumentNullException. Enabling the same asset again
        // only rewrites its own entry.
        s_MovementTypeList[ Name ] = this;
    }
}
