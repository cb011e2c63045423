/*
 * Builds a nine-slice mesh for a bordered sprite whose border quads keep the sprite's border
 * aspect ratios instead of stretching with the rect. Without a sprite or border, the base Image
 * mesh is used. Otherwise GenerateSprite scales the borders by pixels per unit, shrinks them to
 * fit the rect, and moves grid lines by m_ScalingRule using ratios from GetBorderAspectRatios. The
 * four grid positions and UVs go into static arrays shared by all instances, and the 3×3 AddQuad
 * loop reads them back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

/// <summary>
/// Image that allows for mesh scaling based on capping the relative aspect ratios between specific SAMPLED points (specific sub-meshes).
/// </summary>
/// <remarks>
/// This is intended for scaling of flare borders in buade banners, condition bars, etc (i.e. where the flare asset must keep a constant aspect ratio),
/// </remarks>
public class CappedImage : Image 
{
    public enum Rule
	{
        FixWidth,
        FixHeight,
        FixSize
	}

    public Rule m_ScalingRule;

    /// <summary>
    /// Scratch buffers rewritten on each mesh build: index 0 is the outer edge, 1 and 2 are the
    /// inner border edges, and 3 is the far outer edge.
    /// </summary>
    static Vector2[] positions = new Vector2[4];
    static Vector2[] UVs = new Vector2[4];

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (overrideSprite == null)
        {
            base.OnPopulateMesh(toFill);
            return;
        }

        if (!hasBorder)
        {
            base.OnPopulateMesh(toFill);
            return;
        }

        GenerateSprite(toFill);
    }

    private void GenerateSprite(VertexHelper toFill)
    {
        Vector4 outer = DataUtility.GetOuterUV(overrideSprite);
        Vector4 inner = DataUtility.GetInnerUV(overrideSprite);
        Vector4 padding = DataUtility.GetPadding(overrideSprite);
        Vector4 border = overrideSprite.border;
        // Ratios come from the sprite's own pixel size, before any scaling to the rect.
        Vector4 borderAspectRatios = GetBorderAspectRatios(border, overrideSprite.rect.size);

        Rect rect = GetPixelAdjustedRect();
        border = GetAdjustedBorders(border / pixelsPerUnit, rect);
        padding = padding / base.pixelsPerUnit;

        positions[0] = new Vector2(padding.x, padding.y);
        positions[1] = new Vector2(border.x, border.y);
        positions[2] = new Vector2(rect.width - border.z, rect.height - border.w);
        positions[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);
        for (int i = 0; i < 4; i++)
        {
            positions[i] += rect.position;
        }

        //Scaling Rules
        Vector2 fixedDimensions = positions[2] - positions[1];
        // Each rule keeps one edge per border and moves the other. FixHeight moves the outer x and
        // inner y edges, FixWidth moves the inner x and outer y edges, and FixSize moves both
        // inner edges. For example, FixSize with a 200×80 center and ratios (0.5, 0.167, …) gives
        // a left border 40 wide and a bottom border about 33 tall.
        switch (m_ScalingRule)
        {
            case Rule.FixHeight: 
                positions[0].x = positions[1].x - fixedDimensions.y * borderAspectRatios[0]; //BL
                positions[1].y = positions[0].y + fixedDimensions.x * borderAspectRatios[1]; //BL

                positions[3].x = positions[2].x + fixedDimensions.y * borderAspectRatios[2]; //TR
                positions[2].y = positions[3].y - fixedDimensions.x * borderAspectRatios[3]; //TR
                break;
            case Rule.FixWidth:
                positions[1].x = positions[0].x + fixedDimensions.y * borderAspectRatios[0]; //BL
                positions[0].y = positions[1].y - fixedDimensions.x * borderAspectRatios[1]; //BL

                positions[2].x = positions[3].x - fixedDimensions.y * borderAspectRatios[2]; //TR
                positions[3].y = positions[2].y + fixedDimensions.x * borderAspectRatios[3]; //TR
                break;
            case Rule.FixSize:
                positions[1].x = positions[0].x + fixedDimensions.y * borderAspectRatios[0]; //BL
                positions[1].y = positions[0].y + fixedDimensions.x * borderAspectRatios[1]; //BL

                positions[2].x = positions[3].x - fixedDimensions.y * borderAspectRatios[2]; //TR
                positions[2].y = positions[3].y - fixedDimensions.x * borderAspectRatios[3]; //TR
                break;
        }


        UVs[0] = new Vector2(outer.x, outer.y);
        UVs[1] = new Vector2(inner.x, inner.y);
        UVs[2] = new Vector2(inner.z, inner.w);
        UVs[3] = new Vector2(outer.z, outer.w);

        toFill.Clear();
        {
            // i walks columns and j walks rows, giving 9 quads (36 vertices), each with its
            // matching UV cell.
            for (int i = 0; i < 3; i++)
            {
                int i2 = i + 1;
                for (int j = 0; j < 3; j++)
                {
                    int j2 = j + 1;

                    AddQuad(toFill, 
                        new Vector2(positions[i].x, positions[j].y), new Vector2(positions[i2].x, positions[j2].y),
                        color, new Vector2(UVs[i].x, UVs[j].y), new Vector2(UVs[i2].x, UVs[j2].y));
                }
            }
        }
	}

    private Vector4 GetAdjustedBorders(Vector4 border, Rect rect)
    {
        for (int axis = 0; axis <= 1; ++axis)
        {
            // If the rect is smaller than the combined borders, then there's not room for the borders at their normal size.
            // In order to avoid artefacts with overlapping borders, we scale the borders down to fit.
            float combinedBorders = border[axis] + border[axis + 2];
            // Example: a width of 30 with 20+20 borders gives a ratio of 0.75, so each border
            // becomes 15; the zero check avoids dividing by zero.
            if (rect.size[axis] < combinedBorders && combinedBorders != 0)
            {
                float borderScaleRatio = rect.size[axis] / combinedBorders;
                border[axis] *= borderScaleRatio;
                border[axis + 2] *= borderScaleRatio;
            }
        }
        return border;
    }

    static void AddQuad(VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax)
    {
        // Indices are offset by the vertices already in the helper, so each quad points at its own
        // four vertices.
        int startIndex = vertexHelper.currentVertCount;

        // Vertices go bottom-left, top-left, top-right, bottom-right; triangles (0,1,2) and
        // (2,3,0) cover the quad.
        vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0), color, new Vector2(uvMin.x, uvMin.y));
        vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0), color, new Vector2(uvMin.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0), color, new Vector2(uvMax.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0), color, new Vector2(uvMax.x, uvMin.y));

        vertexHelper.AddTriangle(startIndex + 0, startIndex + 1, startIndex + 2);
        vertexHelper.AddTriangle(startIndex + 2, startIndex + 3, startIndex + 0);
    }

    private Vector4 GetBorderAspectRatios(Vector4 borders, Vector2 size)
    {
        Vector4 borderAspectRatios = Vector4.one;

        Vector2 fixedDims = new Vector2(borders[0] + borders[2], borders[1] + borders[3]);
        Vector2 adjDims = size - fixedDims;

        for (int i = 0; i < 4; i++)
        {
            // Each border is divided by the center extent on the other axis: left and right (i 0
            // and 2) by the center height, bottom and top (1 and 3) by the center width. A 100×60
            // sprite with borders (20,10,20,10) has a 60×40 center, giving (0.5, 0.167, 0.5,
            // 0.167); a non-positive center gives 1.
            float d = adjDims[(i + 1) % 2];
            borderAspectRatios[i] = (d <= 0) ? 1 : borders[i] / d;
        }

        return borderAspectRatios;
    }
}
