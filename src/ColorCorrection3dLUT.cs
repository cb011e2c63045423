/*
 * Drives the 3D colour-lookup part of the shared post-effects material. After a quality-passing
 * Initialize, m_CurrentLut points at either the normal or the blood LUT, and the material is
 * rewritten only when that choice changes. DisplayBloodImpact starts a countdown of
 * bloodImpactDuration seconds. While the countdown is positive, Update selects the blood LUT, then
 * falls back to the normal one.
 */
using UnityEngine;

[System.Serializable]
public class ColorCorrection3dLUT 
{
	private Material m_Material = null;
	private bool m_Initialized = false;

	private Texture3D m_CurrentLut = null;

	[SerializeField]
	private Texture3D m_ColorCorrection = null;

	[SerializeField]
	private Texture3D m_BloodCorrection = null;

	public float bloodImpactDuration = 0.0f;

	private float m_BloodImpactTimer = 0.0f;

	public DeviceQuality minimumQualitySetting = DeviceQuality.Low;

	public Texture3D colorCorrection
	{
		get { return m_ColorCorrection; }
		set
		{
			m_ColorCorrection = value;
			SwapLut(m_ColorCorrection);
		}
	}

	public void Initialize(PostEffects postEffects, Material material)
	{
		if (DeviceLODManager.Quality <= minimumQualitySetting)
		{
			m_Material = material;

			// Clearing the current LUT forces the following SwapLut to write the material even if
			// the same texture was used before.
			m_CurrentLut = null;
			SwapLut(m_ColorCorrection);

			Shader.EnableKeyword("POSTEFFECTS_CLUT");

			m_Initialized = true;
		}
		else
		{
			Shader.DisableKeyword("POSTEFFECTS_CLUT");
		}
	}

	public void Uninitialize()
	{
		m_CurrentLut = null;
		m_Material = null;
	}

	public void DisplayBloodImpact()
	{
		m_BloodImpactTimer = bloodImpactDuration;
	}

	public void Update()
	{
		if (m_Initialized)
		{
			if (m_BloodImpactTimer > 0)
			{
				m_BloodImpactTimer -= Time.deltaTime;
				SwapLut(m_BloodCorrection);
			}
			else
			{
				SwapLut(m_ColorCorrection);
			}
		}
	}

	private void SwapLut(Texture3D newLut)
	{
		// The swap is skipped when there is no material or the LUT is unchanged. This keeps
		// per-frame Update calls from resetting the material every frame.
		if (m_Material != null && m_CurrentLut != newLut)
		{
			m_CurrentLut = newLut;
			UpdateMaterial();
		}
	}

	private void UpdateMaterial()
	{
		float sizeNormalizer = m_CurrentLut.height;
		Vector2 vector;
		// For a 16x16x16 LUT this gives _ScaleOff = (15/16, 0.5/16) = (0.9375, 0.03125).
		vector.x = (sizeNormalizer - 1f) / m_CurrentLut.width;
		vector.y = 0.5f / m_CurrentLut.width;

		m_Material.SetVector("_ScaleOff", vector);
		m_Material.SetTexture("_ClutTex", m_CurrentLut);
	}
}
