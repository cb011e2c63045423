/// <summary>
/// The steps of working the sniper's bolt between shots.
/// </summary>
public enum ReboltStep
{
    None,
    NeedRebolt,
    ReboltOut
}
