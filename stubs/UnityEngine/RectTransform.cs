// Stand-in for the Unity engine's RectTransform: anchors, pivot and size, with anchoredPosition and rect computed from the parent's rect.
namespace UnityEngine
{
    /// <summary>Position, size, anchor and pivot information for a rectangle.</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { SetAnchors(value, m_AnchorMax); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { SetAnchors(m_AnchorMin, value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>The pivot's position relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference(m_AnchorMin, m_AnchorMax);
                return new Vector2(m_LocalPosition.x - reference.x, m_LocalPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference(m_AnchorMin, m_AnchorMax);
                m_LocalPosition = new Vector3(reference.x + value.x, reference.y + value.y, m_LocalPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 anchored = anchoredPosition;
                return new Vector3(anchored.x, anchored.y, m_LocalPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
            }
        }

        /// <summary>The lower left corner's offset from the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get
            {
                Vector2 anchored = anchoredPosition;
                return new Vector2(anchored.x - m_SizeDelta.x * m_Pivot.x, anchored.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                m_SizeDelta = new Vector2(m_SizeDelta.x - offset.x, m_SizeDelta.y - offset.y);
                Vector2 anchored = anchoredPosition;
                anchoredPosition = new Vector2(anchored.x + offset.x * (1f - m_Pivot.x), anchored.y + offset.y * (1f - m_Pivot.y));
            }
        }

        /// <summary>The rectangle in local space: the anchored area of the parent plus sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float height = parentRect.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            return (object)parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference(Vector2 anchorMin, Vector2 anchorMax)
        {
            Rect parentRect = ParentRect();
            float x = parentRect.x + parentRect.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * m_Pivot.x);
            float y = parentRect.y + parentRect.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * m_Pivot.y);
            return new Vector2(x, y);
        }

        private void SetAnchors(Vector2 anchorMin, Vector2 anchorMax)
        {
            // Like Unity, changing the anchors keeps anchoredPosition (the object moves with its anchors).
            Vector2 anchored = anchoredPosition;
            m_AnchorMin = anchorMin;
            m_AnchorMax = anchorMax;
            anchoredPosition = anchored;
        }
    }
}
