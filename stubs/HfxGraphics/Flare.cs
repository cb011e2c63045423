// Replacement for the maker's HfxGraphics lens flare component and its style asset: keeps its style; drawing is not done here.
using UnityEngine;

namespace HfxGraphics.Effects.Flares
{
    /// <summary>The look of a flare (an asset); its drawing parameters are not used here.</summary>
    public class FlareStyle : ScriptableObject
    {
    }

    /// <summary>A screen flare drawn with a FlareStyle.</summary>
    public class Flare : MonoBehaviour
    {
        Transform m_CachedTransform;
        FlareStyle m_Style;

        /// <summary>This component's transform.</summary>
        public Transform cachedTransform
        {
            get
            {
                if (m_CachedTransform == null)
                {
                    m_CachedTransform = transform;
                }
                return m_CachedTransform;
            }
        }

        /// <summary>This component's game object.</summary>
        public GameObject cachedGameObject
        {
            get { return gameObject; }
        }

        /// <summary>Draws the flare with another style from now on.</summary>
        public void ChangeStyle(FlareStyle style)
        {
            m_Style = style;
        }
    }
}
