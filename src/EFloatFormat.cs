/// <summary>
/// How SaveData writes a float: with a fixed number of decimals, or round-trip.
/// </summary>
public enum EFloatFormat
{
    fixed1,
    fixed2,
    fixed3,
    fixed4,
    fixed6,
    roundTrip
}
