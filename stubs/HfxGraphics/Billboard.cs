// Replacement for the maker's HfxGraphics Billboard: the base of camera-facing sprites; turning toward the camera is rendering and is not done here.
using UnityEngine;

namespace HfxGraphics.Utils
{
    public class Billboard : MonoBehaviour
    {
        /// <summary>Called each frame; subclasses (e.g. LightBloom) add their own work.</summary>
        protected virtual void Update()
        {
        }
    }
}
