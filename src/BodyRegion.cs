/*
 * Describes a serializable body region keyed by a vertex-colour value, with a damage multiplier
 * and an optional bone name. When boneName is empty, GetBoneName falls back to a default bone for
 * the region. s_Comparer orders regions by numeric colour value: Head 0, Legs 28, Body 63, Arms
 * 255.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BodyRegion
{
    public enum BodyRegionVertexColor : int
    {
        Head = 0,
        Legs = 28,
        Body = 63,
        Arms = 255
    }


    private const string k_ArmsBoneDefault = "Bn_Spine_3";
    private const string k_BodyBoneDefault = "Bn_Spine_3";
    private const string k_HeadBoneDefault = "Bn_Head";
    private const string k_LegsBoneDefault = "Bn_Hips";


    public BodyRegionVertexColor regionColor;
    public float damageMultiplier;

    public Transform transform { get; set; }
    public string boneName;

    public static IComparer<BodyRegion> s_Comparer = new BodyRegionComparer();

    /// <summary>
    /// A null or empty boneName picks a default by region, with arms and body sharing the same
    /// spine bone. A colour outside the four named values falls through and returns boneName
    /// unchanged.
    /// </summary>
    public string GetBoneName()
    {
        if (!string.IsNullOrEmpty(boneName))
        {
            return boneName;
        }

        switch (regionColor)
        {
            case BodyRegionVertexColor.Arms:
                return k_ArmsBoneDefault;
            case BodyRegionVertexColor.Body:
                return k_BodyBoneDefault;
            case BodyRegionVertexColor.Head:
                return k_HeadBoneDefault;
            case BodyRegionVertexColor.Legs:
                return k_LegsBoneDefault;
        }

        return boneName;
    }

    /// <summary>
    /// Compares the underlying enum numbers; both arguments must be non-null because they are
    /// dereferenced directly.
    /// </summary>
    private class BodyRegionComparer : IComparer<BodyRegion>
    {
        int IComparer<BodyRegion>.Compare(BodyRegion x, BodyRegion y)
        {
            if (x.regionColor > y.regionColor)
            {
                return 1;
            }
            if (x.regionColor < y.regionColor)
            {
                return -1;
            }

            return 0;
        }
    }
}
