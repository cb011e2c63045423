/*
 * Slows time to a tenth and sets interpolation on all child rigidbodies, inactive included, to
 * watch ragdolls.
 */
using UnityEngine;

public class RagdollTestComponent : MonoBehaviour {

	// Use this for initialization

	public void Awake()
	{
		Time.timeScale = .1f;
		RigidbodyInterpolation interp = RigidbodyInterpolation.Interpolate;
		var bods = gameObject.GetComponentsInChildren<Rigidbody>(true);
		foreach(var b in bods)
		{
			b.interpolation = interp;
		}
	}
}
