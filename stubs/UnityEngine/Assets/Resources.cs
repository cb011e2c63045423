// Stand-in for the Unity engine's Resources: assets from the host's data folder "Resources" beside the streaming assets (see AssetFiles), null where nothing is there.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The host's Resources folder: beside StreamingAssets.</summary>
        private static string Folder
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath), "Resources"); }
        }

        /// <summary>The asset at path (relative to Resources, no extension), or null.</summary>
        public static Object Load(string path)
        {
            return LoadOfType(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return LoadOfType(path, typeof(T)) as T;
        }

        private static Object LoadOfType(string path, Type type)
        {
            string file = Find(path);
            if (file == null)
            {
                return null;
            }
            return AssetFiles.Make(Path.GetFileName(path), file, () => File.ReadAllText(file), type);
        }

        /// <summary>Loads the asset now; the request reports done on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest();
            request.m_Asset = Load<T>(path);
            PendingOperations.Add(() =>
            {
                request.SetDone();
                return true;
            });
            return request;
        }

        /// <summary>Frees the asset's engine data; the stand-in holds none, so the object stays usable, as in the engine.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>The first file whose name without extension is the path's, or null.</summary>
        private static string Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(Folder, path.Replace('\\', '/'));
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            string[] files = Directory.GetFiles(directory, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), Path.GetFileName(full), StringComparison.Ordinal))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
