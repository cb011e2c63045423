/*
 * Adds Inspector tuning values to the base AI controller and, on spawn, flags the unit ready to
 * move and raises its alertness and vision settings.
 */
using UnityEngine;

public class AssaultAIController : AIController
{
    [HideInInspector]
    public bool ReadyToMove = false;

	[Tooltip("Chances of enemy attacking the player when reaching a destination")]
	public float AttackPercent;

	[Tooltip("Chances of enemy continuing attacking the player when about to reload")]
	public float SustainPercent;

	[Tooltip("Uses a laser to snipe the player")]
	public bool Lethal;

	public override void OnSpawn( float angle, string waypoint )
    {
        ReadyToMove = true;
        base.OnSpawn( angle, waypoint );

        // increase alertness level at spawn
        Owner.AlertnessController.AlertnessLevel = 100f;
		// These are written after base.OnSpawn, so they replace anything the base spawn call set
		// on the same fields.
		Owner.AlertnessController.VisionCone = new Vector3(360f, 360f, 360f);
		Owner.AlertnessController.VisionRange = new Vector3( 100f, 200f, 300f);
	}
}
