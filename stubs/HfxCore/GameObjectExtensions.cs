// Replacement for the maker's HfxCore extension GameObject.GetActive(); declared in namespace UnityEngine because its callers import only that.
namespace UnityEngine
{
    public static class HfxGameObjectExtensions
    {
        /// <summary>The object's own active flag, as SetActive left it (activeSelf).</summary>
        public static bool GetActive(this GameObject gameObject)
        {
            return gameObject.activeSelf;
        }
    }
}
