using UnityEngine;
using HfxCore;
using HfxGraphics.Effects.Flares;

/// <summary>
/// Laser. enabled should only be true if we are turned on  in the editor. 
/// If we are pointed at a sniper, you can enable a laser beam to seede from you, and have a 'flare point' on the screen indicating that you are locked on
/// </summary>
public class Laser : MonoBehaviour
{
    /// <summary>
    /// When a new pulse starts, the target size keeps its previous value 85% of the time and is
    /// otherwise re-rolled in 0..1.
    /// </summary>
    private const float k_BloomPulseScaleRemainsChance = 0.85f;

    /// <summary>
    /// Config for this laser.
    /// </summary>
    public LaserConfig laserConfig;
    /// <summary>
    /// The laser beam line renderer.
    /// </summary>
    public LineRenderer laserBeamLineRenderer;
    /// <summary>
    /// The laser bloom mesh renderer.
    /// </summary>
    public MeshRenderer laserBloomMeshRenderer;
    /// <summary>
    /// The minimum width of the beam when it is rendered on screen
    /// </summary>
    public float minScreenWidth = 0.025f;

    [HideInInspector]
    public Ray ray;
    [HideInInspector]
    public Vector3? screenIntersection;
    [HideInInspector]
    public float laserLength;

    private bool m_Dirty;

    private float m_BloomPulseTimer;
    private float m_BloomPulseTimerStart;
    private float m_BloomPulseTargetSize;
    private float m_BloomPulseScaleStart;
    private float m_BloomCurrentScale;

    private Material m_ClonedBeamMaterial;
    private Material m_ClonedBloomMaterial;

    private bool m_PointedAtSniper;
    private Vector3 m_Start;
    private Vector3 m_End;

    void Awake()
    {
        // Materials are built on the first FixedUpdate instead of here, so the config can be set
        // first.
        m_Dirty = true;
    }

    void OnDestroy()
    {

    }

    void OnEnable()
    {
        m_Dirty = true;
        // Runs without a null check on the main camera, unlike OnDisable.
        LaserFlare flare = CameraManager.Instance.main.GetComponentInChildren<LaserFlare>();

        if (flare != null)
        {
            flare.RegisterLaser(this);
        }
    }

    void OnDisable()
    {
        // Cloned materials are destroyed when the laser is disabled, and the next FixedUpdate
        // rebuilds them because OnEnable marks the laser dirty.
        CleanupMaterials();
        // Enabled is false here, so this hides both renderers.
        ToggleEffects();

        if(CameraManager.Instance.main != null)
        {
            LaserFlare flare = CameraManager.Instance.main.GetComponentInChildren<LaserFlare>();
            if (flare != null)
            {
                flare.UnRegisterLaser(this);
            }
        }
    }

    void OnValidate()
    {
        m_Dirty = true;
    }

