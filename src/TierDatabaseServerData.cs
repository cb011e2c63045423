using UnityEngine;
using System.Collections.Generic;
using SniperRemote.Client;

// Only client uses have to use update classes because they had to be created for the sake of the server
#pragma warning disable 0649

[System.Serializable]
public class TierDatabaseServerDataList : ISingleton
{

	public List<TierDatabaseServerData> Data;

	private static TierDatabaseServerDataList _Instance;
	
	public TierDatabaseServerDataList() { }
	
	public void Destroy()
	{
		RemoteApi.DeregisterInitHandler( "tier_trophy" );
		
		SingletonList.Remove( _Instance );
		_Instance = null;
	}
	
	public static TierDatabaseServerDataList Instance
	{
		get
		{
			// Empty branch: Instance stays null until "tier_trophy" data has been received.
			if( _Instance == null )
			{
				
			}
			
			return _Instance;
		}
	}
	
	public static void InitFromJson( string jsonData )
	{
		// Each call replaces the instance with new parsed data; any earlier instance stays in
		// SingletonList.
		_Instance = UnityEngine.JsonUtility.FromJson<TierDatabaseServerDataList>( jsonData );
		
		SingletonList.Add( _Instance );
	}
	
	public static void RegisterDataOrIntializeFromSource()
	{
		// Uses the same "tier_trophy" key that Destroy deregisters.
		RemoteApi.RegisterInitHandler( "tier_trophy", InitFromJson );
	}
}

[System.Serializable]
// Version of TierDatabase (JSON) loaded in menus
public class TierDatabaseServerData {
    // File path of the json info for the tiers and medals
    public static string JSONResourcePath = "json/tier_trophy.json";
	public static string JSONRelativeServerPath = "app_data/tier_trophy.json";
    public static string JSONPath {
        get { return Application.dataPath + "/Resources/" + JSONResourcePath; }
    }
    /// <summary>
    /// Counted within a single game: reaching this many medals in one match moves the player up a
    /// tier.
    /// </summary>
    public int MedalThreshold; // how many medals must the player get in this tier, in one game, to move to the next tier
    public int MinMedals;// the minimum number of medals a player will get for completing a match on this tier
    public int BaseMedalReward;// the medal base count this tier will reward
    public int MedalVariance;// this determines how much the reward will vary on a match-to-match basis for a certain tier
    public int SoftCurrencyReward;// how much soft currency the player will get for completing a match at this tier

    public int R;

	/// <summary>
	/// Compared against the player's time difference from the bot to decide whether the full score
	/// is awarded.
	/// </summary>
	public float ThresholdTime;                               // Difference from the bot the player needs to beat to get the full score
	public float MinimumBotTime;			   
	public float MaximumBotTime;
	public float [] TrophyThresholds;
	
    public TierDatabaseServerData() { }

    public TierDatabaseServerData( TierDatabase.TierData d ) {
		MedalThreshold = d.MedalThreshold;
		MinMedals = d.MinMedals;
		BaseMedalReward = d.BaseMedalReward;
		MedalVariance = d.MedalVariance;
		SoftCurrencyReward = d.SoftCurrencyReward;
		R = d.R;
		ThresholdTime = d.ThresholdTime;
		MinimumBotTime = d.MinimumBotTime;
		MaximumBotTime = d.MaximumBotTime;
		// The array is shared with the TierData, not copied.
		TrophyThresholds = d.trophyThresholds;
    }
}
