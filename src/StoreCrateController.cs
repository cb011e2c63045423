/*
 * Builds the shop's crate offers locally from the player's tier in the remote cache. It takes that
 * tier's common, epic and legendary crates, prices each from the economy database, and keys them
 * by crate name. The callback runs synchronously before GetStoreCrateData returns. BuyCrate spends
 * gold for a listed crate and reports its name once the spend completes.
 */
using System;
using System.Collections.Generic;
using GameClient.Online;
using SniperRemote.Client;
using SniperRemote.Dtos;
using GameClient.PersistentData;

public class StoreCrateController : IStoreCrateController
{
    Dictionary<string, StoreCrateData> m_Data = new Dictionary<string, StoreCrateData>();
    public void BuyCrate(string crateName, Action<string> onCrateBuyComplete)
    {
        // The indexer throws for a crate that was not listed by the last GetStoreCrateData call.
        PlayerInventory.Instance.UseGold(m_Data[crateName].Price, () =>
        {
            onCrateBuyComplete(crateName);
        });
    }

    public void GetStoreCrateData(Action<Dictionary<string, StoreCrateData>> onReceiveCrateData)
    {

       // Rebuilt on each call, so only the current tier's crates can be bought.
       m_Data = new Dictionary<string,StoreCrateData>();
        int buildingTier = RemoteApi.cache.tier;

        var crateData = TierDatabase.Main.GetTierData(buildingTier).ShopCrates;
        var crates = new[] { crateData.commonCrate, crateData.epicCrate, crateData.legendaryCrate };

        foreach (var crate in crates)
        {
            // Dictionary.Add throws if two of the three crates share a name.
            m_Data.Add(crate.name,new StoreCrateData
                {
                    Crate = crate,
                    Price = EconomyDatabase.Main.GetCratePrice(crate.name).hardCurrencyPrice
                });
        }

        onReceiveCrateData(m_Data);
    }
}

public class StoreCrateData
{
    public Crate Crate;
    public int Price;
}
