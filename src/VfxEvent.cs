/*
 * Binds one pooled particle effect, plus an optional GameObject, to a named event. Init fetches
 * the effect from ParticleEffectsPool and parents it. CleanupEvent returns it to the pool, and
 * Tick forwards to the effect's timer. ToggleParticles starts the effect, resetting it first if a
 * previous run finished, or asks it to wind down while its particles play out.
 */
using UnityEngine;

[System.Serializable]
public class VfxEvent 
{
	public enum EventBehaviors {
		EnableOnTrigger   = 0,
		DisableOnTrigger  = 1,
	}

	public string eventName;
	
	[Tooltip("Optional helper node to parent the particle to, relative to a given root transform")]
	protected bool triggered = false;
	
	protected ParticleEffect m_ParticleEffect = null;

	// Optional Transform to Enable/Disable afterwards [mostly used by LayerParticleEvents calling unity1.0 particlesystems]
	public ParticleEffect.Settings particleEffect;
	public GameObject optionalGameObject;

	public EventBehaviors eventBehavior = EventBehaviors.EnableOnTrigger;

	public GameObject Root { get { return m_ParticleEffect == null ? null : m_ParticleEffect.root; }}

	public virtual void Init(Transform parent, bool worldPositionStays = false, bool worldOrientationStays = false, bool searchForDefaultNode = true)
	{
		m_ParticleEffect = ParticleEffectsPool.GetEffect(particleEffect);
		if (m_ParticleEffect != null) {
			// World placement is kept while reparenting, then position and rotation are zeroed
			// separately as requested, so with the defaults the effect sits on the parent's
			// origin.
			m_ParticleEffect.SetParent(parent, true, searchForDefaultNode);
			if (!worldPositionStays) {
				m_ParticleEffect.root.transform.localPosition = Vector3.zero;
			}
			if (!worldOrientationStays) {
				m_ParticleEffect.root.transform.localEulerAngles = Vector3.zero;
			}
		}
		triggered = false;
	}

	public void CleanupEvent()
	{
		ParticleEffectsPool.ReturnEffect(m_ParticleEffect);
	}

	public virtual void Tick(float value = 0.0f)
	{
		if (m_ParticleEffect != null) {
			m_ParticleEffect.Tick();
		}
	}

	public void AssignDuration(float duration)
	{
		if (m_ParticleEffect != null) {
			// The new duration applies on the next Trigger, which copies it into the timer.
			m_ParticleEffect.settings.duration = duration;
		}
	}	

	public void ToggleParticles(bool toggle)
	{
		if (m_ParticleEffect == null) {
			return;
		}

		if (toggle) {
			// Reset particle system.
			if (m_ParticleEffect.isFinished) {
				m_ParticleEffect.Reset();
			}
			m_ParticleEffect.Trigger();

		} else if (!m_ParticleEffect.isFinished) {
			// Safe to deactivate since particle system is still active.
			m_ParticleEffect.Deactivate(true);
		}
	}

	protected void ToggleTransform(bool toggle)
	{
		if (optionalGameObject != null) {
			optionalGameObject.gameObject.SetActive(toggle);
		}
	}	
}
