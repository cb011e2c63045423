using UnityEngine;

/// <summary>
/// The player sniping controller.
/// </summary>
public class PlayerSnipingController : IOComponent
{
    /// <summary>
    /// Laser crosshair general radius reduction amount applied on top of the sweep angle.
    /// Adjust this if the laser crosshair is too large.
    /// </summary>
    public float SweepRadiusReduction = 0.0f;
    
    /// <summary>
    /// Laser crosshair target exit angle limits.
    /// </summary>
    public Vector2 ExitAngleMinMax;
    
    /// <summary>
    /// Number of laser sweeps when sniping a target.
    /// Without freeze, clockwise and counter-clockwise animations are accumulated during this number of sweeps.
    /// </summary>
    public int LaserSweepCount = 1;
    
    /// <summary>
    /// Speed at which the sweeping animation plays.
    /// </summary>
    public float LaserSweepSpeed = 1.0f;

    /// <summary>
    /// Speed at which the target is followed.
    /// </summary>
    public float LaserAimSpeed = 0.005f;

    /// <summary>
    /// Left-right angle of the sweep animation swinging of the aim.
    /// </summary>
    public float LaserSweepSpread = 0.5f;
}
