/*
 * Pushes one sky setup into Unity's global render state: skybox material, ambient colour, fog
 * parameters, and two shader globals (a specular cubemap and an exposure value) that shaders read
 * by their global names. ApplySky does all the writing, and Start and OnValidate call it, so with
 * ExecuteInEditMode the scene updates in the editor as fields change. Create adds at most one sky
 * object with its components hidden in the Inspector, and UnhideAllSkys clears those hide flags
 * again.
 */
using UnityEngine;

namespace CYRINO.Rendering
{
    [ExecuteInEditMode]
    public class IBLSky : MonoBehaviour
    {
        [SerializeField] private Material mSkyMaterial;
        /// <summary>
        /// Bound to the global _SpecCubeExt only when set; a null map leaves whatever texture was
        /// bound before in place.
        /// </summary>
        [SerializeField] private Cubemap mSpecularMap;
        
        [SerializeField] private Color mAmbientColor = Color.black;
        [SerializeField] private float mExposure = 1;
        
        [SerializeField] private bool mFogEnabled = true;
        [SerializeField] private FogMode mFogMode = FogMode.ExponentialSquared;
        [SerializeField] private float mFogDensity;
        [SerializeField] private float mFogStart;
        [SerializeField] private float mFogEnd = 100;
        [SerializeField] private Color mFogColor = Color.grey;

        public Material SkyMaterial { get { return this.mSkyMaterial; } set { this.mSkyMaterial = value; } }
        
        public Cubemap SpecularMap { get { return this.mSpecularMap; } set { this.mSpecularMap = value; } }

        public Color AmbientColor { get { return this.mAmbientColor; } set { this.mAmbientColor = value; } }
        
        public float Exposure { get { return this.mExposure; } set { this.mExposure = value; } }

        public bool FogEnabled { get { return this.mFogEnabled; } set { this.mFogEnabled = value; } }
        
        public FogMode FogType { get { return this.mFogMode; } set { this.mFogMode = value; } }

        /// <summary>
        /// Only these setters clamp (density to 0..1, start and end to 0..10000); values entered
        /// through the serialized fields in the inspector reach ApplySky unclamped.
        /// </summary>
        public float FogDensity { get { return this.mFogDensity; } set { this.mFogDensity = Mathf.Clamp01(value); } }

        public float FogStart { get { return this.mFogStart; } set { this.mFogStart = Mathf.Clamp(value, 0.0f, 10000.0f); } }
        
        public float FogEnd { get { return this.mFogEnd; } set { this.mFogEnd = Mathf.Clamp(value, 0.0f, 10000.0f); } }

        public Color FogColor { get { return this.mFogColor; } set { this.mFogColor = value; } }

        public static void UnhideAllSkys()
        {
            // FindObjectsOfType skips inactive objects, so skies on inactive objects keep their
            // hide flags.
            IBLSky[] skys = Object.FindObjectsOfType<IBLSky>();
            foreach (IBLSky sky in skys)
            {
                sky.gameObject.hideFlags = HideFlags.None;
            }
        }

        public static void Create()
        {
            // Skips creation when any IBLSky already exists, so repeated calls do not add a second
            // one.
            if (Object.FindObjectOfType(typeof(IBLSky)) == null)
            {
                GameObject gameObject = new GameObject("_IBLSky", new System.Type[] { typeof(IBLSky) });
                // HideInInspector hides the object's components in the Inspector; UnhideAllSkys
                // resets this to None.
                gameObject.hideFlags = HideFlags.HideInInspector;
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.rotation = Quaternion.identity;
            }
        }

        public void ApplySky()
        {
            if(SpecularMap)
            {
                Shader.SetGlobalTexture("_SpecCubeExt", SpecularMap);
            }

            Shader.SetGlobalFloat("_ExposureExt", mExposure);

            RenderSettings.ambientLight = AmbientColor;

            RenderSettings.skybox = SkyMaterial;

            RenderSettings.fog = false;
            RenderSettings.fogColor = mFogColor;
            RenderSettings.fogMode = mFogMode;
            RenderSettings.fogDensity = mFogDensity;
            RenderSettings.fogStartDistance = mFogStart;
            RenderSettings.fogEndDistance = mFogEnd;
        }

        /// <summary>
        /// Applies the sky with the capture's ambient colour for a cubemap render; ApplySky
        /// restores the sky's own ambient afterwards.
        /// </summary>
        public void PrepareForCMRender(Color ambientColor)
        {
            ApplySky();
            RenderSettings.ambientLight = ambientColor;
        }

        void Start()
        {
            ApplySky();
        }

        void OnValidate()
        {
            // Reapplies on every inspector edit, so field changes reach RenderSettings and the
            // shader globals without entering play mode.
            ApplySky();
        }
    }
}
