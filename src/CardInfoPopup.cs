/*
 * Popup showing one card's details and, when the player owns it, its upgrade and equip controls.
 * Show takes a Context holding the card and callbacks. It looks up the owned inventory item, which
 * is null if the card isn't owned, and checks whether the card sits in the current deck or gear
 * loadout. RefreshInfo then rebuilds every widget from that state. An upgrade press either pays
 * cash and applies the level-up, or opens a recommended shop crate when cards are short. An equip
 * press passes the item to the caller's callback and closes the popup.
 */
using System;
using System.Collections.Generic;
using GameClient.Analytics;
using GameClient.Localization.UI;
using GameClient.PersistentData;
using UnityEngine;
using UnityEngine.UI;

public class CardInfoPopup : PopupWindow
{
    /// <summary>
    /// Passed as the object argument to Show. A null context makes the popup hide itself at once.
    /// </summary>
    public class Context
    {
        public CardUpdateCallback OnLeveledUpCard;

        public CardUpdateCallback OnSelectedCardToAdd;

        public Card card;

        public bool showButtons;
    }

    public delegate void CardUpdateCallback(Inventory.Item card);

    /// <summary>
    /// One row of the stat list; increaseRoot holds the preview of the gain at the next level.
    /// </summary>
    [Serializable]
    public class CardStat
    {
        public GameObject root;

        public LocalizedText nameText;

        public LocalizedText valueText;

        public GameObject increaseRoot;

        public LocalizedText increaseText;
    }

    public LocalizedText title;

    public LocalizedText subtitle;

    public MultiplayerCardInfoDisplay pictureInfo;

    public MultiplayerRosterCard rosterCardInfo;

    public LocalizedText troopType;

    public LocalizedText rarity;

    public LocalizedText description;

    public List<CardStat> statsList;

    public LocalizedText xpBonus;

    public CostDisplay upgradeCost;

    public GameObject xpRewardRoot;

    public GameObject costRoot;

    public HighlightableButton upgradeButton;

    public Button equipButton;

    public LocalizedText equipButtonText;

    /// <summary>
    /// Label for an equip button that can be pressed; equippedString is used whenever it can't,
    /// including for cards not owned.
    /// </summary>
    public string equipString;

    public string equippedString;

    public LocalizedText maxLevelText;

    public Button CHEAT_button;

    private Context currentContext;

    [NonSerialized]
    public Inventory.Item currentItem;

    private float[] arrowAlphas;

    /// <summary>
    /// Set only in Show, so it is not re-read by later refreshes; while true the equip button stays
    /// disabled.
    /// </summary>
    private bool inDeck;

    /// <summary>
    /// Hides every optional section so RefreshInfo, which calls this first, can re-enable just the
    /// ones that apply.
    /// </summary>
    private void Init()
    {
        costRoot.SetActive(false);
        upgradeButton.gameObject.SetActive(false);
        equipButton.gameObject.SetActive(false);
        maxLevelText.enabled = false;
    }

    public override void Show(object context)
    {
        currentContext = (Context)context;
        if (currentContext != null)
        {
            // Null when the card isn't owned; RefreshInfo then skips the upgrade section and
            // disables equip.
            currentItem = Inventory.GetCard(currentContext.card);
            inDeck = (MultiplayerProfile.Instance.currentDeck.Contains(currentContext.card) || MultiplayerProfile.Instance.currentGearLoadout.Contains(currentContext.card));
        }
        else
        {
            // Returns before RefreshInfo, which reads currentContext without a null check.
            PopupManager.Instance.Hide();
            return;
        }
        if (CHEAT_button != null)
        {
            CHEAT_button.interactable = SaveData.Instance.QuickCheatsEnabled;
        }
        RefreshInfo();
    }

    public override void Hide()
    {
    }

