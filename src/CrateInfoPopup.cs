/*
 * Fills a crate details popup from a Context and shows the action that fits the crate's state.
 * Show resolves the crate and writes its image, title, tier, cash range, card count, guaranteed
 * rarities and card-type icons, then calls UpdateButtons. UpdateButtons hides every action group
 * and enables one set, checking shop offer, shop listing, running timer, another crate opening,
 * unlocked and locked in that order. The buy methods log analytics and spend gold, handing
 * PlayerInventory a callback that launches a coroutine to unlock and reveal the purchased crates
 * one at a time. The shop branches read the context's crate, while the timer and unlock branches
 * need its crateInstance.
 */
using UnityEngine;
using System.Collections;
using GameClient.Analytics;
using GameClient.Localization.UI;
using GameClient.PersistentData;
using System;
using UnityEngine.UI;

public class CrateInfoPopup : PopupWindow {

    [System.Serializable]
    public class ContentsFactoid {
        public GameObject root;
        public LocalizedText text;
    }

    [SerializeField] private Image m_crateImage;
    [SerializeField] private LocalizedText m_crateName;
    [SerializeField] private LocalizedText m_crateTier;

    [SerializeField] private LocalizedText m_cashCount;
    [SerializeField] private LocalizedText m_cardCount;
    [SerializeField] private ContentsFactoid m_guarenteedRares;
    [SerializeField] private ContentsFactoid m_guarenteedEpics;
    [SerializeField] private ContentsFactoid m_guarenteedLegendaries;
    [SerializeField] private Image m_containsGunsIcon;
    [SerializeField] private Image m_containsNoGunsIcon;
    [SerializeField] private Image m_containsTroopsIcon;
    [SerializeField] private Image m_containsNoTroopsIcon;
    [SerializeField] private Image m_containsGearIcon;
    [SerializeField] private Image m_containsNoGearIcon;

    [SerializeField] private GameObject m_timerRoot;
    [SerializeField] private TimerDisplay m_timer;
    [SerializeField] private GameObject m_unlockNowRoot;
    [SerializeField] private Text m_unlockNowText;
    [SerializeField] private string m_unlockNowFormatString = "UNLOCK NOW FOR {0} GOLD";
    [SerializeField] private GameObject m_anotherCrateUnlockingRoot;
    [SerializeField] private GameObject m_startTimerRoot;
    [SerializeField] private Text m_startTimerText;

    [SerializeField] private Text m_shopMessageText;
    
	[SerializeField] private GameObject m_shopButtonRoot;
    [SerializeField] private GameObject m_costRoot;
    [SerializeField] private Text m_costText;
	[SerializeField] private GameObject m_buyThreeRoot;
	[SerializeField] private Text m_buyThreeText;

    public class Context {
        public Crate crate;
        public CrateInstance crateInstance;
        public bool isShopOffer;
        public bool inShop;
    }

    private Context currentContext;

