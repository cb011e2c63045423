/*
 * Serializable inspector data for one stop on an AI route: candidate waypoints, a wait-time range,
 * optional look-around within an angle range, a movement type and crouching.
 */
using UnityEngine;
using System;

[Serializable]
public class PointOfInterest
{
    [Tooltip("Destination")]
    public string[] Waypoints;
    [Tooltip("Minimum time, maximum time")]
    public Vector2 WaitRange;
    public Boolean LookAround;
    [Tooltip("Minimum/Maximum angle to rotate towards when waiting")]
    public Vector2 AngleRange;
    public string MovementType;
    public bool Crouch;
}
