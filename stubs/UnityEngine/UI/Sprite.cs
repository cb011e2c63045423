// Stand-in for the Unity engine's Sprite and UnityEngine.Sprites.DataUtility: a sprite keeps its texture, rect, border and pixels per unit; its UVs are computed from them.
namespace UnityEngine
{
    /// <summary>A rectangle of a texture shown by the UI.</summary>
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector4 m_Border;
        float m_PixelsPerUnit = 100f;

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        /// <summary>The sprite's area on its texture, in pixels.</summary>
        public Rect rect
        {
            get { return m_Rect; }
        }

        /// <summary>The 9-slice borders in pixels: left, bottom, right, top.</summary>
        public Vector4 border
        {
            get { return m_Border; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}

namespace UnityEngine.Sprites
{
    /// <summary>Texture coordinates and padding of a sprite.</summary>
    public static class DataUtility
    {
        /// <summary>The sprite's rect on its texture as UVs: xMin, yMin, xMax, yMax.</summary>
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            return GetUV(sprite, Vector4.zero);
        }

        /// <summary>The sprite's rect inside its borders as UVs: xMin, yMin, xMax, yMax.</summary>
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            return GetUV(sprite, sprite.border);
        }

        /// <summary>The transparent space trimmed off the sprite's sides; a sprite made here is never trimmed.</summary>
        public static Vector4 GetPadding(Sprite sprite)
        {
            return Vector4.zero;
        }

        static Vector4 GetUV(Sprite sprite, Vector4 inset)
        {
            Texture2D texture = sprite.texture;
            if (texture == null || texture.width == 0 || texture.height == 0)
            {
                return Vector4.zero;
            }
            Rect r = sprite.rect;
            float w = texture.width;
            float h = texture.height;
            return new Vector4((r.x + inset.x) / w, (r.y + inset.y) / h, (r.x + r.width - inset.z) / w, (r.y + r.height - inset.w) / h);
        }
    }
}
