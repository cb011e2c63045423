/*
 * Plays a full-screen slow-motion effect as three stages in order: an intro pulse, a looping
 * heartbeat and an outro pulse. Each stage is driven by its own curve and draws with one shared
 * material. Enabling marks the material dirty and restarts at the first stage, and the next
 * OnRenderImage rebuilds the material and stages. Each frame the current stage blits and reports
 * whether it is done; after the last stage the image passes through and the component disables
 * itself.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SlowMotion : MonoBehaviour
{
   
    [HideInInspector]
    public Vector2 effectWidth = Vector2.one;
    
    public Texture2D normalMap;
    public Texture2D hudTexture;
    public Color color;

    public AnimationCurve intro;
    public AnimationCurve heartbeat;
    public AnimationCurve outro;

    private StateRenderer[] m_States;
    private int m_CurrentState;

    private Shader m_Shader;
    private Material m_Material;

    /// <summary>
    /// Set by enabling and by inspector edits; OnRenderImage consumes it and rebuilds the material
    /// and stages before drawing.
    /// </summary>
    private bool m_Dirty;

    #region Unity Callbacks
    void Awake()
    {
        m_Shader = Shader.Find("VallaraHfx/PostEffects/SlowMotion/SlowMotionPulse");
    }

    void OnDestroy()
    {
        m_Shader = null;
    }

    void OnEnable()
    {
        m_Dirty = true;
        m_CurrentState = 0;
    }

    void OnDisable()
    {
        CleanupMaterials();
    }

    void OnValidate()
    {
        m_Dirty = true;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (m_Dirty)
        {
            m_Dirty = false;

            CleanupMaterials();
            GenerateMaterials();
        }

        // Past the last stage the image is copied unchanged and the component turns itself off,
        // which ends the effect.
        if (m_CurrentState >= m_States.Length)
        {
            Graphics.Blit(src, dest);
            enabled = false;
            return;
        }

        if (m_States[m_CurrentState].Render(src, dest))
            m_CurrentState++;
    }
    #endregion      // Unity Callbacks

    #region Helper Functions
    void GenerateMaterials()
    {
        m_Material = new Material(m_Shader);
        m_Material.hideFlags = HideFlags.DontSave;

        // Both widths are squared, then packed as a start and a reciprocal span: effectWidth (0.5,
        // 1) becomes (0.25, 1) and gives (0.25, 1/0.75 ≈ 1.33).
        Vector2 edges = new Vector2(effectWidth.x, effectWidth.y);
        edges.Scale(edges);

        Vector2 param = new Vector2(edges.x, 1 / (edges.y - edges.x));
        m_Material.SetVector("_EffectFadeDistance", param);
        m_Material.SetColor("_Color", color);
        m_Material.SetTexture("_NormalTex", normalMap);
        m_Material.SetTexture("_HudTex", hudTexture);

        if (hudTexture != null)
            m_Material.SetInt("_HudTexSize", hudTexture.width);

        // Stage order is fixed. The heartbeat never reports completion, so the outro is reached
        // only through DisableEffect.
        m_States = new StateRenderer[] { new Pulse(intro, m_Material, true), new Heartbeat(heartbeat, m_Material), new Pulse(outro, m_Material, false) };
    }

    void CleanupMaterials()
    {
        HfxCore.UnityHelper.SmartDestroy(ref m_Material);
        
        if (m_States != null)
        {
            for (int i = 0; i < m_States.Length; ++i)
                m_States[i] = null;

            m_States = null;
        }
    }
    #endregion      // Helper Functions

    #region External Functions

    /// <summary>
    /// If already enabled, calling OnEnable directly restarts from the intro and forces a rebuild;
    /// otherwise setting enabled triggers OnEnable.
    /// </summary>
    public void EnableEffect()
    {
        if (enabled)
            OnEnable();
        else
            enabled = true;
    }

    public void DisableEffect()
    {
        if (m_States != null)
        {
            // Jumps to the last stage, the outro, which plays its curve before the effect ends.
            int idx = m_States.Length - 1;
            m_CurrentState = idx;
        }
    }

    #endregion     // External Functions

    // Rendering Class
    abstract class StateRenderer
    {
        protected AnimationCurve m_Curve;
        protected Material m_Material;
        private ThermalVision m_Thermal;

        protected float m_MaxTime;
        protected float m_Time;
        protected int m_Pass;

        /// <summary>
        /// m_MaxTime is the time of the curve's last key, and the thermal vision component is
        /// looked up once from the main camera.
        /// </summary>
        public StateRenderer(AnimationCurve curve, Material mat)
        {
            m_Curve = curve;
            m_Material = mat;

            m_Time = 0;
            m_MaxTime = 0;

            m_Thermal = CameraManager.Instance.main.GetComponent<ThermalVision>();

            if (m_Curve.length > 0)
                m_MaxTime = m_Curve.keys[m_Curve.length - 1].time;
        }

        public virtual bool Render(RenderTexture src, RenderTexture dest)
        {
            m_Time += Time.deltaTime;

            // Time wraps modulo the curve length so the heartbeat loops. A pulse with a 2-second
            // curve samples 0.1 at 2.1 s, but that same frame reports completion.
            float curvePos = m_Curve.Evaluate(m_Time % m_MaxTime);

            UpdateMaterial(curvePos);

            // While thermal vision is active, this stage draws nothing, though its timer keeps
            // advancing.
            if (m_Thermal == null || !m_Thermal.isActiveAndEnabled)
                Graphics.Blit(src, dest, m_Material, m_Pass);

            return isComplete();
        }

        protected virtual void UpdateMaterial(float strength)
        {
            m_Material.SetFloat("_Strength", strength);
        }

        protected abstract bool isComplete();
    }

    // Pulse Effect
    class Pulse : StateRenderer
    {
        private bool m_Forward;

        public Pulse(AnimationCurve curve, Material mat, bool forward) : base(curve, mat) 
        {
            m_Pass = 0;
            m_Forward = forward;
        }

        protected override bool isComplete()
        {
            return m_Time >= m_MaxTime;
        }

        protected override void UpdateMaterial(float strength)
        {
            // Pulses square the curve value: 0.5 becomes 0.25.
            m_Material.SetFloat("_Strength", strength * strength);
        }

        public override bool Render(RenderTexture src, RenderTexture dest)
        {
            // Read before the base class advances the timer, so it trails by one frame. The intro
            // ramps from 0 to 1 and the outro from 1 to 0.
            float colorFade = m_Forward ? Mathf.Lerp(0f, 1f, m_Time / m_MaxTime) : Mathf.Lerp(1f, 0f, m_Time / m_MaxTime);
            m_Material.SetFloat("_ColorFade", colorFade);

            return base.Render(src, dest);
        }
    }

    // Heartbeat Effect
    class Heartbeat : StateRenderer
    {
        public Heartbeat(AnimationCurve curve, Material mat)
            : base(curve, mat)
        {
            m_Pass = 1;
        }

        protected override bool isComplete()
        {
            return false;
        }
    }
}
