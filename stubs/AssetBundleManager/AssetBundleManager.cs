// Stand-in for Unity's AssetBundle Manager sample (AssetBundleManager and its load operations), the half that src/AssetBundles/ lacks: downloads the manifest and bundles from AssetBundleURL through WWW, tracks progress and errors, loads assets and levels from the bundles.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// Wire format (served by the web services stand-in from the host's bundle folders):
    /// GET {AssetBundleURL}/Android/{bundle} answers one JSON document listing the bundle folder's files
    /// with their text, {"files":{"_GunDatabase.json":"{…fields…}","Data.prefab":""}}. The manifest is the
    /// bundle named "Android", whose file "AssetBundleManifest.json" is
    /// {"AssetBundles":[{"name":"database_guns","hash":"9f2c…","dependencies":[]}, …]}.
    /// Bundles are kept by the engine's cache (WWW.LoadFromCacheOrDownload) under their manifest hash; the
    /// manifest is fetched afresh by each Initialize.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        private const string k_PlatformName = "Android";
        private const string k_ManifestAssetName = "AssetBundleManifest";

        private static AssetBundleManager s_Instance;
        private static AssetBundleManifest s_Manifest;
        private static readonly HashSet<string> s_ManifestBundles = new HashSet<string>();
        private static readonly Dictionary<string, LoadedAssetBundle> s_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, WWW> s_DownloadingWWWs = new Dictionary<string, WWW>();
        private static readonly Dictionary<string, string> s_DownloadingErrors = new Dictionary<string, string>();
        private static readonly Dictionary<string, string[]> s_Dependencies = new Dictionary<string, string[]>();
        private static readonly List<AssetBundleLoadOperation> s_InProgressOperations = new List<AssetBundleLoadOperation>();

        /// <summary>Download progress (0 to 1) of each bundle asked for.</summary>
        public static Dictionary<string, float> DownloadProgress = new Dictionary<string, float>();

        /// <summary>The manifest's bundles whose current version was not in the cache when the manifest arrived; the boot walks it by index while it downloads them.</summary>
        public static List<string> OutOfDateBundles = new List<string>();

        /// <summary>Set once the manifest request has ended and OutOfDateBundles is filled (empty on failure).</summary>
        public static bool HashListInitialized;

        /// <summary>Where the bundles are served; the platform folder is below it.</summary>
        public static string AssetBundleURL { get; set; }

        private static string BaseDownloadingURL
        {
            get
            {
                string url = (AssetBundleURL ?? "").Trim();
                return url + (url.EndsWith("/") ? "" : "/") + k_PlatformName + "/";
            }
        }

        /// <summary>Creates the manager's object (under the singleton host) and starts fetching the manifest.</summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("AssetBundleManager");
                s_Instance = go.AddComponent<AssetBundleManager>();
                SingletonHost.Instance.Subsume(go);
            }
            HashListInitialized = false;
            OutOfDateBundles.Clear();

            LoadAssetBundle(k_PlatformName, true);
            AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(k_PlatformName, k_ManifestAssetName, typeof(AssetBundleManifest));
            s_InProgressOperations.Add(operation);
            return operation;
        }

        public static bool IsInitialized()
        {
            return s_Manifest != null;
        }

        /// <summary>In memory, or its manifest version is in the cache.</summary>
        public static bool IsAssetBundleDownloaded(string assetBundleName)
        {
            if (s_LoadedAssetBundles.ContainsKey(assetBundleName))
            {
                return true;
            }
            return s_Manifest != null && s_ManifestBundles.Contains(assetBundleName)
                && Caching.IsVersionCached(BaseDownloadingURL + assetBundleName, s_Manifest.GetAssetBundleHash(assetBundleName));
        }

        public static bool IsAssetBundleLoadedInMemory(string assetBundleName)
        {
            return s_LoadedAssetBundles.ContainsKey(assetBundleName);
        }

        /// <summary>The mean progress of the bundle and its dependencies (1 for one in memory).</summary>
        public static float GetFullDownloadProgress(string assetBundleName)
        {
            List<string> bundles = new List<string>();
            bundles.Add(assetBundleName);
            string[] dependencies;
            if (s_Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                bundles.AddRange(dependencies);
            }
            float total = 0f;
            foreach (string bundle in bundles)
            {
                float progress;
                if (s_LoadedAssetBundles.ContainsKey(bundle))
                {
                    total += 1f;
                }
                else if (DownloadProgress.TryGetValue(bundle, out progress))
                {
                    total += progress;
                }
            }
            return total / bundles.Count;
        }

        /// <summary>The download error of the bundle or a dependency; a new load of the bundle retries it, except after an error answer from the server (retry false).</summary>
        public static bool GetError(string assetBundleName, out string error, out bool retry)
        {
            retry = false;
            if (!s_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                string[] dependencies;
                if (s_Dependencies.TryGetValue(assetBundleName, out dependencies))
                {
                    foreach (string dependency in dependencies)
                    {
                        if (s_DownloadingErrors.TryGetValue(dependency, out error))
                        {
                            break;
                        }
                    }
                }
            }
            if (error == null)
            {
                return false;
            }
            // WWW's error for an answer from the server is its status line, e.g. "404 Not Found"; a failed connection's is not.
            retry = !Regex.IsMatch(error, @": \d{3} ");
            return true;
        }

        /// <summary>The loaded bundle once it and its dependencies are in memory; null while they are not or after an error.</summary>
        internal static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (s_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            LoadedAssetBundle bundle;
            if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return null;
            }
            string[] dependencies;
            if (!s_Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                return bundle;
            }
            foreach (string dependency in dependencies)
            {
                if (s_DownloadingErrors.TryGetValue(dependency, out error))
                {
                    return null;
                }
                if (!s_LoadedAssetBundles.ContainsKey(dependency))
                {
                    return null;
                }
            }
            return bundle;
        }

        /// <summary>Called by the manifest operation when the manifest has arrived (null on failure).</summary>
        internal static void SetManifest(AssetBundleManifest manifest)
        {
            if (manifest != null)
            {
                s_Manifest = manifest;
                s_ManifestBundles.Clear();
                s_ManifestBundles.UnionWith(manifest.GetAllAssetBundles());
                OutOfDateBundles.Clear();
                foreach (string bundle in manifest.GetAllAssetBundles())
                {
                    if (!IsAssetBundleDownloaded(bundle))
                    {
                        OutOfDateBundles.Add(bundle);
                    }
                }
            }
            HashListInitialized = true;
        }

        private static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest = false)
        {
            if (!isLoadingAssetBundleManifest && s_Manifest == null)
            {
                s_DownloadingErrors[assetBundleName] = "AssetBundleManager is not initialized: no manifest.";
                return;
            }
            bool isAlreadyProcessed = LoadAssetBundleInternal(assetBundleName, isLoadingAssetBundleManifest);
            if (!isAlreadyProcessed && !isLoadingAssetBundleManifest)
            {
                string[] dependencies = s_Manifest.GetAllDependencies(assetBundleName);
                s_Dependencies[assetBundleName] = dependencies;
                foreach (string dependency in dependencies)
                {
                    LoadAssetBundleInternal(dependency, false);
                }
            }
        }

        /// <summary>Counts one more reference to a loaded bundle, or starts its download; true if it was already loaded or downloading.</summary>
        private static bool LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            LoadedAssetBundle bundle;
            if (s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return true;
            }
            if (s_DownloadingWWWs.ContainsKey(assetBundleName))
            {
                return true;
            }
            s_DownloadingErrors.Remove(assetBundleName);
            if (!isLoadingAssetBundleManifest && !s_ManifestBundles.Contains(assetBundleName))
            {
                s_DownloadingErrors[assetBundleName] = string.Format("Asset bundle '{0}' is not in the manifest.", assetBundleName);
                return false;
            }
            string url = BaseDownloadingURL + assetBundleName;
            WWW download = isLoadingAssetBundleManifest ? new WWW(url) : WWW.LoadFromCacheOrDownload(url, s_Manifest.GetAssetBundleHash(assetBundleName));
            s_DownloadingWWWs.Add(assetBundleName, download);
            DownloadProgress[assetBundleName] = 0f;
            return false;
        }

        /// <summary>
        /// Drops one reference to the bundle and to each of its dependencies, unloading those left
        /// unreferenced. The objects loaded from them stay, whatever unloadAllAssets says: the callers
        /// go on using them after the unload (the training bot of MultiplayerManager.LoadBot, a crate's
        /// sprite, the sprites SpriteDictionary keeps).
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllAssets, bool clearDataReferences = false)
        {
            // clearDataReferences is for AssetBundleDatabase, which drops its own cached assets; the manager holds none.
            UnloadAssetBundleInternal(assetBundleName);
            string[] dependencies;
            if (s_Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                foreach (string dependency in dependencies)
                {
                    UnloadAssetBundleInternal(dependency);
                }
                s_Dependencies.Remove(assetBundleName);
            }
        }

        private static void UnloadAssetBundleInternal(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return;
            }
            if (--bundle.m_ReferencedCount == 0)
            {
                s_LoadedAssetBundles.Remove(assetBundleName);
                bundle.OnUnload(false);
            }
        }

        /// <summary>Unloads every bundle in memory whatever its references, keeping the objects loaded from them.</summary>
        public static void UnloadAllBundlesInternal()
        {
            List<LoadedAssetBundle> bundles = new List<LoadedAssetBundle>(s_LoadedAssetBundles.Values);
            s_LoadedAssetBundles.Clear();
            s_Dependencies.Clear();
            foreach (LoadedAssetBundle bundle in bundles)
            {
                bundle.OnUnload(false);
            }
        }

        /// <summary>Loads an asset from a bundle (downloading it and its dependencies first).</summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName);
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            s_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>Downloads and loads the bundle, then (with loadScene and a level name) loads the level, added to the open scenes when additive.</summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool additive, bool loadScene = true)
        {
            LoadAssetBundle(assetBundleName);
            AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(assetBundleName, loadScene ? levelName : null, additive);
            s_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// The manager's state goes with its object, which FlowManager destroys to start afresh and a
        /// reboot destroys with the singleton host: the bundles are unloaded, the downloads dropped, and
        /// the next Initialize fetches the manifest again.
        /// </summary>
        private void OnDestroy()
        {
            UnloadAllBundlesInternal();
            foreach (WWW download in s_DownloadingWWWs.Values)
            {
                download.Dispose();
            }
            s_DownloadingWWWs.Clear();
            s_DownloadingErrors.Clear();
            s_InProgressOperations.Clear();
            DownloadProgress.Clear();
            s_Manifest = null;
            s_ManifestBundles.Clear();
        }

        private void Update()
        {
            List<string> finished = new List<string>();
            foreach (KeyValuePair<string, WWW> item in s_DownloadingWWWs)
            {
                WWW download = item.Value;
                DownloadProgress[item.Key] = download.progress;
                if (download.error != null)
                {
                    s_DownloadingErrors[item.Key] = string.Format("Failed downloading bundle {0}: {1}", item.Key, download.error);
                    finished.Add(item.Key);
                }
                else if (download.isDone)
                {
                    AssetBundle bundle = download.assetBundle;
                    if (bundle == null)
                    {
                        s_DownloadingErrors[item.Key] = string.Format("{0} is not a valid asset bundle.", item.Key);
                    }
                    else
                    {
                        s_LoadedAssetBundles.Add(item.Key, new LoadedAssetBundle(bundle));
                        DownloadProgress[item.Key] = 1f;
                    }
                    finished.Add(item.Key);
                }
            }
            foreach (string key in finished)
            {
                s_DownloadingWWWs[key].Dispose();
                s_DownloadingWWWs.Remove(key);
            }

            for (int i = 0; i < s_InProgressOperations.Count;)
            {
                if (!s_InProgressOperations[i].Update())
                {
                    s_InProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    /// <summary>Waits for a bundle (and its dependencies), then loads a level from it.</summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected string m_DownloadingError;
        protected bool m_BundleReady;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            if (m_BundleReady)
            {
                return false;
            }
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle == null)
            {
                if (m_DownloadingError != null)
                {
                    Debug.LogError(m_DownloadingError);
                    return false;
                }
                return true;
            }
            m_BundleReady = true;
            if (!string.IsNullOrEmpty(m_LevelName))
            {
                m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            }
            return false;
        }

        public override bool IsDone()
        {
            if (m_DownloadingError != null)
            {
                return true;
            }
            return m_BundleReady && (m_Request == null || m_Request.isDone);
        }

        public override float Progress()
        {
            return IsDone() ? 1f : AssetBundleManager.GetFullDownloadProgress(m_AssetBundleName);
        }
    }

    /// <summary>Waits for a bundle (and its dependencies), then loads an asset from it.</summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AssetBundleRequest m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }
            return null;
        }

        public override bool Update()
        {
            if (m_Request != null)
            {
                return false;
            }
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle == null)
            {
                if (m_DownloadingError != null)
                {
                    Debug.LogError(m_DownloadingError);
                    return false;
                }
                return true;
            }
            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone()
        {
            if (m_Request == null && m_DownloadingError != null)
            {
                return true;
            }
            return m_Request != null && m_Request.isDone;
        }

        public override float Progress()
        {
            return IsDone() ? 1f : AssetBundleManager.GetFullDownloadProgress(m_AssetBundleName);
        }
    }

    /// <summary>Loads the manifest from the platform's manifest bundle and hands it to the manager.</summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        private bool m_Finished;

        public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
            : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            base.Update();
            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleManifest manifest = GetAsset<AssetBundleManifest>();
                if (manifest == null)
                {
                    Debug.LogError("The manifest bundle holds no AssetBundleManifest.");
                }
                AssetBundleManager.SetManifest(manifest);
                m_Finished = true;
                return false;
            }
            if (m_DownloadingError != null)
            {
                AssetBundleManager.SetManifest(null);
                m_Finished = true;
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            return m_Finished;
        }
    }
}
