/*
 * Singleton copy of the game economy tables, which are crate prices and soft-currency bundles.
 * InitFromJson builds it from JSON for the "game_economy" key. RegisterDataOrIntializeFromSource
 * registers that handler, and Destroy deregisters it and clears the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EconomyDatabaseServerData : ISingleton
{
	#region Singleton contract
	public void Destroy()
	{
		SniperRemote.Client.RemoteApi.DeregisterInitHandler("game_economy");
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
	#endregion

	public List<EconomyDatabase.CratePrice> cratePrices;
	public List<EconomyDatabase.SoftCurrencyBundle> softCurrencyBundles;
    private static EconomyDatabaseServerData _Instance = null;

    public static string JSONResourcePath = "json/game_economy.json";
    public static string JSONRelativeServerPath = "app_data/game_economy.json";

    public static string JSONPath
    {
        get
        {
            return Application.dataPath + "/Resources/" + JSONResourcePath;
        }
    }
    /// <summary>
    /// Starts with empty lists, so a record made this way serializes as two empty arrays.
    /// </summary>
    public EconomyDatabaseServerData()
    {
        cratePrices = new List<EconomyDatabase.CratePrice>();
        softCurrencyBundles = new List<EconomyDatabase.SoftCurrencyBundle>();
    }

    public EconomyDatabaseServerData(EconomyDatabase p)
    {
        // The lists are new, but they hold the same elements as the EconomyDatabase passed in.
        cratePrices = new List<EconomyDatabase.CratePrice>(p.cratePrices);
        softCurrencyBundles = new List<EconomyDatabase.SoftCurrencyBundle>(p.softCurrencyBundles);
    }


    public static EconomyDatabaseServerData Instance
    {
        get
        {
            return _Instance;
        }
    }

    public static void InitFromJson(string jSonData)
    {
        // Replaces any previous instance with a new one.
        _Instance = JsonUtility.FromJson<EconomyDatabaseServerData>(jSonData);

        SingletonList.Add(_Instance);
    }

    public static void RegisterDataOrIntializeFromSource()
    {
        #region Main Prod method
        SniperRemote.Client.RemoteApi.RegisterInitHandler("game_economy", InitFromJson);
        #endregion
    }

}
