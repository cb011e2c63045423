// Stand-in for the Unity engine's AssetBundle and AssetBundleRequest: a bundle is a folder named after it (or the same files held in memory); each file is an asset named after the file (see AssetFiles).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>Asset file name (with extension) → its text.</summary>
        private readonly SortedDictionary<string, Func<string>> m_Files = new SortedDictionary<string, Func<string>>(StringComparer.Ordinal);
        private readonly List<Object> m_Loaded = new List<Object>();

        private AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        /// <summary>The bundle whose folder is path; null (with an error logged) when there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle(Path.GetFileName(Path.TrimEndingDirectorySeparator(path)));
            foreach (string file in Directory.GetFiles(path))
            {
                string fullPath = file;
                bundle.m_Files[Path.GetFileName(file)] = () => File.ReadAllText(fullPath);
            }
            return bundle;
        }

        /// <summary>A bundle of files held in memory (a bundle downloaded without the cache).</summary>
        internal static AssetBundle FromTexts(string bundleName, Dictionary<string, string> files)
        {
            AssetBundle bundle = new AssetBundle(bundleName);
            foreach (KeyValuePair<string, string> file in files)
            {
                string text = file.Value;
                bundle.m_Files[file.Key] = () => text;
            }
            return bundle;
        }

        /// <summary>
        /// The asset named name (a full asset path or a bare name; extension and case don't matter) as type:
        /// a ScriptableObject from its ".json" file, a placeholder for art; null where nothing is there.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string wanted = Path.GetFileNameWithoutExtension(name);
            bool needsJson = typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(AssetBundleManifest);
            foreach (KeyValuePair<string, Func<string>> file in m_Files)
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(file.Key), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (needsJson && !string.Equals(Path.GetExtension(file.Key), ".json", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Object asset = AssetFiles.Make(wanted, file.Key, file.Value, type);
                if ((object)asset != null)
                {
                    m_Loaded.Add(asset);
                }
                return asset;
            }
            return null;
        }

        /// <summary>Loads the asset now; the request reports done on the next frame.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.m_Asset = LoadAsset(name, type);
            PendingOperations.Add(() =>
            {
                request.SetDone();
                return true;
            });
            return request;
        }

        /// <summary>Drops the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Loaded)
                {
                    DestroyImmediate(asset, true);
                }
            }
            m_Loaded.Clear();
            m_Files.Clear();
            DestroyImmediate(this, true);
        }
    }

    /// <summary>An asynchronous load from an AssetBundle.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
