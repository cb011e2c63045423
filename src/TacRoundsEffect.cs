/*
 * Keeps a small ring of pooled tac-round effects so several hits can play at once. Slots start
 * empty, TriggerEffect fills the current slot from the pool on demand and advances the index, and
 * Tick returns finished effects so their slots refill on next use.
 */
using UnityEngine;
using System;

[Serializable]
public class TacRoundsEffect
{
	public ParticleEffect.Settings settings = new ParticleEffect.Settings ()
	{
		particleEffectPoolKey = "TacRounds",
		duration = 2f
	};
    public int tacRoundsParticlesPoolSize = 4;

	ParticleEffect[] m_ParticleEffects;
	int m_EffectsIndex;

	public void Initialize(GameObject parent)
	{
		// The pool size fixes the ring length; until Initialize runs, TriggerEffect and Tick do
		// nothing.
		m_ParticleEffects = new ParticleEffect[tacRoundsParticlesPoolSize];
		m_EffectsIndex = 0;
	}
		
	public void Uninitialize()
	{
		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; ++i)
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

	public void TriggerEffect(Vector3 position, Transform parent = null)
	{
		if (m_ParticleEffects != null) {
			if (m_ParticleEffects[m_EffectsIndex] == null)
            {
				m_ParticleEffects[m_EffectsIndex] = ParticleEffectsPool.GetEffect (settings);
			}
			if (m_ParticleEffects [m_EffectsIndex] != null)
            {
				ParticleEffect effect = m_ParticleEffects[m_EffectsIndex];
				effect.SetParent (parent, false, false);
				Transform particleTransform = effect.root.transform;
				particleTransform.position = position;
				effect.Trigger ();
				// The index wraps: with 4 slots, slot 3 is followed by slot 0, whose effect is
				// reused if still playing. The index moves only when an effect was obtained.
				m_EffectsIndex = (m_EffectsIndex + 1) % m_ParticleEffects.Length;
			}
		}
	}

	public void Tick()
	{
		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; ++i) {
				if (m_ParticleEffects[i] != null) {
					if (m_ParticleEffects[i].isFinished) {
						ParticleEffectsPool.ReturnEffect(m_ParticleEffects[i]);
						m_ParticleEffects[i] = null;
					} else {
						m_ParticleEffects[i].Tick();
					}
				}
			}
		}
	}
}
