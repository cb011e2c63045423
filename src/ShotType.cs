/// <summary>
/// Where a shot hit a ragdolled body; RagDollManager picks the ragdoll reaction by it.
/// </summary>
public enum ShotType
{
    None,
    Impact,
    HeadShot,
    NeckShot,
    TorsoLeft,
    TorsoRight,
    StomachShot,
    PelvisShot,
    LegLeft,
    LegRight
}
