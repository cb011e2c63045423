/*
 * Camera image effect that applies depth of field and, on high device quality, bloom, followed by
 * a final composite pass of the weapon post effect shader. Shaders are looked up in Awake.
 * Materials are built in OnRenderImage whenever the dirty flag was set by OnEnable or OnValidate,
 * and destroyed in OnDisable, so re-enabling always rebuilds them. Update also turns the whole
 * camera on or off according to device quality.
 */
using UnityEngine;
using HfxCore;

/// <summary>
///  Uses valify & blur shader to set the gun materials
/// </summary>
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class WeaponPostEffect : MonoBehaviour
{

    /// <summary>
    /// Pass indices into the depth of field shader: 0 builds the mask, and 1 combines it with the
    /// source.
    /// </summary>
    private const int k_DofMaskPass = 0;
    private const int k_DofCombinePass = 1;
    private const int k_DofBlurPass = 5;

    /// <summary>
    /// DeviceQuality runs High 0, Medium 1, Low 2, so the camera stays on while the device value is
    /// at or below this one; Medium keeps it on for High and Medium but off for Low.
    /// </summary>
    [Tooltip("Required Quality Level for effects to be applied.")]
    public DeviceQuality minimumQualityLevel = DeviceQuality.Low;

    public bool doDepthOfField = true;
    public bool doBloom = true;

    private Camera m_Camera;

    private Shader m_WeaponPostEffectShader;

    // Create a field to Store the Holds Weapon Post Effect Material
    private Material m_WeaponPostEffectMaterial;

    // Create a field to Store Blur shader in
    private Shader m_BlurShader;

    // Create a field to Store the Holds Blur Material
    private Material m_BlurMaterial;

    // Create a private field to Store DepthOfField shader in
    private Shader m_DofShader;

    private Material m_DofMaterial;

    // Blur Radius Parameter.
    public float blurAmount = 1.5f;

    // Declare Parmater that control the amount the image is blurred
    public float minClip = 0.3f;
    /// <summary>
    /// Together with minClip, sent to the DoF material as the in-focus depth start and end.
    /// </summary>
    public float maxClip = 10.0f;

    // Declare number used to control the how many times the image is Downscaled.
    [Range(1, 4)]
    public int quality = 3;

    // Control the blur offset.
    [Range(0.0f, 0.007f)]
    public float blurRadius = 0.007f;

    /// <summary>
    /// Sent to the weapon material as _BloomMultiplier.
    /// </summary>
    [Range(0.0f, 10f)]
    public float Multi = 1.5f;

    // Declare Parameter that control the amount the image is multiplied by
    [Range(0, 1)]
    public float minRange = 0.5f;

    // Declare Parameter that control the amount the image is multiplied by
    [Range(0, 1)]
    public float maxRange = 1f;

    /// <summary>
    /// Sent as _InFocusFalloff only by GenerateMaterials, not by SetProperties.
    /// </summary>
    [Range(0.001f, 1f)]
    public float falloff = 0.2f;

    // flag for dirty data.
    private bool m_Dirty = false;

    public bool showBloomTex = false;

    void Awake()
    {
        m_BlurShader = Shader.Find("GalleLix/PostEffects/GaussianBlur");
        m_WeaponPostEffectShader = Shader.Find("GalleLix/PostEffects/WeaponPostEffects");
        m_DofShader = Shader.Find("GalleLix/PostEffects/DepthOfField");
    }

    void OnDestroy()
    {
        m_BlurShader = null;
        m_DofShader = null;
        m_WeaponPostEffectShader = null;
    }

    void OnEnable()
    {
        m_Dirty = true;
    }

    void OnDisable()
    {
        CleanupMaterials();
    }

	void Update()
	{
		// This switches the Camera itself, not just the effect, so below the minimum quality the
		// camera renders nothing.
		m_Camera.enabled = (minimumQualityLevel >= DeviceLODManager.Quality);
	}

    // Use this for initialization
    void Start()
    {
        // Start runs before the first Update, so Update can rely on the cached camera.
        m_Camera = GetComponent<Camera>();
		m_Camera.enabled = (minimumQualityLevel >= DeviceLODManager.Quality);
    }

    private void GenerateMaterials()
    {
        m_BlurMaterial = new Material(m_BlurShader);
        m_BlurMaterial.name = "Blur Material";
        // DontSave keeps the material out of saved scenes and from being unloaded automatically,
        // so CleanupMaterials has to destroy it.
        m_BlurMaterial.hideFlags = HideFlags.DontSave;

        m_BlurMaterial.SetFloat("_BlurRadius", blurRadius);

        m_WeaponPostEffectMaterial = new Material(m_WeaponPostEffectShader);
        m_WeaponPostEffectMaterial.name = "Weapon Post Effect Material";
        m_WeaponPostEffectMaterial.hideFlags = HideFlags.DontSave;

        m_WeaponPostEffectMaterial.SetFloat("_BloomMultiplier", Multi);
        m_WeaponPostEffectMaterial.SetFloat("_minRange", minRange);
        m_WeaponPostEffectMaterial.SetFloat("_maxRange", maxRange);

        m_DofMaterial = new Material(m_DofShader);
        m_DofMaterial.name = "DOF Material";
        m_DofMaterial.hideFlags = HideFlags.DontSave;

        m_DofMaterial.SetFloat("_SampleDistance", blurAmount);
        m_DofMaterial.SetFloat("_InFocusDepthStart", minClip);
        m_DofMaterial.SetFloat("_InFocusDepthEnd", maxClip);
        m_DofMaterial.SetFloat("_InFocusFalloff", falloff);
    }

    public void SetProperties()
    {
        // Does nothing until all three materials exist, so calls made before the first render
        // after enabling are lost.
        if (m_BlurMaterial != null && m_WeaponPostEffectMaterial != null && m_DofMaterial != null)
        {
            m_BlurMaterial.SetFloat("_BlurRadius", blurRadius);
            m_WeaponPostEffectMaterial.SetFloat("_BloomMultiplier", Multi);
            m_WeaponPostEffectMaterial.SetFloat("_minRange", minRange);
            m_WeaponPostEffectMaterial.SetFloat("_maxRange", maxRange);
            m_DofMaterial.SetFloat("_SampleDistance", blurAmount);
            m_DofMaterial.SetFloat("_InFocusDepthStart", minClip);
            m_DofMaterial.SetFloat("_InFocusDepthEnd", maxClip);
        }
    }

    private void CleanupMaterials()
    {
        UnityHelper.SmartDestroy(ref m_BlurMaterial);
        UnityHelper.SmartDestroy(ref m_DofMaterial);
        UnityHelper.SmartDestroy(ref m_WeaponPostEffectMaterial);
    }

    // flag as dirty.
    void OnValidate()
    {
        // Inspector edits mark the materials to be rebuilt on the next render.
        m_Dirty = true;
    }

    private void BloomPass(RenderTexture src, RenderTexture bloomTexture, RenderTexture threshTexture)
    {

        if (doBloom)
        {
            // Pass 0 writes the source into threshTexture, which then becomes the bloom working
            // buffer.
            Graphics.Blit(src, threshTexture, m_WeaponPostEffectMaterial, 0);
            float blurRad = blurRadius;

            // Each iteration runs blur passes 0 and 1 from threshTexture through bloomTexture and
            // back, halving the radius: quality 3 with 0.007 gives 0.007, 0.0035 and 0.00175.
            for (int i = 0; i < quality; i++)
            {
                m_BlurMaterial.SetFloat("_BlurRadius", blurRad);
                Graphics.Blit(threshTexture, bloomTexture, m_BlurMaterial, 0);
                Graphics.Blit(bloomTexture, threshTexture, m_BlurMaterial, 1);
                blurRad /= 2;
            }

            // _BloomTex is only updated while doBloom is on; otherwise the composite keeps
            // whatever texture was bound before.
            m_WeaponPostEffectMaterial.SetTexture("_BloomTex", threshTexture);
        }
    }

    private void DepthOfFieldPass(RenderTexture src, RenderTexture dest, RenderTexture maskedDepthTex)
    {
        if (doDepthOfField)
        {
            // The mask is bound as _ProcessedDepthTexture and read by the combine pass; with DoF
            // off, src is copied unchanged.
            Graphics.Blit(src, maskedDepthTex, m_DofMaterial, k_DofMaskPass);
            m_DofMaterial.SetTexture("_ProcessedDepthTexture", maskedDepthTex);
            Graphics.Blit(src, dest, m_DofMaterial, k_DofCombinePass);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }

    // Called by camera to apply image effect.
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if ((doBloom || doDepthOfField))
        {
            if (m_Dirty)
            {
                // The flag is cleared first, and the old materials are destroyed before new ones
                // replace them.
                m_Dirty = false;
                CleanupMaterials();
                GenerateMaterials();
            }


            // Both temporaries match the source size and are released again before the method
            // returns each frame.
            RenderTexture maskedTexture = RenderTexture.GetTemporary(src.width, src.height, 0, RenderTextureFormat.Default);
            RenderTexture temp1 = RenderTexture.GetTemporary(src.width, src.height);
            DepthOfFieldPass(src, temp1, maskedTexture);
			
            //if using exclusive/high shaders use weaponPost
            if (DeviceLODManager.Quality == DeviceQuality.High)
            {
                RenderTexture temp2 = RenderTexture.GetTemporary(src.width, src.height, 0, RenderTextureFormat.Default);
                // maskedTexture is reused as bloom scratch space because the DoF combine has
                // already consumed it.
                BloomPass(src, maskedTexture, temp2);
                Graphics.Blit(temp1, dest, m_WeaponPostEffectMaterial, 2);
                RenderTexture.ReleaseTemporary(temp2);
            }
            else
            {
                // Below High quality the composite runs without a fresh bloom texture.
                Graphics.Blit(temp1, dest, m_WeaponPostEffectMaterial, 2);
            }
            
            RenderTexture.ReleaseTemporary(temp1);



            RenderTexture.ReleaseTemporary(maskedTexture);
        }
        else
        {
            // With both effects off, the image passes straight through and no materials are built.
            Graphics.Blit(src, dest);
        }
    }

}
