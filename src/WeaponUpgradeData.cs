/*
 * Serializable holder for upgrade GameObjects and an UpgradeVFXTier array.
 */
using UnityEngine;

[System.Serializable]
public class WeaponUpgradeData
{
    public GameObject[] m_UpgradeGameObjects;
    public UpgradeVFXTier[] vfxUpgradeTiers;
}
