/*
 * Drives one animated muzzle-flash effect per helper node under the parent. Initialize takes a
 * pooled effect for each transform whose name contains muzzleFlashNodeName and sets it to fire the
 * OnFire animator trigger. TriggerEffect fires every held effect together, and Uninitialize
 * returns them all to the pool and drops the array.
 */
using UnityEngine;
using System;

[Serializable]
public class MuzzleFlashEffect
{
    const string k_MuzzleFlashNodeName = "Hlpr_MuzzleFlash";
    const string k_AnimationTrigger = "OnFire";

    public string muzzleFlashNodeName = k_MuzzleFlashNodeName;
    public ParticleEffect.Settings settings = new ParticleEffect.Settings()
	{
		particleEffectPoolKey = "MuzzleFlash",
		duration = 0f
	};

    AnimatedParticleEffect[] m_ParticleEffects;

    /// <summary>
    /// Returns null before Initialize or after Uninitialize; otherwise the first loop counts the
    /// non-null slots and the new array is sized to that count before being filled with effect root
    /// transforms.
    /// </summary>
    public Transform[] muzzleTransforms
    {
        get
        {
            Transform[] muzzleTransforms = null;
            if (m_ParticleEffects != null)
            {
                int numMuzzleTransforms = 0;
                for (int i = 0; i < m_ParticleEffects.Length; i++)
                {
                    if (m_ParticleEffects[i] != null)
                    {
                        numMuzzleTransforms++;
                    }
                }

                muzzleTransforms = new Transform[numMuzzleTransforms];
                for (int i = 0; i < muzzleTransforms.Length; i++)
                {
                    if (m_ParticleEffects[i] != null)
                    {
                        muzzleTransforms[i] = m_ParticleEffects[i].root.transform;
                    }
                }
            }
            return muzzleTransforms;
        }
    }

	public void Initialize(GameObject parent)
	{
        Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
        if (allTransforms != null && allTransforms.Length > 0)
        {
            // Matching is by substring, so nodes such as Hlpr_MuzzleFlash_L and Hlpr_MuzzleFlash_R
            // would both get an effect; the array has one slot per match.
            Transform[] muzzleFlashParents = Array.FindAll(allTransforms, t => t.name.Contains(muzzleFlashNodeName));
            m_ParticleEffects = new AnimatedParticleEffect[muzzleFlashParents.Length];
            for (int i = 0; i < m_ParticleEffects.Length; i++)
            {
                ParticleEffect effect = ParticleEffectsPool.GetEffect(settings);
                // A pooled effect that is not an AnimatedParticleEffect leaves its slot null, and
                // null slots are skipped when triggering and cleaning up.
                if (effect != null && effect is AnimatedParticleEffect)
                {
                    AnimatedParticleEffect animEffect = effect as AnimatedParticleEffect;
                    animEffect.trigger = k_AnimationTrigger;
                    animEffect.isTrigger = true;
                    animEffect.SetParent(muzzleFlashParents[i], false, true);
                    m_ParticleEffects[i] = animEffect;
                }
            }
        }
	}
		
	public void Uninitialize()
	{
		if (m_ParticleEffects != null) {
            for (int i = 0; i < m_ParticleEffects.Length; i++)
            {
                if (m_ParticleEffects[i] != null)
                {
                    ParticleEffectsPool.ReturnEffect(m_ParticleEffects[i]);
                    m_ParticleEffects[i] = null;
                }
            }
            m_ParticleEffects = null;
		}
	}

    public void TriggerEffect()
	{
        if (m_ParticleEffects != null)
        {
            for (int i = 0; i < m_ParticleEffects.Length; i++)
            {
                if (m_ParticleEffects[i] != null)
                {
                    m_ParticleEffects[i].Trigger();
                }
            }
        }
	}
}
