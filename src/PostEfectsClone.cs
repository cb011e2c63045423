/*
 * Lets an extra camera reuse the scene's PostEffects. On enable it registers itself as the
 * lens-debris mask camera. Before culling it refreshes three of the effects, and it renders by
 * blitting through the shared combined material.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class PostEfectsClone : MonoBehaviour
{
	private PostEffects m_PostEffects = null;
	private Camera		m_Camera = null;

	private void OnEnable()
	{
		m_Camera		= GetComponent<Camera>();
		m_PostEffects	= FindObjectOfType<PostEffects>() as PostEffects;
		m_PostEffects.lensDebris.SetMaskCamera(m_Camera);
	}

	private void OnDisable()
	{
		if (m_Camera != null && m_PostEffects != null && m_PostEffects.lensDebris != null)
			m_PostEffects.lensDebris.SetMaskCamera(null);
	}

	private void OnDestroy()
	{
		m_PostEffects	= null;
		m_Camera		= null;
	}

	private void OnPreCull()
	{
		m_PostEffects.lensDebris.Update();
		m_PostEffects.colorCorrection.Update();
		m_PostEffects.damageIndicator.Update();
	}

	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, m_PostEffects.postEffectsMaterial);
	}
}
