/*
 * Adds a camera command buffer that draws a four-corner quad with the StencilDepth shader, feeding
 * it a depth value and a stencil reference from the inspector. OnEnable builds the material, the
 * mesh and the buffer, then attaches the buffer at cameraEvent. OnDisable detaches the buffer and
 * destroys the mesh and material. The comparison setting picks which shader pass draws the quad.
 */
using HfxCore;
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class StencilDepth : MonoBehaviour
{
    /// <summary>
    /// Each member's integer value is used as the shader pass index in UpdateCommandBuffer, so
    /// Equal is pass 0, LEqual pass 1 and GEqual pass 2. Reordering the members changes the pass
    /// that is drawn.
    /// </summary>
    public enum EStencilComparissonOperation
    {
        Equal,
        LEqual,
        GEqual
    }

    public EStencilComparissonOperation stencilComparissonOperation;

    [Range(0f, 1f)]
    [Space]
    public float depth;

    [Range(0, 255)]
    public int stencil = 255;

    [Space]
    public CameraEvent cameraEvent = CameraEvent.AfterEverything;

    private CommandBuffer m_CommandBuffer;
    private Camera m_Camera;
    private Material m_DepthMaskMaterial;
    private Shader m_DepthMaskShader;
    private Mesh m_DepthMaskMesh;

    private void OnEnable()
    {
        m_Camera = GetComponent<Camera>();

        m_DepthMaskShader = Shader.Find("VallaraHfx/Unlit/StencilDepth");
        m_DepthMaskMaterial = new Material(m_DepthMaskShader);
        m_DepthMaskMaterial.hideFlags = HideFlags.HideAndDontSave;
        UpdateMaterial();

        // Corners sit at -1 and 1 on x and y with z at 0 and are drawn with an identity matrix.
        // The UVs map the same corners to 0 to 1, and indices 0,1,2 and 2,3,0 form two triangles.
        Vector3[] vertices =
        {
            new Vector3(-1f, 1f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, -1f, 0f),
            new Vector3(-1f, -1f, 0f),
        };

        Vector2[] uv =
        {
            new Vector2(0f, 1f),
            new Vector2(1f, 1f),
            new Vector2(1f, 0f),
            new Vector2(0f, 0f),
        };

        int[] indices =
        {
            0, 1, 2, 2, 3, 0
        };

        m_DepthMaskMesh = new Mesh();
        m_DepthMaskMesh.vertices = vertices;
        m_DepthMaskMesh.uv = uv;
        m_DepthMaskMesh.SetIndices(indices, MeshTopology.Triangles, 0);

        m_CommandBuffer = new CommandBuffer();
        m_CommandBuffer.name = "Depth Mask command buffer";
        // The buffer is attached before it is filled; UpdateCommandBuffer then records the draw
        // into it and needs the mesh and material created above.
        m_Camera.AddCommandBuffer(cameraEvent, m_CommandBuffer);

        UpdateCommandBuffer();
    }

    private void OnDisable()
    {
        m_Camera.RemoveCommandBuffer(cameraEvent, m_CommandBuffer);
        m_Camera.ResetReplacementShader();

        UnityHelper.SmartDestroy(ref m_DepthMaskMesh);
        UnityHelper.SmartDestroy(ref m_DepthMaskMaterial);

        m_Camera = null;
        m_CommandBuffer = null;
        m_DepthMaskShader = null;
    }

    /// <summary>
    /// Inspector edits refresh only the material properties. The recorded draw, including the pass
    /// choice, is rebuilt only when the component is enabled again.
    /// </summary>
    private void OnValidate()
    {
        UpdateMaterial();
    }

    private void UpdateCommandBuffer()
    {
        if (m_CommandBuffer != null)
        {
            m_CommandBuffer.Clear();

            // From inspector, we can determine the stencil comparison operation to use. 
            int isAlways = (int)stencilComparissonOperation;
            m_CommandBuffer.DrawMesh(m_DepthMaskMesh, Matrix4x4.identity, m_DepthMaskMaterial, 0, isAlways);
        }
    }

    private void UpdateMaterial()
    {
        // The material is null until OnEnable, so edits made while the component is disabled are
        // stored but not sent until the next enable.
        if (m_DepthMaskMaterial != null)
        {
            float bias = depth;

            // Remap depth bias from [0, 1] to [-1, 1] to match OpenGL 
            bias = depth * 2f - 1f;
            // Example: depth 0.25 gives 0.25 * 2 - 1 = -0.5, and depth 1 gives 1.
            m_DepthMaskMaterial.SetFloat("_Depth", bias);
            m_DepthMaskMaterial.SetInt("_Stencil", stencil);
        }
    }
}
