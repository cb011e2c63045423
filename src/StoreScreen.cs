/*
 * Builds the rows of the in-game store and switches between them. SpawnPanels, an iterator run as
 * a coroutine, waits until Awake has created the panel list and destroys panels from any earlier
 * build. It then instantiates named prefabs into fixed rows, matching the EShopRow order: cards
 * into row 0, crates into row 1, hard currency bundles into row 2 through the category handler
 * table, and soft currency bundles into row 3. Every instance is recorded so the next build or
 * OnDestroy can remove it. ShowCategory activates one row and its button at a time and makes that
 * row the scroll view's content, and during a purchase attempt the screen's CanvasGroup stops
 * taking input.
 */
using GameClient;
using GameClient.Analytics;
using GameClient.Store;
using GameClient.UI;
using HFXOnline.Houston.DataModel;
using HFXOnline.Houston.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class StoreScreen : MonoBehaviour, IStorePurchaseAttemptResponder
{
    public enum EShopRow
    {
        Timed,
        Crate,
        HardCurrency,
        SoftCurrency
    }

    [Serializable]
    public struct StorePanelPrefab
    {
        public string name;

        public GameObject prefab;
    }

    /// <summary>
    /// Pairs a store category name with the spawner for trades in that category;
    /// SpawnPrimaryTradePanels tries every entry on every trade.
    /// </summary>
    private struct CategoryHandlerEntry
    {
        public string m_name;

        public CategorySpawnDelegate m_delegate;

        public CategoryHandlerEntry(string name, CategorySpawnDelegate spawnDelegate)
        {
            m_name = name;
            m_delegate = spawnDelegate;
        }
    }

    /// <summary>
    /// Returns the spawned panel, or null when nothing was spawned; itemIncrease is the trade's
    /// whole-number percentage bonus over the baseline trade.
    /// </summary>
    private delegate GameObject CategorySpawnDelegate(StoreDataContext dc, StoreData.Trade trade, StoreData.Category category, int itemIncrease);

    public Text Timer;

    public GameObject CrateTitle;

    [SerializeField]
    [FormerlySerializedAs("StorePanelPrefabs")]
    private StorePanelPrefab[] m_StorePanelPrefabs;

    [FormerlySerializedAs("StoreRows")]
    [SerializeField]
    private RectTransform[] m_StoreRows;

    [FormerlySerializedAs("ScrollView")]
    [SerializeField]
    private ScrollRect m_ScrollView;

    [SerializeField]
    private HighlightableButton[] m_ShopButtons;

    private List<CategoryHandlerEntry> m_categoryHandlerList;

    private List<GameObject> m_StorePanelInstanceList;

    private int m_currentShopRow;

    private void Awake()
    {
        // Only the "HcBundle" category is handled, so primary trades in any other category produce
        // no panel.
        List<CategoryHandlerEntry> categoryHandlers = new List<CategoryHandlerEntry>();
        categoryHandlers.Add(new CategoryHandlerEntry("HcBundle", AddHardCurrencyTrade));
        m_categoryHandlerList = categoryHandlers;
        m_StorePanelInstanceList = new List<GameObject>();
    }

    private void OnDestroy()
    {
        DestroyPanels();
        m_categoryHandlerList = null;
    }

    private void OnEnable()
    {
        ShowCategory(0);
        CallToActionManager.SetAlertSeen("ShopUpdated");
    }

    public IEnumerator SpawnPanels(StoreDataContext dc, StoreCardData[] cardData, StoreCrateData[] crateData, Action<string> onPressCard, Action<string> onPressCrate, Action<int> onPressSoftCurrencyBundle)
    {
        // Awake creates the list, so this loop holds the build back until the component has woken.
        while (m_StorePanelInstanceList == null)
        {
            yield return null;
        }
        DestroyPanels();
        SpawnPrimaryTradePanels(dc);
        SpawnCardPanels(cardData, onPressCard);
        SpawnCratePanels(crateData, onPressCrate);
        // Soft currency bundles come from the global economy data, not from the store context.
        SpawnSoftCurrencyPanels(EconomyDatabaseServerData.Instance.softCurrencyBundles.ToArray(), onPressSoftCurrencyBundle);
        m_ScrollView.horizontalNormalizedPosition = 0f;
    }

    public void UpdateHeader()
    {
        Header header = Header.Instance;
        if (header != null)
        {
            header.RefreshValues();
        }
    }

    public void OnStorePurchaseAttemptBegin()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    /// <summary>
    /// Input is restored whether or not the purchase succeeded.
    /// </summary>
    public void OnStorePurchaseAttemptEnd(bool succeeded)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// Example: category 1 shows the crate row and crate title and hides the timer, while a value
    /// outside the row range hides every row. m_ShopButtons must have at least as many entries as
    /// m_StoreRows.
    /// </summary>
    public void ShowCategory(int category)
    {
        Timer.gameObject.SetActive(category == 0);
        CrateTitle.SetActive(category == 1);
        m_currentShopRow = category;
        for (int i = 0; i < m_StoreRows.Length; i++)
        {
            m_ShopButtons[i].Highlight(i == category);
            m_StoreRows[i].gameObject.SetActive(i == category);
            if (i == category)
            {
                m_ScrollView.content = m_StoreRows[i];
                AnalyticsManager.valueStore.SetPacksDisplayed(m_StoreRows[i].childCount);
            }
        }
        m_ScrollView.horizontalNormalizedPosition = 0f;
    }

    public void SetTimer(TimeSpan timeSpan)
    {
        // TimeSpan.Hours stays in 0 to 23, so whole days are not part of this text.
        Timer.text = $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
    }

    private void SpawnPrimaryTradePanels(StoreDataContext dc)
    {
        List<StoreData.PrimaryTrade> sortedTrades = new List<StoreData.PrimaryTrade>(dc.storeData.primaryTrades);
        sortedTrades.Sort(dc.MakePrimaryTradePriceComparer());
        // The first trade in comparer order supplies the baseline, so if it has no product info,
        // no hard currency panel is built at all.
        if (sortedTrades.Count == 0 || dc.GetProductInfo(sortedTrades[0].productId) == null)
        {
            return;
        }
        // Baseline quantity per unit of price, taken from the first trade in comparer order; every
        // other trade's bonus is measured against it.
        double baselineRatio = sortedTrades[0].gettings[0].quantity / dc.GetProductInfo(sortedTrades[0].productId).price;
        foreach (StoreData.PrimaryTrade item in sortedTrades)
        {
            if (dc.GetProductInfo(item.productId) == null)
            {
                continue;
            }
            foreach (CategoryHandlerEntry categoryHandler in m_categoryHandlerList)
            {
                StoreData.Category applicableCategory = dc.GetApplicableCategory(item, categoryHandler.m_name);
                if (applicableCategory != null)
                {
                    double tradeRatio = (double)item.gettings[0].quantity / dc.GetProductInfo(item.productId).price;
                    // Example: a baseline of 100 units for price 1 gives 100, and a trade of 550
                    // for price 5 gives 110, so percent is 10 and the panel is passed 10.
                    double percent = (tradeRatio - baselineRatio) / baselineRatio * 100.0;
                    GameObject panel = categoryHandler.m_delegate(dc, item, applicableCategory, Mathf.RoundToInt((float)percent));
                    if (panel != null)
                    {
                        m_StorePanelInstanceList.Add(panel);
                    }
                }
            }
        }
    }

    private void SpawnCratePanels(StoreCrateData[] data, Action<string> onPressCrate)
    {
        foreach (StoreCrateData storeCrateData in data)
        {
            StoreCratePanel cratePanel = UnityEngine.Object.Instantiate(FindPanelPefab("crate")).GetComponent<StoreCratePanel>();
            cratePanel.transform.SetParent(m_StoreRows[1], worldPositionStays: false);
            StartCoroutine(cratePanel.BuildPanel(storeCrateData, onPressCrate));
            m_StorePanelInstanceList.Add(cratePanel.gameObject);
        }
    }

    private void SpawnCardPanels(StoreCardData[] cardData, Action<string> onPressCard)
    {
        foreach (StoreCardData storeCardData in cardData)
        {
            StoreCardPanel cardPanel = UnityEngine.Object.Instantiate(FindPanelPefab("card")).GetComponent<StoreCardPanel>();
            cardPanel.transform.SetParent(m_StoreRows[0], worldPositionStays: false);
            cardPanel.BuildPanel(storeCardData, onPressCard);
            m_StorePanelInstanceList.Add(cardPanel.gameObject);
        }
    }

    private void SpawnSoftCurrencyPanels(EconomyDatabase.SoftCurrencyBundle[] bundles, Action<int> onPressBundle)
    {
        int icon = 0;
        // The first bundle is the baseline, so the array must not be empty, and that bundle always
        // gets a bonus of 0.
        float conversionRatio = bundles[0].conversionRatio;
        foreach (EconomyDatabase.SoftCurrencyBundle softCurrencyBundle in bundles)
        {
            float bonusPercent = (softCurrencyBundle.conversionRatio - conversionRatio) / conversionRatio * 100f;
            StoreSoftCurrencyPanel cashPanel = UnityEngine.Object.Instantiate(FindPanelPefab("cash")).GetComponent<StoreSoftCurrencyPanel>();
            cashPanel.transform.SetParent(m_StoreRows[3], worldPositionStays: false);
            StartCoroutine(cashPanel.BuildPanel(softCurrencyBundle, Mathf.RoundToInt(bonusPercent), onPressBundle));
            // Icons are chosen by position, so the nth bundle shows the nth icon.
            cashPanel.SetIcon(icon);
            m_StorePanelInstanceList.Add(cashPanel.gameObject);
            icon++;
        }
    }

    /// <summary>
    /// Uses an exact, case-sensitive name match and returns null when no prefab has the name.
    /// </summary>
    private GameObject FindPanelPefab(string panelName)
    {
        for (int i = 0; i < m_StorePanelPrefabs.Length; i++)
        {
            if (string.CompareOrdinal(m_StorePanelPrefabs[i].name, panelName) == 0)
            {
                return m_StorePanelPrefabs[i].prefab;
            }
        }
        return null;
    }

    private void DestroyPanels()
    {
        foreach (GameObject storePanelInstance in m_StorePanelInstanceList)
        {
            // Panels already destroyed by Unity compare equal to null and are skipped.
            if (storePanelInstance != null)
            {
                UnityEngine.Object.Destroy(storePanelInstance);
            }
        }
        m_StorePanelInstanceList.Clear();
    }

    private GameObject AddHardCurrencyTrade(StoreDataContext dc, StoreData.Trade trade, StoreData.Category category, int itemIncrease)
    {
        GameObject result = null;
        // Only primary trades get a panel; for any other trade type null is returned and the
        // caller adds nothing.
        if (trade is StoreData.PrimaryTrade primaryTrade)
        {
            result = InstantiatePanelPrefab("diamonds");
            result.name = "hcPanel" + primaryTrade.id;
            result.transform.SetParent(m_StoreRows[2], worldPositionStays: false);
            result.GetComponent<StoreCurrencyPanel>().BuildPanel(dc, primaryTrade, this, itemIncrease);
        }
        return result;
    }

    private GameObject InstantiatePanelPrefab(string prefabName)
    {
        return UnityEngine.Object.Instantiate(FindPanelPefab(prefabName));
    }
}
