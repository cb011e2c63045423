/*
 * Runs the Store screen. On enable it waits for the online manager and builds a store data
 * context. It then fetches card offers and shop crates and has the StoreScreen view spawn the
 * panels, keeping a blocking popup counted up for the whole load. Afterwards Update shows the time
 * until the card offers expire and refreshes them once that time passes. Presses on panels open
 * purchase popups. A completed card purchase refreshes the popup or closes it when the card is
 * sold out, then respawns the panels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using HFXOnline.Houston.DataModel;
using GameClient.Online;
using GameClient.Analytics;
using GameClient.Store;
using GameClient.PersistentData;
using GameClient.Online.Services;
using SniperRemote.Dtos;
using SniperRemote.Client;
using HfxLocalization;

/// <summary>
/// Controls the layout and function of the Store screen
/// </summary>
public class StoreController : MonoBehaviour, IStorePurchaseResponder
{
    public const string k_SoftCurrencyBundleCategoryName = "ScBundle";
    public const string k_HardCurrencyBundleCategoryName = "HcBundle";
    public const string k_CrateCategoryName = "Crates";
    public const string k_BundleTierArgumentName = "bundleTier";


    /// <summary>Filler tracking variable for time til shop panel refreh</summary>
    bool m_UpdateTimer = false;
    [SerializeField]
    StoreScreen View;

    HFXOnline.Houston.DataModel.StoreData m_StoreData;
    GameClient.Store.StoreDataContext m_StoreDataContext;
    /// <summary>
    /// The card controller is created with the object. The crate controller is created on the first
    /// load and reused after that.
    /// </summary>
    IStoreCardController cardController = new StoreCardController();
    IStoreCrateController crateController;

    /// <summary>
    /// Reads through the controller on each access, so after a refresh or purchase it sees the
    /// replacement dictionary.
    /// </summary>
    IDictionary<string,StoreCardData> m_CardData { get { return cardController.GetStoreCardData(); } }
    Dictionary<string,StoreCrateData> m_CrateData;
    public StoreScreen view { get { return View; } }

    /// <summary>
    /// True from the blocking-count increment to its decrement, so OnDisable balances the count
    /// only when a load was cut short.
    /// </summary>
    bool m_StartedSpawn;

    public void OnBundleAwarded(StoreBundle bundleAward, StoreBundle bundleCost)
    {
        // && binds tighter than ||. The header refreshes when the award includes currency, or when
        // a non-empty cost does.
        if (bundleAward.includesCurrency || !StoreBundle.IsNullOrEmpty(bundleCost) && bundleCost.includesCurrency)
        {
            view.UpdateHeader();
        }
    }

    private void OnDestroy()
    {
        m_StoreData = null;
        m_StoreDataContext = null;
    }





    private void OnEnable()
    {
        StartCoroutine(SpawnPanelsWhenStoreIsReady());

        SaveData.Instance.TotalNumberStoreVisits++;
        AnalyticsManager.eventProcessor.OnPrimaryStoreEntered();
        
        
    }

    private void OnDisable()
    {
        // Leaving mid-load stops the load coroutine, and the count it raised is lowered here
        // instead.
        if (m_StartedSpawn)
        {
            StopAllCoroutines();
            BlockingAsyncTaskPopup.Instance.DecrementTaskCount();
        }
    }




    private void Update()
    {
        if (m_UpdateTimer)
        {
            var expiry = cardController.GetExpiry();
            // The span goes negative once the expiry has passed.
            View.SetTimer(expiry - TimeManager.Now);

            if (TimeManager.Now >= expiry)
            {
                // The timer is turned off before the request so that only one refresh starts.
                // RefreshPanels turns it back on after the respawn.
                m_UpdateTimer = false;
                cardController.RefreshCardStoreData(()=> 
                    {
                        CoroutineStarter.Launch(RefreshPanels());
                });
            }
        }
    }

    IEnumerator SpawnPanelsWhenStoreIsReady()
    {
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();
        m_StartedSpawn = true;
        
        // Created once and kept across later enables.
        if (crateController == null)
        {
            crateController = new StoreCrateController();

        }

        while (!HfxOnlineManager.IsInitialized)
        {
            yield return null;
        }

        m_StoreData = HfxOnlineManager.Instance.controller.GetStoreData();

        // Without store data the load ends here, and the panels and timer are never started.
        if (m_StoreData == null)
        {
            yield break;
        }

        var now = HfxOnlineManager.Instance.controller.GetNow();
        m_StoreDataContext = new StoreDataContext(m_StoreData, now, this);

        // Yielding an IEnumerator runs it as a nested coroutine, so the panels spawn only after
        // both card and crate data have arrived.
        yield return GetSecondaryStoreData();

        yield return RefreshPanels();

        // close blocking
        BlockingAsyncTaskPopup.Instance.DecrementTaskCount();
        m_StartedSpawn = false;

        m_UpdateTimer = true;
    }

    IEnumerator GetSecondaryStoreData()
    {
        // A failed request has shown its error; the store then goes on without new card offers.
        bool cardDataFetched = false;
        cardController.RefreshCardStoreData(() => 
            {
                cardDataFetched = true;
            }, () => cardDataFetched = true);

       
        while (!cardDataFetched)
        {
            yield return null;
        }

        // Set to null so the wait below ends on this call's data rather than on data from an
        // earlier enable.
        m_CrateData = null;
        crateController.GetStoreCrateData((data)=>
            {
                m_CrateData = data;
            });

        while (m_CrateData == null)
        {
            yield return null;
        }


    }



    #region Spawn and refresh

   
    


    void OnPressCard(string cardName)
    {
    
       var pc = new CardPurchasePopup.CardPurchasePopupContext();
        // The indexer throws for a name that is not in the current offers.
        pc.cardData = m_CardData[cardName];
        pc.onPressBuy = cardController.BuyCard;
        pc.onBuyComplete = OnBuyCardDone;

        PopupManager.Instance.Show(PopupManager.EPopupType.CardPurchase, pc);
    }

    void OnBuyCardDone(string cardName)
    {
        if (PopupManager.Instance.CurrentPopup == PopupManager.EPopupType.CardPurchase)
        {
            // A sold-out card closes the popup. Otherwise the popup is given a new context with
            // the offer from the replaced card data.
            if (m_CardData[cardName].NumRemaining == 0)
            {
                PopupManager.Instance.Hide();
            }
            else
            {
                var popup = PopupManager.Instance;
                var context = new CardPurchasePopup.CardPurchasePopupContext(); 
                context.cardData = m_CardData[cardName];
                context.onPressBuy = cardController.BuyCard;
                context.onBuyComplete = OnBuyCardDone;
                popup.RefreshCurrentPopup(context);
            }
        }

        // The panels are respawned after every completed card purchase, whether or not the popup
        // is still open.
        CoroutineStarter.Launch(RefreshPanels());
    }

    void OnPressCrate(string crateName)
    {
        var cd = new CrateInfoPopup.Context();
        cd.crate = MultiplayerDatabase.GetCrate(crateName);
        cd.inShop = true;
        PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, cd);


    }

    void OnPressSoftCurrencyBundle(int amount)
    {
        // The bundle is found by its soft-currency amount, and the first match wins if several
        // share it.
        var bundle = EconomyDatabase.Main.softCurrencyBundles.FirstOrDefault(x => x.softCurrencyAmount == amount);
        var context = new BuySoftCurrencyPopup.BuySCContext();
        context.scAmount = bundle.softCurrencyAmount;
        context.hcAmount = bundle.hardCurrencyPrice;
        context.onYes = () =>
        {
            // Soft currency is added, with a click sound, only inside the callback that UseGold
            // runs after the gold is spent.
            PlayerInventory.Instance.UseGold(bundle.hardCurrencyPrice, () =>
                {
                    AudioManager.Instance.PlaySound("ui_button_click_strong");
                    PlayerInventory.Instance.AddCash(bundle.softCurrencyAmount);

                    PopupManager.Instance.Hide();
                });
        };

        PopupManager.Instance.Show(PopupManager.EPopupType.BuySCPopup, context);
    }

    void OnBuyCrateDone(string crateName)
    {
        StartCoroutine(StartCratePresentation(m_CrateData[crateName].Crate));
    }

    IEnumerator StartCratePresentation(Crate crate)
    {
        FrontEndEventManager.OpenedCrate();

        // The blocking count covers both the unlock and the wait for the crate's contents.
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();

        var ci = MultiplayerProfile.Instance.GetCrateInstance(crate);

        ci.UnlockCrate();


        yield return CoroutineStarter.Launch(ci.GetContents());

        BlockingAsyncTaskPopup.Instance.DecrementTaskCount();


    }

    IEnumerator RefreshPanels()
    {
        // Runs on the view's own component and waits for it to finish. It needs m_CrateData, which
        // GetSecondaryStoreData sets before the first call.
        yield return View.StartCoroutine(View.SpawnPanels(m_StoreDataContext,
           m_CardData.Values.ToArray(),
           m_CrateData.Values.ToArray(),
           OnPressCard,
           OnPressCrate,
           OnPressSoftCurrencyBundle));
        m_UpdateTimer = true;
    }

    #endregion
}
