/*
 * Post effect that blurs a downscaled copy of the camera image and combines it with the source in
 * a second shader. OnRenderImage builds the materials lazily whenever the dirty flag is set, which
 * OnEnable, OnValidate and SetWidth do, and OnDisable destroys them. Strength is pushed straight
 * into the live material, while width and blur offset take effect only at the next rebuild.
 */
using UnityEngine;
using HfxCore;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CircularBlur : MonoBehaviour
{
    [HideInInspector]
    public int depthTextureDiv;
    [HideInInspector]
    public Vector2 effectWidth = Vector2.one;
    [Range(0, 0.007f)]
    [HideInInspector]
    public float blurOffset = 0.007f;

    private Shader m_EffectShader;
    private Material m_EffectMat;
    private bool m_Dirty;

    private Shader m_BlurShader;
    private Material m_BlurMaterial;

    [SerializeField, Range(0, 1)]
    private float m_Strength = 1.0f;

    public float strength
    {
        get { return m_Strength; }
        set 
        { 
            m_Strength = value;
            if (m_EffectMat != null)
            {
                // Writes through to the live material; before the materials exist,
                // GenerateMaterials picks the value up instead.
                m_EffectMat.SetFloat("_Strength", m_Strength);
            }
        }
    }

    private void Awake()
    {
        m_EffectShader = Shader.Find("VallaraHfx/PostEffects/SlowMotion/CircularBlur");
        m_BlurShader = Shader.Find("VallaraHfx/PostEffects/GaussianBlur");
    }

    private void OnDestroy()
    {
        m_EffectShader = null;
        m_BlurShader = null;
    }

    private void OnEnable()
    {
        // OnDisable destroyed the materials, so marking dirty makes the next render rebuild them.
        m_Dirty = true;
    }

    private void OnDisable()
    {
        CleanupMaterials();
    }

    public void SetWidth(float width)
    {
        // Only the x component changes, and the material keeps the old value until the rebuild
        // triggered by the dirty flag.
        effectWidth.x = width;
        
        m_Dirty = true;
    }

    private void OnValidate()
    {
        m_Dirty = true;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (m_Dirty)
        {
            m_Dirty = false;
            CleanupMaterials();
            GenerateMaterials();
            SetGlobalProperties();
        }

        // With a 1920x1080 source and a depthTextureDiv of 1, each buffer is 960x540.
        RenderTexture blurBuffer1 = RenderTexture.GetTemporary(src.width >> depthTextureDiv, src.height >> depthTextureDiv);
        RenderTexture blurBuffer2 = RenderTexture.GetTemporary(src.width >> depthTextureDiv, src.height >> depthTextureDiv);
        // Two rounds of pass 0 then pass 1 ping-pong between the buffers, so the final result
        // lands in blurBuffer2.
        Graphics.Blit(src, blurBuffer1, m_BlurMaterial, 0);
        Graphics.Blit(blurBuffer1, blurBuffer2, m_BlurMaterial, 1);
        Graphics.Blit(blurBuffer2, blurBuffer1, m_BlurMaterial, 0);
        Graphics.Blit(blurBuffer1, blurBuffer2, m_BlurMaterial, 1);

        m_EffectMat.SetTexture("_BlurredTex", blurBuffer2);
        Graphics.Blit(src, dest, m_EffectMat);
        // Released only after the final blit has read blurBuffer2 through the effect material.
        RenderTexture.ReleaseTemporary(blurBuffer2);
        RenderTexture.ReleaseTemporary(blurBuffer1);
    }

    private void GenerateMaterials()
    {
        m_EffectMat = new Material(m_EffectShader);
        // DontSave keeps these runtime materials out of the scene and assets, so CleanupMaterials
        // has to destroy them.
        m_EffectMat.hideFlags = HideFlags.DontSave;
        m_EffectMat.SetVector("_EffectFadeDistance", effectWidth);
        m_EffectMat.SetFloat("_Strength", strength);

        m_BlurMaterial = new Material(m_BlurShader);
        m_BlurMaterial.hideFlags = HideFlags.DontSave;
        m_BlurMaterial.SetFloat("_BlurRadius", blurOffset);
    }

    private void CleanupMaterials()
    {
        UnityHelper.SmartDestroy(ref m_EffectMat);
        UnityHelper.SmartDestroy(ref m_BlurMaterial);
    }

    private void SetGlobalProperties()
    {
    }
}
