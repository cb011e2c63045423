/*
 * A ScriptableObject that answers store pricing questions: crate prices by name, and conversion
 * between soft and hard currency. All of its lookups read from the server data singleton returned
 * by ServerData, not from this asset's own serialized lists. The last instance to be enabled
 * becomes Main. The crate lookup is built on first use and then cached, so crate prices that
 * change in the server data afterwards are not picked up.
 */
using System;
using SniperRemote.Dtos;
using UnityEngine;
using System.Collections.Generic;

public class EconomyDatabase : ScriptableObject {
    [Serializable]
    public class SoftCurrencyBundle
    {
        public int hardCurrencyPrice;
        public int softCurrencyAmount;
        public string callout;

        /// <summary>
        /// Gives the soft currency gained per unit of hard currency; for example, 500 soft for 5
        /// hard gives 100. This is float division, so a hard price of zero gives infinity instead
        /// of throwing.
        /// </summary>
        public float conversionRatio { get { return softCurrencyAmount/(float)hardCurrencyPrice; } }
    }

    [Serializable]
    public class CratePrice
    {
        public string crateName;

        public int hardCurrencyPrice;

        public float buyThreeDiscount;

        /// <summary>
        /// Serves as the fallback that GetCratePrice returns for unknown names, and its crateName
        /// stays null.
        /// </summary>
        public static CratePrice EmptyPrice()
        {
            var emptyCrate = new CratePrice();
            emptyCrate.hardCurrencyPrice = 0;
            emptyCrate.buyThreeDiscount = 0.0F;
            return emptyCrate;
        }

        /// <summary>
        /// Applies the discount to three crates and rounds up. For example, price 100 with discount
        /// 0.1 gives 100 × 0.9 × 3 = 270, and price 33 with discount 0.1 gives 89.1, which rounds
        /// up to 90.
        /// </summary>
        public int GetBuyThreePrice()
        {
            return Mathf.CeilToInt(hardCurrencyPrice * (1f - buyThreeDiscount) * 3);
        }
    }

    public List<SoftCurrencyBundle> softCurrencyBundles = new List<SoftCurrencyBundle>();

    public List<CratePrice> cratePrices = new List<CratePrice>();
    private Dictionary<string, CratePrice> m_cratePriceLookup;

    /// <summary>
    /// Builds the lookup from ServerData.cratePrices on first access. Dictionary.Add throws if two
    /// crates share a name.
    /// </summary>
    private Dictionary<string, CratePrice> cratePriceLookup
    {
        get
        {
            if(m_cratePriceLookup == null)
            {
                m_cratePriceLookup = new Dictionary<string, CratePrice>();
                foreach (var crate in ServerData.cratePrices)
                {
                    m_cratePriceLookup.Add(crate.crateName,crate);
                }
            }
            return m_cratePriceLookup;
        }
    }

    private static EconomyDatabase _main;

    /// <summary>
    /// Set in OnEnable, so it stays null until an instance is loaded and enabled.
    /// </summary>
    public static EconomyDatabase Main
    {
        get
        {
            return _main;
        }
    }


    public EconomyDatabaseServerData ServerData
    {
        get
        {
            return EconomyDatabaseServerData.Instance;
        }
    }

    void OnEnable()
    {
        _main = this;
    }


    /// <summary>
    /// Returns a fresh zero-priced CratePrice for an unknown name, so callers never get null. A
    /// null name makes TryGetValue throw.
    /// </summary>
    public CratePrice GetCratePrice(string crateName)
    {
        CratePrice cratePrice = null;
        if (cratePriceLookup != null) {
            cratePriceLookup.TryGetValue(crateName, out cratePrice);
        }
        return cratePrice ?? CratePrice.EmptyPrice();
    }

    /// <summary>
    /// Scans from index 1 for the first bundle whose soft amount exceeds price, and returns that
    /// bundle with its predecessor. For example, with amounts 100, 500, 1000 and 5000 and price
    /// 700, the scan ends at i = 2 and returns 500 and 1000. With exactly two bundles the loop
    /// never runs and both are returned. With fewer than two bundles the indexing throws.
    /// </summary>
    public void GetBundlesForPrice(int price, out SoftCurrencyBundle bundleA, out SoftCurrencyBundle bundleB)
    {
        var bundles = ServerData.softCurrencyBundles;
        int i = 1;
        for (; i < bundles.Count-2; i++)
        {
            if (bundles[i].softCurrencyAmount > price)
            {
                break;
            }
        }
        // If the first bundle already exceeds the price, the first two bundles are returned.
        bundleA = bundles[i - 1];
        bundleB = bundles[i];

    }

    /// <summary>
    /// Uses the first bundle, up to index Count-3, whose amount exceeds price or sits below price
    /// while the next one is above it; otherwise it uses the last bundle. For example, with amounts
    /// 100, 500, 1000 and 5000 and price 700, index 0 fails both tests, and index 1 passes because
    /// 500 &lt; 700 &lt; 1000. A price exactly equal to a bundle amount fails both tests at that
    /// index.
    /// </summary>
    public float GetHardCurrencyConversionRate(int price)
    {
        var bundles = ServerData.softCurrencyBundles;
        for (int i = 0; i < bundles.Count-2; i++)
        {
            if (bundles[i].softCurrencyAmount > price
                || bundles[i].softCurrencyAmount < price && bundles[i+1].softCurrencyAmount > price)
            {
                return bundles[i].conversionRatio;
            }
        }

        return bundles[bundles.Count-1].conversionRatio;
    }

    /// <summary>
    /// Divides by the bracket's ratio and truncates, with a floor of 1 for any non-zero price. For
    /// example, 700 soft at ratio 100 gives 7, while 50 soft gives 0.5, which truncates to 0 and is
    /// raised to 1.
    /// </summary>
    public int ConvertSoftCurrencyPrice(int price)
    {
        if(price == 0)
            return 0;
        
        return Mathf.Max(1, (int)(price/GetHardCurrencyConversionRate(price)));
    }
}
