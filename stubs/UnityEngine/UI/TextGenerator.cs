// Stand-in for the Unity engine's TextGenerator, TextGenerationSettings, UILineInfo and UIVertex: no font is loaded here, so the generator lays out no lines and measures 0.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One vertex of a UI mesh.</summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;

        /// <summary>A white vertex at the origin.</summary>
        public static UIVertex simpleVert
        {
            get
            {
                UIVertex vertex = new UIVertex();
                vertex.position = Vector3.zero;
                vertex.color = new Color32(255, 255, 255, 255);
                vertex.uv0 = Vector2.zero;
                return vertex;
            }
        }
    }

    /// <summary>A laid-out line of text.</summary>
    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
    }

    /// <summary>What text is laid out with.</summary>
    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public Vector2 generationExtents;
    }

    /// <summary>Lays out text with a font; no font is loaded here, so there are no lines and sizes are 0.</summary>
    public sealed class TextGenerator
    {
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

        public IList<UILineInfo> lines
        {
            get { return m_Lines.AsReadOnly(); }
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            return 0f;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return 0f;
        }
    }
}
