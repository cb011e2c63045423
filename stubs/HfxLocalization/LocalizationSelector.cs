// Replacement for the maker's HfxLocalization LocalizationSelector: holds the one string table of the running language.
namespace HfxLocalization
{
    /// <summary>Access to the string table that the loaders fill and the text helpers read.</summary>
    public static class LocalizationSelector
    {
        static readonly StringTable s_StringTable = new StringTable();

        /// <summary>The string table of the current language.</summary>
        public static StringTable stringTable
        {
            get { return s_StringTable; }
        }
    }
}
