// Stand-in for the Unity engine's LayerMask: a 32-bit layer mask, with the project's layer names in a fixed table.
using System;

namespace UnityEngine
{
    /// <summary>A set of layers, one bit per layer (0..31).</summary>
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// The layer names the scripts look up. Unity's built-in layers keep their numbers; Sniper is
        /// 10 (ArmsManager puts the arms on layer 10) and Ground 15 (VelocityLimiter's default ground
        /// mask is 1 << 15); the other names take free user layers in order.
        /// </summary>
        static readonly string[] k_LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Environment", "", "Sniper", "WeaponTransparency", "Game Objects", "", "", "Ground",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(k_LayerNames, layerName);
        }
    }
}
