/*
 * Marks a transform as one lens debris spot; its localPosition and localScale drive the quad in
 * the mask. It hooks into LensDebris through static callbacks, in Awake during play and in
 * OnEnable in the editor, so it registers whenever the system initializes. OnDestroy removes the
 * callbacks.
 */
using UnityEngine;

public class LensDebrisProjector : MonoBehaviour
{
	[HideInInspector]
	public Vector3 screenPos;

	public LensDebrisProjectorStyle style;

	public bool screenSpace;

	private float m_Intensity;

	public float scaleMultiplier = 1f;

	public float intensity => m_Intensity;

	/// <summary>
	/// A zero or negative x scale counts as inactive.
	/// </summary>
	public bool isActive => base.transform.localScale.x > 0f;

	private void Awake()
	{
		if (Application.isPlaying)
		{
			LensDebris.RegisterCallbacks(Register, Unregister);
		}
	}

	private void OnEnable()
	{
		if (!Application.isPlaying)
		{
			LensDebris.RegisterCallbacks(Register, Unregister);
		}
	}

	private void OnDestroy()
	{
		LensDebris.UnregisterCallbacks(Register, Unregister);
	}

	private void Register(LensDebris lensDebris)
	{
		lensDebris.RegisterProjector(this);
	}

	private void Unregister(LensDebris lensDebris)
	{
		lensDebris.UnregisterProjector(this);
	}
}
