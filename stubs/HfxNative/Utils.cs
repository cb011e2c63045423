// Replacement for the maker's HfxNative.iOS Utils (native iOS calls): this is not iOS, so there is no app receipt and the device is not an iPad.
namespace HfxNative.iOS
{
    public static class Utils
    {
        /// <summary>The App Store receipt, base64-encoded; empty, as there is no App Store receipt here.</summary>
        public static string GetBase64EncodedAppReceipt()
        {
            return string.Empty;
        }

        /// <summary>Non-zero on an iPad; 0 here.</summary>
        public static int IsUserInterfaceIdiomPad()
        {
            return 0;
        }
    }
}
