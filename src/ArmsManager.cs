/*
 * Loads the player's arms model from an asset bundle chosen by saved avatar data, instantiates it
 * under a parent and passes it to an ArmsManager that is found in the scene or added to an object
 * named "Sniper". Activate flags skinning, and the next LateUpdate runs Skin once to rebind the
 * loaded renderer's bones to same-named skeleton transforms and move its mesh and material onto
 * currentSmr. OnDestroy destroys the instance and unloads its bundle.
 */
using UnityEngine;
using System.Collections;

using AssetBundles;
using HfxCore;

public class ArmsManager : MonoBehaviour 
{
	SkinnedMeshRenderer m_bundledSmr		= null;
	public SkinnedMeshRenderer currentSmr	= null;
	public GameObject skeleton				= null;
	
	private bool m_DoSkinning			= false;
	
	private string m_bundleToUnload		= null;
	private GameObject m_usedObj		= null;
	/// <summary>
	/// Static, so it is shared by every ArmsManager; it stays false while LoadBundles runs.
	/// </summary>
	private static bool s_IsLoaded		= false;
	
	/// <summary>
	/// A static method cannot start coroutines itself, so the load runs on the given MonoBehaviour.
	/// </summary>
	public static void LoadArms(Transform parent, MonoBehaviour coroutineStarter)
	{
		coroutineStarter.StartCoroutine(LoadBundles(parent));
	}
	
	public static bool IsLoaded()
	{
		return s_IsLoaded;
	}
	
	public static IEnumerator LoadBundles(Transform parent)
	{
		s_IsLoaded = false;
		
		string armsBundleName 	= string.Empty;
		GameObject armsObj 		= null;
		AvatarDatabase ad 		= null;
		
		if (SaveData.Instance != null)
		{
			if (!AssetBundleDatabase.Instance.IsLoaded("avatardatabase", "Assets/Resources/InitialPayload/AvatarDatabase.asset"))
			{
				AssetBundleDatabase.Instance.LoadAsset(	"avatardatabase", "Assets/Resources/InitialPayload/AvatarDatabase.asset", 
													AssetBundleDatabase.Type.ScriptableObject, false, false, string.Empty);
			}
			
			while (ad == null)
			{
				ad = (AvatarDatabase)AssetBundleDatabase.Instance.Get("avatardatabase", "Assets/Resources/InitialPayload/AvatarDatabase.asset");
			}
			
			string bLOD 			= string.Empty;
			string partName 		= string.Empty;
			
			if (ad != null)
			{
				AvatarSaveData avatarData 	= AvatarManager.GetAvatarSaveData();

				AvatarInfo avatar			= null;
				AvatarLivery livery			= null;
					
				if (avatarData.isFemale)
					avatar = ad.femaleAvatars[avatarData.avatarIndex];
				else
					avatar = ad.maleAvatars[avatarData.avatarIndex];
				
				// Generic arms always come from the first ethnicity entry; otherwise the saved
				// ethnicity enum value indexes the array.
				if (avatarData.isGenericArms)
				{
					livery			= avatar.ethnicities[0].themes[avatarData.themeIndex].arms[avatarData.armsIndex].liveries[avatarData.armsIndex];
					armsBundleName	= livery.bundleName;
					partName			= livery.assetName;
				}
				else
				{
					livery			= avatar.ethnicities[(int)avatarData.ethnicity].themes[avatarData.themeIndex].arms[avatarData.armsIndex].liveries[avatarData.armsIndex];
					armsBundleName	= livery.bundleName;
					partName			= livery.assetName;
				}

				// The asset loaded is the livery's asset name plus "_Player", so "Arms01" becomes
				// "Arms01_Player"; the bundle name is lowercased for lookup.
				partName += "_Player";
				armsBundleName = armsBundleName.ToLower();
				
				if (!AssetBundleDatabase.Instance.IsLoaded(armsBundleName + bLOD, partName))
				{
					AssetBundleDatabase.Instance.LoadAsset(	armsBundleName + bLOD, partName, 
															AssetBundleDatabase.Type.GameObject, false, false, string.Empty);
					// Yields one frame per check until the bundle database reports the asset
					// ready.
					while (!AssetBundleDatabase.Instance.IsLoaded(armsBundleName + bLOD, partName))
					{
						yield return 0;
					}
				}
				
				armsObj = (GameObject)AssetBundleDatabase.Instance.Get(armsBundleName + bLOD, partName);
				
				armsObj = (GameObject)Object.Instantiate(armsObj, Vector3.zero, Quaternion.identity);
				
				if (armsObj)
					armsObj.transform.parent = parent;
			}
		}

		// If no ArmsManager exists and no Sniper object named exactly "Sniper" is found, Activate
		// is never called.
		var am = FindObjectOfType<ArmsManager>();
		if (am)
		{
			am.Activate(armsObj, armsBundleName);
		}
		else
		{
			var sniper = Object.FindObjectOfType<Sniper>();
			if (sniper && sniper.gameObject.name == "Sniper")
			{			
				am = sniper.gameObject.AddComponent<ArmsManager>();
				am.Activate(armsObj, armsBundleName);
			}
		}
		
		// Set on every path, so it signals that loading finished, not that arms were found.
		s_IsLoaded = true;
	}
	
