/*
 * Adds laser sweep and aim tuning fields to the assault AI, with defaults for a single sweep.
 */
using UnityEngine;

public class AssaultSniperAIController : AssaultAIController
{
	public float SweepRadiusReduction;
	public Vector2 ExitAngleMinMax;

	public int LaserSweepCount = 1;
	public float LaserSweepSpeed = 1f;
	public float LaserAimSpeed = 0.005f;
	public float LaserSweepSpread = 0.5f;
}
