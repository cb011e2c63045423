/*
 * Opens text sources as coroutine iterators. Paths containing "://" are fetched with WWW: the WWW
 * is yielded to wait, then a StringReader over the text is yielded, or an IOException is thrown.
 * Other paths open a StreamReader directly. Slurp reads a reader to the end and yields the string.
 */
using System;
using System.Collections;
using System.IO;

namespace GameClient.Utils
{
    internal static class FileUtil
    {
        /// <summary>
        /// The body runs on the first MoveNext, so exceptions, including StreamReader's on a null
        /// path, surface there.
        /// </summary>
        public static IEnumerator OpenTextReader(string filePath)
        {
            TextReader reader = null;

            if (filePath != null && filePath.Contains("://"))
            {
                using (var www = new UnityEngine.WWW(filePath))
                {
                    yield return www;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        reader = new StringReader(www.text);
                    }
                    else
                    {
                        string msg = string.Format("Error \"{0}\" opening \"{1}\".", 
                                                    www.error, filePath);
                        throw new IOException(msg);
                    }
                }
            }
            else
            {
                reader = new StreamReader(filePath);
            }

            yield return reader;
        }

        public static IEnumerator Slurp(TextReader reader, string filePath)
        {
            string result;
            result = reader.ReadToEnd();
            yield return result;
        }
    }
}