    void FixedUpdate()
    {
        // Rebuilding the materials is deferred to the physics tick, so several config changes
        // within one frame cause only one rebuild.
        if (m_Dirty)
        {
            m_Dirty = false;

            CleanupMaterials();
            ConfigureEffects();
        }

        // Runs every tick and needs both laserBeamLineRenderer and laserConfig to be assigned.
        UpdateBeamScale();
        UpdateBloomScale(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Updates the config.
    /// </summary>
    /// <param name="config">Config.</param>
    public void UpdateConfig(LaserConfig config)
    {
        laserConfig = config;
        m_Dirty = true;
    }

	/// <summary>
	/// Cleanups the materials.
	/// </summary>
    void CleanupMaterials()
    {
        // The bloom clone is cleaned up only when the beam renderer exists as well.
        if (laserBeamLineRenderer != null)
        {
            UnityHelper.SmartDestroy(ref m_ClonedBeamMaterial);
            if (laserBeamLineRenderer != null)
            {
                laserBeamLineRenderer.material = null;
            }

            UnityHelper.SmartDestroy(ref m_ClonedBloomMaterial);
            if (laserBloomMeshRenderer != null)
            {
                laserBloomMeshRenderer.material = null;
            }
        }
    }

    /// <summary>
    /// Configures the effects.
    /// </summary>
    void ConfigureEffects()
    {
        if (laserBeamLineRenderer != null)
        {
            // Each laser gets its own material instance, so per-laser parameters do not leak into
            // the shared asset.
            m_ClonedBeamMaterial = GameObject.Instantiate(laserConfig.beamMaterial);
            // HideAndDontSave keeps the clone out of the scene file and the hierarchy, so it must
            // be freed explicitly through CleanupMaterials.
            m_ClonedBeamMaterial.hideFlags = HideFlags.HideAndDontSave;

            laserBeamLineRenderer.material = m_ClonedBeamMaterial;
            laserBeamLineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            laserBeamLineRenderer.receiveShadows = false;

            laserBeamLineRenderer.SetColors(laserConfig.vertexColor, laserConfig.vertexColor);
            laserBeamLineRenderer.SetWidth(laserConfig.beamWidth.x, laserConfig.beamWidth.y);

            // The clone is written immediately, so it carries the last start, end and pointed-at
            // state passed to Move.
            UpdateBeamMaterial();
        }

        if (laserBloomMeshRenderer != null)
        {
            m_ClonedBloomMaterial = GameObject.Instantiate(laserConfig.bloomMaterial);
            m_ClonedBloomMaterial.hideFlags = HideFlags.HideAndDontSave;
            m_ClonedBloomMaterial.SetColor("_Color", laserConfig.vertexColor);

            laserBloomMeshRenderer.material = m_ClonedBloomMaterial;
            laserBloomMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            laserBloomMeshRenderer.receiveShadows = false;
        }

        // Syncs the renderers with this component's enabled state at the moment they are
        // configured.
        ToggleEffects();
    }

    /// <summary>
    /// Toggles the effects.
    /// </summary>
    void ToggleEffects()
    {
        if (laserBeamLineRenderer != null)
        {
            laserBeamLineRenderer.enabled = enabled;
        }

        if (laserBloomMeshRenderer != null)
        {
            laserBloomMeshRenderer.enabled = enabled;
        }
    }

    /// <summary>
    /// Updates the beam scale.
    /// </summary>
    private void UpdateBeamScale()
    {
        float distance = DistanceToLine(ray, CameraManager.Instance.transform.position);

        // The beam width is the end width from the config, scaled by the curve evaluated at the
        // camera's distance from the beam line.
        float beamWidth = laserConfig.beamWidth.y * laserConfig.scaleFromDistance.Evaluate(distance);

        laserBeamLineRenderer.SetWidth(beamWidth, beamWidth);

        UpdateLaserScale(laserLength, beamWidth);
    }

    /// <summary>
    /// Updates the laser scale.
    /// </summary>
    /// <param name="laserLength">Laser length.</param>
    /// <param name="beamWidth">Beam width.</param>
    public void UpdateLaserScale(float laserLength, float beamWidth)
    {
        if (laserBeamLineRenderer.sharedMaterial != null)
        {
            // Tiling grows with length and width so the cloud texture keeps a constant density; a
            // 20-unit beam at scale (1,1) tiles 20 times along its length.
            laserBeamLineRenderer.sharedMaterial.SetTextureScale("_CloudTex", new Vector2(laserLength * laserConfig.cloudTilingScale.x, beamWidth * laserConfig.cloudTilingScale.y));
        }
    }

	/// <summary>
	/// Distances from a point to a ray.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="point">Point.</param>
    private static float DistanceToLine(Ray ray, Vector3 point)
    {
        // The magnitude of the cross product equals the perpendicular distance only when
        // ray.direction is unit length, which Ray guarantees by normalizing it.
        return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
    }

	/// <summary>
	/// Updates the bloom scale.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
    private void UpdateBloomScale(float deltaTime)
    {
        if (laserBloomMeshRenderer != null)
        {
            // FOV 6 maps to 0 and FOV 40 maps to 1 with the default bounds, so the bloom size
            // changes with zoom.
            float pulseFovLerp = Mathf.InverseLerp(laserConfig.bloomFovBounds.x, laserConfig.bloomFovBounds.y, CameraManager.Instance.fieldOfView);
            float maxScale = Mathf.Lerp(laserConfig.bloomScale.x, laserConfig.bloomScale.y, pulseFovLerp);

            m_BloomPulseTimer -= deltaTime;

            if (m_BloomPulseTimer <= 0f)
            {
                m_BloomPulseTimerStart = Random.Range(laserConfig.bloomPulseTimeMinMax.x, laserConfig.bloomPulseTimeMinMax.y);
                m_BloomPulseTargetSize = (Random.Range(0, 1f) > k_BloomPulseScaleRemainsChance) ? Random.Range(0, 1f) : m_BloomPulseTargetSize;
                // The new duration is added rather than assigned, so time that overshot zero
                // carries over into the next pulse.
                m_BloomPulseTimer += m_BloomPulseTimerStart;
                m_BloomPulseScaleStart = m_BloomCurrentScale;
            }

            float bloomPulseScale = Mathf.Lerp(laserConfig.bloomPulseScale.x, laserConfig.bloomPulseScale.y, pulseFovLerp) * m_BloomPulseTargetSize;
            // Progress runs from 0 to 1 as the timer counts down from its start value to 0.
            float bloomPulseLerp = Mathf.InverseLerp(m_BloomPulseTimerStart, 0f, m_BloomPulseTimer);

            // Each pulse eases from the scale that was current when it started toward the new
            // target.
            bloomPulseScale = Mathf.Lerp(m_BloomPulseScaleStart, bloomPulseScale, bloomPulseLerp);
            m_BloomCurrentScale = (bloomPulseScale);

            maxScale *= bloomPulseScale;
            laserBloomMeshRenderer.transform.localScale = new Vector3(maxScale, maxScale, maxScale);
        }
    }

	/// <summary>
	/// Move the the specified start and end points.
	/// </summary>
	/// <param name="startPos">Start.</param>
	/// <param name="endPos">End.</param>
	/// <param name="pointedAtSniper">If set to <c>true</c> we are pointed at the enemy sniper.</param>
    public void Move(Vector3 startPos, Vector3 endPos, bool pointedAtSniper)
    {
        if (laserBeamLineRenderer != null)
        {
            Vector3 diff = endPos - startPos;

            ray = new Ray(startPos, diff);
            // When pointed at the sniper, the beam is stretched by lengthScale along the same
            // direction; 10 units with a scale of 1.5 gives 15.
            laserLength = Vector3.Distance(startPos, endPos) * ((pointedAtSniper) ? laserConfig.lengthScale : 1);
            endPos = startPos + diff.normalized * laserLength;

            laserBeamLineRenderer.SetPosition(0, startPos);
            laserBeamLineRenderer.SetPosition(1, endPos);

            m_Start = startPos;
            m_End = endPos;

            // m_PointedAtSniper is updated only at the end of this method, so the material still
            // sees the previous call's value.
            UpdateBeamMaterial();
            UpdateBeamScale();
        }

        if (laserBloomMeshRenderer != null)
        {
            laserBloomMeshRenderer.transform.position = startPos;
        }

        m_PointedAtSniper = pointedAtSniper;
    }

    /// <summary>
    /// Updates the beam material.
    /// </summary>
    private void UpdateBeamMaterial()
    {
        if(m_ClonedBeamMaterial != null)
        {
            // The minimum on-screen width applies only when not pointed at the sniper; otherwise
            // the width is 0.
            m_ClonedBeamMaterial.SetFloat("_Width", (!m_PointedAtSniper) ? minScreenWidth : 0);
            m_ClonedBeamMaterial.SetVector("_PosStart", m_Start);
            m_ClonedBeamMaterial.SetVector("_PosEnd", m_End);
        }
    }
}
