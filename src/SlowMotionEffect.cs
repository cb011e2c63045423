/*
 * Shows streak particles on a character while slow motion is on. Initialize takes one pooled large
 * streak per name in largeStreakParentBoneNames and one small streak per name in
 * smallStreakParentBoneNames, parents each to the bone found by that name, and subscribes
 * ToggleEffect to SlowMotionData.slowMotionToggled. Uninitialize returns the streaks to the pool
 * and unsubscribes.
 */
using UnityEngine;
using System;

[Serializable]
public class SlowMotionEffect
{
	public ParticleEffect.Settings largeStreakSettings = new ParticleEffect.Settings ()
	{
		particleEffectPoolKey = "LargeSlowMotionStreak",
		duration = 0f
	};
	public ParticleEffect.Settings smallStreakSettings = new ParticleEffect.Settings ()
	{
		particleEffectPoolKey = "SmallSlowMotionStreak",
		duration = 0f
	};

    public string[] largeStreakParentBoneNames = new string[]{ "Reference" };
    public string[] smallStreakParentBoneNames = new string[]{ "Bn_Forearm_L", "Bn_Forearm_R" };

    ParticleEffect[] m_LargeStreaks;
    ParticleEffect[] m_SmallStreaks;

    public void Initialize(GameObject parent)
	{
		SpawnStreakParticleEffects(parent);

		// Uninitialize must undo this subscription; otherwise the event keeps calling this
		// instance after the character is gone.
		SlowMotionData.slowMotionToggled += ToggleEffect;
	}

	public void Uninitialize()
	{
		CleanupStreakParticles();

		SlowMotionData.slowMotionToggled -= ToggleEffect;
	}

	/// <summary>
	/// Turning on calls Trigger on every existing streak and turning off calls Deactivate, so the
	/// same method serves both the event and CharacterEffects.ToggleSlowMotionEffect.
	/// </summary>
	public void ToggleEffect(bool isOn)
	{
		if (m_LargeStreaks != null) {
			for (int i = 0; i < m_LargeStreaks.Length; ++i)
            {
				if (m_LargeStreaks[i] != null)
                {
					if (isOn)
                    {
						m_LargeStreaks[i].Trigger();
					}
					else
                    {
						m_LargeStreaks[i].Deactivate();
					}
				}
			}
		}

		if (m_SmallStreaks != null)
        {
			for (int i = 0; i < m_SmallStreaks.Length; ++i)
            {
				if (m_SmallStreaks[i] != null)
                {
					if (isOn)
                    {
						m_SmallStreaks[i].Trigger();
					}
					else
                    {
						m_SmallStreaks[i].Deactivate();
					}
				}
			}
		}
	}

	void SpawnStreakParticleEffects(GameObject parent)
	{
        // Arrays are sized by the name lists, e.g. the two default forearm names give two small
        // streaks; a slot stays null if the pool had no effect.
        m_LargeStreaks = new ParticleEffect[largeStreakParentBoneNames.Length];
        for (int i = 0; i < m_LargeStreaks.Length; i++)
        {
            Transform largeStreakTransform = Utils.RecursiveFind(parent.transform, largeStreakParentBoneNames[i]);
            ParticleEffect largeStreak = ParticleEffectsPool.GetEffect(largeStreakSettings);
            if (largeStreak != null)
            {
                largeStreak.SetParent (largeStreakTransform, false, false);
                m_LargeStreaks[i] = largeStreak;
            }
        }

        m_SmallStreaks = new ParticleEffect[smallStreakParentBoneNames.Length];
        for (int i = 0; i < m_SmallStreaks.Length; i++)
        {
            Transform smallStreakTransform = Utils.RecursiveFind(parent.transform, smallStreakParentBoneNames[i]);
            ParticleEffect smallStreak = ParticleEffectsPool.GetEffect(smallStreakSettings);
            if (smallStreak != null)
            {
                smallStreak.SetParent (smallStreakTransform, false, false);
                m_SmallStreaks[i] = smallStreak;
            }
        }
	}

	void CleanupStreakParticles()
	{
		// Every slot is handed back to the pool before the arrays are dropped, so a later
		// ToggleEffect finds nothing to toggle.
		if (m_LargeStreaks != null)
        {
            for (int i = 0; i < m_LargeStreaks.Length; i++)
            {
                ParticleEffectsPool.ReturnEffect(m_LargeStreaks[i]);
                m_LargeStreaks[i] = null;
            }
			m_LargeStreaks = null;
		}

		if (m_SmallStreaks != null)
        {
            for (int i = 0; i < m_SmallStreaks.Length; i++)
            {
                ParticleEffectsPool.ReturnEffect(m_SmallStreaks[i]);
                m_SmallStreaks[i] = null;
            }
			m_SmallStreaks = null;
		}
	}
}
