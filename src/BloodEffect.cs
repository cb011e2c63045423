/*
 * Keeps a small fixed ring of pooled particle effects for blood hits. Initialize sizes the ring,
 * and TriggerEffect fills the next slot from ParticleEffectsPool when that slot is empty, then
 * places and plays the effect. Tick advances live effects and hands finished ones back to the
 * pool, and Uninitialize returns everything still held. Slots are reused in round-robin order, so
 * at most bloodParticlesPoolSize effects play at once.
 */
using UnityEngine;

[System.Serializable]
public class BloodEffect
{
    public ParticleEffect.Settings settings = new ParticleEffect.Settings()
    {
        particleEffectPoolKey = "BloodEffect",
        duration = 2f
    };

    [Tooltip("Set the initial size of the pool... so we dont create new particles per shot")]
    public int bloodParticlesPoolSize = 4;

    /// <summary>
    /// Ring of effects taken from ParticleEffectsPool, where a null slot holds nothing. The whole
    /// array is null before Initialize and after Uninitialize, and then TriggerEffect and Tick do
    /// nothing.
    /// </summary>
    private ParticleEffect[] m_ParticleEffects;
    private int m_BloodIndex = 0;

    public void Initialize(GameObject parent)
    {
        // Slots start empty, and an effect is fetched only when a trigger first reaches that slot.
        m_ParticleEffects = new ParticleEffect[bloodParticlesPoolSize];
        m_BloodIndex = 0;
    }

    public void Uninitialize()
    {
        if (m_ParticleEffects != null)
        {
            for (int index = 0; index < m_ParticleEffects.Length; ++index)
            {
                if (m_ParticleEffects[index] != null)
                {
                    ParticleEffectsPool.ReturnEffect(m_ParticleEffects[index]);
                    m_ParticleEffects[index] = null;
                }
            }

            m_ParticleEffects = null;
        }

        m_BloodIndex = 0;
    }

    public void TriggerEffect(Vector3 position, Transform parent = null)
    {
        if (m_ParticleEffects != null)
        {
            // If the slot still holds an effect, even one still playing, that effect is reused as
            // it is: it is moved to the new position and triggered again.
            if (m_ParticleEffects[m_BloodIndex] == null)
            {
                m_ParticleEffects[m_BloodIndex] = ParticleEffectsPool.GetEffect(settings);
            }

            if (m_ParticleEffects[m_BloodIndex] != null)
            {
                ParticleEffect currentEffect = m_ParticleEffects[m_BloodIndex];
                
                currentEffect.SetParent(parent, true, false);
                Transform currentTransform = currentEffect.root.transform;
                currentTransform.position = position;
                
                currentEffect.Trigger();

                // The index advances only after a successful trigger. With a size of 4 the slots
                // go 0, 1, 2, 3, 0, so a fifth hit reuses slot 0.
                m_BloodIndex = (m_BloodIndex + 1) % bloodParticlesPoolSize;
            }
        }
    }

    public void Tick()
    {
        if (m_ParticleEffects != null)
        {
            for (int index = 0; index < m_ParticleEffects.Length; ++index)
            {
                if (m_ParticleEffects[index] != null)
                {
                    if (m_ParticleEffects[index].isFinished)
                    {
                        // Finished effects go back to the pool.
                        ParticleEffectsPool.ReturnEffect(m_ParticleEffects[index]);
                        m_ParticleEffects[index] = null;
                    }
                    else
                    {
                        // An effect is returned on the first Tick after it reports isFinished,
                        // which empties its slot for a fresh fetch on a later trigger.
                        m_ParticleEffects[index].Tick();
                    }
                }
            }
        }
    }
}
