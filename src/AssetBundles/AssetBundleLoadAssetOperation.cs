/*
 * Gives asset-load operations a typed GetAsset. It also provides two operations that finish at
 * once: one returns an object it already holds, and one reads from Resources. Both report progress
 * 1, return true from IsDone and false from Update, so no waiting is needed.
 */
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        private UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override float Progress()
        {
            return 1.0f;
        }

        public override T GetAsset<T>()
        {
            // Returns null if the held object is not a T.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleLoadResourceOperation : AssetBundleLoadAssetOperation
    {
        string path;

        public AssetBundleLoadResourceOperation(string resourcePath)
        {
            path = resourcePath;
        }

        public override float Progress()
        {
            return 1.0f;
        }

        public override T GetAsset<T>()
        {
            // Calls Resources.Load on every request; this class keeps no result of its own.
            return Resources.Load<T>(path);
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }
}
