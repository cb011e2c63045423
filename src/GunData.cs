/*
 * Holds a gun's name and upgrade level, starting at k_StartingLevel, with a serializable Stats
 * type that mirrors Gun.Stats and adds a Cost. Stats computes damage per second and formats its
 * reload and fire-rate text, caching each string on first read.
 */
using UnityEngine;

using System;
using AssetBundles;

public class GunData
{
    public const int k_StartingLevel = 0;

    public string GunName;
    public int Level;

    public GunData()
    {
        Level = k_StartingLevel; //Start Lvl 0;
    }

    public Stats ComputeStats()
    {
        Gun gun = WeaponManager.LoadGunResource(GunName);
        GunData.Stats stats = new GunData.Stats();
        
        return stats;
    }
    
    /// <summary>
    /// Same fields as Gun.Stats plus Cost; its nested structs and EUpgradeAnimationType are
    /// distinct types from the Gun ones with the same names, so values need converting to pass
    /// between them.
    /// </summary>
    [Serializable]
    public class Stats
    {
        public string Name;

        public PriceBundle Cost;
        public float Damage;
        public float Accuracy;
        public float Zoom;
        public int Mag;
        public float Reload;
        public float FireRate;

        [HideInInspector]
        public float Spread;

        [HideInInspector]
        public int Bullets;
        [HideInInspector]
        public float WeaponCameraOffset;

        public EUpgradeAnimationType AnimationType;

        /// <summary>
        /// Filled on first read and kept, so later edits to Reload or FireRate do not change the
        /// text.
        /// </summary>
        private string _reloadString;
        private string _fireRateString;

        public float DPS
        {
            get
            {
                // Like Gun.Stats.DPS, this divides Damage by FireRate.
                // Both versions must be changed together if either formula changes.
                return Damage / FireRate;
            }
        }

        public string ReloadString
        {
            get
            {
                if (string.IsNullOrEmpty(_reloadString))
                {
                    // Reload 3 gives "3 sec".
                    _reloadString = string.Format("{0} sec", Reload);
                }

                return _reloadString;
            }
        }

        public string FireRateString
        {
            get
            {
                if (string.IsNullOrEmpty(_fireRateString))
                {
                    // FireRate 0.5 gives "2.00 / sec".
                    float rps = 1f / FireRate;
                    _fireRateString = string.Format("{0:F2} / sec", rps);
                }

                return _fireRateString;
            }
        }

        public static Stats Zero()
        {
            Stats stats = new Stats();

            return stats;
        }

        [Serializable]
        public struct MuzzleFlashData
        {
            public Texture2D muzzleFlashTexture;
            public Mesh muzzleFlashMesh;
        }

        [Serializable]
        public struct ScopeReticuleData
        {
            public GameObject Reticule;
            public Material MaterialOverride;
            public GameObject Glint;
            public RuntimeAnimatorController AnimController;
        }
    }

    /// <summary>
    /// None is -1, so a default value is Muzzle (0).
    /// </summary>
    public enum EUpgradeAnimationType
    {
        None = -1,
        Muzzle,
        Stock,
        Scope,
        Magazine
    }
}
