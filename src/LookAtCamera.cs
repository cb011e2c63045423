/*
 * Turns the object every frame to face, or with flip to face away from, the camera manager's
 * position. The x, y and z flags zero that part of the direction first.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	public bool flip;

	public bool x;

	public bool y;

	public bool z;

	protected virtual void Update()
	{
		if (CameraManager.Instance != null && CameraManager.Instance.transform != null)
		{
			Vector3 cameraDir = GetCameraDir();
			if (x)
			{
				cameraDir.x = 0f;
			}
			// Zeroing y leaves a horizontal direction, so the object only turns about the vertical
			// axis.
			if (y)
			{
				cameraDir.y = 0f;
			}
			if (z)
			{
				cameraDir.z = 0f;
			}
			base.transform.rotation = Quaternion.LookRotation(cameraDir);
		}
	}

	protected Vector3 GetCameraDir()
	{
		float sign = (!flip) ? 1f : (-1f);
		return (CameraManager.Instance.transform.position - base.transform.position) * sign;
	}
}
