/*
 * Holds one pooled final-blood particle effect per character, taken at Initialize and returned at
 * Uninitialize.
 */
using UnityEngine;
using System;

[Serializable]
public class FinalBloodEffect
{
	public ParticleEffect.Settings settings = new ParticleEffect.Settings()
	{
		particleEffectPoolKey = "FinalBloodEffect",
		duration = 0f
	};

	ParticleEffect m_ParticleEffect = null;

	public void Initialize(GameObject parent)
	{
		ParticleEffect effect = ParticleEffectsPool.GetEffect(settings);
		if (effect != null) {
			effect.SetParent(parent.transform, false, false);
			m_ParticleEffect = effect;
		}
	}
		
	public void Uninitialize()
	{
		if (m_ParticleEffect != null) {
			ParticleEffectsPool.ReturnEffect(m_ParticleEffect);
			m_ParticleEffect = null;
		}
	}

	public void TriggerEffect(Vector3 position, Transform parent = null, Vector3? normal = null)
	{
		if (m_ParticleEffect != null) {
			// Each trigger moves the same instance: it is reparented, placed at the position and,
			// when a normal is given, turned so its forward axis points along the normal;
			// otherwise it keeps its previous rotation.
			m_ParticleEffect.SetParent(parent, false, false);
			Transform particleTransform = m_ParticleEffect.root.transform;
			particleTransform.position = position;
			if (normal.HasValue) {
				particleTransform.rotation = Quaternion.LookRotation(normal.Value);
			}
			m_ParticleEffect.Trigger();
		}
	}
}