	/// <summary>
	/// A null object is ignored; skinning is flagged only when the object has a SkinnedMeshRenderer
	/// in its children.
	/// </summary>
	public void Activate(GameObject obj, string bundleName)
	{
		if (obj)
		{
			m_bundleToUnload = bundleName;
			
			obj.SetActive(true);
			
			m_usedObj 		= obj;
			
			m_bundledSmr	= obj.GetComponentInChildren<SkinnedMeshRenderer>();
			if (m_bundledSmr != null)
			{
				m_DoSkinning = true;
			}
		}
	}
	
	void LateUpdate()
	{
		if (m_DoSkinning)
		{
			m_DoSkinning = false;
			Skin(m_bundledSmr);
		}
	}

	/// <summary>
	/// Each bone of smr is renamed if its name is in the alias list, then replaced by the first
	/// skeleton transform with that name, or by null if none matches. For example, "Bn_Clavical_L"
	/// becomes "Bn_Arm_L" and binds to the skeleton's Bn_Arm_L.
	/// </summary>
	public void Skin (SkinnedMeshRenderer smr)
	{		
		if (smr != null)
		{
			Mesh sharedMesh = smr.sharedMesh;
			
			if ( skeleton )
			{
				Transform[] skeletonBones 	= skeleton.transform.GetComponentsInChildren<Transform>();
	        	Transform[] smrBones 		= smr.bones;

				for (int i = 0, count = smrBones.Length; i < count; ++i)
				{
					// Avatar meshes
					if (smrBones[i].name == "Bn_Arm_L_Twist") smrBones[i].name = "Bn_Forearm_L";
					if (smrBones[i].name == "Bn_Arm_R_Twist") smrBones[i].name = "Bn_Forearm_R";
					if (smrBones[i].name == "Bn_Clavical_L")  smrBones[i].name = "Bn_Arm_L";
					if (smrBones[i].name == "Bn_Clavical_R")  smrBones[i].name = "Bn_Arm_R";
					if (smrBones[i].name == "Bn_Forearm_R_Twist")  smrBones[i].name = "Bn_Forearm_R";
					if (smrBones[i].name == "Bn_Forearm_L_Twist")  smrBones[i].name = "Bn_Forearm_L";
	
					Transform t = FindNode(smrBones[i].name, skeletonBones);
					smrBones[i] = t;
				}

				
				// Without currentSmr the remapped bones are dropped and the component stays
				// enabled.
				if ( currentSmr )
				{
					//Skinned Mesh Renderer
					currentSmr.bones		= smrBones;
					
					currentSmr.sharedMaterial = smr.sharedMaterial;
					
					sharedMesh.RecalculateBounds();
					
					currentSmr.sharedMesh = sharedMesh;
					m_DoSkinning = false;
					
					enabled = false;
					
					currentSmr.gameObject.layer = 10;
				}
			}
		}
	}
	
	/// <summary>
	/// The bundle is unloaded only when Activate recorded an arms instance.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
		
		if (m_usedObj)
		{
			UnityHelper.SmartDestroy(ref m_usedObj);
			
			if (!string.IsNullOrEmpty(m_bundleToUnload))
				AssetBundleDatabase.Instance.UnloadBundle(m_bundleToUnload, true);
		}
	}
	
	
	
	Transform FindNode(string lookfor, Transform[] transArray)
	{
		Transform toRet = null;
		for (int i = 0, count = transArray.Length; i < count; ++i)
		{
			if (transArray[i].name == lookfor)
			{
				toRet = transArray[i];
				break;
			}
		}
		
		return toRet;
	}
}
