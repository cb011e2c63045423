// Replacement for the maker's HfxLocalization TextLocalizationHelper: expands "$[id: default text]" placeholders from the string table.
using System;
using System.Globalization;
using System.Text;

namespace HfxLocalization
{
    /// <summary>
    /// Expands localization placeholders. A placeholder is "$[" + numeric id + ":" + default text + "]",
    /// e.g. "$[505: GAME OPTIONS]"; it becomes the string table's string with that id, or the default
    /// text (without the blanks after the colon) when the table has none. "$[id]" without a default
    /// stays as it is when the id is missing. Text that is not a placeholder is copied unchanged.
    /// </summary>
    public static class TextLocalizationHelper
    {
        const string k_PlaceholderStart = "$[";
        const char k_PlaceholderEnd = ']';
        const char k_DefaultSeparator = ':';

        /// <summary>The text with every placeholder expanded.</summary>
        public static string ExpandLocPlaceholders(this string text)
        {
            return ExpandLocPlaceholders(text, 0, int.MaxValue);
        }

        /// <summary>
        /// The part of the text that starts at startIndex and is at most length characters long,
        /// with every placeholder in it expanded.
        /// </summary>
        public static string ExpandLocPlaceholders(string text, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            int end = (length >= text.Length - startIndex) ? text.Length : startIndex + length;
            var result = new StringBuilder(end - startIndex);
            int index = startIndex;
            while (index < end)
            {
                int open = text.IndexOf(k_PlaceholderStart, index, end - index, StringComparison.Ordinal);
                int close = (open < 0) ? -1 : text.IndexOf(k_PlaceholderEnd, open, end - open);
                if (close < 0)
                {
                    break;
                }

                result.Append(text, index, open - index);
                string expansion = ExpandPlaceholder(text.Substring(open + k_PlaceholderStart.Length, close - open - k_PlaceholderStart.Length));
                if (expansion == null)
                {
                    // Not a placeholder: keep "$[" and look for one after it.
                    result.Append(k_PlaceholderStart);
                    index = open + k_PlaceholderStart.Length;
                }
                else
                {
                    result.Append(expansion);
                    index = close + 1;
                }
            }
            result.Append(text, index, end - index);
            return result.ToString();
        }

        /// <summary>
        /// Expands the placeholders, then puts args[i] in place of each "{i}".
        /// </summary>
        public static string ExpandArgumentPlaceholders(string text, params string[] args)
        {
            string result = ExpandLocPlaceholders(text);
            if (result == null)
            {
                return null;
            }

            for (int i = 0; i < args.Length; i++)
            {
                result = result.Replace("{" + i.ToString(CultureInfo.InvariantCulture) + "}", args[i]);
            }
            return result;
        }

        /// <summary>The expansion of a placeholder's inside ("id: default"), or null if it is not one.</summary>
        static string ExpandPlaceholder(string body)
        {
            int separator = body.IndexOf(k_DefaultSeparator);
            string idText = (separator < 0) ? body : body.Substring(0, separator);

            int id;
            if (!int.TryParse(idText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                return null;
            }

            string text = LocalizationSelector.stringTable[id];
            if (text == null && separator >= 0)
            {
                text = body.Substring(separator + 1).TrimStart();
            }
            return text;
        }
    }
}
