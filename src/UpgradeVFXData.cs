/*
 * Serializable effect prefab placements with spawn times, grouped into tiers of several effects.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UpgradeVFX
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
	public GameObject vfxPrefab;
	public float spawnTime;
}

[System.Serializable]
public class UpgradeVFXTier
{
	public UpgradeVFX[] upgradeVfxPrefabs;
}
