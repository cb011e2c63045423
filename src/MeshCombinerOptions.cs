/// <summary>
/// Six mesh data channels, valued 0 to 5; not declared as flags.
/// </summary>
public enum MeshCombinerOptions
{
    Normals,
    Tangents,
    Colors,
    UVs,
    UV2s,
    BoneWeights
}
