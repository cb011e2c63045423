/*
 * Renders the world positions of all registered blob-shadow projectors into a shared render
 * texture, which shaders read through global properties. A nested mesh holder keeps one quad per
 * projector and rebuilds or patches its buffers each frame before the camera culls. A command
 * buffer recorded once clears the texture and draws that mesh after opaque forward rendering.
 * Setup and teardown go through static state and static events, so projectors that subscribe
 * before or after the renderer starts still add and remove themselves.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;

using HfxCore;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class BlobShadowMapRenderer : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Signature for the static initialize and uninitialize notifications; the argument is the
    /// renderer raising them.
    /// </summary>
    public delegate void DebrisCallback(BlobShadowMapRenderer lensDebris);
    
    #region Inner types
    /// <summary>
    /// Owns one combined mesh with four vertices and two triangles per registered projector, plus
    /// the material it is drawn with; the projector list decides the buffer sizes.
    /// </summary>
    private class ShadowMesh
    {
        public Mesh mesh;
        public Material material;
        /// <summary>
        /// Written into the red channel of each rewritten projector's vertex colors; set through
        /// UpdateMaterial from the renderer's shadowSize divided by the camera's orthographic size.
        /// </summary>
        public float shadowScale;
        
        private Shader m_Shader = null;
        private List<BlobShadowProjector> m_BlobShadows;
        
        private int[] m_Indices;
        private int[] m_Triangles;
        private Vector3[] m_Vertices;
        private Vector2[] m_Uvs;
        private Color[] m_VertexColors;
        
        /// <summary>
        /// Set when the projector list changes; the next UpdateMesh reallocates every buffer and
        /// rewrites all projectors, not only the moved ones.
        /// </summary>
        private bool m_Dirty = false;
        
        public ShadowMesh(Texture shadowTexture, float shadowSize, Color shadowColor)
        {
            m_BlobShadows = new List<BlobShadowProjector>(k_InitialBlobShadows);
            m_Shader = Shader.Find("VallaraHfx/Vfx/BlobShadow/BlobShadowMap");
            material = new Material(m_Shader);
            material.hideFlags = HideFlags.HideAndDontSave;
            mesh = new Mesh();
            mesh.hideFlags = HideFlags.DontSave;
            m_Dirty = true;
            // UpdateMaterial has to run first so shadowScale is set before the first forced pass
            // writes vertex colors; with no projectors yet, that pass builds an empty mesh.
            UpdateMaterial(shadowTexture, shadowSize, shadowColor);
            UpdateMesh();
        }
        
        public void Cleanup()
        {
            UnityHelper.SmartDestroy(ref mesh);
            UnityHelper.SmartDestroy(ref material);
            m_BlobShadows.Clear();
            m_BlobShadows = null;
            m_Shader = null;
        }
        
        public void Add(BlobShadowProjector projector)
        {
            // Duplicates are ignored, so registering twice still yields one quad; after Cleanup
            // the list is null and adds are dropped.
            if (m_BlobShadows != null && !m_BlobShadows.Contains(projector))
            {
                m_BlobShadows.Add(projector);
                m_Dirty = true;
            }
        }
        
        public void Remove(BlobShadowProjector projector)
        {
            // Removing an unknown projector, or removing after Cleanup, changes nothing and leaves
            // the mesh clean.
            if (m_BlobShadows != null && m_BlobShadows.Contains(projector))
            {
                m_BlobShadows.Remove(projector);
                m_Dirty = true;
            }
        }
        
        private void ResizeBuffers()
        {
            // Buffers are recreated at exact size: 4 vertices and 6 indices per projector. The new
            // color array starts all zero, and only red is written later.
            m_Vertices = new Vector3[m_BlobShadows.Count * 4];
            m_VertexColors = new Color[m_Vertices.Length];
            m_Indices = new int[m_BlobShadows.Count * 6];
            m_Uvs = new Vector2[m_Vertices.Length];
            
            int IndexSize = 0;
            // UVs run (0,1),(1,1),(1,0),(0,0) around each quad, and the indices form triangles
            // i,i+1,i+2 and i+2,i+3,i. With two projectors the indices are
            // 0,1,2,2,3,0,4,5,6,6,7,4.
            for (int i = 0; i < m_Vertices.Length; i += 4)
            {
                m_Uvs[i] = new Vector2(0f, 1f);
                
                m_Uvs[i + 1] = new Vector2(1f, 1f);
                
                m_Uvs[i + 2] = new Vector2(1f, 0f);
                
                m_Uvs[i + 3] = new Vector2(0f, 0f);
                
                m_Indices[IndexSize + 0] = i;
                m_Indices[IndexSize + 1] = i + 1;
                m_Indices[IndexSize + 2] = i + 2;
                m_Indices[IndexSize + 3] = i + 2;
                m_Indices[IndexSize + 4] = i + 3;
                m_Indices[IndexSize + 5] = i;
                
                IndexSize += 6;
            }
        }
        
        private bool UpdateVertsFromProjectors(bool force)
        {
            bool dirty = false;
            for (int i = 0; i < m_BlobShadows.Count; ++i)
            {
                bool hasTransformChange;
                BlobShadowProjector projector = m_BlobShadows[i];
                // GetTransform also stores the current position, so a move is reported once; a
                // second call in the same frame reports no change.
                Transform trans = projector.GetTransform(out hasTransformChange);
                
                // A forced pass rewrites every projector because the buffers were just reallocated
                // and hold no positions.
                if (hasTransformChange || force)
                {
                   
                    Vector3 position = trans.position;
                    
                    int vertIndex = i * 4;
                    m_VertexColors[vertIndex].r = this.shadowScale;
                    m_VertexColors[vertIndex + 1].r = this.shadowScale;
                    m_VertexColors[vertIndex + 2].r = this.shadowScale;
                    m_VertexColors[vertIndex + 3].r = this.shadowScale;
                
                    // All four corners take the projector's world position and differ only in UV;
                    // the scale rides in the red channel for the material's shader to read.
                    m_Vertices[vertIndex] = position;
                    m_Vertices[vertIndex + 1] = position;
                    m_Vertices[vertIndex + 2] = position;
                    m_Vertices[vertIndex + 3] = position;
                    
                    dirty = true;
                }
            }
            // True if any projector was written, which tells UpdateMesh to upload vertices and
            // colors.
            return dirty;
        }
        
        private bool IsOnScreen(Vector3 pos, float screenWidth, float screenHeight)
        {
            if (pos.x < 0f || pos.x > screenWidth || pos.y < 0f || pos.y > screenHeight)
            {
                return false;
            }
            return true;
        }
        
        public void UpdateMaterial(Texture shadowTexture, float shadowSize, Color shadowColor)
        {
            material.SetTexture("_MainTex", shadowTexture);
            material.SetColor("_BlobShadowColor", shadowColor);
            // The new scale only reaches the vertex colors when a projector is next rewritten,
            // either on a move or on a forced rebuild.
            this.shadowScale = shadowSize;
        }
        
        /// <summary>
        /// After a list change it resizes, rewrites every projector and uploads all arrays, indices
        /// included. Otherwise it uploads vertices and colors only if some projector moved, and it
        /// does nothing when none did.
        /// </summary>
        public void UpdateMesh()
        {
            bool force = false;
            
            if (m_Dirty)
            {
                m_Dirty = false;
                force = true;
                ResizeBuffers();
            }
            
            bool verticesDirty = UpdateVertsFromProjectors(force);
            
            if (force)
            {
                // Clear drops the old indices first, so assigning a shorter vertex array cannot
                // leave indices pointing past its end.
                mesh.Clear();
                mesh.vertices = m_Vertices;
                mesh.colors = m_VertexColors;
                mesh.uv = m_Uvs;
                mesh.SetIndices(m_Indices, MeshTopology.Triangles, 0);
            }
            else if (verticesDirty)
            {
                mesh.MarkDynamic();
                mesh.vertices = m_Vertices;
                mesh.colors = m_VertexColors;
            }
        }
    };
    #endregion
    
    #region Constants
    /// <summary>
    /// Fixed width in pixels of the shadow map; AllocateTexture derives the height from the screen
    /// aspect.
    /// </summary>
    private const int k_PixelWidth = 1024;
    /// <summary>
    /// Starting capacity of the projector list; the list grows past this as needed.
    /// </summary>
    private const int k_InitialBlobShadows = 10;
    #endregion      // Constants

    #region Exposed Properties
    public Texture2D shadowTexture;
    public float shadowSize = 1.0f;
    public Color shadowColor = Color.black;
    public Texture shadowMap { get { return m_ShadowMap; } }
    #endregion      // Exposed Properties

    #region Hidden Properties
    private Camera m_Camera = null;
        
    private ShadowMesh m_ShadowMesh = null;

    private RenderTexture m_ShadowMap = null;

    private CommandBuffer m_CommandBuffer = null;
    
    // Memory for Singleton static garbage collection and cleanup.
    private static bool m_Initialized = false;
    /// <summary>
    /// Both fields are static, so only the first renderer to initialize becomes the instance;
    /// another renderer's Initialize does nothing while one is live.
    /// </summary>
    private static BlobShadowMapRenderer m_Instance = null;
    #endregion      // Hidden Properties
           
    #region Static Properties
    /// <summary>
    /// Projectors subscribe to these through RegisterCallbacks so they can add and remove
    /// themselves when a renderer comes and goes.
    /// </summary>
    public static DebrisCallback onInitialized;
    public static DebrisCallback onUninitialized;
    #endregion      // Static Properties
    
    #region Unity Callbacks
    /// <summary>
    /// In play mode, setup happens once in Awake and teardown in OnDestroy. In the editor it
    /// follows OnEnable and OnDisable, so toggling the component rebuilds everything.
    /// </summary>
    void Awake()
    {
        if (Application.isPlaying) 
        {
            Initialize();
        }
    }
    
    void OnEnable()
    {
        if (!Application.isPlaying) 
        {
            Initialize();
        }
    }
    
    void OnDisable()
    {
        if (!Application.isPlaying) 
        {
            Uninitialize();
        }
    }
    
    //Unity Calls OnDestroy in the Editor AND Playmode
    void OnDestroy()
    {
        Uninitialize();
    }
    
    /// <summary>
    /// Runs before this camera culls, so the mesh drawn by the command buffer carries this frame's
    /// projector positions.
    /// </summary>
    void OnPreCull()
    {
        if (m_ShadowMesh != null) {
            m_ShadowMesh.UpdateMesh();
        }
    }
    #endregion      // Unity Callbacks

    
    #region Methods
    /// <summary>
    /// Order matters: the mesh and the texture must exist before AllocateCommandBuffer records
    /// draws that use them. onInitialized fires last, so subscribers see a fully built renderer.
    /// </summary>
    private void Initialize()
    {
        if (!m_Initialized)
        {            
            m_Camera = GetComponent<Camera>();
            
            AllocateMesh();
            AllocateTexture();
            AllocateCommandBuffer();
            
            m_Instance = this;
            SingletonList.Add(m_Instance);
            m_Initialized = true;
            
            if (onInitialized != null)
            {
                onInitialized(this);
            }
        }
    }
    
    /// <summary>
    /// Removes the singleton registration and frees the shadow mesh but leaves the texture and
    /// command buffer; Uninitialize calls it before releasing those.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(m_Instance);
        m_Instance = null;
        CleanupMesh();
    }
    
    private void Uninitialize()
    {
        if (m_Initialized)
        {
            // The flag drops first. onUninitialized then fires while the mesh still exists, so
            // projector handlers can unregister against it.
            m_Initialized = false;
            
            if (onUninitialized != null)
            {
                onUninitialized(this);
            }
            
            Destroy();
            CleanupCommandBuffer();
            CleanupTexture();
            CleanupMesh();
            m_Camera = null;
        }
    }
    
    /// <summary>
    /// If a renderer is already up, the new init handler is called at once with it, so late
    /// subscribers still register their projector.
    /// </summary>
    public static void RegisterCallbacks(DebrisCallback onInitializedCallback, DebrisCallback onUninitializedCallback)
    {
        BlobShadowMapRenderer.onInitialized += onInitializedCallback;
        BlobShadowMapRenderer.onUninitialized += onUninitializedCallback;
    
        if (m_Initialized)
        {
            onInitializedCallback(m_Instance);
        }
    }
    
    public static void UnregisterCallbacks(DebrisCallback onInitializedCallback, DebrisCallback onUninitializedCallback)
    {
        // Removal works with freshly built delegates because delegates bound to the same method
        // and target compare equal.
        BlobShadowMapRenderer.onInitialized -= onInitializedCallback;
        BlobShadowMapRenderer.onUninitialized -= onUninitializedCallback;
    }
        
    /// <summary>
    /// Ignored while no mesh exists, such as before Initialize or after Uninitialize.
    /// </summary>
    public void RegisterProjector(BlobShadowProjector projector)
    {
        if (m_ShadowMesh != null) {
            m_ShadowMesh.Add(projector);
        }
    }

    public void UnregisterProjector(BlobShadowProjector projector)
    {
        if (m_ShadowMesh != null) {
            m_ShadowMesh.Remove(projector);
        }
    }
    
    private void AllocateMesh()
    {
        // shadowSize is divided by the orthographic size: a size of 1 with orthographicSize 50
        // gives a scale of 0.02.
        m_ShadowMesh = new ShadowMesh(shadowTexture, shadowSize / m_Camera.orthographicSize, shadowColor);
    }
    
    private void CleanupMesh()
    {
        if (m_ShadowMesh != null)
        {
            m_ShadowMesh.Cleanup();
            m_ShadowMesh = null;
        }
    }
    
    private void AllocateTexture()
    {
        // Integer division: 1920x1080 gives 1 and a 1024x1024 map, while 2560x1080 gives 2 and
        // 1024x512. A zero height, or a taller-than-wide screen where the division gives 0, ends
        // at 1.
        int aspectRatio = Screen.height == 0 ? 1: Screen.width / Screen.height;
        aspectRatio = System.Math.Max(1, aspectRatio);
        
        m_ShadowMap = new RenderTexture(k_PixelWidth, k_PixelWidth / aspectRatio, 0, RenderTextureFormat.Default);
        
    	m_ShadowMap.hideFlags = HideFlags.HideAndDontSave;
		m_ShadowMap.name = "Blob Shadow Map";
    	m_ShadowMap.Create();
    	// Binds the map globally as _BlobShadowTex so any shader can sample it.
    	m_ShadowMap.SetGlobalShaderProperty("_BlobShadowTex");
    	
    	//BlobShadowMapuvInvLerp
    	float lerpLowX = m_Camera.transform.position.x - m_Camera.orthographicSize;
    	float lerpHighX = m_Camera.transform.position.x + m_Camera.orthographicSize;
    	
    	float lerpLowZ = m_Camera.transform.position.z - m_Camera.orthographicSize;
    	float lerpHighZ = m_Camera.transform.position.z + m_Camera.orthographicSize;
    	
    	// The bounds cover the camera's square view on the XZ plane. With the camera at x 0 and
    	// orthographicSize 50, x is -50 and y is 1/100, so (worldX - x) * y maps -50..50 onto
    	// 0..1; z and w do the same for Z. The bounds are taken only once, here.
    	Vector4 uvInvLerp = new Vector4();
    	uvInvLerp.x = lerpLowX;
    	uvInvLerp.y = 1.0f / (lerpHighX - lerpLowX);
    	uvInvLerp.z = lerpLowZ;
    	uvInvLerp.w = 1.0f / (lerpHighZ - lerpLowZ);
    	
    	Shader.SetGlobalVector("_BlobShadowUvInvLerp", uvInvLerp);
    }
    
    private void CleanupTexture()
    {
        UnityHelper.SmartDestroy(ref m_ShadowMap);
    }
    
    private void AllocateCommandBuffer()
    {
        // Recorded once: clear the map's color to black, draw the whole shadow mesh with an
        // identity matrix so its world positions are used as they are, then release the target.
        // The Mesh object is patched in place each frame, so the recording stays valid.
        m_CommandBuffer = new CommandBuffer();
    	m_CommandBuffer.name = "Blob Shadow Map command buffer.";
    	
    	m_Camera.AddCommandBuffer(CameraEvent.AfterForwardOpaque, m_CommandBuffer);
    	m_CommandBuffer.SetRenderTarget(m_ShadowMap);
    	m_CommandBuffer.ClearRenderTarget(false, true, Color.black);
    	m_CommandBuffer.DrawMesh(m_ShadowMesh.mesh, Matrix4x4.identity, m_ShadowMesh.material);
    	
    	m_CommandBuffer.SetRenderTarget(BuiltinRenderTextureType.None);
    }
    
    private void CleanupCommandBuffer()
    {
        if (m_CommandBuffer != null)
        {
		    // Detached under the same camera event it was added with.
		    m_Camera.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, m_CommandBuffer);
		    m_Camera.targetTexture = null;
	
		    m_CommandBuffer.Clear();
		    m_CommandBuffer.Dispose();
		    m_CommandBuffer = null;
        }
    }
    #endregion      // Methods

}
