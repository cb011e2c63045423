/*
 * Runs the thermal-vision post effect for the camera it sits on. Enabling it switches the current
 * SniperCameraCollection to a colour clear, turns thermal mode on and turns LaserFlare and
 * PostEffects off; disabling reverses this and destroys the effect materials. Enabling and
 * inspector edits set a dirty flag, and the next OnRenderImage rebuilds the blur and distortion
 * materials and pushes the gradient lookup texture and colours as global shader values. Every
 * frame it then randomizes the noise and distortion uniforms, advances a global time, and runs
 * optional blur passes and a distortion pass into the destination.
 */
using HfxCore;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ThermalVision : MonoBehaviour
{
    /// <summary>
    /// Horizontal resolution of the gradient lookup texture, so each gradient is sampled at 128
    /// evenly spaced points.
    /// </summary>
    private const int k_GradientTextureWidth = 128;

    [Header("Environment Colors")]
    public Gradient enemyThermalGradient;
    public Gradient alliesThermalGradient;
    public Gradient envThermalGradient;
    public Gradient highlightThermalGradient;

    [Range(0f, 100f)]
    public float envHighlightIntensity;

    [Range(0f, 1f)]
    public float envSharpness;

    [HideInInspector]
    public float pulseSpeed;

    [HideInInspector]
    public float pulseEdgeWidth = 0.02f;

    [HideInInspector]
    public Color pulseDarkColor = Color.black;

    [HideInInspector]
    public Color pulseEdgeColor = Color.blue;

    [HideInInspector]
    public float pulseEnvFadeSpeed = 1.4f;

    [HideInInspector]
    public float pulseCharacterFadeSpeed = 1f;

    [HideInInspector]
    public float distortionIntensityMin = 0.1f;

    [HideInInspector]
    public float distortionIntensityMax = 0.2f;

    [HideInInspector]
    public float distortionGrainSize = 2f;

    [HideInInspector]
    public float noiseIntensityMin = 0.1f;

    [HideInInspector]
    public float noiseIntensityMax = 0.2f;

    [HideInInspector]
    public float noiseGrainSize = 2f;

    [HideInInspector]
    [Range(0f, 0.007f)]
    public float blurOffset = 0.007f;

    public Color upperRimColor;

    [HideInInspector]
    public Texture2D noiseTexture2D;

    [HideInInspector]
    public bool distort = true;

    [HideInInspector]
    public int blurCount = 2;

    private Shader m_ThermalShader;
    private Shader m_DistortionShader;
    private Shader m_BlurShader;
    private Material m_DistortionMat;
    private Material m_BlurMaterial;
    /// <summary>
    /// Set by OnEnable and OnValidate, and cleared once OnRenderImage has rebuilt the materials and
    /// globals, so edits take effect on the next rendered frame.
    /// </summary>
    private bool m_Dirty;
    private Texture2D m_ThermalTexture2D;
    /// <summary>
    /// Seconds accumulated while enabled. It is reset to zero on each enable and exposed to shaders
    /// as _ThermalTime.
    /// </summary>
    private float m_Time;

    private void Awake()
    {
        // Shaders are looked up once here. OnEnable passes m_ThermalShader on, which relies on
        // Awake having run first.
        m_BlurShader = Shader.Find("VallaraHfx/PostEffects/GaussianBlur");
        m_ThermalShader = Shader.Find("VallaraHfx/PostEffects/Thermal/ThermalVision");
        m_DistortionShader = Shader.Find("VallaraHfx/PostEffects/Thermal/ThermalVisionDistortion");
    }

    private void OnDestroy()
    {
        m_BlurShader = null;
        m_ThermalShader = null;
        m_DistortionShader = null;
    }

    private void OnEnable()
    {
        m_Dirty = true;

        // Disable/enable all camera components for a flare. 
        var main = CameraManager.Instance.current as SniperCameraCollection;
        if (main != null)
        {
            main.SetClearFlags(CameraClearFlags.Color);
            main.ToggleThermal(m_ThermalShader, "Thermal", true);
            main.ToggleComponent<LaserFlare>(false);
            main.ToggleComponent<PostEffects>(false);
        }

        m_Time = 0f;
    }

    private void OnDisable()
    {
        // The materials are destroyed here and recreated only through the dirty path, which
        // OnEnable re-arms.
        CleanupMaterials();

        // Restore all camera components after a flare. 
        var main = CameraManager.Instance.current as SniperCameraCollection;
        if (main != null)
        {
            main.SetClearFlags(CameraClearFlags.Skybox);
            main.ToggleThermal(m_ThermalShader, "Thermal", false);
            main.ToggleComponent<LaserFlare>(true);
            main.ToggleComponent<PostEffects>(true);
        }
    }

    private void OnValidate()
    {
        m_Dirty = true;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // This block runs before the per-frame uniform updates, which write to m_DistortionMat.
        // After a disable, that material exists again only once this block has run.
        if (m_Dirty)
        {
            m_Dirty = false;
            CleanupMaterials();
            GenerateMaterials();
            SetGlobalProperties();
        }

        UpdateThermalDistortionUniforms();
        UpdateThermalTime();

        RenderTexture temp0 = RenderTexture.GetTemporary(src.width, src.height);
        RenderTexture temp1 = RenderTexture.GetTemporary(src.width, src.height);

        // next is what the following pass reads. after is where each blur ends: temp1, unless the
        // last blur writes straight to dest.
        RenderTexture next = src;
        RenderTexture after = temp1;

        bool hasBlit = false;

        // Blur runs only at Medium device quality; other quality levels go straight to distortion
        // or a plain copy.
        if (DeviceLODManager.Quality == DeviceQuality.Medium)
        {
            // Each iteration blurs with pass 0 into temp0, then with pass 1 into after. Example
            // with blurCount 2 and distortion on: src to temp0 to temp1, then temp1 to temp0 to
            // temp1, then distortion from temp1 into dest.
            for (int i = 0; i < blurCount; ++i)
            {
                // Without distortion the final blur must land in dest itself; with blurCount 2 the
                // second iteration goes temp1 to temp0 to dest.
                if (!distort && i + 1 == blurCount)
                {
                    after = dest;
                }

                Graphics.Blit(next, temp0, m_BlurMaterial, 0);
                Graphics.Blit(temp0, after, m_BlurMaterial, 1);

                next = after;

                hasBlit = true;
            }
        }

        if (distort)
        {
            Graphics.Blit(next, dest, m_DistortionMat, 0);
            hasBlit = true;
        }

        // A plain copy keeps dest filled when neither blur nor distortion ran, for example at
        // non-Medium quality with distort off.
        if (!hasBlit)
        {
            Graphics.Blit(next, dest);
        }

        RenderTexture.ReleaseTemporary(temp1);
        RenderTexture.ReleaseTemporary(temp0);
    }

    private void GenerateMaterials()
    {
        m_DistortionMat = new Material(m_DistortionShader);
        m_DistortionMat.hideFlags = HideFlags.DontSave;
        m_DistortionMat.SetTexture("_NoiseTex", noiseTexture2D);

        m_BlurMaterial = new Material(m_BlurShader);
        m_BlurMaterial.hideFlags = HideFlags.DontSave;
        m_BlurMaterial.SetFloat("_BlurRadius", blurOffset);
    }

    private void CleanupMaterials()
    {
        UnityHelper.SmartDestroy(ref m_DistortionMat);
        UnityHelper.SmartDestroy(ref m_BlurMaterial);
    }

    /// <summary>
    /// Builds one row per gradient, with point filtering and clamping so neighbouring rows and the
    /// two ends do not blend.
    /// </summary>
    private Texture2D GenerateTextureFromGradients(Gradient[] gradients)
    {
        var texture = new Texture2D(k_GradientTextureWidth, gradients.Length, TextureFormat.RGBA32, false);
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.hideFlags = HideFlags.DontSave;
        texture.filterMode = FilterMode.Point;

        for (int j = 0; j < gradients.Length; j++)
        {
            for (int w = 0; w < texture.width; w++)
            {
                // k runs from 0 to 127/128, about 0.992, so the gradient's key at 1 is never
                // sampled exactly.
                float k = w / (float)texture.width;

                var color = gradients[j].Evaluate(k);
                texture.SetPixel(w, j, color);
            }
        }

        texture.Apply();

        return texture;
    }

    private void SetGlobalProperties()
    {
        // Array order fixes the row: enemy 0, allies 1, environment 2 and highlight 3, matching
        // the V values set below.
        m_ThermalTexture2D = GenerateTextureFromGradients(new[]
        {
            enemyThermalGradient,
            alliesThermalGradient,
            envThermalGradient,
            highlightThermalGradient
        });

        Shader.SetGlobalTexture("_ThermalLookupTex", m_ThermalTexture2D);
        // With four rows each covers a quarter of V, so 0, 0.26, 0.51 and 0.76 fall in rows 0 to
        // 3. Adding or removing a gradient changes the row height, and these values must follow.
        Shader.SetGlobalFloat("_EnemiesGradientV", 0f);
        Shader.SetGlobalFloat("_SquadGradientV", 0.26f);
        Shader.SetGlobalFloat("_EnvironmentGradientV", 0.51f);
        Shader.SetGlobalFloat("_HighlightGradientV", 0.76f);
        Shader.SetGlobalColor("_RimUpColor", upperRimColor);
        Shader.SetGlobalColor("_ThermalDarkColor", pulseDarkColor);
        Shader.SetGlobalColor("_ThermalEdgeColor", pulseEdgeColor);
        Shader.SetGlobalFloat("_ThermalHighlightIntensity", envHighlightIntensity);
        Shader.SetGlobalFloat("_ThermalEnvironmentSharpness", envSharpness);
        Shader.SetGlobalVector("_ThermalPulseSettings", new Vector4(pulseSpeed, pulseEdgeWidth, pulseEnvFadeSpeed, pulseCharacterFadeSpeed));
    }

    private void UpdateThermalDistortionUniforms()
    {
        // The scale is the number of noise tiles across the screen divided by the grain size. For
        // a 1920-pixel-wide screen, a 256-pixel noise texture and grain 2, that gives 1920/256 *
        // 0.5 = 3.75. This needs noiseTexture2D to be assigned.
        float invNoiseGrainSize = 1f / noiseGrainSize;
        // A fresh intensity and random offsets each frame make the grain change every frame
        // instead of staying fixed.
        float noiseIntensity = UnityEngine.Random.Range(noiseIntensityMin, noiseIntensityMax);
        float invDistortionGrainSize = 1f / distortionGrainSize;
        float distortionIntensity = UnityEngine.Random.Range(distortionIntensityMin, distortionIntensityMax);

        m_DistortionMat.SetFloat("_NoiseIntensity", noiseIntensity);
        m_DistortionMat.SetVector("_NoiseOffsetScale", new Vector4(UnityEngine.Random.value,
            UnityEngine.Random.value,
            Screen.width / (float)noiseTexture2D.width * invNoiseGrainSize,
            Screen.height / (float)noiseTexture2D.height * invNoiseGrainSize));

        m_DistortionMat.SetFloat("_DistortionIntensity", distortionIntensity);
        m_DistortionMat.SetVector("_DistortionOffsetScale", new Vector4(UnityEngine.Random.value,
            UnityEngine.Random.value,
            Screen.width / (float)noiseTexture2D.width * invDistortionGrainSize,
            Screen.height / (float)noiseTexture2D.height * invDistortionGrainSize));
    }

    private void UpdateThermalTime()
    {
        // Time.deltaTime follows the game's time scale, so the shader clock slows and pauses with
        // it.
        m_Time += Time.deltaTime;
        Shader.SetGlobalFloat("_ThermalTime", m_Time);
    }
}