    public override void Show(object context) {
        // A Context must be passed, because the lines below dereference it.
        currentContext = context as Context;

        CrateInstance crateInstance = currentContext.crateInstance;
        // An instance's own crate takes precedence over the context's crate. The preview sprite is
        // assigned whenever LoadPreview calls back.
        Crate crate = crateInstance != null ? crateInstance.crate : currentContext.crate;
        crate.LoadPreview(
            (s) => { m_crateImage.sprite = s; },
            null);
        m_crateName.text = crate.Title;
        m_crateTier.text = TierDatabase.GetTierTitleString(crate.ServerData.tier);

        // N0 adds group separators and drops decimals. For example, a range of 1500 to 3000
        // renders as "x1,500-3,000" in an English culture.
        m_cashCount.text = string.Format("x{0:N0}-{1:N0}", crate.ServerData.cashDrops.x, crate.ServerData.cashDrops.y);
        m_cardCount.text = string.Format("x{0}", crate.ServerData.totalCards);
        // Modifiers of 1 or more count as a guarantee; a count of exactly 1 takes the singular
        // form.
        bool containsRare = crate.ServerData.rareModifiers.x >= 1f;
        m_guarenteedRares.root.SetActive(containsRare);
        if (containsRare) {
            float count = crate.ServerData.rareModifiers.x;
            m_guarenteedRares.text.text = string.Format("x{0:N0} RARE{1}", count, count > 1f ? "S" : string.Empty);
        }

        bool containsEpic = crate.ServerData.epicModifiers.x >= 1f;
        m_guarenteedEpics.root.SetActive(containsEpic);
        if (containsEpic) {
            float count = crate.ServerData.epicModifiers.x;
            m_guarenteedEpics.text.text = string.Format("x{0:N0} EPIC{1}", count, count > 1f ? "S" : string.Empty);
        }

        bool containsLegendary = crate.ServerData.legendaryModifiers.x >= 1f;
        m_guarenteedLegendaries.root.SetActive(containsLegendary);
        if (containsLegendary) {
            float count = crate.ServerData.legendaryModifiers.x;
            // Legendary uses its own plural: 1 gives "x1 LEGENDARY" and 3 gives "x3 LEGENDARIES".
            m_guarenteedLegendaries.text.text = string.Format("x{0:N0} LEGENDAR{1}", count, count > 1f ? "IES" : "Y");
        }

        // Icons are reset to the "no" state first so that a reused popup does not keep the
        // previous crate's icons. Each card type found then flips its pair. Cards of any other
        // type change nothing.
        m_containsGunsIcon.enabled = false;
        m_containsNoGunsIcon.enabled = true;
        m_containsTroopsIcon.enabled = false;
        m_containsNoTroopsIcon.enabled = true;
        m_containsGearIcon.enabled = false;
        m_containsNoGearIcon.enabled = true;
        foreach (Crate.CardInfo cardInfo in crate.cards) {
            if (cardInfo.card is Blueprint) {
                m_containsGunsIcon.enabled = true;
                m_containsNoGunsIcon.enabled = false;
            } else if (cardInfo.card is DeploymentCard) {
                m_containsTroopsIcon.enabled = true;
                m_containsNoTroopsIcon.enabled = false;
            } else if (cardInfo.card is GearCard) {
                m_containsGearIcon.enabled = true;
                m_containsNoGearIcon.enabled = false;
            }
        }

        UpdateButtons();
    }

    public void UpdateButtons() {
        // Every group is hidden first, so only the chosen branch's elements end up visible.
        m_timerRoot.SetActive(false);
        m_unlockNowRoot.SetActive(false);
        m_anotherCrateUnlockingRoot.SetActive(false);
        m_startTimerRoot.SetActive(false);
        m_shopButtonRoot.SetActive(false);
        m_costRoot.SetActive(false);
		m_buyThreeRoot.SetActive(false);
        m_shopMessageText.enabled = false;

        // A shop offer also gets the shop message and the store button. The plain in-shop case
        // shows only the price.
        if (currentContext.isShopOffer) {
            m_shopMessageText.enabled = true;
            m_shopButtonRoot.SetActive(true);
            m_costRoot.SetActive(true);
            EconomyDatabase.CratePrice price = EconomyDatabase.Main.GetCratePrice(currentContext.crate.name);
            m_costText.text = price.hardCurrencyPrice.ToString("0");

            // The buy-three option appears only when the crate has a non-zero discount.
            if (price.buyThreeDiscount != 0.0f) {
				m_buyThreeRoot.SetActive(true);
                m_buyThreeText.text = price.GetBuyThreePrice().ToString("0");
            }
        }
        
        else if (currentContext.inShop) {
            m_costRoot.SetActive(true);
            EconomyDatabase.CratePrice price = EconomyDatabase.Main.GetCratePrice(currentContext.crate.name);
            m_costText.text = price.hardCurrencyPrice.ToString("0");

            if (price.buyThreeDiscount != 0.0f) {
                m_buyThreeRoot.SetActive(true);
                m_buyThreeText.text = price.GetBuyThreePrice().ToString("0");
            }
        }

        else if (TimeManager.Instance.IsRunning(currentContext.crateInstance.TimerKey)) {
            m_timerRoot.SetActive(true);
            m_timer.Key = currentContext.crateInstance.TimerKey;
            m_unlockNowRoot.SetActive(true);
            m_unlockNowText.text = string.Format(m_unlockNowFormatString, currentContext.crateInstance.GetUnlockPrice());
        } 

        else if (MultiplayerProfile.Instance.currentDelayedCrateBeingOpened != null) {
            m_unlockNowRoot.SetActive(true);
            m_unlockNowText.text = string.Format(m_unlockNowFormatString, currentContext.crateInstance.GetUnlockPrice());
            m_anotherCrateUnlockingRoot.SetActive(true);
        } 

        else if (!currentContext.crateInstance.Locked) {
            Hide();
        } 

        else {
            m_startTimerRoot.SetActive(true);
            // The locked crate is idle, so the popup offers to start its timer and shows the
            // unlock duration.
            m_startTimerText.text = TimeManager.StandardTimeSpanFormatString(currentContext.crateInstance.crate.GetUnlockTime());
        }
    }


