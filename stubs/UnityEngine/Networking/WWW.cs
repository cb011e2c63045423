// Stand-in for the Unity engine's WWW: a GET through WebTransport (HttpClient, or the file for file:// and jar:file:// URLs) finishing on a later frame; a yield instruction; bundles from a download or the Caching folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// A bundle travels as one JSON document, the listing of its folder with each file's text:
    /// {"files":{"_GunDatabase.json":"{…the asset's fields…}","Data.prefab":""}}.
    /// LoadFromCacheOrDownload keeps the files in Caching's folder under &lt;bundle&gt;/&lt;hash&gt;/.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private WebAnswer m_Response;
        private AssetBundle m_AssetBundle;
        private bool m_BundleMade;

        /// <summary>Set for LoadFromCacheOrDownload: the cache folder the bundle is (to be) in.</summary>
        private string m_CacheFolder;

        public WWW(string url)
        {
            m_Url = url;
            Start(WebTransport.Send("GET", url, null, null));
        }

        private WWW(string url, string cacheFolder)
        {
            m_Url = url;
            m_CacheFolder = cacheFolder;
            if (Directory.Exists(cacheFolder))
            {
                WebAnswer cached = new WebAnswer();
                cached.headers = new Dictionary<string, string>();
                Start(Task.FromResult(cached));
            }
            else
            {
                Start(WebTransport.Send("GET", url, null, null));
            }
        }

        /// <summary>The bundle at url, from the cache when this version is there, else downloaded into it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, Caching.VersionFolder(url, hash));
        }

        /// <summary>Form-encodes a string for a URL (space as '+').</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        private void Start(Task<WebAnswer> task)
        {
            PendingOperations.Add(() =>
            {
                if (!task.Wait(WebTransport.k_AnswerWait))
                {
                    return false;
                }
                WebAnswer response = task.Result;
                if (response.error == null && response.responseCode >= 400)
                {
                    response.error = response.responseCode + " " + response.reason;
                }
                if (m_CacheFolder != null && response.error == null && response.data != null)
                {
                    response.error = StoreInCache(response.data);
                }
                m_Response = response;
                return true;
            });
        }

        public override bool keepWaiting
        {
            get { return m_Response == null; }
        }

        public bool isDone
        {
            get { return m_Response != null; }
        }

        /// <summary>0 while downloading, 1 once done.</summary>
        public float progress
        {
            get { return m_Response == null ? 0f : 1f; }
        }

        /// <summary>The failure (transport or HTTP status), or null.</summary>
        public string error
        {
            get { return m_Response == null ? null : m_Response.error; }
        }

        public byte[] bytes
        {
            get { return m_Response == null || m_Response.data == null ? new byte[0] : m_Response.data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>The downloaded bundle (made on first access), or null when the answer is not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Response == null || m_Response.error != null || m_BundleMade)
                {
                    return m_AssetBundle;
                }
                m_BundleMade = true;
                if (m_CacheFolder != null)
                {
                    m_AssetBundle = AssetBundle.LoadFromFile(m_CacheFolder);
                    if (m_AssetBundle != null)
                    {
                        m_AssetBundle.name = Caching.BundleName(m_Url);
                    }
                }
                else
                {
                    Dictionary<string, string> files = ReadListing(m_Response.data);
                    if (files != null)
                    {
                        m_AssetBundle = AssetBundle.FromTexts(Caching.BundleName(m_Url), files);
                    }
                }
                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>The files of a bundle document, or null if the data is not one.</summary>
        private static Dictionary<string, string> ReadListing(byte[] data)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(data))
                {
                    JsonElement files;
                    if (document.RootElement.ValueKind != JsonValueKind.Object || !document.RootElement.TryGetProperty("files", out files) || files.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    Dictionary<string, string> result = new Dictionary<string, string>();
                    foreach (JsonProperty file in files.EnumerateObject())
                    {
                        if (file.Value.ValueKind == JsonValueKind.String && file.Name == Path.GetFileName(file.Name))
                        {
                            result[file.Name] = file.Value.GetString();
                        }
                    }
                    return result;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Writes the bundle's files to its cache folder; the error, or null.</summary>
        private string StoreInCache(byte[] data)
        {
            Dictionary<string, string> files = ReadListing(data);
            if (files == null)
            {
                return "Failed to decompress data for the AssetBundle '" + m_Url + "'.";
            }
            string partial = m_CacheFolder + ".part";
            if (Directory.Exists(partial))
            {
                Directory.Delete(partial, true);
            }
            Directory.CreateDirectory(partial);
            foreach (KeyValuePair<string, string> file in files)
            {
                File.WriteAllText(Path.Combine(partial, file.Key), file.Value);
            }
            if (Directory.Exists(m_CacheFolder))
            {
                Directory.Delete(m_CacheFolder, true);
            }
            Directory.Move(partial, m_CacheFolder);
            return null;
        }
    }
}
