/*
 * Animator state behaviour that spawns upgrade effect prefabs at set points in an upgrade
 * animation. On entry it uses the state name to choose the muzzle, clip, stock or scope tier
 * array, indexes it by the current front-end gun's animation type, and copies that tier's prefabs
 * into helper records. Each update then instantiates, once per entry, every helper whose spawn
 * time has passed.
 */
using System;
using UnityEngine;

public class SpawnUpgradeVfx : StateMachineBehaviour
{
    private UpgradeVFXTier[] m_UpgradeVFXTiers;

    private int m_UpgradeIndex;

    /// <summary>
    /// Per-entry copy of one UpgradeVFX entry; spawned keeps OnStateUpdate from instantiating it
    /// twice.
    /// </summary>
    private class UpgradeVfxHelper
    {
        public float spawnTime;
        public GameObject vfxPrefab;
        public bool spawned;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    private UpgradeVfxHelper[] m_VfxUpgrades;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Get Current Weapon Upgrade Index
        m_UpgradeIndex = (int) WeaponManager.Instance.GetGunStats(FrontEndGunView.Instance.activeGunPrefab.name).AnimationType;

        // Get all upgrade vfx effects configured for the current weapon.
        if (stateInfo.IsName("MuzzleUpgrade"))
        {
            m_UpgradeVFXTiers = FrontEndGunView.Instance.customizationData.muzzleData.vfxUpgradeTiers;
        }
        else if (stateInfo.IsName("ClipUpgrade"))
        {
            m_UpgradeVFXTiers = FrontEndGunView.Instance.customizationData.clipData.vfxUpgradeTiers;
        }
        else if (stateInfo.IsName("StockUpgrade"))
        {
            m_UpgradeVFXTiers = FrontEndGunView.Instance.customizationData.stockData.vfxUpgradeTiers;
        }
        else if (stateInfo.IsName("ScopeUpgrade"))
        {
            m_UpgradeVFXTiers = FrontEndGunView.Instance.customizationData.scopeData.vfxUpgradeTiers;
        }
        else if (m_UpgradeIndex < 0)
        {
            return;
        }

        if (m_UpgradeVFXTiers != null)
        {
            // Bounds check: with 3 tiers, an index of 3 or -1 is skipped and no new helpers are
            // built.
            if (m_UpgradeVFXTiers.Length > m_UpgradeIndex && m_UpgradeIndex >= 0 && m_UpgradeVFXTiers[m_UpgradeIndex] != null)
            {

                UpgradeVFX[] upgradeVfxs = m_UpgradeVFXTiers[m_UpgradeIndex].upgradeVfxPrefabs;

                m_VfxUpgrades = new UpgradeVfxHelper[upgradeVfxs.Length];
                for (int i = 0; i < upgradeVfxs.Length; i++)
                {
                    UpgradeVfxHelper helper = new UpgradeVfxHelper();
                    helper.vfxPrefab = upgradeVfxs[i].vfxPrefab;
                    helper.spawnTime = upgradeVfxs[i].spawnTime;
                    // Flags start false on each entry, so the effects replay every time the state
                    // is entered.
                    helper.spawned = false;
                    helper.position = upgradeVfxs[i].position;
                    helper.rotation = upgradeVfxs[i].rotation;
                    helper.scale = upgradeVfxs[i].scale;

                    m_VfxUpgrades[i] = helper;
                }
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_VfxUpgrades != null)
        {
            for (int i = 0; i < m_VfxUpgrades.Length; i++)
            {
                // spawnTime uses normalizedTime units, where 1 is one full play of the state, so
                // 0.5 fires about halfway through the first play.
                float time = stateInfo.normalizedTime;
                if (time > m_VfxUpgrades[i].spawnTime && !m_VfxUpgrades[i].spawned)
                {
                    UpgradeVfxHelper upgradeVfx = m_VfxUpgrades[i];
                    // Spawned without a parent at the stored world position, rotation and scale;
                    // nothing here destroys it.
                    GameObject go = Instantiate(upgradeVfx.vfxPrefab);
                    go.transform.position = upgradeVfx.position;
                    go.transform.rotation = upgradeVfx.rotation;
                    go.transform.localScale = upgradeVfx.scale;
                    upgradeVfx.spawned = true;
                }
            }
        }
    }
}
