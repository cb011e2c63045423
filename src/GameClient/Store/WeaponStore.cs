using DataModel  = HFXOnline.Houston.DataModel;
using StoreData  = HFXOnline.Houston.DataModel.StoreData;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GameClient.Online.Controllers;
using GameClient.PersistentData;

namespace GameClient.Store
{

/// <summary>
/// Grants, restores and looks up guns against the store data. The store data arrives
/// asynchronously, so the lookups return sentinels until it is present.
/// </summary>
public class WeaponStore : IStorePurchaseResponder
{
    const string       k_PreconditionFailed = "Precondition failed.";
    const string       k_GunAlreadyOwned = "Gun is already owned.";
    const uint         k_InvalidItemId = UInt32.MaxValue;

    public WeaponStore(WeaponDatabase weaponDb)
    {
        m_weaponDb = weaponDb;

        if (HfxOnlineManager.IsInitialized)
            HfxOnlineManager.Instance.ExecuteCoroutine(GetStoreData());
    }

    public void Refresh()
    {
        // The cached IDs and the dictionary are derived from the store data, so they are reset
        // together with it and rebuilt lazily after the new data loads.
        m_moneyItemId = m_goldItemId = k_InvalidItemId;
        m_gunTradeDict = null;
        m_StoreData = null;

        if (HfxOnlineManager.IsInitialized)
            HfxOnlineManager.Instance.ExecuteCoroutine(GetStoreData());
    }

    public bool IsGunOwned(Gun gun)
    {
        return PlayerInventory.Instance.IsGunOwned(gun.name);
    }

    public void AwardGun(Gun gun, bool creditDurableInventory = true)
    {
        if (HfxOnlineManager.IsInitialized  &&  creditDurableInventory)
        {
            // Without store data, or for a gun with no matching item, the server is not credited,
            // but the gun is still added to the local inventory.
            uint itemId = GetGunItemId(gun.name);
            if (itemId != k_InvalidItemId)
            {
                HfxOnlineManager.Instance.controller.CreditStoreItem(
                    new UserItemQuantity(itemId, 1),
                    1u
                );
            }
        }

        PlayerInventory.Instance.AddGun(gun.name);
    }

    public void RestorePurchases(List<UserItemQuantity> itemList)
    {
        List<Gun> guns = null;
        
        foreach (var itemQty in itemList)
        {
            DataModel.StoreData.Item item;
            // This dereferences m_StoreData without checking haveStoreData, so it requires the
            // store data to have loaded.
            if (!m_StoreData.database.m_itemDict.TryGetValue(itemQty.itemId, out item))
                continue;

            if (String.CompareOrdinal(item.GetParamValue("class"), "gun") != 0)
                continue;
            
            string gunIdentifier = item.GetParamValue("logicalName");
            Predicate<Gun> pred = x => {
                return String.CompareOrdinal(x.name, gunIdentifier) == 0;
            };

            // The gun list is built on first need and only when at least one item is a gun.
            guns = guns ?? m_weaponDb.AllGuns.ToList();

            Gun gun = guns.Find(pred);
            // Passing false avoids crediting the server again for items it already reported as
            // owned.
            if (gun != null)
                AwardGun(gun, false);
        }
    }

    public void OnBundleAwarded(StoreBundle bundleAward,
                                StoreBundle bundleCost)    {}

    #region Internal Methods for Receipt Validation

    // Determines if there is an internal store database to run queries against
    bool haveStoreData
    {
        get { return !(m_StoreData == null); }
    }

    // Although it is allowed to acquire the gun trade dictionary before the
    // store data has been fully downloaded, the initial use of the dictionary
    // should be delayed until after store data has arrived.
    Dictionary<string, StoreData.SecondaryTrade> gunTradeDict
    {
        get
        {
            if (m_gunTradeDict == null)
                m_gunTradeDict = MakeGunTradeDictionary(GetGunTrades());

            return m_gunTradeDict;
        }
    }

    // Returns the item ID of the ingame currency the user buys from third-party
    // stores.  If none is declared in the datacenter, then k_InvalidItemId sentinel value.
    uint moneyItemId
    {
        get
        {
            if (m_moneyItemId == k_InvalidItemId)
            {
                Predicate<StoreData.Item> pred = x =>
                {
                    return String.CompareOrdinal(x.GetParamValue("logicalName"), "money") == 0;
                };

                StoreData.Item item = Array.Find(m_StoreData.items, pred);
                if (item != null)
                    m_moneyItemId = item.id;
            }

            return m_moneyItemId;
        }
    }

