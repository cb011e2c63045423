using UnityEngine;

/*
 * ScrollingImage: Displays a subtile pattern sprite that offsets its texture during update.
 */
public class ScrollingImage : UnityEngine.UI.Image {

	/// <summary>
	/// Offset from the left			
	/// </summary>
	private float m_offset;
		
	/// <summary>
	/// Keeps the offset within [0, 1) for negative inputs as well: C# % keeps the sign, so -0.25 %
	/// 1 is -0.25, and (-0.25 + 1) % 1 is 0.75.
	/// </summary>
	public float offset {
		get {
			return m_offset;
		}
		
		set {
			// This check uses the raw value, so setting 1.5 while the offset is 0.5 still rebuilds
			// the mesh.
			if (m_offset == value)
				return;
			
			m_offset = value % 1;
            m_offset = (m_offset + 1) % 1;

			SetVerticesDirty();
		}
	}

	protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper toFill)
    {
		if (overrideSprite == null)
        {
            base.OnPopulateMesh(toFill);
            return;
        }

        GenerateSprite(toFill);
	}

    static void AddQuad(UnityEngine.UI.VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax)
	{
		int startIndex = vertexHelper.currentVertCount;
		
		vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0), color, new Vector2(uvMin.x, uvMin.y));
		vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0), color, new Vector2(uvMin.x, uvMax.y));
		vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0), color, new Vector2(uvMax.x, uvMax.y));
		vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0), color, new Vector2(uvMax.x, uvMin.y));

		vertexHelper.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
		vertexHelper.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
	}

	void GenerateSprite(UnityEngine.UI.VertexHelper toFill)
    {
        Vector4 uv, border;
		Vector2 spriteSize;

		if (overrideSprite != null)
		{
			uv = UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite);
			border = overrideSprite.border;
			spriteSize = overrideSprite.rect.size;
		}
		else
		{
			uv = Vector4.zero;
			border = Vector4.zero;
			spriteSize = Vector2.one * 100;
		}

		Rect rect = GetPixelAdjustedRect();

		// Tile size is the sprite's inner area with the borders removed, in units; it is 0 when
		// the borders cover the whole sprite.
		float tileWidth = (spriteSize.x - border.x - border.z) / pixelsPerUnit;
		float tileHeight = (spriteSize.y - border.y - border.w) / pixelsPerUnit;
		// Borders shrink in proportion when together they are wider than the rect. For example,
		// borders of 30 and 30 in a rect 40 wide scale to 20 and 20.
		border = GetAdjustedBorders(border / pixelsPerUnit, rect);

		Vector2 uvTopLeft = new Vector2(uv.x, uv.y);
		Vector2 uvBottomRight = new Vector2(uv.z, uv.w);
		
        UnityEngine.UIVertex vert = UnityEngine.UIVertex.simpleVert;
        vert.color = color;

		//
		// Border variables here describe the adjusted inner region of the sprite graphic, where tiling is applied
		//
		float minX = border.x;
		float maxX = rect.width - border.z;
		float minY = border.y;
		float maxY = rect.height - border.w;
		
		toFill.Clear();

		// use inner size when region sides are glued to region borders, i.e. the size must not be 0
		if (tileWidth == 0) {
			tileWidth = (maxX - minX); // ...but then inner size must be used, since outer is too small!
		}
		if (tileHeight == 0) {
			tileHeight = (maxY - minY); // ...but then inner size must be used, since outer is too small!
		}

		bool preserveAspect = this.preserveAspect;

		// texelW and texelH must be divided into values by the same scale factor used when scaling the sprite 
		// (unless preserveAspect is true, in which case the original proportion is maintained)
		if (preserveAspect && tileHeight > tileWidth && tileHeight > 0)
		{
			float factor = tileWidth / tileHeight;
			tileWidth = (maxY - minY) * factor;
		}

		Vector2 tempUvMax = uvBottomRight, tempUvMin = uvTopLeft;
        uvBottomRight.x = tempUvMax.x;

		// Moves the first tile left by offset times the tile width, so the pattern scrolls as
		// offset goes from 0 to 1.
		float beginDraw = minX - offset * tileWidth;
        float draw = beginDraw;

		// tiling fill loop yields width/texelW*height/texelH iterations in total.
		// we need to recalculate sprite size for mod texel sizes (edge tiles)!
		while (draw < maxX)
		{
			var leftDraw = draw + tileWidth;
			
			// "left draw" position for vertices (clamped to other left draw positions within visible mesh)
			var leftDrawClamped = draw;
            uvTopLeft.x = tempUvMin.x;

			// The first tile starts left of the drawable area: it is clipped to minX and its UV
			// starts the same fraction into the sprite.
			if (leftDrawClamped < minX)
			{
				// offset the texel inverse from left: 
				// 1. normalize texel pos to [0f, 1f] and invert (offset 0 will give top left, 1 will give bottom left)
				// 2. add texel offset to redistribute offset within range of sprite UV
                uvTopLeft.x += offset * (uvBottomRight.x - uvTopLeft.x);

				leftDrawClamped = minX;
			}
			
			// The last tile overruns maxX: it is clipped, and its right UV is scaled to the
			// visible fraction so the texture is not squashed.
			if (leftDraw > maxX) // lets us know that we are nearing the right draw border of the mesh rect
			{
				// redistribute the uvBottomRight.x to DISPLAY "the (pre-)faded" UV of the sprite part as it is displayed towards right side
				// note: for that reason, uvTopLeft is implicitly used in this redistribution formula
                uvBottomRight.x = uvTopLeft.x + (uvBottomRight.x - uvTopLeft.x) * (maxX - leftDrawClamped) / (leftDraw - leftDrawClamped);
				// uvBottomRight is not restored after this, which is harmless only because this is
				// the last tile.
				leftDraw = maxX;
			}

			// right draw implicitly calculated from left draw
			AddQuad(toFill, new Vector2(leftDrawClamped, minY) + rect.position, new Vector2(leftDraw, maxY) + rect.position, color, uvTopLeft, uvBottomRight);
			draw += tileWidth;
		}
	}

	Vector4 GetAdjustedBorders(Vector4 border, Rect rect)
	{
		for (int i = 0; i <= 1; i++)
		{
			float combinedBorders = border[i] + border[i + 2];
			if (rect.size[i] < combinedBorders && combinedBorders != 0)
			{
				float borderScaleRatio = rect.size[i] / combinedBorders;
				border[i] *= borderScaleRatio;
				border[i + 2] *= borderScaleRatio;
			}
		}
		return border;
	}
}
