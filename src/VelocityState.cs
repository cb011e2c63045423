/// <summary>
/// The state of VelocityLimiter: full speed, slowing down, or not limiting.
/// </summary>
public enum VelocityState
{
    Off,
    FullVelocity,
    Damping
}
