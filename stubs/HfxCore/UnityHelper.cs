// Replacement for the maker's HfxCore UnityHelper: destroys engine objects the way that suits play mode or edit mode.
using UnityEngine;

namespace HfxCore
{
    public static class UnityHelper
    {
        /// <summary>Destroys the object (if any) and clears the reference to it.</summary>
        public static void SmartDestroy<T>(ref T obj) where T : Object
        {
            SmartDestroy(obj);
            obj = null;
        }

        /// <summary>Destroy while the game plays, DestroyImmediate otherwise (edit mode).</summary>
        public static void SmartDestroy(this Object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (Application.isPlaying)
            {
                Object.Destroy(obj);
            }
            else
            {
                Object.DestroyImmediate(obj);
            }
        }
    }
}
