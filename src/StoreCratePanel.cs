/*
 * Fills a store panel for one crate: its title, its hard-currency price from the economy database,
 * its tier title and a preview sprite loaded by callback. The buy button passes the crate name to
 * the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Store;

public class StoreCratePanel : StorePanel
{
    public Text Tier;

    public IEnumerator BuildPanel(StoreCrateData data, Action<string> onPressCard)
    {
        var cratePriceData = EconomyDatabase.Main.GetCratePrice(data.Crate.name);

        m_Title.text = data.Crate.Title;
        // The "0" format rounds to a whole number with no group separators.
        m_PriceText.text = cratePriceData.hardCurrencyPrice.ToString("0");
        m_BuyButton.onClick.AddListener(()=>
            {
                onPressCard(data.Crate.name);
            });

        // The sprite is set whenever the preview load calls back, which may be after this method
        // has finished.
        data.Crate.LoadPreview(s=>
            {
                m_Icon.sprite = s;
            });
        
        Tier.text = TierDatabase.GetTierTitleString(data.Crate.tier);

        // Yields once so that callers can run the method as a coroutine.
        yield return null;
    }
}
