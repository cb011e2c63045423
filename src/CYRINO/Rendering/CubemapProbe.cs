/*
 * Renders the scene around this object into an assigned cubemap, either on demand through
 * GenerateCubeMap or every frame when AutoUpdateGame is set. Each capture uses a throwaway camera
 * at the probe's position and temporarily hides the mesh renderers of ExcludedObjects. IBLSky's
 * prepare and apply calls bracket the render, so the sky is restored afterwards. Assigning
 * ProbeTexture also pushes the cubemap into this object's shared material.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CYRINO.Rendering
{
    /// <summary>
    /// Provides a simple interface for rendering a cubemap for use as a use for IBL.
    /// </summary>
    [ExecuteInEditMode]
    public class CubemapProbe : MonoBehaviour {

        /// <summary>
        /// Also sets the object's tag in OnValidate; when false, the object is tagged EditorOnly,
        /// which Unity strips from player builds.
        /// </summary>
        public bool AutoUpdateGame = false;
        public bool UseHDR = false;

        [SerializeField]
        private Cubemap m_CubemapTexture;

        /// <summary>
        /// Capture Probe Texture
        /// </summary>
        public Cubemap ProbeTexture
        {
            get { return m_CubemapTexture; }
            // The setter refreshes the material immediately; writing m_CubemapTexture directly
            // does not.
            set { m_CubemapTexture = value; ResetRenderer(); }
        }

        public float ClipNear = 1.0f;

        public float ClipFar = 100.0f;

        public LayerMask IncludedLayers = 0;

        public Color AmbientColor = Color.gray;

        public List<GameObject> ExcludedObjects = new List<GameObject>();

        /// <summary>
        /// Application point for manual captures
        /// </summary>
        public void GenerateCubeMap()
        {
            // With no cubemap assigned, nothing is rendered and no camera is created.
            if (ProbeTexture != null)
            {
                GameObject tmpCameraGO = new GameObject();
                Camera tmpCamera = tmpCameraGO.AddComponent<Camera>();

                tmpCamera.cullingMask = IncludedLayers;
                tmpCamera.transform.position = transform.position;
                // Identity rotation keeps the cube faces aligned with the world axes, whatever the
                // probe's own rotation is.
                tmpCamera.transform.rotation = Quaternion.identity;
                tmpCamera.nearClipPlane = ClipNear;
                tmpCamera.farClipPlane = ClipFar;
                tmpCamera.hdr = UseHDR;

                // Excluded renderers are hidden before rendering and shown again afterwards, so
                // each one ends up enabled even if it started disabled.
                ProcessExclusions(false);

                // The sky is prepared with AmbientColor before the capture, and ApplySky is called
                // after it, so the scene's sky is reset once the cubemap is written.
                IBLSky iblSky = FindObjectOfType<IBLSky>();
                if(iblSky != null)
                {
                    iblSky.PrepareForCMRender(AmbientColor);
                }

                tmpCamera.RenderToCubemap(ProbeTexture);

                if(iblSky != null)
                {
                    iblSky.ApplySky();
                }
                    
                ProcessExclusions(true);

                // DestroyImmediate lets the temporary camera also disappear when this runs in edit
                // mode.
                DestroyImmediate(tmpCameraGO);
            }
        }

        /// <summary>
        /// When we change the probe cube, swap it in to the material
        /// </summary>
        private void ResetRenderer()
        {
            var renderer = GetComponent<MeshRenderer>();
            // Writes to the shared material, so every renderer using that material sees the new
            // cubemap; requires a MeshRenderer on this object.
            renderer.sharedMaterial.SetTexture("_Cube", ProbeTexture);
        }

        private void ProcessExclusions(bool visible)
        {
            foreach (var extraGO in ExcludedObjects)
            {
                // Only a MeshRenderer on each listed object itself is toggled; children and other
                // renderer types are not.
                var renderer = extraGO.GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    renderer.enabled = visible;
                }
            }
        }

        private void OnValidate()
        {
            if(AutoUpdateGame)
            {
                tag = "Default";
            }
            else
            {
                tag = "EditorOnly";
            }
        }

        private void Update()
        {
            if(AutoUpdateGame)
            {
                // Captures every frame while enabled, and because of ExecuteInEditMode this also
                // runs in the editor.
                GenerateCubeMap();   
            }
        }
    }
}
