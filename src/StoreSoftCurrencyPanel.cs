/*
 * Fills a soft currency store panel from one bundle: the amount, the hard currency price, a
 * percent badge shown only for a bonus of at least 1, and a callout shown only when its text is
 * non-empty. The buy button reports the bundle's soft currency amount. SetIcon leaves only the
 * icon at the given index active, or none if the index is out of range.
 */
using HfxLocalization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoreSoftCurrencyPanel : StorePanel
{
    public GameObject[] Icons;

    public IEnumerator BuildPanel(EconomyDatabase.SoftCurrencyBundle data, int percentIncrease, Action<int> onPressSoftCurrency)
    {
        m_PercentIncreaseParent.SetActive(percentIncrease >= 1);
        m_PercentIncrease.text = percentIncrease + "%";
        m_Title.text = data.softCurrencyAmount.ToString();
        m_PriceText.text = data.hardCurrencyPrice.ToString();
        m_BuyButton.onClick.AddListener(delegate
        {
            onPressSoftCurrency(data.softCurrencyAmount);
        });
        PanelCallout.SetActive(!string.IsNullOrEmpty(data.callout));
        CalloutText.text = TextLocalizationHelper.ExpandLocPlaceholders(data.callout, 0, int.MaxValue);
        yield return null;
    }

    public void SetIcon(int icon)
    {
        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].SetActive(i == icon);
        }
    }
}
