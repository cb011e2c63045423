// Replacement for the maker's HFXOnline.Houston StoreService: fetches the dynamic store's JSON from the game server and keeps a copy of it on disk.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace HFXOnline.Houston.Services
{
    /// <summary>
    /// Downloads the dynamic store description (JSON, see StoreServiceHelper) once at Init. A good
    /// answer is kept in the cache directory; when the download fails, the copy kept there last
    /// time is used, and without one there is no store data.
    /// </summary>
    public class StoreService
    {
        const string k_CacheFileName = "dynamic_store.json";

        readonly RequestManager m_RequestManager;
        readonly string m_CacheDirectory;
        string m_JsonStoreData;

        public StoreService(RequestManager requestManager, string cacheDirectory)
        {
            m_RequestManager = requestManager;
            m_CacheDirectory = cacheDirectory;
        }

        /// <summary>Fetches the store from url, then calls callback (also when the fetch failed).</summary>
        public void Init(string url, Action callback)
        {
            m_RequestManager.Get(url, request =>
            {
                string cachePath = Path.Combine(m_CacheDirectory, k_CacheFileName);
                if (!request.isError && request.responseCode == 200)
                {
                    m_JsonStoreData = request.downloadHandler.text;
                    Directory.CreateDirectory(m_CacheDirectory);
                    File.WriteAllText(cachePath, m_JsonStoreData);
                }
                else
                {
                    Debug.LogWarning(string.Format("Dynamic store request failed ({0} {1}); using the cached copy if any.",
                                                   request.responseCode, request.error));
                    m_JsonStoreData = File.Exists(cachePath) ? File.ReadAllText(cachePath) : null;
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>The store's JSON, or null when there is none.</summary>
        public string GetJsonStoreData()
        {
            return m_JsonStoreData;
        }
    }
}
