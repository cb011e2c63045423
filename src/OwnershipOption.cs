/// <summary>
/// Ownership modes Fixed, Takeover and Request, with Fixed as the zero default.
/// </summary>
public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
