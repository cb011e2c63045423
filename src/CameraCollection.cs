/*
 * Base class for a named group of cameras that CameraManager can switch between by UID. Awake
 * initializes the group and registers it. OnDestroy unregisters it by UID and then uninitializes
 * it, and OnValidate rebuilds it after inspector edits. Subclasses supply the camera-specific
 * behaviour behind the abstract members.
 */
using System;
using UnityEngine;

public abstract class CameraCollection : MonoBehaviour
{
    private void OnValidate()
    {
        // Uninitialize runs before Initialize, so references from the previous setup are dropped
        // before the cameras are looked up again.
        Uninitialize();
        Initialize();
    }

    private void Awake()
    {
        // Initialize runs before registration, so the manager only receives a collection whose
        // setup has already run.
        Initialize();

        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.AddCamera(this);
        }
    }

    private void OnDestroy()
    {
        if (CameraManager.Instance != null)
        {
            // Removal matches by UID, so every registered collection reporting the same UID is
            // removed along with this one.
            CameraManager.Instance.RemoveCamera(GetUID());
        }

        Uninitialize();
    }

    public virtual void SetCameraClipPlanes(Camera camera, float nearClip, float farClip)
    {
        camera.nearClipPlane = nearClip;
        camera.farClipPlane = farClip;
    }

    protected abstract void Initialize();
    protected abstract void Uninitialize();
    public abstract string GetUID();
    public abstract void ToggleEnabled(bool isEnabled);
    public abstract Camera GetMainCameraReference();
    public abstract Transform GetTransform();
    public abstract float GetFov();
    public abstract void SetFov(float fov);
    public abstract void SetClearFlags(CameraClearFlags flags);
    public abstract void ToggleComponent<T>(bool isEnabled);
    public abstract void SetReplacementShader(Shader shader, string tagReplacement);
    public abstract void ResetReplacementShader();

    protected void ToggleComponent<T>(bool isEnabled, Camera cam)
    {
        // Components that are not Behaviours are left untouched, because only Behaviour exposes
        // enabled.
        T component = cam.GetComponent<T>();

		if (component != null)
		{
			try
			{
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null)
				{
					behaviour.enabled = isEnabled;
				}
			}
			catch (InvalidCastException)
			{
			}
		}
    }
}
