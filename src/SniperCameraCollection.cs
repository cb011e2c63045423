/*
 * Drives the main sniper camera and seven child cameras found by name under it, stacking them by
 * depth into one layered image. Initialize looks up the children and sets their clip planes, clear
 * flags and draw order. It then matches their enabled state to the main camera's active flag.
 * ToggleEnabled gates each child by its use flag, and ToggleThermal swaps in a replacement shader
 * and reorders the weapon camera. The remaining members forward to the main camera or to several
 * cameras at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SniperCameraCollection : CameraCollection
{
    public static string uid { get { return "SniperMain"; } }

    public Camera mainCamera;

    /// <summary>
    /// Filled by FindCameras from the children of mainCamera and cleared by Uninitialize; none of
    /// these are serialized.
    /// </summary>
    private Camera m_BackgroundCamera;
    private Camera m_VantagePointCamera;
    private Camera m_VantagePointTransparencyCamera;
    private Camera m_GunCamera;
    private Camera m_PostEffectsCamera;
    private Camera m_ScopeCamera;
    private Camera m_DroneTracerCamera;

    /// <summary>
    /// Near and far planes applied in Initialize; inspector changes are reapplied through
    /// OnValidate.
    /// </summary>
    public float vantagePointCamNearClip = 0.1f;
    public float vantagePointCamFarClip = 5f;
    public float mainCamNearClip = 1;
    public float mainCamFarClip = 300f;
    public float backgroundCamNearClip = 50;
    public float backgroundCamFarClip = 600f;
    /// <summary>
    /// Each flag gates its camera in ToggleEnabled, so a camera is enabled only when the collection
    /// is enabled and its flag is set.
    /// </summary>
    public bool useBackgroundCamera = false;
    public bool useVantagePointCamera = true;
    public bool useVantagePointTransparencyCamera = true;
    public bool useGunCamera = true;
    /// <summary>
    /// Gates the post-effects camera in ToggleEnabled.
    /// </summary>
    public bool useGunTransparencyCamera = true;
    public bool useScopeCamera = true;
    public bool useDroneTracerCamera = false;

    protected override void Initialize()
    {
        // Every named child camera must exist under mainCamera, because the steps below use each
        // one without a null check.
        FindCameras();
        SetCameraClipPlanes(mainCamera, mainCamNearClip, mainCamFarClip);
        SetCameraClipPlanes(m_BackgroundCamera, backgroundCamNearClip, backgroundCamFarClip);
        SetCameraClipPlanes(m_VantagePointCamera, vantagePointCamNearClip, vantagePointCamFarClip);
        // The drone tracer camera uses a fixed near plane of 0.01 and shares the main camera's far
        // plane.
        SetCameraClipPlanes(m_DroneTracerCamera, 0.01f, mainCamFarClip);

        // Draw order follows depth: weapon 1, vantage point 2, main 3, background 4, vantage point
        // transparency 5, drone tracer 6, post effects 7, scope 8. Only the weapon camera clears,
        // and only its depth; every later camera draws on top without clearing.
        m_GunCamera.clearFlags = CameraClearFlags.Depth;
        m_GunCamera.depth = 1;
        m_VantagePointCamera.clearFlags = CameraClearFlags.Nothing;
        m_VantagePointCamera.depth = m_GunCamera.depth + 1;
        mainCamera.clearFlags = CameraClearFlags.Nothing;
        mainCamera.depth = m_VantagePointCamera.depth + 1;

        m_BackgroundCamera.clearFlags = CameraClearFlags.Nothing;
        m_BackgroundCamera.depth = mainCamera.depth + 1;

        m_VantagePointTransparencyCamera.clearFlags = CameraClearFlags.Nothing;
        m_VantagePointTransparencyCamera.depth = m_BackgroundCamera.depth + 1;

        m_DroneTracerCamera.clearFlags = CameraClearFlags.Nothing;
        m_DroneTracerCamera.depth = m_VantagePointTransparencyCamera.depth + 1;

        m_PostEffectsCamera.clearFlags = CameraClearFlags.Nothing;
        m_PostEffectsCamera.depth = m_DroneTracerCamera.depth + 1;

        m_ScopeCamera.clearFlags = CameraClearFlags.Nothing;
        m_ScopeCamera.depth = m_PostEffectsCamera.depth + 1;

        // Uses the main camera's own active flag, so when the main camera's object is inactive,
        // every camera in the collection starts disabled.
        var currentActive = mainCamera.gameObject.activeSelf;
        ToggleEnabled(currentActive);
    }

    protected override void Uninitialize()
    {
        // mainCamera is kept because it is serialized; only the looked-up children are dropped.
        m_BackgroundCamera = null;
        m_VantagePointCamera = null;
        m_GunCamera = null;
        m_PostEffectsCamera = null;
        m_VantagePointTransparencyCamera = null;
        m_ScopeCamera = null;
        m_DroneTracerCamera = null;
    }

    public override void ToggleEnabled(bool isEnabled)
    {
        // The main camera follows isEnabled alone, with no use flag.
        mainCamera.enabled              = isEnabled;
        m_VantagePointCamera.enabled    = isEnabled && useVantagePointCamera;
        m_BackgroundCamera.enabled      = isEnabled && useBackgroundCamera;
        m_GunCamera.enabled             = isEnabled && useGunCamera;
        m_PostEffectsCamera.enabled     = isEnabled && useGunTransparencyCamera;
        m_VantagePointTransparencyCamera.enabled = isEnabled && useVantagePointTransparencyCamera;
        m_ScopeCamera.enabled = isEnabled && useScopeCamera;
        m_DroneTracerCamera.enabled = isEnabled && useDroneTracerCamera;
    }

    public override Transform GetTransform()
    {
        return mainCamera.transform;
    }

    public override float GetFov()
    {
        return mainCamera.fieldOfView;
    }

    public override void SetFov(float fov)
    {
        mainCamera.fieldOfView = fov;
    }

    public override string GetUID()
    {
        return uid;
    }

    public override Camera GetMainCameraReference()
    {
        return mainCamera;
    }

    public override void SetClearFlags(CameraClearFlags flags)
    {
    }

    public override void ToggleComponent<T>(bool isEnabled)
    {
        // Covers all eight cameras, whereas the replacement shader methods touch only four.
        ToggleComponent<T>(isEnabled, mainCamera);
        ToggleComponent<T>(isEnabled, m_VantagePointCamera);
        ToggleComponent<T>(isEnabled, m_VantagePointTransparencyCamera);
        ToggleComponent<T>(isEnabled, m_BackgroundCamera);
        ToggleComponent<T>(isEnabled, m_GunCamera);
        ToggleComponent<T>(isEnabled, m_PostEffectsCamera);
        ToggleComponent<T>(isEnabled, m_ScopeCamera);
        ToggleComponent<T>(isEnabled, m_DroneTracerCamera);
    }

    public override void SetReplacementShader(Shader shader, string tagReplacement)
    {
        // Only the main, background, vantage point and weapon cameras get the replacement shader.
        mainCamera.SetReplacementShader(shader, tagReplacement);
        m_BackgroundCamera.SetReplacementShader(shader, tagReplacement);
        m_VantagePointCamera.SetReplacementShader(shader, tagReplacement);
        m_GunCamera.SetReplacementShader(shader, tagReplacement);
    }

    public void ToggleThermal(Shader shader, string tagReplacement, bool enabled)
    {
        if (enabled)
        {
            // Thermal mode disables the main camera's HfxSkybox and moves the weapon camera from
            // depth 1 to the post-effects depth plus one (7 + 1 = 8 after Initialize), so it draws
            // after the post-effects camera.
            mainCamera.GetComponent<HfxSkybox>().enabled = false;
            m_GunCamera.depth = m_PostEffectsCamera.depth + 1;
            SetReplacementShader(shader, tagReplacement);
        }
        else
        {
            mainCamera.GetComponent<HfxSkybox>().enabled = true;
            // Restores depth 1, the value Initialize assigns.
            m_GunCamera.depth = 1;
            ResetReplacementShader();
        }
    }

    public override void ResetReplacementShader()
    {
        mainCamera.ResetReplacementShader();
        m_BackgroundCamera.ResetReplacementShader();
        m_VantagePointCamera.ResetReplacementShader();
        m_GunCamera.ResetReplacementShader();
    }

    private void FindCameras()
    {
        // Passing true includes cameras on inactive objects. Names must match exactly, and a later
        // child with the same name replaces an earlier one.
        var cameras = mainCamera.GetComponentsInChildren<Camera>(true);

        foreach (var camera in cameras)
        {
            switch (camera.name)
            {
                case "BackgroundCamera" :
                    m_BackgroundCamera = camera;
                    break;

                case "Camera_Weapon" :
                    m_GunCamera = camera;
                    break;

                case "PostEffectsCamera" :
                    m_PostEffectsCamera = camera;
                    break;

                case "ScopeCamera" :
                    m_ScopeCamera = camera;
                    break;

                case "VantagePointCamera":
                    m_VantagePointCamera = camera;
                    break;

                case "VPTranspCamera":
                    m_VantagePointTransparencyCamera = camera;
                    break;
                case "DroneTracerCamera" :
                    m_DroneTracerCamera = camera;
                    break;
            }
        }
    }
}
