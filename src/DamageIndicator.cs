/*
 * Supplies the damage-indicator part of the shared post-effects material. When quality allows, it
 * enables POSTEFFECTS_DAMAGE_INDICATOR and writes _EffectFadeDistance and _Color. UpdateWidth and
 * UpdateAlpha change their inputs and rewrite the material immediately, while Update does nothing.
 */
using UnityEngine;

[System.Serializable]
public class DamageIndicator 
{
	private Material m_Material = null;
	private bool m_Initialized = false;

	public DeviceQuality minimumQualitySetting = DeviceQuality.Low;

	public Color color = Color.red;
	public Vector2 effectWidth = new Vector2(1.0f, 0.5f);
	
	[SerializeField, Range(0, 1)]
	private float m_Alpha = 1.0f;

	public DamageIndicator()
	{
		m_Initialized = false;
	}

	private Vector2 effectFadeDistance
	{
		get
		{
			// When both widths are equal, y is set to 0.5 before the division; this writes back to
			// the field. Example: x = 1, y = 0.5, alpha = 1 gives (1², (1 / -0.5)²) = (1, 4).
			if ((effectWidth.y - effectWidth.x) == 0)
				effectWidth.y = 0.5f;

			float originSquare = effectWidth.x;
			float endSquare = m_Alpha / (effectWidth.y - effectWidth.x);

			return new Vector2(originSquare * originSquare, endSquare * endSquare);
		}
	}

	public void Initialize(PostEffects postEffects, Material material)
	{
		if (DeviceLODManager.Quality <= minimumQualitySetting)
		{
			m_Material = material;

			Shader.EnableKeyword("POSTEFFECTS_DAMAGE_INDICATOR");
			m_Initialized = true;

			UpdateMaterial();
		}
		else
		{
			Shader.DisableKeyword("POSTEFFECTS_DAMAGE_INDICATOR");
		}
	}

	public void Uninitialize()
	{
		m_Material = null;
		m_Initialized = false;
	}

	public void UpdateWidth(float width)
	{
		effectWidth.x = width;
		UpdateMaterial();
	}

	public void UpdateAlpha(float alpha)
	{
		m_Alpha = alpha;
		UpdateMaterial();
	}

	public void Update()
	{
	}

	private void UpdateMaterial()
	{
		// Calls before Initialize or after Uninitialize leave the material untouched.
		if (m_Initialized)
		{
			m_Material.SetVector("_EffectFadeDistance", effectFadeDistance);
			m_Material.SetColor("_Color", color);
		}
	}
}
