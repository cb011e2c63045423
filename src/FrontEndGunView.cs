/*
 * Shows one gun model in the frontend and moves it around. Show picks a gun and calls SpawnGun,
 * which starts a coroutine that loads the gun resource and waits for its bundle through LoadGun
 * when customization data is absent. It then builds the model, parents it under
 * weaponRotationCenter and places the gun camera and post effects. SwapGuns slides weaponSwapRoot
 * out by an offset, replaces the model, then slides it back in from the opposite side. Hide tears
 * all of this down, and Update advances a tracked angle each frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FrontEndGunView : MonoBehaviour, ISingleton
{
	public delegate void GunViewStateChangeEvent();

	// This will be a point in the frontend that we can always return to.
	// No other GameObject should be rotated this way.
	[Tooltip("Center of rotation for animation")]
	public Transform weaponRotationCenter;

	[Tooltip("Transform to move when swapping guns")]
	public Transform weaponSwapRoot;

	[SerializeField]
	private float GunRotationSpeed = 24f;

	[SerializeField]
	private float ClampedAngle;

	[SerializeField]
	private float ClampedSpeed = 240f;

	[SerializeField]
	private bool ClampAngle;

	[SerializeField]
	protected float m_GunSwitchTime;

	[SerializeField]
	protected AnimationCurve m_GunSwitchCurve;

	[SerializeField]
	protected bool m_debug;
	#region PublicMembers

	public WeaponPostEffect m_FrontendWeaponPostEffects;

	#endregion PublicMembers

	/// <summary>
	/// Static and shared by every instance; Awake subscribes lambdas that set and clear upgrading,
	/// and Hide raises the end event itself when hidden mid-upgrade.
	/// </summary>
	public static GunViewStateChangeEvent OnStartUpgradeAnimation;
	public static GunViewStateChangeEvent OnEndUpgradeAnimation;

	private GameObject m_ActiveGun;
	/// <summary>
	/// Degrees, kept in [0, 360) by Mathf.Repeat in Update.
	/// </summary>
	private float m_CurrentWeaponAngle;

	public GameObject activeGun
	{
		get { return m_ActiveGun; }
	}

	public Gun activeGunPrefab { get; private set; }
	private bool upgrading;

    private Rect m_rect43AspectRatio = new Rect();

	private bool m_AutoFocusDof = true;

	/// <summary>
	/// Name of the gun whose spawn coroutine is pending; used to drop duplicate requests and to
	/// discard results that a newer request has superseded.
	/// </summary>
	private string spawningGun;

	public bool LoadingAssets { get; private set; }

	public GameObject GunLoadingBar;
	
	public Camera camera
	{
		get { return FrontEndManager.Instance.GunCamera; }
	}

	[HideInInspector]
	public CustomizationData customizationData;

	#region AspectRatio
	private void Awake()
	{
        // Height of a 16:9 band in viewport units; for a 1024x768 screen, 9216 / 12288 = 0.75,
        // giving padding 0.125 so the band is centred vertically.
        float viewSizeY = Screen.width * 9f / (Screen.height * 16f);
        float paddingY = (1f - viewSizeY) / 2;
        m_rect43AspectRatio = new Rect(0, paddingY, 1, viewSizeY);


		Instance = this;
		SingletonList.Add(Instance);

        OnStartUpgradeAnimation += () => upgrading = true;
        OnEndUpgradeAnimation += () => upgrading = false;
	}

	public static FrontEndGunView Instance;
	#endregion AspectRatio

	public void Destroy()
	{
		SingletonList.Remove(Instance);
		Instance = null;
	}

	private void OnDestroy()
	{
		Destroy();
	}

	private void Update()
	{
		if (m_ActiveGun != null)
		{
			float speed = GunRotationSpeed;
			if(ClampAngle)
			{
				// A positive diff of up to 180 means the angle is ahead of the target and turns
				// back. At 100 with a target of 90, diff is 10 and the speed is negative. At 350
				// with a target of 10, diff is 340, so it turns forward and wraps past 360.
				float diff = (m_CurrentWeaponAngle - ClampedAngle);
				if(diff > 0 && diff <= 180)
					speed = -ClampedSpeed;
				else
					speed = ClampedSpeed;
			}
			m_CurrentWeaponAngle = Mathf.Repeat(m_CurrentWeaponAngle + Time.deltaTime * speed, 360.0f);
			// Snaps once within ClampedSpeed/20 degrees; with the default 240 that is 12 degrees.
			if (ClampAngle && Math.Abs(m_CurrentWeaponAngle - ClampedAngle) <= ClampedSpeed / 20)
				m_CurrentWeaponAngle = ClampedAngle;
		}
	}

	#region SetHide

	/// <summary>
	/// Shows the frontend gun. If no gun is given the current mission gun is used;
	/// if that is missing or a drone, the equipped sniper is shown instead.
	///  </summary>
	public void Show(Gun gun = null)
	{
		GunLoadingBar.SetActive(false);
		// A non-null activeGunPrefab means a gun is shown or spawning, so Show does nothing until
		// Hide clears it.
		if (activeGunPrefab != null)
		{
			return;
		}
		FrontEndManager.Instance.GunCamera.gameObject.SetActive(true);
		gun = gun ?? WeaponManager.Instance.CurrentMissionGun;

		if (gun == null || gun.Type == Gun.GunType.Drone)
		{
			gun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);		// we need to spawn some shit if the front end was disabled
		}
		// Set before the spawn finishes, so a second Show during loading also returns early.
		activeGunPrefab = gun;
		SpawnGun(gun.name);
	}

	public void Hide()
	{
		if (FrontEndManager.Instance != null)
		{
			Camera gunCamera = FrontEndManager.Instance.GunCamera;

			if (gunCamera != null)
			{
				gunCamera.gameObject.SetActive(false);
			}
		}

		// Halts any pending spawn, swap or load coroutine. Clearing spawningGun lets the same name
		// be spawned again later.
		StopAllCoroutines();
		spawningGun = null;

		if (m_ActiveGun)
		{
			Destroy(m_ActiveGun);
			m_ActiveGun = null;
		}

		// Raises the end event so listeners are not left in the upgrading state when the view
		// closes mid-animation.
		if (upgrading && OnEndUpgradeAnimation != null)
		{
			OnEndUpgradeAnimation();
			upgrading = false;
		}

		LoadingAssets = false;
		activeGunPrefab = null;
	}

	#endregion SetHide

	#region RotateWeapon

	/// <summary>
	/// Clamps the weapon angle.
	/// </summary>
	/// <param name="clampedAngle">Clamped angle.</param>
	/// <param name="clampedSpeed">Clamped speed.</param>
	public void ClampWeaponAngle(float clampedAngle, float clampedSpeed)
	{
		ClampAngle = true;
		ClampedAngle = clampedAngle;
		ClampedSpeed = clampedSpeed;
	}

	/// <summary>
	/// Unclamps the weapon angle.
	/// </summary>
	public void UnclampWeaponAngle()
	{
		ClampAngle = false;
	}

	#endregion

	#region load and upgrade

	/// <summary>
	/// Keeps an existing model of the same name unless forceSpawn is set; any other existing model
	/// is destroyed first, even when gunName then turns out empty.
	/// </summary>
	public void SpawnGun(string gunName, bool forceSpawn = false)
	{
		if (m_ActiveGun != null)
		{
			if (forceSpawn)
			{
				Destroy(m_ActiveGun);
				m_ActiveGun = null;
			}
			else
			{
				if (m_ActiveGun.name == gunName)
				{
					return;
				}
				Destroy(m_ActiveGun);
				m_ActiveGun = null;
			}
		}

		if (string.IsNullOrEmpty(gunName))
		{
			return;
		}

		// A coroutine for this name is already running, so a second one is not started.
		if (spawningGun == gunName)
		{
			return;
		}
		spawningGun = gunName;

		StartCoroutine(_SpawnGun(gunName));
	}

	private IEnumerator _SpawnGun(string gunName)
	{
		Gun g = WeaponManager.LoadGunResource(gunName);
		CustomizationData customizeWeapon = g.WeaponCustomizationData;
		if (customizeWeapon == null)
		{
			yield return StartCoroutine(LoadGun(g));
			customizeWeapon = g.WeaponCustomizationData;
		}

		customizationData = g.WeaponCustomizationData;
		// If another SpawnGun changed spawningGun while this one was loading, this older result is
		// dropped without building a model.
		if (spawningGun != gunName)
		{
			yield break;
		}
		spawningGun = null;

		// Builds the model from the customization data and the saved state for this gun.
		GameObject gunObject = customizeWeapon.CustomiseUpgrades(SaveData.Instance.GetGun(gunName), false);

		if (FlowManager.is43AspectRatio)
		{
			camera.rect = m_rect43AspectRatio;
			camera.transform.position = customizationData.gunCameraPosition43;
			FrontEndManager.Instance.PostEffectsCamera.rect = m_rect43AspectRatio;
			
		}
		else
		{
			camera.transform.position = customizationData.gunCameraPosition;
		}
		camera.transform.rotation = Quaternion.identity;

		SetPostEffectSettings(customizeWeapon);

		gunObject.transform.SetParent(weaponRotationCenter, false);
		gunObject.transform.localPosition = customizeWeapon.gunSpawnPositionOffset;
		// Resets the swap root in case an earlier slide was interrupted away from the origin.
		weaponSwapRoot.position = Vector3.zero;

		gunObject.name = gunName;
		m_ActiveGun = gunObject;
		activeGunPrefab = g;
	}

	/// <summary>
	/// Sets LoadingAssets while waiting for the gun's bundle to appear in the bundle database.
	/// </summary>
	public IEnumerator LoadGun(Gun gun)
	{	
		LoadingAssets = true;

		gun.LoadCustomizationData();

		// Polls once per frame until the bundle is in the database. On a download error the
		// error dialog is shown; a retry keeps polling, any other choice reboots the flow.
		while (!AssetBundles.AssetBundleDatabase.Instance.IsLoaded(gun.Bundle, gun.BundleDatabaseKey))
		{
			// Waits one frame between checks.
			yield return 0;

			string error;
			bool retry;
			if (AssetBundles.AssetBundleManager.GetError(gun.Bundle, out error, out retry))
			{
				yield return FlowManager.ShowDownloadError(error);
				if (retry)
				{
					gun.LoadCustomizationData();
				}
				else
				{
					LoadingAssets = false;
					StopAllCoroutines();
					FlowManager.Reboot();
					yield break;
				}
			}
		}

		LoadingAssets = false;
	}

	private void UpdateGunSpawn(FrontEndMenu nextMenu)
	{
		// Leaving for any menu other than the weapon screen destroys the shown model.
		if (!(nextMenu is WeaponScreen.WeaponScreen))
		{
			// Destroy all the guns we have
			if (m_ActiveGun != null)
			{
				Destroy(m_ActiveGun);
				m_ActiveGun = null;
			}
		}
	}

	#endregion load and upgrade

	#region SwapGuns

	/// <summary>
	/// Returns at once if this gun is already shown or the name is empty. Each slide lasts
	/// m_GunSwitchTime seconds: t grows by deltaTime / m_GunSwitchTime, so 0.5 s at 60 fps is about
	/// 30 frames.
	/// </summary>
	public IEnumerator SwapGuns(string gunName, Vector3 offset)
	{
		if (m_ActiveGun != null && m_ActiveGun.name == gunName)
		{
			yield break;
		}

		if (string.IsNullOrEmpty(gunName))
		{
			yield break;
		}

		Vector3 oldGunInitPos = Vector3.zero;
		Vector3 oldGunTargetPos = offset;
		float t = 0;
		while (t < 1)
		{
			weaponSwapRoot.position = Vector3.Lerp(oldGunInitPos, oldGunTargetPos, m_GunSwitchCurve.Evaluate(t));
			yield return 1;
			t += Time.deltaTime / m_GunSwitchTime;
		}

		// With no current model the swap ends after the slide-out and spawns nothing.
		if (m_ActiveGun != null)
		{
			Destroy(m_ActiveGun.gameObject);
		}
		else
			yield break;

		Gun g = WeaponManager.LoadGunResource(gunName);
		CustomizationData customizeWeapon = g.WeaponCustomizationData;


		if (customizeWeapon == null)
		{
			LoadingAssets = true;
			// A bundle not yet downloaded shows the loading bar, fed from DownloadProgress; an
			// already downloaded one goes through LoadGun instead.
			if (!AssetBundles.AssetBundleManager.IsAssetBundleDownloaded(g.Bundle))
			{
				GunLoadingBar.SetActive(true);
				Slider s = GunLoadingBar.GetComponentInChildren<Slider>();

				g.LoadCustomizationData();
				while (!AssetBundles.AssetBundleDatabase.Instance.IsLoaded(g.Bundle, g.BundleDatabaseKey))
				{
					s.value = AssetBundles.AssetBundleManager.DownloadProgress[g.Bundle];
					yield return 0;

					string error;
					bool retry;
					if (AssetBundles.AssetBundleManager.GetError(g.Bundle, out error, out retry))
					{
						yield return FlowManager.ShowDownloadError(error);
						if (retry)
						{
							g.LoadCustomizationData();
						}
						else
						{
							FlowManager.Reboot();
							yield break;
						}
					}
				}
				LoadingAssets = false;
				GunLoadingBar.SetActive(false);
			}
			else
			{
				yield return StartCoroutine(LoadGun(g));
			}
			customizeWeapon = g.WeaponCustomizationData;
		}

		GameObject gunObject = customizeWeapon.CustomiseUpgrades(SaveData.Instance.GetGun(gunName), false);

		
		customizationData = g.WeaponCustomizationData;
		gunObject.transform.SetParent(weaponRotationCenter, false);
		gunObject.transform.localPosition = customizeWeapon.gunSpawnPositionOffset;

		gunObject.name = gunName;
		activeGunPrefab = g;
		m_ActiveGun = gunObject;
		gunObject.SetActive(true);

		if (FlowManager.is43AspectRatio)
		{
			camera.rect = m_rect43AspectRatio;
			FrontEndManager.Instance.PostEffectsCamera.rect = m_rect43AspectRatio;
			camera.transform.position = customizationData.gunCameraPosition43;
		}
		else
		{
			camera.transform.position = customizationData.gunCameraPosition;
		}
		camera.transform.rotation = Quaternion.identity;
	
		SetPostEffectSettings(customizationData);

		// The new model starts at the mirror of the exit offset and slides in to the origin.
		Vector3 newGunInitPos = -offset;
		Vector3 newGunTargetPos = Vector3.zero;
		t = 0;
		while (t < 1)
		{
			weaponSwapRoot.position = Vector3.Lerp(newGunInitPos, newGunTargetPos, m_GunSwitchCurve.Evaluate(t));
			yield return 1;
			t += Time.deltaTime / m_GunSwitchTime;
		}
		// The loop exits once t reaches 1 without drawing that last step, so the root is snapped
		// exactly to the target.
		weaponSwapRoot.position = newGunTargetPos;
	}


	#endregion SwapGuns
	
	
	
	#region PostEffects
	/// <summary>
	/// The auto-focus branch derives maxClip from the gun camera's distance: a camera at z = -3
	/// gives 3.1. It also fixes falloff at 0.3. The other branch takes both clip values from the
	/// data and leaves falloff unchanged.
	/// </summary>
	public void SetPostEffectSettings(CustomizationData customizationData)
	{
		if (m_FrontendWeaponPostEffects != null)
		{
			if (m_AutoFocusDof)
			{
				m_FrontendWeaponPostEffects.doBloom = true;
				m_FrontendWeaponPostEffects.doDepthOfField = true;
				m_FrontendWeaponPostEffects.blurAmount = customizationData.blurAmount;
				m_FrontendWeaponPostEffects.minClip = 0;
				// Reads the camera position, so the spawn and swap code place the camera before
				// calling this.
				m_FrontendWeaponPostEffects.maxClip = Mathf.Abs(FrontEndManager.Instance.GunCamera.transform.position.z)+0.1f;
				m_FrontendWeaponPostEffects.falloff = 0.3f;
				m_FrontendWeaponPostEffects.quality = customizationData.quality;
				m_FrontendWeaponPostEffects.blurRadius = customizationData.blurRadius;
				m_FrontendWeaponPostEffects.Multi = customizationData.multiplier;
				m_FrontendWeaponPostEffects.minRange = customizationData.minRange;
				m_FrontendWeaponPostEffects.maxRange = customizationData.maxRange;

				m_FrontendWeaponPostEffects.SetProperties();
			}
			else
			{
				m_FrontendWeaponPostEffects.doBloom = true;
				m_FrontendWeaponPostEffects.doDepthOfField = true;
				m_FrontendWeaponPostEffects.blurAmount = customizationData.blurAmount;
				m_FrontendWeaponPostEffects.minClip = customizationData.minClip;
				m_FrontendWeaponPostEffects.maxClip = customizationData.maxClip;
				m_FrontendWeaponPostEffects.quality = customizationData.quality;
				m_FrontendWeaponPostEffects.blurRadius = customizationData.blurRadius;
				m_FrontendWeaponPostEffects.Multi = customizationData.multiplier;
				m_FrontendWeaponPostEffects.minRange = customizationData.minRange;
				m_FrontendWeaponPostEffects.maxRange = customizationData.maxRange;
	
				m_FrontendWeaponPostEffects.SetProperties();
			}
		}
	}
	#endregion Post Effects
}
