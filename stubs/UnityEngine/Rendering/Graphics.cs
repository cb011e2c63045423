// Stand-in for the Unity engine's Graphics, Gizmos, RenderSettings (with FogMode) and QualitySettings: the settings are kept; blits and gizmos draw nothing.
namespace UnityEngine
{
    /// <summary>Low-level drawing; nothing is drawn.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }

        public static void Blit(Texture source, Material mat, int pass = -1)
        {
        }
    }

    /// <summary>Editor scene-view drawing: keeps the colour and matrix, draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    /// <summary>The scene's ambient, fog and sky settings, kept as set.</summary>
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }
    }

    /// <summary>The quality level, kept as set.</summary>
    public static class QualitySettings
    {
        private static int s_Level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = index;
        }
    }
}
