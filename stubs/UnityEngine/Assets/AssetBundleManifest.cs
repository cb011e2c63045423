// Stand-in for the Unity engine's AssetBundleManifest and Hash128: the bundles, hashes and dependencies of a JSON manifest, the "AssetBundleManifest.json" asset of the platform's manifest bundle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A bundle's version: the hex text of its hash.</summary>
    public struct Hash128
    {
        private readonly string m_Hex;

        internal Hash128(string hex)
        {
            // The text is only lowercased in this stub, not checked or parsed; Unity's Hash128
            // holds 128 bits, so its text always has 32 hex digits.
            m_Hex = (hex ?? "").ToLowerInvariant();
        }

        public override string ToString()
        {
            return m_Hex ?? "";
        }
    }

    /// <summary>
    /// Read from JSON of the form
    /// {"AssetBundles":[{"name":"database_guns","hash":"9f2c…","dependencies":["shared"]}, …]}.
    /// </summary>
    public class AssetBundleManifest : Object
    {
        [Serializable]
        private class Entry
        {
            public string name;
            public string hash;
            public string[] dependencies;
        }

        [Serializable]
        private class Document
        {
            public Entry[] AssetBundles;
        }

        private readonly Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        private readonly List<string> m_Names = new List<string>();

        internal AssetBundleManifest(string json)
        {
            foreach (Entry entry in JsonUtility.FromJson<Document>(json).AssetBundles)
            {
                if (!string.IsNullOrEmpty(entry.name) && !m_Entries.ContainsKey(entry.name))
                {
                    m_Entries.Add(entry.name, entry);
                    m_Names.Add(entry.name);
                }
            }
        }

        public string[] GetAllAssetBundles()
        {
            return m_Names.ToArray();
        }

        /// <summary>The bundle's dependencies and theirs, each once.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            AddDependencies(assetBundleName, result);
            result.Remove(assetBundleName);
            return result.ToArray();
        }

        private void AddDependencies(string assetBundleName, List<string> result)
        {
            Entry entry;
            if (!m_Entries.TryGetValue(assetBundleName, out entry))
            {
                return;
            }
            foreach (string dependency in entry.dependencies)
            {
                if (!result.Contains(dependency))
                {
                    result.Add(dependency);
                    AddDependencies(dependency, result);
                }
            }
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Entry entry;
            return m_Entries.TryGetValue(assetBundleName, out entry) ? new Hash128(entry.hash) : new Hash128("");
        }
    }
}
