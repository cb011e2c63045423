/*
 * Manages a group of pooled particle effects described by serialized settings entries. Init takes
 * one effect per entry from ParticleEffectsPool and parents it under the given transform or its
 * default particles node. It can also trigger them all at once. Update ticks each effect and
 * reports whether all have finished, and Uninit hands every effect back to the pool. Entries the
 * pool cannot supply stay null and are skipped throughout.
 */
using UnityEngine;

[System.Serializable]
public class ParticleEffects 
{
	public ParticleEffect.Settings[] particleEffects;

	private ParticleEffect[] m_ParticleEffects;
	
	public bool isFinished 
	{ 
		get {
			// Null slots are ignored, so a group whose effects all failed to load counts as
			// finished.
			bool isFinished = true;
			for (int i = 0; i < m_ParticleEffects.Length; i++) {
				ParticleEffect pe = m_ParticleEffects[i];
				if (pe != null) {
					isFinished &= pe.isFinished;
				}
			}
			return isFinished;
		}
	}

	public void Init(Transform parent = null, bool trigger = false) 
	{
		m_ParticleEffects = new ParticleEffect[particleEffects.Length];
		for (int i = 0; i < m_ParticleEffects.Length; i++) {
			ParticleEffect pe = ParticleEffectsPool.GetEffect(particleEffects[i]);
			if (pe != null) {
				pe.SetParent(parent, false, true);// Effect.SetParent ensures parent becomes a node that has particle reference
				m_ParticleEffects[i] = pe;
			}
		}

		if (trigger) Trigger();
	}

	public void Uninit() 
	{
		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; i++) {
				ParticleEffectsPool.ReturnEffect(m_ParticleEffects[i]);
				m_ParticleEffects[i] = null;
			}
		}
	}

	public bool Update()
	{ 
		bool isFinished = true;

		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; i++) {
				ParticleEffect pe = m_ParticleEffects[i];
				if (pe != null) {
					pe.Tick();
					isFinished &= pe.isFinished;
				}
			}
		}

		return isFinished; 
	}

	public void Trigger()
	{
		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; i++) {
				ParticleEffect pe = m_ParticleEffects[i];
				if (pe != null) {
					m_ParticleEffects[i].Trigger();
				}
			}
		}
	}

	public void DeactivateParticles(bool waitUntilFinished = true)
	{
		if (m_ParticleEffects != null) {
			for (int i = 0; i < m_ParticleEffects.Length; i++) {
				ParticleEffect pe = m_ParticleEffects[i];
				if (pe != null) {
					m_ParticleEffects[i].Deactivate(waitUntilFinished);
				}
			}
		}
	}
}
