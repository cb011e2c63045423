/*
 * Applies a chosen depth texture mode to the attached camera when enabled and after inspector
 * edits, gated on device quality.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera))]
public class CameraDepthMode : MonoBehaviour
{
    public DepthTextureMode cameraDepthMode;
    [Tooltip("Required Quality Level for texture mode to be applied.")]
    public DeviceQuality minimumQualityLevel = DeviceQuality.Low;

    private void OnEnable()
    {
        SetDepthMode();
    }

    private void OnValidate()
    {
        SetDepthMode();
    }

    private void SetDepthMode()
    {
        // Applied only when the current quality compares at or below minimumQualityLevel;
        // otherwise the camera keeps its current depth mode.
        if (DeviceLODManager.Quality <= minimumQualityLevel)
        {
            Camera cameraComponent = GetComponent<Camera>();
            cameraComponent.depthTextureMode = cameraDepthMode;
        }
    }
}
