/*
 * Wraps a single replacementCamera as a CameraCollection registered under the UID "GoldenBullet".
 * Initialize forces skybox clearing, and ToggleEnabled switches the camera along with any
 * post-effects clone on it. Every other member forwards directly to that camera.
 */
using UnityEngine;

public class GoldenBulletCameraCollection : CameraCollection
{
    /// <summary>
    /// Static, so callers can pass it to CameraManager.SwitchToCamera without holding the instance.
    /// </summary>
    public static string uid { get { return "GoldenBullet"; } }

    public Camera replacementCamera;

    protected override void Initialize()
    {
        // Runs on Awake and after each inspector edit, overwriting the inspector's clear flags
        // each time; SetClearFlags can change them afterwards.
        replacementCamera.clearFlags = CameraClearFlags.Skybox;
    }

    protected override void Uninitialize()
    {
    }

    public override void ToggleEnabled(bool isEnabled)
    {
        replacementCamera.enabled = isEnabled;
        var postEffectsClone = replacementCamera.GetComponent<PostEfectsClone>();

        // The clone component is optional; when it is absent, only the camera itself is toggled.
        if (postEffectsClone != null)
        { 
                postEffectsClone.enabled = isEnabled;
        }
    }

    public override Transform GetTransform()
    {
        return replacementCamera.transform;
    }

    public override float GetFov()
    {
        return replacementCamera.fieldOfView;
    }

    public override void SetFov(float fov)
    {
        replacementCamera.fieldOfView = fov;
    }

    public override string GetUID()
    {
        return uid;
    }

    public override Camera GetMainCameraReference()
    {
        return replacementCamera;
    }

    public override void ToggleComponent<T>(bool isEnabled)
    {
        ToggleComponent<T>(isEnabled, replacementCamera);
    }

    public override void SetClearFlags(CameraClearFlags flags)
    {
        replacementCamera.clearFlags = flags;
    }

    public override void SetReplacementShader(Shader shader, string tagReplacement)
    {
        replacementCamera.SetReplacementShader(shader, tagReplacement);
    }

    public override void ResetReplacementShader()
    {
        replacementCamera.ResetReplacementShader();
    }
}
