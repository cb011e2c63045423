// Replacement for the maker's HfxCore FpsDisplay: the switch for the frame-rate overlay, which is not drawn here.
namespace HfxCore
{
    public static class FpsDisplay
    {
        /// <summary>Whether the frame-rate overlay is shown.</summary>
        public static bool isEnabled { get; set; }
    }
}
