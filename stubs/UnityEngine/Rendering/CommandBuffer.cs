// Stand-in for the Unity engine's UnityEngine.Rendering command buffers (CommandBuffer, CameraEvent, RenderTargetIdentifier, BuiltinRenderTextureType, ShadowCastingMode): a buffer keeps its name and records nothing, since nothing is rendered.
using System;

namespace UnityEngine.Rendering
{
    /// <summary>Where in a camera's rendering a command buffer runs.</summary>
    public enum CameraEvent
    {
        AfterForwardOpaque = 11,
        AfterForwardAlpha = 17,
        AfterImageEffects = 19,
        AfterEverything = 20
    }

    /// <summary>The engine's own render targets.</summary>
    public enum BuiltinRenderTextureType
    {
        None = 0
    }

    /// <summary>Whether a renderer casts shadows.</summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    /// <summary>Names a render target: a built-in one or a render texture.</summary>
    public struct RenderTargetIdentifier
    {
        private BuiltinRenderTextureType m_Type;
        private Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture texture)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_Texture = texture;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            return new RenderTargetIdentifier(type);
        }

        public static implicit operator RenderTargetIdentifier(RenderTexture texture)
        {
            return new RenderTargetIdentifier(texture);
        }
    }

    /// <summary>A list of rendering commands; the stand-in draws nothing, so the commands are dropped.</summary>
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; } = "";

        public void Clear()
        {
        }

        public void Dispose()
        {
        }

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
        }

        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
        {
        }

        public void SetRenderTarget(RenderTargetIdentifier rt)
        {
        }

        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
        }
    }
}
