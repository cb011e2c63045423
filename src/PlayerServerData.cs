/*
 * Carries per-level player tables and crate delays in a form JsonUtility can read.
 * RegisterDataOrIntializeFromSource hooks InitFromJson to the "player" key of RemoteApi; when that
 * data arrives the parsed object becomes Instance and joins SingletonList, and Destroy reverses
 * both. GetPlayerLevelInfo turns the lists back into PlayerLevelInfo records, and the
 * seven-argument constructor builds the lists from such records.
 */
using UnityEngine;
using System.Collections.Generic;
using SniperRemote.Client;

// Only client uses have to use update classes because they had to be created for the sake of the server
#pragma warning disable 0649

[System.Serializable]
public class PlayerServerData : ISingleton
{
	/// <summary>
	/// XP, PlayerHP, MainOutpost and SubOutpost are parallel: index i in each describes the same
	/// level.
	/// </summary>
	public List<int> XP;
    public List<int> PlayerHP;
    public List<int> MainOutpost;
    public List<int> SubOutpost;
	public int FreeCrateDelayHours;
	public int FreeCrateDelayMinutes;
	public int BaseCrateDelayHours;
	public int BaseCrateDelayMinutes;
	public int ChallengeCrateDelayHours;
	public int ChallengeCrateDelayMinutes;

	private static PlayerServerData _Instance;

	// File path of the player data from the json
	public static string JSONResourcePath = "json/player.json";
	public static string JSONRelativeServerPath = "app_data/player.json";

    public PlayerServerData()
    {
        XP = new List<int>();
        PlayerHP = new List<int>();
        MainOutpost = new List<int>();
        SubOutpost = new List<int>();
    }

	// Called by the network version of the Player class when it loads up (using the player.json)
	public PlayerServerData( MultiplayerDatabase.PlayerLevelInfo[] p, int freeCrateDelayMinutes, int freeCrateDelayHours, int baseCrateDelayMinutes, int baseCrateDelayHours, int challengeCrateDelayMinutes, int challengeCrateDelayHours )
	{
		XP = new List<int>();
		PlayerHP = new List<int>();
		MainOutpost = new List<int>();
		SubOutpost = new List<int>();

		// The (int) casts drop any fractional part of the hit point values.
		foreach( MultiplayerDatabase.PlayerLevelInfo l in p )
		{
			XP.Add( l.xpNeeded );
            PlayerHP.Add( (int)l.sniperHitPoints );
			MainOutpost.Add( (int)l.mainBaseHitPoints );
			SubOutpost.Add( (int)l.subBaseHitPoints );
		}

		// The parameters arrive minutes first, hours second; each is stored in the field of the
		// same meaning.
		FreeCrateDelayHours = freeCrateDelayHours;
		FreeCrateDelayMinutes = freeCrateDelayMinutes;
		BaseCrateDelayHours = baseCrateDelayHours;
		BaseCrateDelayMinutes = baseCrateDelayMinutes;
		ChallengeCrateDelayHours = challengeCrateDelayHours;
		ChallengeCrateDelayMinutes = challengeCrateDelayMinutes;
	}

	// Converts the data into the player level structure
	public MultiplayerDatabase.PlayerLevelInfo[] GetPlayerLevelInfo()
	{
		List<MultiplayerDatabase.PlayerLevelInfo> plList = new List<MultiplayerDatabase.PlayerLevelInfo>();

		// If any list is null the result is an empty array. XP.Count sets the number of levels, so
		// with 3 XP entries and 2 PlayerHP entries, i = 2 throws ArgumentOutOfRangeException;
		// extra entries in the other lists are ignored.
		if( XP != null && PlayerHP != null && MainOutpost != null && SubOutpost != null )
		{
			for(int i = 0; i < XP.Count; i++)
			{
				MultiplayerDatabase.PlayerLevelInfo p = new MultiplayerDatabase.PlayerLevelInfo();
				p.xpNeeded = XP[ i ];
                p.sniperHitPoints = PlayerHP[ i ];
				p.mainBaseHitPoints = MainOutpost[ i ];
				p.subBaseHitPoints = SubOutpost[ i ];
				plList.Add( p );
			}
		}

		return plList.ToArray();
	}

	public static string JSONPath
	{
		get
        {
			return Application.dataPath + "/Resources/" + JSONResourcePath;
		}
	}
	
	public void Destroy()
	{
		RemoteApi.DeregisterInitHandler( "player" );
		
		SingletonList.Remove( _Instance );
		_Instance = null;
	}
	
	public static PlayerServerData Instance
	{
		get
		{
			// Nothing is created here; the getter returns null until InitFromJson has run, and
			// again after Destroy.
			if( _Instance == null )
			{
				
			}
			
			return _Instance;
		}
	}
	
	public static void InitFromJson( string jSonData )
	{
		// Each call replaces _Instance with a freshly parsed object and adds that object to
		// SingletonList.
		_Instance = UnityEngine.JsonUtility.FromJson<PlayerServerData>( jSonData );
		
		SingletonList.Add( _Instance );
	}
	
	public static void RegisterDataOrIntializeFromSource()
	{
		RemoteApi.RegisterInitHandler( "player", InitFromJson );
	}
}
