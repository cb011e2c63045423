// Replacement for the maker's RegionUtils: the user's country and language, from the current culture.
using System.Globalization;

public static class RegionUtils
{
    /// <summary>The two-letter ISO country code of the current culture (e.g. "FR"), or "" when the culture names no country.</summary>
    public static string GetCurrentCountryCode()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (culture.IsNeutralCulture || culture.Name.Length == 0)
        {
            return string.Empty;
        }
        return new RegionInfo(culture.Name).TwoLetterISORegionName;
    }

    /// <summary>The two-letter ISO language code of the current culture (e.g. "fr"), or "" for the invariant culture.</summary>
    public static string GetCurrentLanguageCode()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        if (culture.Name.Length == 0)
        {
            return string.Empty;
        }
        return culture.TwoLetterISOLanguageName;
    }
}
