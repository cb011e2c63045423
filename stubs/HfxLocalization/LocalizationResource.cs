// Replacement for the maker's HfxLocalization LocalizationResource and ELocalizationResourceType: one string table file of a language and its format.
using System;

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

    /// <summary>A string table file shipped with the application, named relative to its assets.</summary>
    [Serializable]
    public class LocalizationResource
    {
        /// <summary>The file name below the application's assets.</summary>
        public string name;
        /// <summary>The format of the file.</summary>
        public ELocalizationResourceType type;
    }
}
