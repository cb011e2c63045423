using UnityEngine;

public partial class CubemapUtils
{
    /// <summary>
    /// Applies Regamma to the first mipLevels mip levels of each of the six faces.
    /// </summary>
    public static void Regamma(Cubemap source, int mipLevels)
    {
        for (int face = 0; face < 6; face++)
        {
            for (int mip = 0; mip < mipLevels; mip++)
            {
                source.SetPixels(Regamma(source.GetPixels((CubemapFace)face, mip)), (CubemapFace)face, mip);
            }
        }
        source.Apply(false);
    }

    /// <summary>
    /// Applies Degamma to the first mipLevels mip levels of each of the six faces.
    /// </summary>
    public static void Degamma(Cubemap source, int mipLevels)
    {
        for (int face = 0; face < 6; face++)
        {
            for (int mip = 0; mip < mipLevels; mip++)
            {
                source.SetPixels(Degamma(source.GetPixels((CubemapFace)face, mip)), (CubemapFace)face, mip);
            }
        }
        source.Apply(false);
    }
}
