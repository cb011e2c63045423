/*
 * Fills a store panel for one in-app currency purchase and starts that purchase when BuyProduct is
 * called. BuildPanel takes the title from the trade's first getting quantity and the price from
 * the platform product's formatted price. It picks the tier icon from the bundleTier argument. The
 * callout comes first from a callout-prefixed category and otherwise from the callout argument.
 * The trade and data context are kept so that BuyProduct can ask the in-app purchase service for
 * the product and hand the operation to WaitForPurchase, which reports back through
 * OnBuyProductComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using HFXOnline.Houston.DataModel;
using HfxLocalization;
using GameClient.Store;
using GameClient.Analytics;
using System;
using System.Globalization;
using Services = GameClient.Online.Services;

/// <summary>
/// Contains variables and helpers which set controls on store panels which purchase game currency
/// </summary>
public class StoreCurrencyPanel : StorePanel
{
    /// <summary>
    /// A category whose name starts with this prefix, ignoring case, carries the callout text after
    /// the prefix.
    /// </summary>
    const string k_CalloutCategoryNamePrefix = "callout:";

    [Serializable]
    private struct TierIconMap
    {
        /// <summary>
        /// Matched against the trade's bundleTier argument, ignoring case, to choose which icon
        /// object is shown.
        /// </summary>
        public string m_BundleTierName;
        public GameObject m_IconObject;
    }

    #region Serialized Fields

    [SerializeField]
    private TierIconMap[] m_BundleTierIconMap;

    [Tooltip("The root object for callout text; should parent all the things you want to show or hide along with the callout text.")]
    [SerializeField]
    protected GameObject m_CalloutRoot;

    [Tooltip("The text which displays such things as \"Best Value!\"")]
    [SerializeField]
    protected Text m_CalloutText;

    #endregion

    StoreData.PrimaryTrade m_trade;
    StoreDataContext m_dataContext;
    IStorePurchaseAttemptResponder m_view;
            

    /// <summary>
    /// builds up the panel
    /// </summary>
    public void BuildPanel(StoreDataContext dc, StoreData.Trade primaryTrade, IStorePurchaseAttemptResponder storePurchaseAttemptResponder, int percentValueIncrease = 0)
    {
        m_Title.text = primaryTrade.gettings[0].quantity + "";
        m_view = storePurchaseAttemptResponder;
        // The button is enabled only when the purchase service says a request can be made.
        m_BuyButton.interactable = HfxOnlineManager.Instance.controller.GetServiceInterface<Services.IInAppPurchaseService>().CanMakePurchaseRequest();//some disable region restrictions

        // The explicit cast throws InvalidCastException unless the trade is a PrimaryTrade.
        StoreData.PrimaryTrade pTrade = (StoreData.PrimaryTrade)primaryTrade;
        SetTierIcon(pTrade);
        
        uint quantity = dc.storeData.GetSingleQuantity(pTrade);
        m_QuantityText.text = GetQuantityString(quantity);
        m_PriceText.text = dc.GetProductInfo(pTrade.productId).formattedPrice;


        //get the callout from the category first.  If it has a callout category, the arg will be overridden by the database authority, so category is king.
        string callout = null;
        if (callout == null)
        {
            // A category callout wins. A category named callout:BestValue gives BestValue, and
            // then localization placeholders are expanded.
            callout = GetCalloutCategoryName(dc, pTrade);
           if(callout != null)
            {
                callout = TextLocalizationHelper.ExpandLocPlaceholders(callout);
            }
        }

        if (callout == null)
        {
            // The trade's callout argument is read only when no callout category was found.
            var calloutArg = pTrade.GetArgument("callout");
            if (calloutArg != null)
            {
                callout = TextLocalizationHelper.ExpandLocPlaceholders(calloutArg);
            }
        }

        if (m_CalloutRoot != null)
        {
            // The text is cleared to empty and its root hidden when there is no callout.
            m_CalloutText.text = callout ?? string.Empty;
            m_CalloutRoot.SetActive(callout != null);
        }
        

        if (m_PercentIncreaseParent != null)
        {
            // The percentage is shown only at 1% or more, but its text is written either way.
            m_PercentIncreaseParent.SetActive(percentValueIncrease >= 1);
            m_PercentIncrease.text = percentValueIncrease + "%";
        }
		
        // Stored last. Until a trade is stored, BuyProduct does nothing.
        m_trade = pTrade;
        m_dataContext = dc;
    }
		
	public void BuyProduct()
	{
		if (m_trade != null)
		{
			// The responder is told before the purchase request is made, and it hears the end in
			// OnBuyProductComplete.
			m_view.OnStorePurchaseAttemptBegin();

            var houstonMgr = HfxOnlineManager.Instance;
            Services.IPurchaseOperation operation
                = houstonMgr.controller.GetServiceInterface<Services.IInAppPurchaseService>().BuyProduct(m_trade.productId);

            houstonMgr.ExecuteCoroutine(m_dataContext.WaitForPurchase(operation, m_trade, OnBuyProductComplete));
		}
	}
		
	void OnBuyProductComplete(bool wasPurchaseSuccessful)
	{
		// The responder hears the end on both success and failure. Analytics hear only of success.
		m_view.OnStorePurchaseAttemptEnd(wasPurchaseSuccessful);

        if (wasPurchaseSuccessful)
        {
            AnalyticsManager.eventProcessor.OnInAppPurchaseConfirmed(
                m_trade.id.ToString(), 
                m_trade.productId, 
                m_dataContext.GetProductInfo(m_trade.productId).currencyCode, 
                m_dataContext.GetProductInfo(m_trade.productId).price.ToString(System.Globalization.CultureInfo.InvariantCulture), 
                "none");

            AnalyticsManager.valueStore.storeItemPurchased = true;
        }
    }

    /// <summary>
    /// Sets the currency type and tier icons.
    /// </summary>
    void SetTierIcon(StoreData.Trade trade)
    {
        string tierName;
        // If the argument is missing, tierName stays null and only map entries with a null name
        // match.
        trade.args.TryGetValue(StoreController.k_BundleTierArgumentName, out tierName);

        for (int i = 0; i < m_BundleTierIconMap.Length; ++i)
        {
            // Every map entry is visited, so each matching icon is shown and every other icon is
            // hidden.
            bool showIcon = string.Compare(tierName, m_BundleTierIconMap[i].m_BundleTierName, StringComparison.OrdinalIgnoreCase) == 0;
            m_BundleTierIconMap[i].m_IconObject.SetActive(showIcon);
        }
    }

    /// <summary>
    /// Returns the callout category name, i.e. everything after the category
    /// prefix, for a given trade.  Returns null if no callout category is present.
    /// </summary>
    static string GetCalloutCategoryName(StoreDataContext dc, StoreData.Trade trade)
    {
        // Categories are checked in the trade's order, and the first callout category wins.
        foreach (uint categoryId in trade.categoryIds)
        {
            // The dictionary indexer throws if a category id is missing from the database.
            var category = dc.storeData.database.m_categoryDict[categoryId];
            if (category.categoryName.StartsWith(k_CalloutCategoryNamePrefix, StringComparison.OrdinalIgnoreCase))
            {
                return category.categoryName.Substring(k_CalloutCategoryNamePrefix.Length);
            }
        }
        return null;
    }

    static string GetQuantityString(uint quantity)
    {
        // Digits only, with no group separators, whatever the device's locale.
        return quantity.ToString(CultureInfo.InvariantCulture);
    }
}
