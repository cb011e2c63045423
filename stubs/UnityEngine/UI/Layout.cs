// Stand-in for the Unity engine's UI ScrollRect and layout types (LayoutElement, ILayoutGroup): they keep what is set on them; no layout or scrolling pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scroll view; keeps its content, viewport and scroll positions.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;

        float m_HorizontalNormalizedPosition;
        float m_VerticalNormalizedPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
    }

    /// <summary>Overrides the layout sizes of its object; -1 means not set.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredHeight = -1f;

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }

    /// <summary>Marks a component that lays out its children.</summary>
    public interface ILayoutGroup
    {
    }
}
