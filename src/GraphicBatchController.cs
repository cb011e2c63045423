/*
 * Applies one color, alpha or cross-fade to a group of UI graphics at once. Awake gathers the
 * group from child graphics (when m_getAllChildGraphics is set) plus the extra list. Each setter
 * then walks that cached list and skips entries that are null or disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphicBatchController : MonoBehaviour
{
    [SerializeField]
    private List<Graphic> m_additionalGraphics = new List<Graphic>();

    [SerializeField]
    private bool m_getAllChildGraphics = true;

    private List<Graphic> m_allGraphics = new List<Graphic>();

    private void Awake()
    {
        m_allGraphics.Clear();

        if (m_getAllChildGraphics)
        {
            // GetComponentsInChildren includes this object's own graphics and by default skips
            // inactive children, so graphics activated later are missing unless listed in
            // m_additionalGraphics.
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                m_allGraphics.Add(graphic);
            }
        }

        // A graphic found as a child and also listed here is stored twice and gets each change
        // twice.
        for (int i = 0; i < m_additionalGraphics.Count; ++i)
        {
            m_allGraphics.Add(m_additionalGraphics[i]);
        }
    }

    public void SetColor(Color c)
    {
        foreach (Graphic graphic in m_allGraphics)
        {
            if (graphic != null && graphic.enabled)
            {
                graphic.color = c;
            }
        }
    }

    public void SetAlpha(float a)
    {
        foreach (Graphic graphic in m_allGraphics)
        {
            if (graphic != null && graphic.enabled)
            {
                Color c = graphic.color;
                c.a = a;
                graphic.color = c;
            }
        }
    }

    public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
    {
        foreach (Graphic graphic in m_allGraphics)
        {
            if (graphic != null && graphic.enabled)
            {
                graphic.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
            }
        }
    }

    public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
    {
        foreach (Graphic graphic in m_allGraphics)
        {
            if (graphic != null && graphic.enabled)
            {
                graphic.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
            }
        }
    }
}
