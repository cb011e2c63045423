// Replacement for the maker's StringParticleAnimator (text messages that float up the screen): keeps the live messages; nothing is drawn or animated here.
using System.Collections.Generic;
using UnityEngine;

public class StringParticleAnimator : MonoBehaviour
{
    readonly List<KeyValuePair<string, Vector2>> m_Particles = new List<KeyValuePair<string, Vector2>>();

    /// <summary>Starts a text particle at a screen position.</summary>
    public void FireParticle(string text, Vector2 screenPosition)
    {
        m_Particles.Add(new KeyValuePair<string, Vector2>(text, screenPosition));
    }

    /// <summary>Removes every live text particle.</summary>
    public void KillAllParticles()
    {
        m_Particles.Clear();
    }
}
