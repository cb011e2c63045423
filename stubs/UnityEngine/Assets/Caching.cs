// Stand-in for the Unity engine's Caching: the downloaded-bundle cache, a folder "UnityCache" under the persistent data path holding <bundle>/<hash>/ (written by WWW.LoadFromCacheOrDownload).
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        internal static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "UnityCache"); }
        }

        /// <summary>The folder of a bundle's version in the cache.</summary>
        internal static string VersionFolder(string url, Hash128 hash)
        {
            return Path.Combine(Folder, BundleName(url), hash.ToString());
        }

        /// <summary>A bundle's name: the last segment of its URL's path.</summary>
        internal static string BundleName(string url)
        {
            string path = url;
            int query = path.IndexOfAny(new char[] { '?', '#' });
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            return path.Substring(path.TrimEnd('/').LastIndexOf('/') + 1).TrimEnd('/');
        }

        /// <summary>Deletes every cached bundle.</summary>
        public static bool CleanCache()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            return true;
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return hash.ToString().Length > 0 && Directory.Exists(VersionFolder(url, hash));
        }
    }
}
