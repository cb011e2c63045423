/*
 * Drives the _Intensity of a scoped muzzle flash material for a short time after each shot. A
 * caller sets isFired and calls Update every frame. Update picks one random intensity per flash,
 * keeps it for duration seconds, then writes 0 and clears isFired. Initialize must come before the
 * first fired Update, because Update writes to the material without a null check.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SniperScopedMuzzleFlashController
{
    private const string k_intensityString = "_Intensity";
    
    public float duration = 0.06f;
    public float minIntensity = 0.5f;
    public float maxIntensity = 1f;

    [HideInInspector] public bool isFired;

    /// <summary>
    /// A value of -1 means no intensity has been picked for the current flash yet.
    /// </summary>
    private float m_Intensity = -1f;
    private float m_CurrentDuration;
    private Material m_MuzzleFlashMaterial;

    private Texture2D m_TextureOverride;

    public void Initialize(ref Material material)
    {
        m_MuzzleFlashMaterial = material;
        UpdateMaterialTexture();
    }
    
    public void Uninitialize()
    {
        m_MuzzleFlashMaterial = null;
    }

    public void Cleanup()
    {
        m_TextureOverride = null;
    }

    public void SetMuzzleFlashTexture(Texture2D muzzleTexture)
    {
        m_TextureOverride = muzzleTexture;
        UpdateMaterialTexture();
    }

    /// <summary>
    /// Applies the override texture, which may be null, to the material's _MainTex. It does nothing
    /// until a material has been set.
    /// </summary>
    private void UpdateMaterialTexture()
    {
        if (m_MuzzleFlashMaterial != null)
        {
            m_MuzzleFlashMaterial.SetTexture("_MainTex", m_TextureOverride);
        }
    }

    public void Update()
    {
        if (isFired)
        {
            float _Intensity = m_Intensity;
            // Only the first frame of a flash picks a value. Later frames reuse m_Intensity and
            // skip the material write.
            if (_Intensity == -1f)
            {
                _Intensity = Random.Range(minIntensity, maxIntensity);
            }

            m_CurrentDuration += Time.deltaTime;
            // With duration 0.06 at 60 fps (about 0.0167 s per frame), the fourth fired update
            // brings the total to about 0.067, which switches the flash off, so it shows for three
            // frames.
            if (m_CurrentDuration > duration)
            {
                m_CurrentDuration = 0;
                isFired = false;
                m_MuzzleFlashMaterial.SetFloat(k_intensityString, 0f);
                m_Intensity = -1;
            }
            else if (_Intensity != m_Intensity)
            {
                m_Intensity = _Intensity;
                m_MuzzleFlashMaterial.SetFloat(k_intensityString, m_Intensity);
            }
        }
    }
}
