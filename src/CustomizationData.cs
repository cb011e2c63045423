/*
 * Weapon asset holding the prefab, front-end camera positions, image effect settings and per-slot
 * upgrade data. CustomiseUpgrades instantiates the prefab, takes its Hlpr_Root child, puts it on
 * the weapon camera layers and attaches the clip, bolt, scope, stock and muzzle objects chosen by
 * level through SpawnObject. With a FrontEndManager present it also sets up the Animator and
 * creates an upgrade node per spawned attachment. The Init overloads fill the six upgrade slots,
 * and the two getters clamp levels into their lists.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;

public class CustomizationData : ScriptableObject
{
	public GameObject WeaponPrefab;
	public string m_WeaponName = string.Empty;
	public RuntimeAnimatorController m_Animator;
	/// <summary>
	/// The FormerlySerializedAs attributes let assets saved under the old field names still load
	/// into this one.
	/// </summary>
	[Tooltip("Offset to center the gun around the rotation node")]
	[FormerlySerializedAs("FrontEndSpawnOffset")]
	[FormerlySerializedAs("FrontEndOffset")]
	public Vector3 gunSpawnPositionOffset; // FrontEndOffset
	[Tooltip("The base position of GunCamera in the frontend")]
	public Vector3 gunCameraPosition;
	[Tooltip("Position of the gun when viewing only the gun")]
	[FormerlySerializedAs("FrontEndZoomOffset")]
	public Vector3 gunCameraZoomPosition; // FrontEndZoomOffset
	public Vector3 gunCameraPosition43;
	
	//Image Effect Stuff 
	public float reflectionProbeIntensity = 1.0f;
	public RuntimeAnimatorController upgradeAnimator;

	public float blurAmount = 1.5f;
	public float minClip = 0.3f;
	public float maxClip = 10;
	
	/// <summary>
	/// Range only limits the inspector slider; values set from code are not clamped.
	/// </summary>
	[Range(1,4)]
	public int quality = 2;
	[Range(0f, 0.007f)]
	public float blurRadius = 0.005f;
	
	[Range(0f, 10f)]
	public float multiplier = 1.5f; // How shiny the refelction probe is, CUBEMAP
	
	[Range(0f, 1.0f)]
	public float minRange = 0.5f;

	[Range(0f, 1.0f)]
	public float maxRange = 1.0f;
	
	public Sprite[] skinIcons;
	
	public WeaponUpgradeData clipData;
	public WeaponUpgradeData boltData;
	public WeaponUpgradeData scopeData;
	public WeaponUpgradeData stockData;
	public WeaponUpgradeData supressorData;
	public WeaponUpgradeData muzzleData;
	
	/// <summary>
	/// Read by GetMuzzleFlashData, which clamps the level into the list: level 7 with three entries
	/// reads index 2, and a negative level reads index 0. The list must be assigned and non-empty.
	/// </summary>
	public List<Gun.Stats.MuzzleFlashData> muzzleFlashData = null;
	public List<Gun.Stats.ScopeReticuleData> ScopeReticuleData = null;
	
	//lets leave this in for flexibility sake if we can't get it all in one
	public RuntimeAnimatorController maleAvatarController = null;	
	public RuntimeAnimatorController femaleAvatarController = null;
	
	// Fetch requested muzzle flash data.
	public Gun.Stats.MuzzleFlashData GetMuzzleFlashData(int level)
	{
		// Clamp in range.
		level = Mathf.Clamp( level, 0, muzzleFlashData.Count - 1 );

		// Return requested.
		return muzzleFlashData[level];
	}
	
	public Gun.Stats.ScopeReticuleData GetScopeReticuleData(int level)
	{
		// Same clamping as GetMuzzleFlashData, so the list must be non-empty.
		level = Mathf.Clamp(level, 0, ScopeReticuleData.Count - 1);
		return ScopeReticuleData[level];
	}
	
	public void Init(CustomizationData customizeWeapon)
	{
		// Only clipData decides the branch; the other five are copied as they are, even when null.
		if (customizeWeapon == null || customizeWeapon.clipData == null)
		{
			Init();
		}
		else
		{
			clipData = customizeWeapon.clipData;
			boltData = customizeWeapon.boltData;
			scopeData = customizeWeapon.scopeData;
			stockData = customizeWeapon.stockData;
			supressorData = customizeWeapon.supressorData;
			muzzleData = customizeWeapon.muzzleData;
		}
	}
	
	public void Init()
	{
		clipData = new WeaponUpgradeData();
		boltData = new WeaponUpgradeData();
		scopeData = new WeaponUpgradeData();
		stockData = new WeaponUpgradeData();
		supressorData = new WeaponUpgradeData();
		muzzleData = new WeaponUpgradeData();
	}
	
	/// <summary>
	/// Calculates the appropriate, new location of the weapon tear-down node.
	/// </summary>
	/// <returns>The new node.</returns>
	/// <param name="currentAttachment">Current attachment.</param>
	public GameObject SpawnUpgradeNode(GameObject currentAttachment)
	{
		if(FrontEndManager.Instance == null)
		{
			return null;
		}
		
		// Creates an empty node beside the attachment's parent, under the same grandparent and
		// with the parent's local position, rotation and scale, named after the parent.
		GameObject obj = new GameObject();
		obj.name = currentAttachment.transform.parent.name + "_Upgrade";
		obj.transform.parent = currentAttachment.transform.parent.parent;
		obj.transform.localPosition = currentAttachment.transform.parent.localPosition;
		obj.transform.localRotation = currentAttachment.transform.parent.localRotation;
		obj.transform.localScale = currentAttachment.transform.parent.localScale;
		
		return obj;
	}
	
	public GameObject CustomiseUpgrades(int level, bool hideUpgrades = false)
	{
		// Applies one level to all four leveled slots; hideUpgrades is inverted into
		// spawnUpgrades.
		return CustomiseUpgrades(level, level, level, level, !hideUpgrades);
	}
	
	// Upgrade clip
	public GameObject CustomiseUpgrades(int clipUpgrade, int scopeUpgrade, int stockUpgrade, int muzzleUpgrade, bool spawnUpgrades)
	{
		GameObject weaponInstance = GameObject.Instantiate(WeaponPrefab) as GameObject;
		Transform root = Utils.RecursiveFind(weaponInstance.transform, "Hlpr_Root");
		
		GameObject.Destroy(weaponInstance);
		
		// Set the layer of all the children to CullingMask | Sniper.
		SetToCameraLayer(root.gameObject);
		
		// In the front end the root gets an Animator running upgradeAnimator; GunSheenAnimation is
		// added only when the Animator itself had to be added.
		Animator rootAnimator = root.gameObject.GetComponent<Animator>();
		
		if( FrontEndManager.Instance != null )
		{
			if (rootAnimator == null)
			{
				rootAnimator = root.gameObject.AddComponent<Animator>();
				GunSheenAnimation test = rootAnimator.gameObject.GetComponent<GunSheenAnimation>();
				
				if( test == null )
				{
					rootAnimator.gameObject.AddComponent<GunSheenAnimation>();
				}
			}
			
			rootAnimator.runtimeAnimatorController = upgradeAnimator;
		}
		
		GameObject objMesh = null;
		
		// Clip
		int level = Math.Min(clipUpgrade, clipData.m_UpgradeGameObjects.Length - 1);
		// level is the request capped at the last entry, e.g. 5 with three objects gives 2; a
		// negative request or an empty array skips the slot.
		if (level >= 0 && clipData.m_UpgradeGameObjects.Length > level)
		{
			if (spawnUpgrades)
			{
				objMesh = SpawnObject(root, "Ctrl_Clip", "Clip", clipData.m_UpgradeGameObjects[level]);
				SpawnUpgradeNode(objMesh);
			}
		}

		// The bolt ignores levels and spawnUpgrades: its first object is spawned whenever the
		// prefab has a Ctrl_Bolt node and that object exists.
		if( Utils.RecursiveFind(root, "Ctrl_Bolt") != null && boltData.m_UpgradeGameObjects != null && boltData.m_UpgradeGameObjects.Length > 0 && boltData.m_UpgradeGameObjects[0] != null)
		{
			objMesh = SpawnObject(root, "Ctrl_Bolt", "Bolt", boltData.m_UpgradeGameObjects[0]);
			SpawnUpgradeNode(objMesh); 
		}
		
		// Scope
		level = Math.Min(scopeUpgrade, scopeData.m_UpgradeGameObjects.Length - 1);
		if (level >= 0 && scopeData.m_UpgradeGameObjects.Length > level)
		{
			if (spawnUpgrades)
			{
				objMesh = SpawnObject(root, "Hlpr_Scope", "Scope", scopeData.m_UpgradeGameObjects[level]);
				SpawnUpgradeNode(objMesh);	
			}
		}
		
		// Stock
		level = Math.Min(stockUpgrade, stockData.m_UpgradeGameObjects.Length - 1);
		
		if (level >= 0 && stockData.m_UpgradeGameObjects.Length > level)
		{
			if (spawnUpgrades)
			{
				objMesh = SpawnObject(root, "Hlpr_Stock", "Stock", stockData.m_UpgradeGameObjects[level]);
				SpawnUpgradeNode(objMesh);
			}
		}
		
		// Muzzle
		level = Math.Min(muzzleUpgrade, muzzleData.m_UpgradeGameObjects.Length - 1);
		if (level >= 0 && muzzleData.m_UpgradeGameObjects.Length > level)
		{
			if (spawnUpgrades)
			{
				objMesh = SpawnObject(root, "Hlpr_Muzzle", "Muzzle",  muzzleData.m_UpgradeGameObjects[level]);
				SpawnUpgradeNode(objMesh);
			}
		}
		
		if( FrontEndManager.Instance != null )
		{
			// Rebind makes the Animator bind to the attachments just parented under the root.
			rootAnimator.Rebind();
		}
		
		return root.gameObject;
	}
	
	/// <summary>
	/// Covers inactive children too; objects named RedDot go to the WeaponTransparency layer, and
	/// everything else goes to Sniper.
	/// </summary>
	public void SetToCameraLayer(GameObject go)
	{
		int cullingMask = LayerMask.NameToLayer("Sniper");
		int wtClipLayerIndex = LayerMask.NameToLayer("WeaponTransparency");
		Transform[] childs = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < childs.Length; ++i)
		{
			var child = childs[i];
			if (child.name == "RedDot")
			{
				child.gameObject.layer = wtClipLayerIndex;
			}
			else
			{
				child.gameObject.layer = cullingMask;
			}
		}
	}
	
	/// <summary>
	/// Returns null for a missing source. With a parent name, the copy keeps its local values under
	/// the parent and is moved to the parent's origin; with an empty name it stays where
	/// Instantiate put it.
	/// </summary>
	public GameObject SpawnObject(Transform root, string parentName, string objectName, GameObject source)
	{
		if (source == null)
		{
			return null;
		}
		
		GameObject obj = GameObject.Instantiate(source) as GameObject;
		if (parentName != string.Empty)
		{
			Transform parent = Utils.RecursiveFind(root, parentName);
			obj.transform.SetParent(parent, false);	
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
		}
		obj.name = objectName;
		SetToCameraLayer(obj);
		return obj;
	}
}
