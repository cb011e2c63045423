/*
 * Plays a particle effect through an Animator on its root object. Initialization zeroes the root's
 * local pose so it sits exactly on its parent, caches the Animator and hides the root. Trigger
 * shows the root, then either fires the named trigger or plays the named state depending on
 * isTrigger, and starts the timer. Deactivate stops the Animator, hides the root and stops the
 * timer.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class AnimatedParticleEffect : ParticleEffect
{
	Animator m_Animator;

    public string stateName = String.Empty;
    public string trigger = String.Empty;
    public bool isTrigger = true;

    protected override void InitParticleEffects()
    {
        if (m_Root != null)
        {
            m_Root.transform.localPosition = Vector3.zero;
            m_Root.transform.localRotation = Quaternion.identity;
            m_Animator = m_Root.GetComponent<Animator>();
            m_Root.SetActive(false);
        }
        ResetTimer();
    }

    protected override void UninitParticleEffects()
    {
        if (m_Animator != null)
        {
            m_Animator = null;
        }
        ResetTimer();
    }
		
	/// <summary>
	/// Does nothing when the root had no Animator at initialization, so the root stays hidden and
	/// no timer starts.
	/// </summary>
	public override void Trigger()
	{
        if (m_Animator != null)
        {
            m_Root.SetActive(true);
            if (isTrigger)
            {
                m_Animator.SetTrigger(trigger);
            }
            else
            {
                m_Animator.Play(stateName);
            }
            StartTimer();
        }
    }

    public override void Deactivate(bool waitUntilFinished = false)
    {
        if (m_Root != null && m_Root.activeSelf)
        {
            if (m_Animator != null)
            {
                m_Animator.Stop();
            }
            m_Root.SetActive(false);
            StopTimer();
        }
    }
}
