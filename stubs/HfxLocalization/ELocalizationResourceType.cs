// Replacement for the maker's HfxLocalization ELocalizationResourceType: the file formats of string tables.
namespace HfxLocalization
{
    /// <summary>The file formats a localization resource can have.</summary>
    public enum ELocalizationResourceType
    {
        /// <summary>Text, read by CookieJarLoader.</summary>
        stringTableStreamingCookieJar,
        /// <summary>Binary RIFF, read by RiffStringDictionaryLoader.</summary>
        stringTableStreamingStringDictionary,
    }
}
