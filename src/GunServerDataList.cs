/*
 * Singleton list of gun records that JsonUtility builds from JSON for the "guns" key, once
 * RegisterDataOrIntializeFromSource has registered InitFromJson. Destroy deregisters the handler
 * and clears the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GunServerDataList : ISingleton
{
	#region Singleton contract
	public void Destroy()
	{
		SniperRemote.Client.RemoteApi.DeregisterInitHandler("guns");
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
	#endregion

	public List<GunServerData> Data = null;
    private static GunServerDataList _Instance = null;
	
	public static GunServerDataList Instance
	{
		get
		{
			return _Instance;
		}
	}
	
	public static void InitFromJson(string jsonData)
	{
		// Each call replaces the previous instance.
		_Instance = JsonUtility.FromJson<GunServerDataList>(jsonData);
		SingletonList.Add(_Instance);
	}

    public static void RegisterDataOrIntializeFromSource()
    {
		SniperRemote.Client.RemoteApi.RegisterInitHandler("guns", InitFromJson);
    }
}