    /// <summary>
    /// Relies on currentItem being non-null; the upgrade button is only activated by RefreshInfo
    /// when an item exists.
    /// </summary>
    public void PressedUpgrade()
    {
        MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(currentItem);
        // Only the card count is checked here; whether there is enough cash is left to UseCash,
        // which gets a success and a failure callback.
        if (currentItem.count >= requirements.cardsNeeded)
        {
            // During onboarding an empty failure handler is passed; once onboarding is complete,
            // null is passed instead.
            Action purchaseFail = (!FrontEndOnboarding.Instance.OnboardingComplete) ? new Action(delegate {}) : null;
            PlayerInventory.Instance.UseCash(requirements.softCurrencyCost, delegate
            {
                OnUpgradeSuccess(requirements);
            }, purchaseFail);
        }
        else if (FrontEndOnboarding.Instance.OnboardingComplete)
        {
            // Reached only when cards are short and onboarding is complete; with no recommended
            // crate the press does nothing.
            Crate recommendedShopCrate = MultiplayerDatabase.GetRecommendedShopCrate(currentItem.baseCard);
            if (recommendedShopCrate != null)
            {
                PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, new CrateInfoPopup.Context
                {
                    crate = recommendedShopCrate,
                    isShopOffer = true
                }, true);
            }
        }
    }

    private void OnUpgradeSuccess(MultiplayerDatabase.ItemLevelRequirements reqs)
    {
        // Level rises before cards are spent, so analytics and the XP label report the new level:
        // level 3 with 12 cards needing 10 becomes level 4 with 2.
        currentItem.level++;
        currentItem.count -= reqs.cardsNeeded;
        AnalyticsManager.eventProcessor.OnCardSpent(currentItem.level, currentItem.baseCard.DeploymentName, currentItem.baseCard.DeploymentName, reqs.cardsNeeded.ToString());
        AnalyticsManager.eventProcessor.OnCurrencySpent(currentItem.baseCard.DeploymentName, currentItem.level, reqs.softCurrencyCost.ToString(), "Cash");
        PlayerProfile.Instance.AddXp(reqs.xpReward);
        Header.Instance.RefreshValues();
        AnalyticsManager.eventProcessor.OnXpAcquired(reqs.xpReward.ToString(), "CARD UPGRADE: " + currentItem.baseCard.DeploymentName + ": " + currentItem.level);
        if (currentContext.OnLeveledUpCard != null)
        {
            currentContext.OnLeveledUpCard(currentItem);
        }
        // Saved after the level-up callback; RefreshInfo then fetches requirements for the new
        // level.
        MultiplayerProfile.Instance.SaveCard(currentItem);
        RefreshInfo();
    }

    public void PressedEquip()
    {
        if (currentContext.OnSelectedCardToAdd != null)
        {
            currentContext.OnSelectedCardToAdd(currentItem);
        }
        PopupManager.Instance.Hide();
    }

    /// <summary>
    /// Returns one formatted value per description field, in order, at the given level, for use as
    /// the description template's format arguments.
    /// </summary>
    public object[] ConstructDescriptionArguments(Card card, int level)
    {
        List<Card.UpgradableStat> descriptionFieldArguments = card.GetDescriptionFieldArguments();
        object[] formattedArguments = new object[descriptionFieldArguments.Count];
        for (int i = 0; i < descriptionFieldArguments.Count; i++)
        {
            formattedArguments[i] = card.GetValueString(descriptionFieldArguments[i], level);
        }
        return formattedArguments;
    }

    public void RefreshInfo()
    {
        Init();
        pictureInfo.Display(currentContext.card);
        rosterCardInfo.DisplayCard(currentContext.card);
        rarity.SetTemplateText(string.Format("RARITY: {0}", MultiplayerDatabase.GetRarityString(currentContext.card.ServerData.Rarity)));
        bool canAffordUpgrade = false;
        // Unowned cards are described at level 1.
        int displayLevel = 1;
        title.SetTemplateText(currentContext.card.DeploymentName);
        subtitle.SetTemplateText(currentContext.card.Subtitle);
        if (currentItem != null)
        {
            displayLevel = currentItem.level;
            // A levelCap of zero or less means no cap; the upgrade block hides only once the level
            // reaches the cap.
            bool atLevelCap = currentContext.card.levelCap > 0 && currentItem.level >= currentContext.card.levelCap;
            MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(currentItem);
            // Null requirements are treated like the cap and show the max level text instead of
            // upgrade controls.
            if (requirements != null && !atLevelCap)
            {
                // Needs both enough cards and enough cash. It drives the button highlight, the
                // per-stat increase previews and the XP reward row.
                canAffordUpgrade = (currentItem.count >= requirements.cardsNeeded && PlayerInventory.Instance.cash >= requirements.softCurrencyCost);
                costRoot.SetActive(true);
                xpBonus.text = requirements.xpReward.ToString();
                upgradeCost.Display((PriceBundle)requirements, currentItem.baseCard);
                upgradeButton.gameObject.SetActive(true);
                upgradeButton.Highlight(canAffordUpgrade);
            }
            else
            {
                maxLevelText.enabled = true;
            }
            if (currentContext.showButtons)
            {
                equipButton.gameObject.SetActive(true);
            }
        }
        description.SetTemplateText(currentContext.card.Description, ConstructDescriptionArguments(currentContext.card, displayLevel));
        List<Card.UpgradableStat> statsFieldArguments = currentContext.card.GetStatsFieldArguments();
        int i;
        int shownStatCount;
        // Fills as many rows as both lists allow: 5 stats with 4 rows shows 4 stats; 2 stats with
        // 4 rows leaves rows 2 and 3 for the next loop.
        for (i = 0; i < (shownStatCount = Mathf.Min(statsFieldArguments.Count, statsList.Count)); i++)
        {
            CardStat cardStat = statsList[i];
            cardStat.root.SetActive(true);
            cardStat.nameText.SetTemplateText(string.Format("{0}:", statsFieldArguments[i].GetStatName().ToUpper()));
            cardStat.valueText.SetTemplateText(currentContext.card.GetValueString(statsFieldArguments[i], displayLevel));
            cardStat.increaseRoot.SetActive(false);
            if (canAffordUpgrade)
            {
                string valueUpgradeValueString = currentContext.card.GetValueUpgradeValueString(statsFieldArguments[i], displayLevel);
                if (!string.IsNullOrEmpty(valueUpgradeValueString))
                {
                    cardStat.increaseRoot.SetActive(true);
                    cardStat.increaseText.SetTemplateText(valueUpgradeValueString);
                }
            }
        }
        // Continues from where the first loop stopped and hides the unused rows.
        for (; i < statsList.Count; i++)
        {
            statsList[i].root.SetActive(false);
        }
        // Not pressable when the card is already in the deck or loadout, or when it isn't owned.
        equipButton.interactable = (!inDeck && currentItem != null);
        equipButtonText.SetTemplateText(equipButton.interactable ? equipString : equippedString);
        xpRewardRoot.SetActive(canAffordUpgrade);
    }
}
