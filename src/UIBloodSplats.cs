/*
 * Shows pooled blood-splat UI quads at given positions and fades them out over time.
 * DisplayBloodSplat picks an unused quad from BloodSplatQuads, or reclaims the oldest active one,
 * and gives it a random scale, rotation and display time before recording it in m_ActiveSplats.
 * Each frame, Update lowers every entry's remaining time, scales its alpha by the fraction left,
 * and hides and drops it once time runs out. Awake must run before either method, since it creates
 * the lists they share.
 */
using GameClient.PersistentData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBloodSplats : MonoBehaviour
{
    [Tooltip("Blood splat objects")]
    public List<GameObject> BloodSplatQuads;

    [Tooltip("(x = Min, y = Max) scaling")]
    public Vector2 ScaleRange;

    [Tooltip("(x = Min, y = Max) time to display a blood splat")]
    public Vector2 DisplayTime;

    /// <summary>
    /// Splats on screen in the order they were shown, so index 0 is the oldest.
    /// </summary>
    private List<BloodDisplay> m_ActiveSplats;
    /// <summary>
    /// Scratch list, rebuilt on every call, holding the quads that are not in m_ActiveSplats.
    /// </summary>
    private List<GameObject> m_AvailableQuads;

    [Tooltip("Alpha %")]
    public float InitialAlpha = 1f;

    void Awake()
    {
        m_ActiveSplats = new List<BloodDisplay>(BloodSplatQuads.Count);
        m_AvailableQuads = new List<GameObject>(m_ActiveSplats.Count);
    }

    void OnDestroy()
    {
        m_ActiveSplats.Clear();
        m_ActiveSplats = null;

        m_AvailableQuads.Clear();
        m_AvailableQuads = null;
    }

    public void DisplayBloodSplat(float x, float y, bool overrideAngle = false, float angle = 0f)
    {
        // Nothing is shown or recorded when the profile has blood turned off.
        if (PlayerProfile.Instance.bloodOn)
        {
            m_AvailableQuads.Clear();

            for (int i = 0; i < BloodSplatQuads.Count; i++)
            {
                bool found = false;

                for (int j = 0; j < m_ActiveSplats.Count; j++)
                {
                    found |= (m_ActiveSplats[j].quad == BloodSplatQuads[i]);
                }

                if (!found)
                {
                    m_AvailableQuads.Add(BloodSplatQuads[i]);
                }
            }

            // When every quad is in use, the oldest splat is taken over and restarted.
            if (m_AvailableQuads.Count == 0)
            {
                m_AvailableQuads.Add(m_ActiveSplats[0].quad);
                m_ActiveSplats.RemoveAt(0);
            }

            BloodDisplay display = new BloodDisplay();
            display.TimeLeft = display.Time = Random.Range(DisplayTime.x, DisplayTime.y);
            display.quad = m_AvailableQuads[Random.Range(0, m_AvailableQuads.Count)];

            float bloodScale = Random.Range(ScaleRange.x, ScaleRange.y);

            // Inputs are scaled by half the screen size, so x of 1 on a 1920-pixel-wide screen
            // becomes 960 in local units.
            x = x * Screen.width * 0.5f;
            y = y * Screen.height * 0.5f;

            display.quad.transform.localScale = new Vector3(bloodScale, bloodScale, 1f);

            if (overrideAngle)
            {
                display.quad.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
            }
            else
            {
                // The integer overload returns whole degrees from 0 to 359.
                display.quad.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360)));
            }

            display.quad.transform.localPosition = new Vector3(x, y, display.quad.transform.localPosition.z);
            display.quad.SetActive(true);

            Image image = display.quad.GetComponent<Image>();
            image.color = new Color(1f, 1f, 1f, InitialAlpha);
            display.image = image;

            m_ActiveSplats.Add(display);
        }
    }

    void Update()
    {
        // Walking backwards lets RemoveAt run without skipping the next entry.
        for (int i = m_ActiveSplats.Count - 1; i >= 0; i--)
        {
            m_ActiveSplats[i].TimeLeft -= Time.deltaTime;

            float alpha = 0f;

            if (m_ActiveSplats[i].TimeLeft > 0f)
            {
                // Fades linearly: with Time 2, TimeLeft 0.5 and InitialAlpha 1, the alpha is 0.25.
                alpha = (InitialAlpha * m_ActiveSplats[i].TimeLeft / m_ActiveSplats[i].Time);
            }

            m_ActiveSplats[i].image.color = new Color(1f, 1f, 1f, alpha);

            if (m_ActiveSplats[i].TimeLeft < 0f)
            {
                m_ActiveSplats[i].quad.SetActive(false);
                m_ActiveSplats.RemoveAt(i);
            }
        }
    }

    private class BloodDisplay
    {
        public float Time;
        public float TimeLeft;
        public GameObject quad;
        public Image image;
    }
}
