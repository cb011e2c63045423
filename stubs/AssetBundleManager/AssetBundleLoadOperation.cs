// Stand-in for the base of the load operations of Unity's AssetBundle Manager sample: an IEnumerator a coroutine can wait on until IsDone, which the manager updates each frame.
using System.Collections;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        /// <summary>Called by AssetBundleManager each frame; false once the operation needs no more updates.</summary>
        public abstract bool Update();

        public abstract bool IsDone();

        /// <summary>0 to 1.</summary>
        public abstract float Progress();
    }
}
