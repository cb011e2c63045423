/// <summary>
/// The steps of the sniper's reload, from the need to reload to the new magazine.
/// </summary>
public enum ReloadStep
{
    None,
    NeedReload,
    ReloadIn,
    UINewMag,
    ReloadLoop,
    ReloadOut
}
