#define ENABLE_STUCKTASK

using DataModel       = HFXOnline.Houston.DataModel;
using StoreData       = HFXOnline.Houston.DataModel.StoreData;
using ProductInfo     = GameClient.Online.DataModel.ProductInfo;

using System;
using System.Collections;
using System.Collections.Generic;
using GameClient.UI;
using MATSDK;

namespace GameClient.Store
{

public class StoreDataContext
    : GameClient.Online.Services.IProductInfoService
{
    #region Constructors

    public StoreDataContext(StoreData storeData,
                            DateTime  dt,
                            IStorePurchaseResponder storePurchaseResponder)
    {
        m_nowDateTime          = dt;
        m_storePurchaseResponder = storePurchaseResponder;
        this.storeData         = storeData;

        GameClient.Online.Services.IProductInfoService pifSvc =
            HfxOnlineManager.Instance.controller
                .GetServiceInterface<GameClient.Online.Services.IProductInfoService>();

        ICollection<string> productIds;
        if (pifSvc.HaveProducts())
        {
            ICollection<string> pids = pifSvc.GetProductIdCollection();
            productIds = pids;
        }
        else
            productIds = new List<string>(0);

        m_productDict = new Dictionary<string, ProductInfo>(productIds.Count);
        foreach (string productId in productIds)
        {
            m_productDict[productId] = pifSvc.GetProductInfo(productId);
        }
    }

    #endregion  // Constructors


    #region Instance Methods

    /// <summary>
    /// Returns the first applicable Category on StoreData among those
    /// associated with the specified Trade and which has the given name.
    /// </summary>
    /// <returns>
    /// The found <see cref="Category"/> or <c>null</c> if none was found.
    /// </returns>
    public StoreData.Category GetApplicableCategory(StoreData.Trade trade,
                                                    string categoryName)
    {
        int cIdx = trade.categoryIds.Count;
        while (--cIdx >= 0)
        {
            StoreData.Category category;
            storeData.database.m_categoryDict.TryGetValue(trade.categoryIds[cIdx],
                                                          out category);
            if (category != null                                        &&
                String.Compare(category.categoryName,
                               categoryName,
                               StringComparison.OrdinalIgnoreCase) == 0)
            {
                return category;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds a Promo on StoreData applicable to a Trade. This is the
    /// applicable Promo that has an end date earlier than all others. A promo
    /// is not applicable if we are not in its start/end date range.
    /// </summary>
    /// <returns>
    /// The found <see cref="Promo"/> or <c>null</c> if none was found.
    /// </returns>
    public StoreData.Promo GetApplicablePromo(StoreData.Trade trade)
    {
        StoreData.Promo bestPromo = null;

        foreach (uint promoId in trade.promoIds)
        {
            StoreData.Promo promo;
            storeData.database.m_promoDict.TryGetValue(promoId, out promo);
            if (promo != null  &&  IsInDateRange(promo))
                bestPromo = GetBestPromo(bestPromo, promo);
        }

        return bestPromo;
    }

    [Obsolete("Use StoreData.GetSingleQuantity")]
    public static uint GetSingleQuantity(StoreData.Trade trade)
    {
        return trade.gettings[0].quantity;
    }

    public void DoPrimaryTrade(
        IEnumerable<KeyValuePair<string, int>> playerGains)
    {
        //
        // Performs an award from a certain StoreData.PrimaryTrade. This
        // includes crediting the local player object with the values appropriate
        // to the trade.
        //
        // Ignores StoreData.Trade.gettings in favor of the gains given by the
        // player object.  This permits bonuses above what the StoreData.Trade
        // says, when that becomes supported. Note that this could be a security
        // problem, if the isomorphic client is allowed to get out of sync with
        // the game server.

        StoreBundle bundleAward = new StoreBundle();

        foreach (var gain in playerGains)
        {
            string      itemId = gain.Key;
            ELogicalItem li     = Identifier.GetLogicalItem(itemId);

            switch (li)
            {
                case ELogicalItem.none:
                case ELogicalItem.gold:  // Can't award gold by a trade.
                    break;

                default:
                    bundleAward.AddLogicalItem(li, gain.Value);
                    break;
            }
        }

        bundleAward.AwardItems(
                    GameClient.PersistentData.PlayerInventory.Instance);

        StoreBundle bundleCost =
            new LazyStoreBundle(playerGains);

        m_storePurchaseResponder.OnBundleAwarded(bundleCost, null);
    }

    public PrimaryTradePriceComparer MakePrimaryTradePriceComparer()
    {
        return new PrimaryTradePriceComparer(this);
    }

    /// <summary>
    /// Waits for the completion of a purchase as represented by an
    /// <c>IPurchaseOperation</c> while reporting an activity to the StuckTask
    /// system. Intended to be followed ultimately by a call to <c>DoPrimaryTrade</c>.
    /// </summary>
    public IEnumerator WaitForPurchase(
        GameClient.Online.Services.IPurchaseOperation             op,
        DataModel.StoreData.PrimaryTrade trade,
        Action<bool>                     purchaseCompleteCallback)
    {
        if (op.productId != trade.productId)
            throw new InvalidOperationException("Product mismatch.");

    #if ENABLE_STUCKTASK
        while (op.operationState < GameClient.Online.Services.EOperationState.awaitingValidation)
        {
            const int wt = 30;      // time limit in seconds
            StuckTask.Report("Awaiting payment request.",
                             (int) wt * 10,
                             wt);
            yield return null;
        }
    #endif

        bool wasPurchased = false;

        GameClient.Online.Controllers.IOnlineController controller =
            HfxOnlineManager.Instance.controller;

        if (op.operationState == GameClient.Online.Services.EOperationState.awaitingValidation)
        {
            while (!LoginManager.Instance.IsConnectedAndLoggedIn())
            {
    #if ENABLE_STUCKTASK
                const int wt = 30;      // time limit in seconds
                StuckTask.Report("Waiting for connection to be restored.",
                                 50,
                                 wt);
    #endif
                yield return null;
            }

            GameClient.Online.Services.IReceiptValidationService validator =
                controller.GetServiceInterface<GameClient.Online.Services.IReceiptValidationService>();

            validator.ValidatePurchaseReceipt(op);

            while (op.operationState == GameClient.Online.Services.EOperationState.awaitingValidation)
            {
    #if ENABLE_STUCKTASK
                const int wt = 30;      // time limit in seconds
                StuckTask.ReportKeyed(this,
                                      "Waiting for receipt validation.",
                                      50,
                                      wt);
    #endif
                yield return null;
            }

            if (op.operationState == GameClient.Online.Services.EOperationState.awaitingFinish)
            {
                DoPrimaryTrade(op.gains);
                op.Finish();
                wasPurchased = true;

                DoPurchaseTracking(
                    controller.GetServiceInterface<GameClient.Online.Services.IProductInfoService>(),
                    op.productId
                );
            }
        }

        purchaseCompleteCallback(wasPurchased);
    }

    static void DoPurchaseTracking(
        GameClient.Online.Services.IProductInfoService productInfoService,
        string productId)
    {
        GameClient.Online.DataModel.ProductInfo pi =
            productInfoService.GetProductInfo(productId);

        try
        {
            FBPurchaseTrackingEvent(pi);
            TunePurchaseTrackingEvent(pi);
        }
        catch (Exception)
        {
        }
    }

    static void FBPurchaseTrackingEvent(ProductInfo pi)
    {
        Dictionary<string, object> parameters =
            new Dictionary<string, object>();
        parameters["mygame_packagename"] = pi.productId;
        Facebook.Unity.FB.LogPurchase((float) pi.price / (1000.0f * 1000.0f),
                                      pi.currencyCode,
                                      parameters);
    }
    
    static void TunePurchaseTrackingEvent(ProductInfo pi)
    {
        double priceAmount = pi.price / (1000.0 * 1000.0);
        MATItem item = new MATItem() {
            name = pi.productId,
            unitPrice = priceAmount,
            quantity = 1,
            revenue = priceAmount
        };
        MATItem[] items = { item };
        
        MATEvent iapEvent = new MATEvent("purchase");
        iapEvent.revenue = priceAmount;
        iapEvent.currencyCode = pi.currencyCode;
        iapEvent.date1 = DateTime.UtcNow;
        iapEvent.date2 = DateTime.UtcNow.Add(new TimeSpan(new DateTime(2, 1, 1).Ticks));
        iapEvent.quantity = 1;
        iapEvent.eventItems = items;
        MATBinding.MeasureEvent(iapEvent);
    }

    #endregion  // Instance Methods


    #region IProductInfoService Interface

    public bool HaveProducts()
    {
        return m_productDict.Count > 0;
    }

    public ICollection<string> GetProductIdCollection()
    {
        return m_productDict.Keys;
    }

    public ProductInfo GetProductInfo(string productId)
    {
        ProductInfo pi;
        m_productDict.TryGetValue(productId, out pi);
        return pi;
    }

    #endregion  // IProductInfoService Interface


    #region Internal Methods

    StoreData.Promo GetBestPromo(StoreData.Promo incumbent,
                                 StoreData.Promo challenger)
    {
        if (incumbent != null  &&  incumbent.endDate < challenger.endDate)
            return incumbent;

        return challenger;
    }

    bool IsInDateRange(StoreData.Promo promo)
    {
        return  (promo.startDate  <=  m_nowDateTime)  &&
                (m_nowDateTime    <   promo.endDate);
    }

    #endregion  // Internal Methods


    #region Internal Types

    public class PrimaryTradePriceComparer
        : Comparer<StoreData.PrimaryTrade>
    {
        public PrimaryTradePriceComparer(StoreDataContext storeDataContext)
        {
            m_storeData = storeDataContext.storeData;
        }

        public override int Compare(StoreData.PrimaryTrade x,
                                    StoreData.PrimaryTrade y)
        {
            StoreData.Pack px     = m_storeData.GetPrimaryTradeProduct(x);
            int       xCents = (px == null)
                                   ? 0
                                   : UnityEngine.Mathf.FloorToInt(px.price * 100.0f);

            px = m_storeData.GetPrimaryTradeProduct(y);
            int yCents = (px == null)
                            ? 0
                            : UnityEngine.Mathf.FloorToInt(px.price * 100.0f);

            return (xCents - yCents);
        }

        StoreData m_storeData;
    }

    #endregion  // Internal Types


    #region Public Properties

    public StoreData storeData { get; private set; }

    #endregion  // Public Properties


    #region Data Members

    DateTime                    m_nowDateTime;
    IStorePurchaseResponder     m_storePurchaseResponder;
    Dictionary<string, ProductInfo> m_productDict;

    #endregion  // Data Members
}

}
