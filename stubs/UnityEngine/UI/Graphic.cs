// Stand-in for the Unity engine's UI graphics (Graphic, MaskableGraphic, Image, RawImage, BaseMeshEffect): they keep what is set on them; nothing is drawn, so no mesh is rebuilt.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI components that have something to show.</summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        RectTransform m_RectTransform;
        CanvasRenderer m_CanvasRenderer;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (ReferenceEquals(m_RectTransform, null))
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }
                return m_RectTransform;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (ReferenceEquals(m_CanvasRenderer, null))
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        /// <summary>Marks the mesh for a rebuild; nothing is drawn here, so nothing is rebuilt.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>Marks the layout for a rebuild; no layout pass runs here.</summary>
        public virtual void SetLayoutDirty()
        {
        }

        /// <summary>The rect of the RectTransform (no canvas pixel snapping here).</summary>
        public Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        /// <summary>Fills the vertex buffer with one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.x, r.y), color32, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.x, r.y + r.height), color32, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), color32, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y), color32, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Sets the CanvasRenderer's colour at once (no tween); the alpha too only when useAlpha.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha)
            {
                targetColor.a = canvasRenderer.GetAlpha();
            }
            canvasRenderer.SetColor(targetColor);
        }

        /// <summary>Sets the CanvasRenderer's alpha at once (no tween).</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a Sprite; keeps the sprite, its override and the fill amount.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1f;

        [System.NonSerialized] Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        /// <summary>The sprite shown: the override when one is set, else sprite.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
            set
            {
                m_OverrideSprite = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        /// <summary>Kept in [0, 1].</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }

        public bool hasBorder
        {
            get { return overrideSprite != null && overrideSprite.border.sqrMagnitude > 0f; }
        }

        /// <summary>The sprite's pixels per unit over the canvas reference (100, as no canvas scales here).</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = 100f;
                if (overrideSprite != null)
                {
                    spritePixelsPerUnit = overrideSprite.pixelsPerUnit;
                }
                return spritePixelsPerUnit / 100f;
            }
        }
    }

    /// <summary>Shows a Texture; keeps the texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                m_Texture = value;
                SetVerticesDirty();
            }
        }
    }

    /// <summary>Base of the components that change a Graphic's mesh when it is rebuilt.</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        Graphic m_Graphic;

        protected Graphic graphic
        {
            get
            {
                if (ReferenceEquals(m_Graphic, null))
                {
                    m_Graphic = GetComponent<Graphic>();
                }
                return m_Graphic;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        protected override void OnDisable()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
