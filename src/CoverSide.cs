/// <summary>
/// Side of cover of the reference transform
/// </summary>
public enum CoverSide
{
    /// <summary>
    /// None is 0, the default, meaning no side is set.
    /// </summary>
    None,
    Left,
    Middle,
    Right
}
