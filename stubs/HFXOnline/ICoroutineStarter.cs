// Replacement for the maker's HFXOnline.Core ICoroutineStarter: lets the online library run its coroutines on a host the game provides.
using System.Collections;

namespace HFXOnline.Core
{
    /// <summary>
    /// Runs coroutines for objects that are not MonoBehaviours themselves.
    /// </summary>
    public interface ICoroutineStarter
    {
        void ExecuteCoroutine(IEnumerator routine);
    }
}