    /// <summary>
    /// Holds the last price written to the unlock text and starts at 0. UpdateUnlockPrice rewrites
    /// the text only when the price changes, so a first price of 0 leaves the text untouched.
    /// </summary>
    int lastprice;
    public void UpdateUnlockPrice() {
        int newprice = currentContext.crateInstance.GetUnlockPrice();
        if (newprice != lastprice) {
            m_unlockNowText.text = string.Format(m_unlockNowFormatString, newprice);
            lastprice = newprice;
        }
    }

    public void StartTimer() {
        CrateInstance inst = currentContext.crateInstance;
        // Registering the instance as the crate being opened makes later popups for other idle
        // crates take the "another crate unlocking" branch.
        MultiplayerProfile.Instance.currentDelayedCrateBeingOpened = inst;
        inst.StartTimer();
        MultiplayerProfile.SetDelayedCrateTimerCallback(inst);

        Hide();
    }

    public void UnlockNow() {
        CrateInstance inst = currentContext.crateInstance;
        inst.PayOpen();

        Hide();
    }

    public void GoToStore() {
        FrontEndEventManager.AcceptedStoreOffer(StoreScreen.EShopRow.Crate);
        Hide();
    }

    public void BuyCrate() {
        EconomyDatabase.CratePrice price = EconomyDatabase.Main.GetCratePrice(currentContext.crate.name);

        // The analytics event is sent before UseGold is called. The popup hides right away, and
        // the crates are opened by the callback, not here.
        AnalyticsManager.eventProcessor.OnCurrencySpent("Crate: " + currentContext.crate.name, currentContext.crate.tier, 
            price.hardCurrencyPrice.ToString(), "Gold");
        PlayerInventory.Instance.UseGold(price.hardCurrencyPrice, OnBoughtCrate, null);
        Hide();
    }

    public void BuyThreeCrates() {
        EconomyDatabase.CratePrice price = EconomyDatabase.Main.GetCratePrice(currentContext.crate.name);

        AnalyticsManager.eventProcessor.OnCurrencySpent("Crate: " + currentContext.crate.name, currentContext.crate.tier,
            price.GetBuyThreePrice().ToString(), "Gold");

        // Both the logged amount and the charge use the discounted three-crate price.
        PlayerInventory.Instance.UseGold(price.GetBuyThreePrice(), OnBoughtThreeCrates, null);
        Hide();
    }

    void OnBoughtCrate() {
        CoroutineStarter.Launch(OpenCrates(1));
    }

    void OnBoughtThreeCrates() {
        CoroutineStarter.Launch(OpenCrates(3));
    }

    /// <summary>
    /// Fires the opened-crate event once, then gets and unlocks one instance per crate. Each
    /// instance's contents coroutine must finish before the next crate starts. This reads
    /// currentContext after the popup has hidden, which relies on the field still holding the
    /// purchase's context.
    /// </summary>
    IEnumerator OpenCrates(int count) {
        FrontEndEventManager.OpenedCrate();

        for (int i = 0; i < count; ++i) {
            CrateInstance ci = MultiplayerProfile.Instance.GetCrateInstance(currentContext.crate);
            ci.UnlockCrate();
            yield return CoroutineStarter.Launch(ci.GetContents());
        }
    }
}
