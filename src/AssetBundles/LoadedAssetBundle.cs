/*
 * Pairs a loaded AssetBundle with a reference count that starts at 1. OnUnload unloads the bundle
 * and then raises the unload event. Nothing here changes the count.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }

        internal event Action unload;
        internal void OnUnload(bool unloadAllAssets = false)
        {
            m_AssetBundle.Unload(unloadAllAssets);
            // The event is raised only after the bundle has been unloaded.
            if (unload != null)
            {
                unload();
            }
        }
    }
}
