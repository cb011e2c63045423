using UnityEngine;
using System.Collections.Generic;
using SniperRemote.Client;

// Only client uses have to use update classes because they had to be created for the sake of the server
#pragma warning disable 0649

[System.Serializable]
public class MissionServerDataList : ISingleton
{
	public List<MissionServerData> Data;

	private static MissionServerDataList _Instance;

	public MissionServerDataList() { }

	public void Destroy()
	{
		// Deregisters under the same "missions" key used by RegisterDataOrIntializeFromSource.
		RemoteApi.DeregisterInitHandler( "missions" );

		SingletonList.Remove( _Instance );
		_Instance = null;
	}

	public static MissionServerDataList Instance
	{
		get
		{
			// Empty branch: the getter returns null until the "missions" init handler has run.
			if( _Instance == null )
			{
				
			}

			return _Instance;
		}
	}

	public static void InitFromJSon( string jSonData )
	{
		// Each call replaces the instance with the freshly parsed data; the previous instance is
		// not removed from SingletonList here.
		_Instance = UnityEngine.JsonUtility.FromJson<MissionServerDataList>( jSonData );

		// Registered so the instance is torn down through Destroy along with the other singletons.
		SingletonList.Add( _Instance );
	}

	public static void RegisterDataOrIntializeFromSource()
	{
		// Loading is deferred until RemoteApi supplies the "missions" data, which then goes to
		// InitFromJSon.
		RemoteApi.RegisterInitHandler( "missions", InitFromJSon );
	}
}

[System.Serializable]
// Version of MissionData (JSON) loaded in menus
public class MissionServerData
{
    // File path of the json info for the missions
    public static string JSONResourcePath = "json/missions.json";
	public static string JSONRelativeServerPath = "app_data/missions.json";
    public static string JSONPath
    {
        get { return Application.dataPath + "/Resources/" + JSONResourcePath; }
    }

    public string Title;                                     // As per the mission file
    public string Region;                                    // As per the mission file

    // Unlock Info: "Required_Delay": "0 0 12" (unlock time - 0 hours, 0 minutes, 12 seconds)
	public SkippableDelay UnlockDelay;    						// Time required to unlock the mission
	
    // Failed Delays: delay before the crate is unlocked after failing the mission
    public List<SkippableDelay> FailureDelays;

    // Failed Rewards: 'Failed_Rewards': {'Count': [50, 150], 'Drops': ['FailedApples']}
    public List<MissionReward> FailureRewardTypes;				// Define rewards
    /// <summary>
    /// Paired with FailureRewardTypes; the count for a reward type sits at the same index.
    /// </summary>
    public List<int> FailureRewardValues;						// Define number of rewards

    // Success Rewards: 'Rewards': [{'Bonus': [500, 600], 'Count': [50, 150], 'Drops': ['Apples']}]
    public List<MissionReward> SuccessRewardTypes;				// Define rewards
    /// <summary>
    /// Paired with SuccessRewardTypes by index, in the same way as the failure lists.
    /// </summary>
    public List<int> SuccessRewardValues;						// Define number of rewards

	// Bonus Multipliers
	public int HeadshotBonus;
	public int MultishotBonus;
    public float HPMultiplier;
    public float DamageMultiplier;

    public MissionServerData() { }

    public MissionServerData( MissionData m )
    {
        Title = m.JsonName;
        Region = m.JsonRegion;

        // Lists are shared by reference with the MissionData, not copied.
        UnlockDelay = m.unlockDelay;
        FailureDelays = m.failureDelays;
        FailureRewardTypes = m.FailureRewardTypes;
        FailureRewardValues = m.FailureRewardValues;
        // The server's "success" rewards come from the mission's initial rewards.
        SuccessRewardTypes = m.InitialRewardTypes;
        SuccessRewardValues = m.InitialRewardValues;
		HeadshotBonus = m.HeadShotMultiplier;
		MultishotBonus = m.MultiShotMultiplier;
        HPMultiplier = m.HitPointsMultiplier;
        DamageMultiplier = m.DamageMultiplier;
    }
}
