using UnityEngine;

/// <summary>
/// This script clones the camera FOV from the target (or main camera if target is null).
/// </summary>

[RequireComponent(typeof(Camera))]
public class CameraClone : MonoBehaviour
{
	public Camera target;

	/// <summary>
	/// Copies the field of view just before culling, so zoom changes show on the same frame.
	/// </summary>
	void OnPreCull ()
	{
		Camera tCam = target;
		Camera thisCamera = GetComponent<Camera>();

		// Falls back to the main camera of whichever camera collection is active.
		if (tCam == null) tCam = CameraManager.Instance.main;
		if (tCam == null) return;
		thisCamera.fieldOfView = tCam.fieldOfView;
	}
}
