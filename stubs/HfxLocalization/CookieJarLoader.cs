// Replacement for the maker's HfxLocalization CookieJarLoader: reads a string table in the "cookie jar" text format.
//
// Format (UTF-8 text, one entry a line, like a cookie jar file):
//   # a comment line
//   1265<TAB>The server can't be reached.
// Blank lines and lines starting with '#' are skipped. Each other line is a decimal id, one tab, and
// the string. In the string "\n" stands for a line break, "\t" for a tab and "\\" for a backslash.
// A line that is not of this form is reported with its file and line number and skipped.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace HfxLocalization
{
    /// <summary>Parses a cookie jar text string table into a list of id/string entries.</summary>
    public class CookieJarLoader
    {
        const char k_CommentStart = '#';
        const char k_Separator = '\t';

        readonly TextReader m_Reader;
        readonly List<KeyValuePair<int, string>> m_Output;
        readonly string m_FilePath;

        public CookieJarLoader(TextReader reader, List<KeyValuePair<int, string>> output, string filePath)
        {
            m_Reader = reader;
            m_Output = output;
            m_FilePath = filePath;
        }

        /// <summary>Reads every line and appends its entry to the output list.</summary>
        public void Load()
        {
            string line;
            int lineNumber = 0;
            while ((line = m_Reader.ReadLine()) != null)
            {
                lineNumber++;
                if (line.Length == 0 || line[0] == k_CommentStart)
                {
                    continue;
                }

                int separator = line.IndexOf(k_Separator);
                int id;
                if (separator < 0 || !int.TryParse(line.Substring(0, separator), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    Debug.LogWarning(string.Format("{0}({1}): not an \"id<TAB>text\" line, skipped.", m_FilePath, lineNumber));
                    continue;
                }

                m_Output.Add(new KeyValuePair<int, string>(id, Unescape(line.Substring(separator + 1))));
            }
        }

        static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
            {
                return text;
            }

            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    switch (next)
                    {
                    case 'n': c = '\n'; break;
                    case 't': c = '\t'; break;
                    case '\\': c = '\\'; break;
                    default: result.Append('\\'); c = next; break;
                    }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }
}
