/*
 * Owns the combined post-effects material and the four effect objects that write into it. In play
 * mode, Awake builds the material from the PostEffectsPC shader, creates any missing effect, and
 * passes each one the same material; OnDestroy tears this down. Before each cull, the effects
 * update their material values. OnRenderImage blits through the material, or copies the image
 * straight through when not initialized.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class PostEffects : MonoBehaviour  
{
	public LensDebris lensDebris	= null;
	public DamageIndicator damageIndicator = null;
	public ColorCorrection3dLUT colorCorrection = null;
	public AmbientBloom ambientBloom = null;

	public Camera postEffectCamera			{ get { return m_Camera; } }
	public Material postEffectsMaterial		{ get { return m_CombinedPostEffectsMaterial; } }

	private Camera m_Camera = null;
	private Material m_CombinedPostEffectsMaterial = null;
	private Shader m_Shader = null;
	private bool m_Initialized = false;

	private void Awake()
	{
		// In edit mode Initialize is not called, so rendering stays a plain copy.
		if(Application.isPlaying)
			Initialize();
	}

	private void OnDestroy() 
	{
		Uninitialize();	
	}

	private void OnPreCull()
	{
		lensDebris.Update();
		colorCorrection.Update();
		damageIndicator.Update();
		ambientBloom.Update();
	}

	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		if(m_Initialized)
			Graphics.Blit(src, dest, m_CombinedPostEffectsMaterial);
		else
			Graphics.Blit(src, dest);
	}

	private void Initialize()
	{
		if (m_Initialized)
		{
			return;
		}

		m_Camera = GetComponent<Camera>();

		m_Shader = Shader.Find("VallaraHfx/PostEffects/PostEffectsPC");
		m_CombinedPostEffectsMaterial = new Material(m_Shader);
		// HideAndDontSave keeps the runtime material out of the hierarchy and saved scenes, which
		// is why Uninitialize destroys it explicitly.
		m_CombinedPostEffectsMaterial.hideFlags = HideFlags.HideAndDontSave;

		if (lensDebris == null)
		{
			lensDebris = new LensDebris();
		}

		if (colorCorrection == null)
		{
			colorCorrection = new ColorCorrection3dLUT();
		}

		if (damageIndicator == null)
		{
			damageIndicator = new DamageIndicator();
		}

		if (ambientBloom == null)
		{
			ambientBloom = new AmbientBloom();
		}

		lensDebris.Initialize(this, m_CombinedPostEffectsMaterial);
		colorCorrection.Initialize(this, m_CombinedPostEffectsMaterial);
		damageIndicator.Initialize(this, m_CombinedPostEffectsMaterial);
		ambientBloom.Initialize(this, m_CombinedPostEffectsMaterial);
		m_Initialized = true;
	}

	private void Uninitialize()
	{
		if(!m_Initialized)
			return;

		lensDebris.Uninitialize();
		colorCorrection.Uninitialize();
		damageIndicator.Uninitialize();
		ambientBloom.Uninitialize();

		HfxCore.UnityHelper.SmartDestroy<Material>(ref m_CombinedPostEffectsMaterial);
		m_Shader = null;
		m_Camera = null;
		m_Initialized = false;
	}
}
