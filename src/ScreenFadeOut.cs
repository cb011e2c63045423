/*
 * Darkens this camera's final image by drawing a black quad with adjustable alpha after all other
 * rendering. Enable builds the material, a two-triangle quad spanning -1 to 1 in x and y, and a
 * command buffer; disable and destroy release them. Before each cull, a changed alpha is pushed
 * into the material's color.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ScreenFadeOut : MonoBehaviour
{
    // Since you can't edit Alpha from the inspector
    public float alpha = 0f;
    private float m_PrevAlpha;

    /// <summary>
    /// Guards both directions: OnDisable and then OnDestroy both call Uninitialize, and the second
    /// call returns at once.
    /// </summary>
    private bool m_Initialized = false;

    private CommandBuffer m_Buffer;
    private Mesh m_Mesh;

    private Shader m_Shader;
    private Material m_Material;

    private Camera m_Camera;

    #region Unity Callbacks
    void OnDestroy()
    {
        Uninitialize();
    }

    void OnEnable()
    {
        Initialize();
    }

    void OnDisable()
    {
        Uninitialize();
    }

    void OnPreCull()
    {
        // The color is set only when alpha differs from the last pushed value; Initialize applies
        // the starting value.
        if (alpha != m_PrevAlpha && m_Material != null)
        {
            m_PrevAlpha = alpha;
            m_Material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
        }
    }
    #endregion      //Unity Callbacks

    #region Helper Functions
    void Initialize()
    {
        if (m_Initialized)
            return;

        m_Camera = GetComponent<Camera>();

        m_Shader = Shader.Find("VallaraHfx/PostEffects/FadeOut/FadeOut");

        m_Material = new Material(m_Shader);
        m_Material.hideFlags = HideFlags.HideAndDontSave;
        m_Material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));

        Vector3[] verts = { new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0), new Vector3(-1, -1, 0) };
        Vector2[] uvs = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        int[] indices = { 0, 1, 2, 2, 3, 0 };

        m_Mesh = new Mesh();
        m_Mesh.vertices = verts;
        m_Mesh.uv = uvs;
        m_Mesh.SetIndices(indices, MeshTopology.Triangles, 0);

        m_Buffer = new CommandBuffer();
        m_Buffer.name = "Screen Fade";

        m_Camera.AddCommandBuffer(CameraEvent.AfterEverything, m_Buffer);

        m_Buffer.DrawMesh(m_Mesh, Matrix4x4.identity, m_Material);

        m_Initialized = true;
    }

    void Uninitialize()
    {
        if (!m_Initialized)
            return;

        m_Camera.RemoveCommandBuffer(CameraEvent.AfterEverything, m_Buffer);

        m_Buffer.Dispose();
        m_Buffer = null;

        HfxCore.UnityHelper.SmartDestroy(ref m_Mesh);
        HfxCore.UnityHelper.SmartDestroy(ref m_Material);

        m_Shader = null;
        m_Camera = null;

        m_Initialized = false;
    }
    #endregion      // Helper Functions
}
