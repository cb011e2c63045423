/*
 * Animates a projected blood pool by writing a clamped, curve-driven spread value into a copy of
 * the projector's material that belongs to this instance alone. Initialize must run before
 * StartBleeding. StartBleeding saves the projector's ignoreLayers, applies new ones and starts the
 * animation. Update then raises the spread each frame until it reaches the cap, and Uninitialize
 * puts back the original material and the saved layers and destroys the copy.
 */
using UnityEngine;
using HfxCore;

[RequireComponent(typeof(Projector))]
public class BloodPool : MonoBehaviour
{
    /// <summary>
    /// Upper bound for the spread; reaching it ends the animation.
    /// </summary>
    private const float k_MaxPoolSpread = 0.9f;

    public AnimationCurve bleedAnimation;

    private Projector m_Projector;
    private bool m_IsStarted;
    private float m_PoolSpread;
    private float m_AnimationTime;
    private Material m_MaterialCopy;
    private Material m_OldMaterial;
    private int m_OldIgnoreLayers;

    public void Initialize()
    {
        m_IsStarted = false;
        m_Projector = GetComponent<Projector>();

        // Make a copy of the material so each blood pool can have its own spread.
        m_OldMaterial = m_Projector.material;
        m_MaterialCopy = new Material(m_OldMaterial);
        m_MaterialCopy.hideFlags = HideFlags.DontSaveInEditor | HideFlags.HideAndDontSave;
        m_Projector.material = m_MaterialCopy;

        m_Projector.material.SetFloat("_PoolSpread", 0f);
    }

    public void Uninitialize()
    {
        // Restore the projector.
        m_Projector.ignoreLayers = m_OldIgnoreLayers;
        m_Projector.material = m_OldMaterial;
        m_OldMaterial = null;

        // Destroy the material copy.
        UnityHelper.SmartDestroy(ref m_MaterialCopy);
    }

    public void StartBleeding(int ignoreLayers)
    {
        m_PoolSpread = 0;
        m_AnimationTime = 0;
        m_IsStarted = true;
        m_OldIgnoreLayers = m_Projector.ignoreLayers;
        m_Projector.ignoreLayers = ignoreLayers;
    }

    private void Update()
    {
        if (m_IsStarted)
        {
            // Animate the blood pool spread.
            m_AnimationTime += Time.deltaTime;

            // Curve time is in scaled seconds; for example, a curve value of 1.3 is clamped to
            // 0.9, which stops the animation below.
            float newSpread = Mathf.Clamp(bleedAnimation.Evaluate(m_AnimationTime), 0, k_MaxPoolSpread);
            // SetFloat is skipped on frames where the clamped value has not changed, such as after
            // the curve flattens.
            if (newSpread != m_PoolSpread)
            {
                m_PoolSpread = newSpread;

                // Animate the blood pool.
                m_MaterialCopy.SetFloat("_PoolSpread", m_PoolSpread);
            }

            if (m_PoolSpread >= k_MaxPoolSpread)
            {
                m_IsStarted = false;
            }
        }
    }
}
