/// <summary>
/// Whether GunSheenAnimation's sheen is sliding across the gun.
/// </summary>
public enum SheenState
{
    Off,
    Sliding
}
