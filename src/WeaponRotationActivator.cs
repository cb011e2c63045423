/*
 * Cycles weapon poses while this object is enabled and resets the pose on disable, when a
 * controller exists.
 */
using UnityEngine;

public class WeaponRotationActivator : MonoBehaviour
{
	public void OnEnable()
	{
		if (WeaponRotationControl.Instance != null)
		{
			WeaponRotationControl.Instance.CyclePoses();
		}
	}

	public void OnDisable()
	{
		if (WeaponRotationControl.Instance != null)
		{
			WeaponRotationControl.Instance.ResetPose();
		}
	}
}