    // Returns the item ID of the ingame currency the user buys from third-party
    // stores.  If none is declared in the datacenter, then k_InvalidItemId sentinel value.
    uint goldItemId
    {
        get
        {
            if (m_goldItemId == k_InvalidItemId)
            {
                Predicate<StoreData.Item> pred = x =>
                {
                    return String.CompareOrdinal(x.GetParamValue("logicalName"), "gold") == 0;
                };

                StoreData.Item item = Array.Find(m_StoreData.items, pred);
                if (item != null)
                    m_goldItemId = item.id;
            }

            return m_goldItemId;
        }
    }

    // For a gun represented by the given identifier (logical name), find the
    // itemId of the StoreData.Item (in StoreData.items) that corresponds to it.
    // If none found, returns k_InvalidItemId sentinel value.
    uint GetGunItemId(string gunIdentifier)
    {
        uint itemId = k_InvalidItemId;
        if (haveStoreData)
        {
            Predicate<StoreData.Item> pred = x =>
            {
                return String.CompareOrdinal(x.GetParamValue("logicalName"), gunIdentifier) == 0;
            };

            StoreData.Item item = Array.Find(m_StoreData.items, pred);
            if (item != null)
                itemId = item.id;
        }

        return itemId;
    }

    // Generates a hashtable of guns -> secondary trade ID where the secondary trade is buying a gun
    Dictionary<string, StoreData.SecondaryTrade> MakeGunTradeDictionary(List<StoreData.SecondaryTrade> gunTradeList)
    {
        var dict = new Dictionary<string, StoreData.SecondaryTrade>(gunTradeList.Count);

        // For each gun...
        foreach (Gun gun in m_weaponDb.AllGuns)
        {
            if (!IsAvailableForSecondaryTrade(gun))
                continue;

            Predicate<StoreData.Item> pred = x =>
            {
                return String.CompareOrdinal(x.GetParamValue("logicalName", String.Empty), gun.name) == 0;
            };

            StoreData.Item item = Array.Find(m_StoreData.items, pred);
    
            StoreData.SecondaryTrade matchingTrade = null;

            // Search for the item in the list of packs.  All gun trades are for 1 item
            if (item != null)
            {
                foreach (StoreData.SecondaryTrade st in gunTradeList)
                {
                    List<StoreData.ItemQuantity> gettings = st.gettings;
                    StoreData.ItemQuantity cost = st.cost;
                    // Only trades paid in money or gold qualify. A sentinel ID matches no real
                    // item, so this filter excludes everything until those items are found.
                    bool isCurrencyCost = cost.itemId == this.moneyItemId || cost.itemId == this.goldItemId;

                    if (gettings.Count == 1 && gettings[0].itemId == item.id && isCurrencyCost)
                    {
                        matchingTrade = st;
                        break;
                    }
                }
            }

            if (matchingTrade != null)
                dict.Add(gun.name, matchingTrade);
        }

        return dict;
    }

    #endregion


    #region Private Methods


    // Omit guns which do not trade in-game or do not exist.
    bool IsAvailableForSecondaryTrade(Gun gun)
    {
        return gun != null                   &&
               gun.Type != Gun.GunType.None  &&
               gun.Type != Gun.GunType.Drone;
    }


    /// <summary>
    /// Finds the set of SecondaryTrades for Guns, including only those which are
    /// currently available to the player (locally, as opposed to whether or not
    /// purchase is possible).
    /// </summary>
    List<StoreData.SecondaryTrade> GetGunTrades()
    {
        var tradeIds = GetGunTradeIds();
        var trades = new List<StoreData.SecondaryTrade>(tradeIds.Count);
        foreach (uint id in tradeIds)
        {
            StoreData.SecondaryTrade trade = m_StoreData.FindSecondaryTrade(id);
            if (trade != null)
                trades.Add(trade);
        }

        return trades;
    }

    HashSet<uint> GetGunTradeIds()
    {
        var gunTradeCat = m_StoreData.FindCategory(
                                     "secondaryStoreGun",
                                     StringComparison.Ordinal
                                  );
        // Throws if the store data has no category with this name.
        return gunTradeCat.tradeIds;
    }

    IEnumerator GetStoreData()
    {
        // wait for HFX Online to init before proceeding
        while (!HfxOnlineManager.IsInitialized)
            yield return null;

        m_StoreData = HfxOnlineManager.Instance.controller.GetStoreData();
    }

    #endregion  // Private Methods


    #region Data Members

    StoreData m_StoreData;
    WeaponDatabase  m_weaponDb;

    uint m_moneyItemId = k_InvalidItemId;
    uint m_goldItemId = k_InvalidItemId;

    Dictionary<string, StoreData.SecondaryTrade> m_gunTradeDict;

    #endregion  // Data Members
}

}
