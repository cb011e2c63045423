// Stand-in for the Unity engine's Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility: they keep what is set on them and draw nothing; screen-to-rect conversion is real.
namespace UnityEngine
{
    /// <summary>The root of a UI; draws nothing here.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        static Material s_DefaultCanvasMaterial;

        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultCanvasMaterial == null)
            {
                s_DefaultCanvasMaterial = new Material(Shader.Find("UI/Default"));
            }
            return s_DefaultCanvasMaterial;
        }
    }

    /// <summary>Alpha and interaction switches for a UI subtree.</summary>
    public sealed class CanvasGroup : Component
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    /// <summary>Holds what a UI element would draw: colour, material and mesh.</summary>
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        Material m_Material;
        Texture m_Texture;
        Mesh m_Mesh;

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }

        public float GetAlpha()
        {
            return m_Color.a;
        }

        public void SetMaterial(Material material, Texture texture)
        {
            m_Material = material;
            m_Texture = texture;
        }

        public void SetMesh(Mesh mesh)
        {
            m_Mesh = mesh;
        }

        /// <summary>Drops the mesh and material.</summary>
        public void Clear()
        {
            m_Material = null;
            m_Texture = null;
            m_Mesh = null;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point (through cam, or straight into the screen when cam is null) onto
        /// the rect's plane and gives the hit in the rect's local space; false when the ray misses the plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray;
            if (cam != null)
            {
                ray = cam.ScreenPointToRay(screenPoint);
            }
            else
            {
                ray = new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            }

            Vector3 normal = rect.rotation * Vector3.back;
            float denominator = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(denominator, 0f))
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
            if (distance <= 0f)
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(ray.origin + ray.direction * distance);
            return true;
        }
    }
}
