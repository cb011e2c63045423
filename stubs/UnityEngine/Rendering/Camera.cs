// Stand-in for the Unity engine's Camera: keeps its settings and draws nothing; the projection maths (world, viewport and screen points, rays, matrices) is real, from the transform, fieldOfView and the screen size.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>What a camera clears before it renders.</summary>
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>Which depth textures a camera generates.</summary>
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2
    }

    /// <summary>A camera: its settings are kept, nothing is rendered.</summary>
    public class Camera : Behaviour
    {
        private const string k_MainCameraTag = "MainCamera";

        private float m_FieldOfView = 60f;
        private float m_Aspect = -1f;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        private Shader m_ReplacementShader;
        private string m_ReplacementTag;
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                for (int i = 0; i < cameras.Length; i++)
                {
                    if (cameras[i].isActiveAndEnabled && cameras[i].tag == k_MainCameraTag)
                    {
                        return cameras[i];
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }
        public bool hdr { get; set; }

        /// <summary>The viewport rectangle in normalized coordinates, clamped to 0..1 as Unity does.</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float xMin = Mathf.Clamp01(value.x);
                float yMin = Mathf.Clamp01(value.y);
                float xMax = Mathf.Clamp01(value.x + value.width);
                float yMax = Mathf.Clamp01(value.y + value.height);
                m_Rect = new Rect(xMin, yMin, Mathf.Max(0f, xMax - xMin), Mathf.Max(0f, yMax - yMin));
            }
        }

        /// <summary>The viewport in pixels of the target texture, or of the screen when there is none.</summary>
        public Rect pixelRect
        {
            get
            {
                float width = targetTexture != null ? targetTexture.width : Screen.width;
                float height = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_Rect.x * width, m_Rect.y * height, m_Rect.width * width, m_Rect.height * height);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        /// <summary>Width over height of the viewport, unless set explicitly.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                Rect pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>The perspective projection matrix (OpenGL convention, as Unity reports it).</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float cot = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                float near = nearClipPlane;
                float far = farClipPlane;
                Matrix4x4 m = Matrix4x4.zero;
                m.m00 = cot / aspect;
                m.m11 = cot;
                m.m22 = -(far + near) / (far - near);
                m.m23 = -2f * far * near / (far - near);
                m.m32 = -1f;
                return m;
            }
        }

        /// <summary>World to camera space: the inverse of the camera's unscaled pose, with z negated (camera looks down -z).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> buffers;
            if (!m_CommandBuffers.TryGetValue(evt, out buffers))
            {
                buffers = new List<CommandBuffer>();
                m_CommandBuffers[evt] = buffers;
            }
            buffers.Add(buffer);
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> buffers;
            if (m_CommandBuffers.TryGetValue(evt, out buffers))
            {
                buffers.Remove(buffer);
            }
        }

        /// <summary>Replacement shader and tag, kept until reset.</summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            m_ReplacementShader = shader;
            m_ReplacementTag = replacementTag;
        }

        public void ResetReplacementShader()
        {
            m_ReplacementShader = null;
            m_ReplacementTag = null;
        }

        /// <summary>Renders nothing.</summary>
        public void Render()
        {
        }

        /// <summary>Renders nothing; reports success as Unity does when the cubemap is valid.</summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return cubemap != null;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = local.x / (local.z * tan * aspect);
            float y = local.y / (local.z * tan);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
        }

        /// <summary>A screen point (z = distance in front of the camera) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            float vx = pixels.width > 0f ? (position.x - pixels.x) / pixels.width : 0f;
            float vy = pixels.height > 0f ? (position.y - pixels.y) / pixels.height : 0f;
            return ViewportToWorld(vx, vy, position.z);
        }

        /// <summary>The ray from the camera through a screen point, starting on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 onNearPlane = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(onNearPlane, onNearPlane - transform.position);
        }

        private Vector3 ViewportToWorld(float vx, float vy, float distance)
        {
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((vx * 2f - 1f) * distance * tan * aspect, (vy * 2f - 1f) * distance * tan, distance);
            return transform.position + transform.rotation * local;
        }
    }
}
