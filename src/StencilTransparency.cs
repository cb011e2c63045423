/*
 * Redraws every renderer that carries a chosen tag with a stencil transparency material through a
 * camera command buffer. Renderers are gathered by tag on enable, on inspector edits and when
 * FlowManager raises updateOnFlowEvent, each with a snapshot of whether it was active and enabled.
 * Before each cull the snapshots are compared with the live state, and the buffer is re-recorded
 * if any differ, so only renderers that are currently on get drawn. The stencil reference goes to
 * the material, and the comparison setting selects the shader pass.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

[RequireComponent(typeof(Camera))]
public class StencilTransparency : MonoBehaviour
{
    /// <summary>
    /// Member values serve as shader pass indices: Equal 0, LEqual 1, GEqual 2 and Always 3.
    /// </summary>
    public enum EStencilComparissonOperation
    {
        Equal,
        LEqual,
        GEqual,
        Always,
    }

    /// <summary>
    /// This is a struct, so stored elements must be changed through the array index; changing a
    /// local copy leaves the stored state untouched.
    /// </summary>
    private struct RendererInfo
    {
        public Renderer renderer;
        public bool isEnabled;
    }

    [Header("Stencil")]
    public EStencilComparissonOperation stencilComparissonOperation;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the earlier field name "tag" when scenes load.
    /// </summary>
    [FormerlySerializedAs("tag")]
    public string transparentGameObjectsTag;

    [Range(0, 255)]
    public int stencil = 255;

    [Space]
    [Header("Geometry")]
    public FlowEvent updateOnFlowEvent = FlowEvent.OnGunSpawned;

    [Space]
    [Header("Command Buffer")]
    public CameraEvent cameraEvent = CameraEvent.AfterEverything;

    private CommandBuffer m_CommandBuffer;
    private Camera m_Camera;
    private Shader m_TransparencyStencilShader;
    private Material m_TransparencyStencilMaterial;
    /// <summary>
    /// Snapshot from the last collection. It must be non-null before UpdateCommandBuffer runs,
    /// because that method reads it without a check.
    /// </summary>
    private RendererInfo[] m_TransparentGameObjects;

    private void OnEnable()
    {
        m_Camera = GetComponent<Camera>();

        m_TransparencyStencilShader = Shader.Find("VallaraHfx/Vfx/Weapon/WeaponTransparencyStencil");
        m_TransparencyStencilMaterial = new Material(m_TransparencyStencilShader);
        m_TransparencyStencilMaterial.hideFlags = HideFlags.HideAndDontSave;
        UpdateMaterial();

        // Collection runs before the buffer exists and before UpdateCommandBuffer, which iterates
        // this array.
        CollectTransparentObjects();

        m_CommandBuffer = new CommandBuffer();
        m_CommandBuffer.name = "GunTransparency command buffer";
        m_Camera.AddCommandBuffer(cameraEvent, m_CommandBuffer);

        UpdateCommandBuffer();

        // Registration comes last, once the buffer is ready, so a later flow event can rebuild it;
        // OnDisable unregisters before tearing anything down.
        FlowManager.Register(OnFlowEvent, 0);
    }

    private void OnDisable()
    {
        FlowManager.Unregister(OnFlowEvent);

        m_Camera.RemoveCommandBuffer(cameraEvent, m_CommandBuffer);
        HfxCore.UnityHelper.SmartDestroy(ref m_TransparencyStencilMaterial);

        m_Camera = null;
        m_CommandBuffer = null;
        m_TransparentGameObjects = null;
        m_TransparencyStencilShader = null;
    }

    private void OnPreCull()
    {
        // Search for changed Renderers to refresh the command buffer.

        if (RenderersChanged())
        {
            // Re-recording happens only when some renderer's state has flipped, so a frame with no
            // changes costs one pass over the array.
            UpdateCommandBuffer();
        }
    }

    private void OnValidate()
    {
        UpdateMaterial();
        // Collecting again here makes a changed tag take effect at once. UpdateCommandBuffer does
        // nothing while no buffer exists, for example while the component is disabled.
        CollectTransparentObjects();
        UpdateCommandBuffer();
    }

    public void OnFlowEvent(FlowEvent flowEvent)
    {
        // Other flow events are ignored; by default the rebuild trigger is FlowEvent.OnGunSpawned.
        if (flowEvent == updateOnFlowEvent)
        {
            CollectTransparentObjects();
            UpdateCommandBuffer();
        }
    }

    private void CollectTransparentObjects()
    {
        var renderers = new List<RendererInfo>();

        // Some like the old sniper gun does not have the tag. But it is ok. 
        // The later implementations of the gun VFXs will have the tag filled. 
        if (!string.IsNullOrEmpty(transparentGameObjectsTag))
        {
            var transparentGameObjects = GameObject.FindGameObjectsWithTag(transparentGameObjectsTag);

            for (int index = 0; index < transparentGameObjects.Length; ++index)
            {
                var gameObject = transparentGameObjects[index];
                var renderer = gameObject.GetComponent<Renderer>();
                
                if (renderer != null)
                {
                    // We will have to periodically check the state (active and enable) of the GO/renderer 
                    // in order to properly update the CommandBuffer accordingly. 
                    var info = new RendererInfo();
                    info.renderer = renderer;
                    // activeSelf reads only the object's own flag, so a renderer hidden by
                    // deactivating a parent still counts as enabled.
                    info.isEnabled = renderer.gameObject.activeSelf && renderer.enabled;
                    renderers.Add(info);
                }
            }
        }

        // This replaces the previous snapshot entirely. With no tag or no matching renderers it is
        // an empty array, and the buffer then draws nothing.
        m_TransparentGameObjects = renderers.ToArray();
    }

    private void UpdateCommandBuffer()
    {
        if (m_CommandBuffer != null)
        {
            m_CommandBuffer.Clear();

            // In the material, we use the stencil buffer to discriminate which objects to render onto the screen. 
            int isEqual = (int)stencilComparissonOperation;
            for (int index = 0; index < m_TransparentGameObjects.Length; ++index)
            {
                var gameObject = m_TransparentGameObjects[index];
                if (gameObject.isEnabled && gameObject.renderer != null)
                {
                    // Each draw uses submesh 0 and the pass index taken from the comparison
                    // setting. Disabled or destroyed renderers are left out until a later rebuild
                    // sees them on again.
                    m_CommandBuffer.DrawRenderer(gameObject.renderer, m_TransparencyStencilMaterial, 0, isEqual);
                }
            }
        }
    }

    private bool RenderersChanged()
    {
        bool changed = false;

        if (m_TransparentGameObjects != null)
        {
            for (int index = 0; index < m_TransparentGameObjects.Length; ++index)
            {
                var info = m_TransparentGameObjects[index];
                // Destroyed renderers compare equal to null through Unity's overloaded operator,
                // so they are skipped and never mark a change.
                if (info.renderer != null && info.renderer.gameObject != null)
                {
                    bool isActiveAndEnabled = info.renderer.gameObject.activeSelf && info.renderer.enabled;
                    if (isActiveAndEnabled != info.isEnabled)
                    {
                        // The new state is written through the array index because info is a copy,
                        // and storing it means the same flip is not reported again next frame.
                        m_TransparentGameObjects[index].isEnabled = isActiveAndEnabled;
                        // Example: a tagged renderer that was off and is switched on sets changed,
                        // and the next OnPreCull records its draw.
                        changed = true;
                    }
                }
            }
        }

        return changed;
    }

    private void UpdateMaterial()
    {
        if (m_TransparencyStencilMaterial != null)
        {
            m_TransparencyStencilMaterial.SetInt("_Stencil", stencil);
        }
    }
}
