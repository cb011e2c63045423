/*
 * Holds the game's regions and a gun-to-mission-type table, reached through a static Main that
 * loads the asset from the asset bundle database on first use and runs InitDatabase, which updates
 * each package's state once.
 */
using UnityEngine;

public class MissionDatabase : ScriptableObject
{
	[System.Serializable]
	public struct GunMissionType
	{
		public Gun.GunType gun;
		public MissionPackage.MissionType Mission;
	}

	public RegionData[] m_Regions;
	
	[SerializeField]
	public GunMissionType[] GunsForMissions;

	private bool m_initialized = false;
	private static MissionDatabase _main;

	public static MissionDatabase Main 
	{
		get
		{
			if (_main == null)
			{
                // Instead of Resources.Load, try to get it from the AssetBundleDatabase. If it's not there, I guess we're screwed.
                if (AssetBundles.AssetBundleDatabase.Instance.IsLoaded("database_missions", "Assets/Resources/InitialPayload/_MissionDatabase.asset"))
                {
                    _main = (MissionDatabase)AssetBundles.AssetBundleDatabase.Instance.Get("database_missions", "Assets/Resources/InitialPayload/_MissionDatabase.asset");
                    _main.InitDatabase();
                }
                else
                {
                    // Main then returns null; _main stays null, so the next read tries the load
                    // again.
                    Debug.LogError("MissionDatabase.Main has been called before being loaded by AssetBundleDatabase. This will crash.");
                }
			}

			return _main;
		}
	}


	/// <summary>
	/// Clears only the static reference; the next read of Main loads and initializes the asset
	/// again.
	/// </summary>
	public void Destroy()
	{
		_main = null;
	}

	void OnEnable()
	{
		// Resetting the flag lets InitDatabase update package states again after the asset is
		// re-enabled.
		m_initialized = false;
	}

	public void InitDatabase()
	{
		if (!m_initialized)
		{
			foreach (var region in m_Regions)
			{
				foreach (var package in region.MissionPackages)
				{
					// Null packages are skipped; regions themselves are not null-checked.
					if (package != null)
						package.UpdateState();
				}
			}

			m_initialized = true;
		}
	}

	public int RegionCount
	{
		get { return m_Regions.Length; }
	}

	/// <summary>
	/// i must lie in 0 to RegionCount - 1.
	/// </summary>
	public RegionData GetRegion(int i)
	{
		return m_Regions[i];
	}

	public MissionPackage.MissionType GetMissionTypeForGun(Gun.GunType type)
	{
		// The first matching entry wins; a gun without one gives None.
		for (int i = 0; i < this.GunsForMissions.Length; i++)
		{
			if (GunsForMissions[i].gun == type)
			{
				return GunsForMissions[i].Mission;
			}
		}

		return MissionPackage.MissionType.None;
	}
}
