/*
 * Draws a reticle, a reticle glint and a muzzle flash on this camera through one command buffer
 * that runs after the transparent forward pass. Each enable clones the three materials, records
 * the buffer against the clones and hands the flash clone to muzzleFlashController; each disable
 * removes the buffer and destroys the clones. UpdateGraphics swaps assets and, while enabled,
 * rebuilds so the buffer refers to them. Update copies the glint values into its clone every
 * frame, and the controller is ticked before each cull.
 */
using UnityEngine;
using UnityEngine.Rendering;

//A basic replacement for scope needs so we can skip a large sections of the post processing or custom postproudction prefererences.
[RequireComponent(typeof(Camera))]
public class ScopedRenderer : MonoBehaviour
{
    /// <summary>
    /// Mesh plus source material; materialClone is the per-enable copy that the command buffer
    /// actually draws with.
    /// </summary>
    [System.Serializable]
    public struct RenderableMesh
    {
        public Mesh mesh;
        public Material material;

        [HideInInspector]
        public Material materialClone;
    }
    
    /// <summary>
    /// rotation and strength are pushed into the glint clone every frame. animationTrigger names
    /// the Animator trigger that TriggerGlint fires, and an empty name makes TriggerGlint do
    /// nothing.
    /// </summary>
    [System.Serializable]
    public struct AnimatedRenderableMesh
    {
        public Mesh mesh;
        public Material material;
        public float rotation;
        public float strength;
        public string animationTrigger;

        [HideInInspector]
        public Material materialClone;
    }
    
    // exposed Fields.
    public RenderableMesh reticule;
    public AnimatedRenderableMesh reticuleGlint;
    public RenderableMesh muzzleFlash;
    public SniperScopedMuzzleFlashController muzzleFlashController;
    
    private CommandBuffer m_CommandBuffer = null;
    private Camera m_Camera = null;
    
    private Animator m_animator = null;

    #region Unity Callbacks
    void OnEnable()
    {
        Initialize();
    }
    
    void OnDisable()
    {
        Uninitialize();
    }
    
    void OnDestroy()
    {
        muzzleFlashController.Cleanup();
    }
    
    void OnPreCull()
    {
        muzzleFlashController.Update();
    }
    #endregion      // Unity Callbacks

    
    #region methods
    private void Initialize()
    {
        // Cloning keeps property changes off the shared material asset.
        reticule.materialClone = new Material(reticule.material);
        reticule.materialClone.hideFlags = HideFlags.HideAndDontSave;
        
        reticuleGlint.materialClone = new Material(reticuleGlint.material);
        reticuleGlint.materialClone.hideFlags = HideFlags.HideAndDontSave;
        
        muzzleFlash.materialClone = new Material(muzzleFlash.material);
        muzzleFlash.materialClone.hideFlags = HideFlags.HideAndDontSave;
        
        // The controller receives the flash clone, so whatever it sets lands on the material that
        // the buffer draws.
        muzzleFlashController.Initialize(ref muzzleFlash.materialClone);
        
        m_CommandBuffer = new CommandBuffer();
        // Identity matrix: the meshes get no model transform and are drawn with their vertices as
        // authored.
        m_CommandBuffer.DrawMesh(reticule.mesh, Matrix4x4.identity, reticule.materialClone);
        m_CommandBuffer.DrawMesh(reticuleGlint.mesh, Matrix4x4.identity, reticuleGlint.materialClone);
        m_CommandBuffer.DrawMesh(muzzleFlash.mesh, Matrix4x4.identity, muzzleFlash.materialClone);
        
        m_Camera = GetComponent<Camera>();
        m_Camera.AddCommandBuffer(CameraEvent.AfterForwardAlpha, m_CommandBuffer);
        
        m_animator = GetComponent<Animator>();
    }
    
    private void Uninitialize()
    {
        m_Camera.RemoveCommandBuffer(CameraEvent.AfterForwardAlpha, m_CommandBuffer);
        m_Camera = null;
        
        m_CommandBuffer.Clear();
        m_CommandBuffer = null;
        
        muzzleFlashController.Uninitialize();
        
        // Clones are destroyed here; a fresh set is created on the next Initialize.
        Destroy(reticule.materialClone);
        Destroy(reticuleGlint.materialClone);
        Destroy(muzzleFlash.materialClone);
        reticule.materialClone = null;
        reticuleGlint.materialClone = null;
        muzzleFlash.materialClone = null;
    }
    
    /// <summary>
    /// Null arguments keep the current asset, and the flash texture and mesh are applied only as a
    /// pair. The recorded buffer still points at the old meshes and clones, so an enabled component
    /// re-records here; a disabled one picks the new assets up on its next OnEnable.
    /// </summary>
    public void UpdateGraphics(Mesh muzzleFlashMesh, Texture2D muzzleFlashTexture, Mesh reticleMesh, Material reticuleMaterialOverride, Mesh reticleGlintMesh, RuntimeAnimatorController animController) {
        if (muzzleFlashTexture != null && muzzleFlashMesh != null) {
            muzzleFlashController.SetMuzzleFlashTexture(muzzleFlashTexture);
            muzzleFlash.mesh = muzzleFlashMesh;
        }
        if (reticleMesh != null) {
            reticule.mesh = reticleMesh;
        }
        if (reticuleMaterialOverride != null) {
            reticule.material = reticuleMaterialOverride;
        }
        if (reticleGlintMesh != null) {
            reticuleGlint.mesh = reticleGlintMesh;
        }
        if (animController != null) {
            // The Animator may be added after Initialize, so it is looked up again here.
            if (m_animator == null && GetComponent<Animator>() != null) {
                m_animator = GetComponent<Animator>();
            }
            if (m_animator != null) {
                m_animator.runtimeAnimatorController = animController;
            }
        }
        // Re-initialize
        if (enabled)
        {
            Uninitialize();
            Initialize();
        }
    }

    public void TriggerGlint()
    {
        if (m_animator != null && !string.IsNullOrEmpty(reticuleGlint.animationTrigger))
        {
            m_animator.SetTrigger(reticuleGlint.animationTrigger);
        }
    }
    #endregion      // methods

    #region Unity Callbacks
    /// <summary>
    /// The Animator can drive rotation and strength, so they are copied each frame. The null check
    /// skips frames when the clones are gone.
    /// </summary>
    void Update()
    {
        if (reticuleGlint.materialClone != null) 
        {
            reticuleGlint.materialClone.SetFloat("_Rotation", reticuleGlint.rotation);
            reticuleGlint.materialClone.SetFloat("_Strength", reticuleGlint.strength);
        }
    }
    #endregion  //Unity Callbacks
}
