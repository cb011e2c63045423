/*
 * Reveals a UI text one character at a time by cutting its generated mesh. ModifyMesh keeps only
 * the first lineFill fraction of the six-vertex character quads and records how many quads the
 * full text had. AnimateFill steps lineFill from 0 towards 1 by one character every typeTime
 * seconds. The lineFill setter marks the vertices dirty, so each step rebuilds the mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextRoll : BaseMeshEffect
{
    private const int k_vertsPerQuad = 6;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_LineFill = 1f;

    [SerializeField]
    private float typeTime;

    private List<UIVertex> list = new List<UIVertex>();

    private float numChars = -1f;

    public bool testMe;

    private IEnumerator animator;

    public float lineFill
    {
        get
        {
            return m_LineFill;
        }
        set
        {
            value = Mathf.Clamp01(value);
            if (m_LineFill != value)
            {
                m_LineFill = value;
                base.graphic.SetVerticesDirty();
            }
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }
        vh.GetUIVertexStream(list);
        vh.Clear();
        numChars = (float)(list.Count / k_vertsPerQuad);
        // Example: 60 vertices are 10 quads; with lineFill 0.35 the product 3.5 truncates to 3, so
        // 18 vertices are kept.
        int keptVertexCount = (int)(numChars * lineFill) * k_vertsPerQuad;
        list.RemoveRange(keptVertexCount, list.Count - keptVertexCount);
        vh.AddUIVertexTriangleStream(list);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (testMe)
        {
            AnimateFill();
        }
        lineFill = 1f;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Stopping mid-animation restores the full text.
        if (animator != null)
        {
            StopCoroutine(animator);
            lineFill = 1f;
            animator = null;
        }
    }

    public Coroutine AnimateFill()
    {
        if (animator != null)
        {
            StopCoroutine(animator);
        }
        animator = _AnimateFill();
        return StartCoroutine(animator);
    }

    private IEnumerator _AnimateFill()
    {
        // With testMe set, the reveal repeats until testMe is cleared.
        do
        {
            // Waits until ModifyMesh has run at least once, since numChars stays at -1 before
            // that.
            while (numChars < 0f)
            {
                yield return 0;
            }
            float i = 0f;
            lineFill = 0f;
            float t = 0f;
            while (i < numChars)
            {
                lineFill = i / numChars;
                while (t < typeTime)
                {
                    t += Time.deltaTime;
                    yield return 1;
                }
                // Carries leftover time into the next character, so long frames do not add up to
                // extra delay.
                t -= typeTime;
                i += 1f;
            }
            lineFill = 1f;
            yield return 0;
        }
        while (testMe);
        yield return 0;
    }
}
