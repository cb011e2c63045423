// Replacement for the maker's HfxGraphics EnvironmentSpecularController: sets up environment specular shader keywords, which nothing renders here.
namespace HfxGraphics.Utils
{
    public static class EnvironmentSpecularController
    {
        /// <summary>Would enable the specular shader keywords of the current quality; no shaders run here.</summary>
        public static void InitKeywords()
        {
        }
    }
}
