/*
 * Shows an animated glint on a weapon bone, sized per trigger. Initialize finds the bone named
 * parentBoneName, takes a pooled AnimatedParticleEffect set to play the WeaponGlint state, and
 * caches its renderer plus the material's _MinScreenSize and _Scale. TriggerEffect writes scaled
 * copies of those values through a MaterialPropertyBlock before playing.
 */
using UnityEngine;
using System;

[Serializable]
public class WeaponGlintEffect
{
    const string k_WeaponGlintAnimationState = "WeaponGlint";
	
	public ParticleEffect.Settings settings = new ParticleEffect.Settings ()
	{
		particleEffectPoolKey = "WeaponGlint",
		duration = 0f
	};
	public string parentBoneName;

    AnimatedParticleEffect m_ParticleEffect = null;

    MaterialPropertyBlock m_PropertyBlock;
    Renderer m_Renderer;
    /// <summary>
    /// Cached base values; every trigger scales from these, so repeated triggers do not compound.
    /// </summary>
    float m_BaseGlint;
    float m_BaseScale;

    public void Initialize(GameObject parent)
	{
        if(parent != null && !string.IsNullOrEmpty(parentBoneName))
        {
            Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
            Transform glintTransform = Array.Find(allTransforms, t => t.name == parentBoneName);
            if (glintTransform != null)
            {
                ParticleEffect effect = ParticleEffectsPool.GetEffect(settings);
                if (effect != null && effect is AnimatedParticleEffect)
                {
                    m_ParticleEffect = effect as AnimatedParticleEffect;
                    m_ParticleEffect.stateName = k_WeaponGlintAnimationState;
                    m_ParticleEffect.isTrigger = false;
                    m_ParticleEffect.SetParent(glintTransform, false, true);
                    m_PropertyBlock = new MaterialPropertyBlock();
                    m_Renderer = m_ParticleEffect.root.GetComponent<Renderer>();
                    m_Renderer.SetPropertyBlock(m_PropertyBlock);
                    m_BaseGlint = m_Renderer.material.GetFloat("_MinScreenSize");
                    m_BaseScale = m_Renderer.material.GetFloat("_Scale");
                }
            }
        }		
	}
		
	public void Uninitialize()
	{
		if (m_ParticleEffect != null) {
            ParticleEffectsPool.ReturnEffect(m_ParticleEffect);
			m_ParticleEffect = null;
            m_Renderer = null;
            m_PropertyBlock = null;
            m_BaseGlint = 0f;
            m_BaseScale = 1f;
		}
    }

    public void TriggerEffect(float glintSizeMod)
    {
        if (m_ParticleEffect != null)
        {
            // Both values are scaled by glintSizeMod and clamped to 0..1, e.g. a base of 0.4 with
            // a modifier of 3 gives 1.2, clamped to 1.
            float adjustedMinSize = Mathf.Clamp(m_BaseGlint * glintSizeMod, 0, 1.0f);
            float adjustedScale = Mathf.Clamp(m_BaseScale * glintSizeMod, 0, 1.0f);
            m_PropertyBlock.SetFloat("_MinScreenSize", adjustedMinSize);
            m_PropertyBlock.SetFloat("_Scale", adjustedScale);
            m_Renderer.SetPropertyBlock(m_PropertyBlock);
            m_ParticleEffect.Trigger();
        }
    }

    public void InterruptEffect()
    {
        if (m_ParticleEffect != null)
        {
            // Stops the animator and hides the glint at once; does nothing if Initialize found no
            // bone or no animated effect.
            m_ParticleEffect.Deactivate();
        }
    }
}
