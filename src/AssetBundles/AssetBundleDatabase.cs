/*
 * Loads assets out of asset bundles when flow events fire, and caches each one under the key
 * "bundle|asset". Designer-set LoadAssetEntries and UnloadBundleEntries tie each flow event to the
 * bundles it loads or unloads. OnFlowEvent starts one load coroutine and one unload coroutine for
 * each event, and LoadAsset loads a single asset on demand. A second dictionary maps every cache
 * key to its bundle, so unloading a bundle can drop the assets that came from it. Awake must run
 * before any lookup, because it creates both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
    public class AssetBundleDatabase : MonoBehaviour, ISingleton
    {
        /// <summary>
        /// Picks the type requested from the bundle: GameObject, ScriptableObject, or Texture2D for
        /// Picture. Scene goes through LoadLevelAsync instead and puts nothing in the cache.
        /// </summary>
        public enum Type
        {
            GameObject,
            ScriptableObject,
            Scene,
            Picture
        }

        /// <summary>
        /// With ToCache the bundle is fetched and then unloaded again, and nothing is cached. With
        /// ToMemory the loaded asset is kept in Data.
        /// </summary>
        public enum DownloadType
        {
            ToMemory,
            ToCache
        }

        [System.Serializable] 
        public class LoadAssetEntry
        {
            public string           AssetName;
            public string           AssetBundle;
            public FlowEvent        LoadEvent;
            public Type             AssetType;
            public bool             LoadingScreenLog;
            public DownloadType     DownloadType;
        }

        [System.Serializable]
        public class UnloadBundleEntry
        {
            public string           BundleName;
            public FlowEvent        UnloadEvent;
            public bool             UnloadAllAssets;
        }

        public List<LoadAssetEntry>   LoadAssetEntries;
        public List<UnloadBundleEntry> UnloadBundleEntries;

        private static AssetBundleDatabase _Instance;
        public static AssetBundleDatabase Instance { get { return(_Instance); } }

        // Cache of loaded assets.  key is AssetBundleName|AssetName 
        private Dictionary<string, object> Data;
        /// <summary>
        /// Uses the same keys as Data, with the source bundle name as the value. OnBundleRemove
        /// relies on it to find which cached assets belong to a bundle.
        /// </summary>
        private Dictionary<string, string> DataBundles;

        [System.Serializable]
        public class BundleNameRemapping
        {
            public string bundle;
            public string displayName;
        }

        /// <summary>
        /// Used only to build loading-screen text. A bundle without an entry is shown under its own
        /// name.
        /// </summary>
        public List<BundleNameRemapping> BundleLoadingNames;

        /// <summary>
        /// Builds the key the same way LoadAssetCoroutine does. Bundle "ui" with resource "menu"
        /// gives "ui|menu". An asset loaded with a keyOverride is found by passing the override as
        /// the resource.
        /// </summary>
        public bool IsLoaded(string bundle, string resource)
        {
            return Data.ContainsKey(bundle + "|" + resource);
        }

        public object Get(string bundle, string resource)
        {
            if (IsLoaded(bundle, resource))
                return Data[bundle + "|" + resource];
            return null;
        }

        /// <summary>
        /// A second instance destroys its own GameObject and returns before registering with
        /// FlowManager. Only the first instance registers and creates the cache.
        /// </summary>
        private void Awake()
        {
            if(_Instance != null && _Instance != this )
            {
                GameObject.Destroy( gameObject );
                return;
            }

            FlowManager.Register( OnFlowEvent );
            _Instance = this;
            SingletonList.Add(_Instance);
            Data = new Dictionary<string, object>();
            DataBundles = new Dictionary<string, string>();
        }

        /// <summary>
        /// Clears the singleton slot but does not unregister from FlowManager; OnDestroy does that.
        /// </summary>
        public void Destroy()
        {
            SingletonList.Remove(_Instance);
            _Instance = null;
        }

        /// <summary>
        /// Linear search that returns the first matching display name.
        /// </summary>
        private string GetBundleDisplayName(string bundle)
        {
            for(int i = 0; i < BundleLoadingNames.Count; ++i)
            {
                if(BundleLoadingNames[i].bundle == bundle)
                    return BundleLoadingNames[i].displayName;
            }
            return bundle;
        }

        private void OnDestroy()
        {
            FlowManager.Unregister( OnFlowEvent );
        }

        private void Start()
        {
            // Moves this object under the shared singleton host.
            SingletonHost.Instance.Subsume(gameObject);
        }

        /// <summary>
        /// Checks every entry bound to the event, skipping entries with an empty AssetName. A
        /// ToCache entry counts once its bundle is downloaded; any other entry counts once its
        /// asset is in the cache. If no entry matches, the method returns true.
        /// </summary>
        public bool IsLoaded( FlowEvent onEvent )
        {
            for( int i = LoadAssetEntries.Count - 1; i >= 0; --i )
            {
                if( LoadAssetEntries[i].LoadEvent == onEvent && !string.IsNullOrEmpty(LoadAssetEntries[i].AssetName) )
                {
                    if(LoadAssetEntries[i].DownloadType == DownloadType.ToCache)
                    {
                        if(!AssetBundleManager.IsAssetBundleDownloaded(LoadAssetEntries[i].AssetBundle))
                        {
                            return false;
                        }
                    }
                    else if( !IsLoaded( LoadAssetEntries[i].AssetBundle, LoadAssetEntries[i].AssetName ) )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shows "Downloading" if the bundle was not yet downloaded when this started, otherwise
        /// "Loading". For example, progress 0.456 shows as 45%, because the cast to int truncates.
        /// </summary>
        IEnumerator LogDownloadProgress(string bundle, bool downloadOnly)
        {
            float progress = 0;
            bool isDownloaded = AssetBundleManager.IsAssetBundleDownloaded(bundle);

            while (progress < 1.0f)
            {
                if(AssetBundleManager.DownloadProgress.ContainsKey(bundle))
                    progress = AssetBundleManager.GetFullDownloadProgress(bundle);

                string progressString;

                if(!isDownloaded)
                    progressString = string.Format("Downloading {0} ({1}%)", GetBundleDisplayName(bundle), (int)(progress*100));
                else
                    progressString = string.Format("Loading {0} ({1}%)", GetBundleDisplayName(bundle), (int)(progress*100));

                // The only case that shows no message is a bundle that was already downloaded and
                // is being fetched for caching only.
                if (!isDownloaded || !downloadOnly)
                {
                    LoadingScreen.SetLoadingMessage(progressString, progress);
                }

                // Progress is polled once per frame until it reaches 1.
                yield return 0;
            }
        }

        /// <summary>
        /// Loads one asset, or one scene bundle, into the cache. If the key is already cached it
        /// returns at once, so repeated requests for the same key do not load again.
        /// </summary>
        public IEnumerator LoadAssetCoroutine( string bundle, string asset, Type type, bool loadingLog, bool downloadOnly, string keyOverride )
        {
            // Caching-only downloads are skipped entirely when booting from a mission.
            if(downloadOnly && FlowManager.BootFromMission)
                yield break;
            
            // keyOverride replaces only the asset part of the key. Bundle "ui", asset "menu" and
            // override "alt" give the key "ui|alt".
            string key = bundle + "|" + (!string.IsNullOrEmpty(keyOverride) ? keyOverride : asset);
            if( Data.ContainsKey( key ) ) yield break;

            if( type == Type.Scene )
            {
                // A scene load stores nothing in Data, so the cache check above never stops a
                // repeated scene load.
                var abop = AssetBundleManager.LoadLevelAsync(bundle, string.Empty, false, false);
                if( abop == null ) yield break;

                if( loadingLog )
                {
                    StartCoroutine( LogDownloadProgress( bundle, downloadOnly ) );
                }
                yield return StartCoroutine( abop );

                if(downloadOnly)
                {
                    // Once a caching-only scene load finishes, the bundle is unloaded again.
                    AssetBundleManager.UnloadAssetBundle(bundle, true, true);
                }
            }
            else
            {
                // Defaults to GameObject, which covers both Type.GameObject and any unmatched
                // value.
                System.Type assetType = typeof( GameObject );
                if( type == Type.ScriptableObject )
                    assetType = typeof( ScriptableObject );
                else if( type == Type.Picture )
                    assetType = typeof( Texture2D );

                AssetBundleLoadAssetOperation abop = AssetBundleManager.LoadAssetAsync( bundle, asset, assetType );
                if( abop == null ) yield break;

                if( loadingLog )
                {
                    StartCoroutine( LogDownloadProgress( bundle, downloadOnly ) );
                }

                yield return StartCoroutine( abop );

                if(downloadOnly)
                {
                    AssetBundleManager.UnloadAssetBundle(bundle, true, true);
                    // Stops before the cache writes, so a caching-only load leaves Data and
                    // DataBundles unchanged.
                    yield break;
                }

                if( type == Type.ScriptableObject )
                {
                    ScriptableObject myObject = abop.GetAsset<ScriptableObject>();
                    Data[key] = myObject;
                    DataBundles[key] = bundle;
                }
                else if(type == Type.Picture)
                {
                    Texture2D myObject = abop.GetAsset<Texture2D>();
                    // If the asset is not a Texture2D, it is fetched as a Sprite instead. That
                    // result is stored even if it is null.
                    if (myObject != null)
                    {
                        Data[key] = myObject;
                        DataBundles[key] = bundle;
                    }
                    else
                    {
                        Sprite mySpriteObject = abop.GetAsset<Sprite>();
                        Data[key] = mySpriteObject;
                        DataBundles[key] = bundle;
                    }
                }
                else if(type == Type.GameObject)
                {
                    GameObject myObject = abop.GetAsset<GameObject>();
                    Data[key] = myObject;
                    DataBundles[key] = bundle;
                }
            }
        }

        /// <summary>
        /// Walks the entries in list order. Each matching entry's load completes before the next
        /// one starts, because each nested coroutine is yielded.
        /// </summary>
        IEnumerator LoadAssetCoroutine( FlowEvent onEvent )
        {
            for( int i = 0; i < LoadAssetEntries.Count; ++i )
            {
                if( LoadAssetEntries[i].LoadEvent == onEvent )
                {
                    string asset = LoadAssetEntries[i].AssetName;
                    DownloadType dType = LoadAssetEntries[i].DownloadType;
                    bool downloadOnly = dType == DownloadType.ToCache;
                    if( string.IsNullOrEmpty( asset ) || !Data.ContainsKey( asset ) )
                        yield return LoadAssetCoroutine(LoadAssetEntries[i].AssetBundle, LoadAssetEntries[i].AssetName, LoadAssetEntries[i].AssetType, LoadAssetEntries[i].LoadingScreenLog, downloadOnly, string.Empty);
                }
            }
        }

        public void UnloadAllBundles(bool unloadManifest)
        {
            
            // Copied first because UnloadBundle removes entries from DataBundles, and changing a
            // dictionary while iterating its Values throws. A bundle is named once per cached
            // asset, as each asset load took one reference to it.
            List<string> _bundles = new List<string>(DataBundles.Values);

            // Each list item unloads its bundle and removes its cache entries. The later Clear
            // calls then empty whatever remains.
            for (int i = 0; i < _bundles.Count; i++)
            {
                UnloadBundle(_bundles[i], true);
            }

            DataBundles.Clear();
            Data.Clear();
        }

        public void UnloadBundle(string bundle, bool clearDataReferences = true)
        {
            // The bundle is always unloaded, but its cache entries are removed only when
            // clearDataReferences is true.
            AssetBundleManager.UnloadAssetBundle(bundle, true, clearDataReferences);

            if (clearDataReferences)
                OnBundleRemove(bundle);
        }

        //Used to remove Data entries that were loaded from this bundle
        public void OnBundleRemove(string removedBundle)
        {
            // Matching keys are gathered first, because removing from DataBundles while
            // enumerating it would throw.
            List<string> keysToRemove = new List<string>();
            foreach (KeyValuePair<string, string> item in DataBundles)
            {
                string bundle = item.Value;
                if (bundle == removedBundle)
                {
                    keysToRemove.Add(item.Key);
                }
            }

            for (int i = 0; i < keysToRemove.Count; ++i)
            {
                Data.Remove(keysToRemove[i]);
                DataBundles.Remove(keysToRemove[i]);
            }
        }

        IEnumerator UnloadBundlesCoroutine(FlowEvent onEvent)
        {
            for( int i = 0; i < UnloadBundleEntries.Count; ++i )
            {
                if( UnloadBundleEntries[i].UnloadEvent == onEvent )
                {
                    // The entry's UnloadAllAssets flag is passed as clearDataReferences, so it
                    // also decides whether the cache entries are dropped.
                    UnloadBundle(UnloadBundleEntries[i].BundleName, UnloadBundleEntries[i].UnloadAllAssets);
                }
            }
            // StartCoroutine runs this body up to its first yield straight away, so every unload
            // for the event is done before UnloadBundles returns.
            yield return 0;
        }

        /// <summary>
        /// Loads are started before unloads. The unload loop finishes during this call, while the
        /// loads continue over later frames.
        /// </summary>
        public void OnFlowEvent( FlowEvent onEvent )
        {
            LoadAssets( onEvent );
            UnloadBundles( onEvent );
        }

        /// <summary>
        /// An empty keyOverride keeps the asset name in the cache key.
        /// </summary>
        public void LoadAsset( string bundle, string asset, Type type, bool loadingLog = false, bool downloadOnly = false, string keyOverride = "" )
        {
            StartCoroutine(LoadAssetCoroutine(bundle, asset, type, loadingLog, downloadOnly, keyOverride));
        }

        public void LoadAssets( FlowEvent onEvent )
        {
            StartCoroutine( LoadAssetCoroutine( onEvent ) );
        }

        public void UnloadBundles( FlowEvent onEvent )
        {
            StartCoroutine( UnloadBundlesCoroutine( onEvent ) );
        }
    }
}
