// Replacement for the maker's greyscale camera image effect: keeps whether it is on and its strength; no image is processed here.
using UnityEngine;

public class Greyscale : MonoBehaviour
{
    bool m_IsOn;
    float m_Strength;

    /// <summary>Turns the effect on or off.</summary>
    public void ToggleEffect(bool on)
    {
        m_IsOn = on;
    }

    /// <summary>How grey the picture is, from 0 (colour) to 1 (grey).</summary>
    public void SetStrength(float strength)
    {
        m_Strength = Mathf.Clamp01(strength);
    }
}
