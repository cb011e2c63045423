/*
 * Lets the player browse a filtered, sorted list of cards and place them into the slots of a
 * chosen deck. The screen is set up either for gear loadouts or for troop decks. Start fills a
 * Context whose delegates hold every difference between the two modes: which cards qualify, which
 * deck array is used, what switching decks does to the profile, and how adding a card is applied.
 * Sorting runs in a coroutine that rebuilds currentlyDisplayed, waits one frame, then takes
 * display objects from a pool, so InitGameObjects must have filled that pool before any refresh.
 * Selecting a card arms the add buttons, and pressing one calls AddCard, which writes into the
 * deck and refreshes both the slots and the card list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using System;


public class DeckBuildingScreen : FrontEndMenu
{
    // Component Variables
    // NOTE: intialization is done in the editor
    public enum EScreenType
    {
        Gear,
        Units
    }

    public EScreenType 		m_screenType;
    public MultiplayerRosterCard 	m_cardDisplayPrefab;
    public Transform 		m_cardDisplayRoot;
    /// <summary>
    /// Number of display objects created up front. RefreshCardDisplay dequeues one per listed card,
    /// and Queue.Dequeue throws on an empty queue.
    /// </summary>
    const int 				cardObjectPoolSize = 32;

    [Space]
    public Text 			m_collectedText;
    /// <summary>
    /// The 00 format pads to two digits, so 5 owned of 40 shows "05/40 COLLECTED".
    /// </summary>
    public string 			m_collectedTextFormat = "{0:00}/{1:00} COLLECTED";

    public Text 			m_filterButtonText;
    public string 			m_filterButtonTextFormat = "FILTER: {0}";
    public ChoiceDisplay 	m_filterButtonChoicesDisplay;

    public ChoiceDisplay 	m_deckChoiceDisplay;
    public Text 			m_deckChoiceName;
    public Button 			m_deckChoiceButton; //  button for swapping loadouts
    public MultiplayerCardInfoDisplay[] 	m_cardSlots; //  unit slots

    public HighlightableButton[] 	m_addButtons;
    public Text 			m_averageDeploymentCostText;
    public ScrollRect 		m_troopScrollList;
    public int 				m_scrollJump;

    public Image 			m_infoPanelBacking;
    /// <summary>
    /// Fraction of the scroll range covered by one ScrollList step. It is recomputed each time the
    /// list is rebuilt.
    /// </summary>
    float 					m_normalizedScrollJump;

    /// <summary>
    /// Indexed by the CardDisplaySortMode value, so this order must match the enum: None,
    /// DeploymentCost, Rarity.
    /// </summary>
    string[] 				SortModeStrings = new string[] {"NONE", "COST", "RARITY"};
    CardInfoPopup.Context 	cardContext = new CardInfoPopup.Context();
    Context 				m_context;
    Coroutine 				sortCoroutine;

    /// <summary>
    /// -1 means no deck is selected. SelectedDeck ignores a request for the index already selected,
    /// so setting this to -1 forces the next selection to run in full.
    /// </summary>
    int currentSelectedDeckIndex;
    MultiplayerProfile.Deck currentSelectedDeck;

    List<Card> currentlyDisplayed;

    enum CardDisplaySortMode
    {
        None,
        DeploymentCost,
        Rarity,
        /// <summary>
        /// Used as the modulus in CycleFilterMode, so it must stay the last member.
        /// </summary>
        FilterCount //  Alter as needed for new filters if accessible
    }

    CardDisplaySortMode currentSortMode;
    Inventory.Item currentSelectedCard;

    Queue<MultiplayerRosterCard> displayObjectPool;
    List<MultiplayerRosterCard> displayedCards;

    bool Initialized;
    int totalCards;
    int totalOwnedCards;

    // Initializer
    public void Start()
    {
        currentlyDisplayed = new List<Card>();
        currentSortMode = CardDisplaySortMode.None;
        currentSelectedDeckIndex = -1;
        displayedCards = new List<MultiplayerRosterCard>();

        m_deckChoiceDisplay.Init(-1);

        switch (m_screenType)
        {
            case EScreenType.Gear:
                m_context = new Context
                {
                    cardFilter = (card) => card is GearCard,
                    Init = () => {
                        currentSortMode = CardDisplaySortMode.Rarity;
                        SelectedDeck(MultiplayerProfile.Instance.currentGearLoadoutIndex);
                    },
                    decks = MultiplayerProfile.Instance.gearLoadouts,
                    SetDeck = () => 
                    {
                        // The equipped state follows the active loadout. Each item in the outgoing
                        // loadout is unequipped first, the profile's current loadout is replaced,
                        // and then each item in the newly selected deck is equipped at its own
                        // level.
                        for (int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; i++)
                        {
                            var item = MultiplayerProfile.Instance.currentGearLoadout[i];

                            if (item != null)
                            {
                                var node = (item.baseCard as GearCard);
                                node.OnUnequip();
                            }
                        }

                        MultiplayerProfile.Instance.currentGearLoadout = MultiplayerProfile.Instance.gearLoadouts[currentSelectedDeckIndex];

                        for (int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; i++)
                        {
                            var item = currentSelectedDeck[i];
                            if (item != null)
                            {
                                var node = (item.baseCard as GearCard);
                                node.OnEquip(item.level);
                            }
                        }
                    },

                    OnAddCard = (index) => 
                    { 
                        // The item already in the slot is unequipped first. The new card is
                        // equipped only if SetCard actually placed it in that slot.
                        if (currentSelectedDeck[index] != null)
                        {
                            var node = (currentSelectedDeck[index].baseCard as GearCard);
                            node.OnUnequip();
                        }

                        currentSelectedDeck.SetCard(currentSelectedCard, index);

                        if (currentSelectedDeck[index] == currentSelectedCard)
                        {
                            var node = (currentSelectedCard.baseCard as GearCard);
                            node.OnEquip(currentSelectedCard.level);
                        }
                    },
                    deckSize = MultiplayerProfile.Deck.GearLoadoutSize,
                    deckTitle = "LOADOUT"
                };

                // At this point currentSortMode is still None, so the RefreshFilter inside
                // SelectedDeck returns early. The explicit ApplyFilter call then performs the
                // first sort.
                SelectedDeck(MultiplayerProfile.Instance.currentGearLoadoutIndex);
                ApplyFilter(CardDisplaySortMode.Rarity);
                //  NOTE: if you decide to level up an equipped item, make sure
                //  it is re-equipped at its new level
                cardContext.OnLeveledUpCard += (card) =>
                {
                    // A leveled card is re-equipped only if it sits in the active loadout, so that
                    // the active loadout uses the new level.
                    if (!MultiplayerProfile.Instance.currentGearLoadout.Contains(card.baseCard)) return;
                    var node = (card.baseCard as GearCard);
                    node.OnUnequip();
                    node.OnEquip(card.level);
                };
                break;
            case EScreenType.Units:
                m_context = new Context
                {
                    cardFilter = (card) => card is DeploymentCard,
                    Init = () => {
                        currentSortMode = CardDisplaySortMode.DeploymentCost;
                        SelectedDeck(MultiplayerProfile.Instance.currentDeckIndex); },
                    decks = MultiplayerProfile.Instance.troopDecks,
                    SetDeck = () => MultiplayerProfile.Instance.currentDeck = MultiplayerProfile.Instance.troopDecks[currentSelectedDeckIndex],
                    OnAddCard = (index) => 
                    {
                        currentSelectedDeck.SetCard(currentSelectedCard, index);
                    },
                    deckSize = MultiplayerProfile.Deck.TroopDeckSize,
                    deckTitle = "SQUAD"
                };
                SelectedDeck(MultiplayerProfile.Instance.currentDeckIndex);
                ApplyFilter(CardDisplaySortMode.DeploymentCost);
                // Two options are set, matching the two sort modes that CycleFilterMode cycles
                // through.
                m_filterButtonChoicesDisplay.Init(-1);
                m_filterButtonChoicesDisplay.SetOptionCount(2);
                break;
        }

        // Added after the gear handler, so on the gear screen the item is re-equipped before the
        // displays refresh. Multicast delegates run in the order they were added.
        cardContext.OnLeveledUpCard += (_) => 
        { 
            RefreshCardDisplay(); 
            RefreshDeck(); 
        };

        cardContext.OnSelectedCardToAdd += (_) => SelectCardForAddFromPopup();

        cardContext.showButtons = true; // this allows for the info/add/level up buttons to pop up in the info panel

        m_infoPanelBacking.enabled = false;

        // The add buttons are moved under the info panel backing while keeping their world
        // position. They stay non-clickable until a card is selected for adding.
        for (int i = 0; i < m_addButtons.Length; i++)
        {
            m_addButtons[i].transform.SetParent(m_infoPanelBacking.transform, true);
            m_addButtons[i].targetGraphic.raycastTarget = false;
        }

        //  Call to update the tally counter at start
        UpdateTally();

        Initialized = true;
    }

    // Event Handlers
    public override IEnumerator OnTransitionIn()
    {
        yield return base.OnTransitionIn();

        // Start may not have run yet, in which case m_context is still null.
        if (!Initialized)
            yield break;

        // Clearing the index makes the SelectedDeck call inside Init go through even when it
        // selects the same deck, so SetDeck and the refreshes run again.
        currentSelectedDeckIndex = -1;
        m_context.Init();
        RefreshFilter();
        UpdateTally();
    }

    public override void OnTransitionOut(bool deactivate)
    {
        ResetScreenState();
        base.OnTransitionOut(deactivate);
    }

    // Card Display initialization
    public void InitGameObjects()
    {
        // Each pooled display is wired to this screen once. The int passed by its add and info
        // events indexes currentlyDisplayed through the index set in RefreshCardDisplay.
        displayObjectPool = new Queue<MultiplayerRosterCard>();

        for (int i = 0; i < cardObjectPoolSize; i++)
        {
            var display = Instantiate(m_cardDisplayPrefab);

            display.OnPressedAdd.AddListener(SelectCard);
            display.OnPressedInfo.AddListener(
                (c) => {
                    ResetScreenState();
                    cardContext.card = currentlyDisplayed[c];
                    PopupManager.Instance.Show(PopupManager.EPopupType.CardInfo, cardContext, true);
                });

            display.mainButton.onClick.AddListener(ToggleChoices);

            displayObjectPool.Enqueue(display);

            display.infoPanelBacking = m_infoPanelBacking;

            display.gameObject.SetActive(false);
        }
    }

    public void CycleFilterMode()
    {
        // This skips None. DeploymentCost (1) becomes 2, and Rarity (2) gives 3 % 3 = 0, which is
        // forced to 1, so the modes alternate between 1 and 2. Choose then receives the zero-based
        // option, id - 1.
        var id = ((int)currentSortMode + 1) % (int)CardDisplaySortMode.FilterCount;

        if (id == 0) id = 1;

        if(m_filterButtonChoicesDisplay != null)
        {
            m_filterButtonChoicesDisplay.Choose(id-1);
        }

        ApplyFilter((CardDisplaySortMode)id);
    }

    // Deck button methods
    public void SelectEquippedCard(int index)
    {
        AudioManager.Instance.PlaySound("ui_appear_basic");
        ResetScreenState();
        cardContext.card = currentSelectedDeck[index].baseCard;
        PopupManager.Instance.Show(PopupManager.EPopupType.CardInfo, cardContext, true);
    }

    public void SwapDecks()
    {
        // Wraps around, so with three decks index 2 goes back to 0.
        SelectedDeck((currentSelectedDeckIndex + 1) % m_context.decks.Length);
    }

    public void SelectedDeck(int i)
    {
        if (i == currentSelectedDeckIndex)
            return;

        var decks = m_context.decks;

        if (i < 0 || i >= decks.Length)
            return;

        currentSelectedDeckIndex = i;
        currentSelectedDeck = decks[i];

        // SetDeck reads currentSelectedDeckIndex and currentSelectedDeck, so both must be assigned
        // before this call.
        m_context.SetDeck();

        RefreshDeck();
        // The card list leaves out cards already in the selected deck, so it is rebuilt whenever
        // the deck changes.
        RefreshFilter();
    }

    // Add Card methods
    public void SelectCard(int index)
    {
        // Maps the displayed Card to the player's owned Item, which OnAddCard later stores in the
        // deck.
        currentSelectedCard = Inventory.GetCard(currentlyDisplayed[index]);


        // The reset disarms every add button first. Only buttons whose slot parent is active are
        // re-armed, and RefreshDeck hides the parent of empty slots, so this path only allows
        // replacing a filled slot. m_cardSlots is read with the same index, so it needs at least
        // as many entries as m_addButtons.
        ResetScreenState();
        m_deckChoiceButton.enabled = false;
        for (int i = 0; i < m_addButtons.Length; i++)
        {
            if (m_cardSlots[i].transform.parent.gameObject.activeInHierarchy)
            {
                m_addButtons[i].targetGraphic.raycastTarget = true;
                m_addButtons[i].Highlight(true);
            }
        }
    }

    public void AddCard(int index)
    {
        AudioManager.Instance.PlayCachedSound("ui_button_click_basic");
        // Uses the currentSelectedCard set earlier by SelectCard or SelectCardForAddFromPopup.
        m_context.OnAddCard(index);
        RefreshDeck();
        RefreshFilter();

        m_deckChoiceButton.enabled = true;
        for (int i = 0; i < m_addButtons.Length; i++)
        {
            m_addButtons[i].targetGraphic.raycastTarget = false;
            m_addButtons[i].Highlight(false);
        }
    }

    public void SelectCardForAddFromPopup()
    {
        // Unlike SelectCard, this path arms every add button regardless of whether its slot is
        // visible.
        currentSelectedCard = Inventory.GetCard(cardContext.card);
        for (int i = 0; i < m_addButtons.Length; i++)
        {
            //  NOTE: Add buttons now highlight when a player is prompted 
            //  to select an item to add to their deck. 
            m_addButtons[i].targetGraphic.raycastTarget = true;
            m_addButtons[i].Highlight(true);
            m_deckChoiceButton.enabled = false;
        }

        CloseInfoPanel();
    }

    public void ScrollList(int direction)
    {
        // Each step moves by m_scrollJump cards. For example, with 20 cards and a jump of 4, one
        // call shifts the position by 0.2.
        m_troopScrollList.horizontalNormalizedPosition += direction * m_normalizedScrollJump;
    }

    public void CloseInfoPanel()
    {
        MultiplayerRosterCard.CloseInfoPanel();
        ToggleChoices();
    }

    void ToggleChoices()
    {
        // Both counts bound the index, since currentlyDisplayed can be rebuilt before
        // displayedCards catches up after the coroutine's one-frame wait.
        for (int i = 0; i < currentlyDisplayed.Count; i++)
        {
            if (i < displayedCards.Count)
            {
                displayedCards[i].LiftButton();
            }
        }
    }

    void ResetScreenState()
    {
        // Stops a pending sort so that its delayed RefreshCardDisplay does not run after this
        // reset.
        StopCoroutine(sortCoroutine);

        CloseInfoPanel();
        RefreshCardDisplay();
        RefreshDeck();

        m_deckChoiceButton.enabled = true;
        for (int i = 0; i < m_addButtons.Length; i++)
        {
            m_addButtons[i].targetGraphic.raycastTarget = false;
            m_addButtons[i].Highlight(false);
        }
    }

    void RefreshFilter()
    {
        // Passing true bypasses the same-mode check in ApplyFilter, so the list is rebuilt even
        // when the mode is unchanged.
        ApplyFilter(currentSortMode, true);
    }

    IEnumerator ApplyFilterCoroutine(CardDisplaySortMode mode)
    {
        if (m_filterButtonText != null)
        {
            m_filterButtonText.text = string.Format(m_filterButtonTextFormat, SortModeStrings[(int)mode]);
        }

        MultiplayerRosterCard.CloseInfoPanel();
        currentSortMode = mode;
        // The list leaves out null cards, hidden cards, cards of the other screen type and cards
        // already in the selected deck.
        currentlyDisplayed = MultiplayerDatabase.instance.cards.
            Where((card) => (card != null) && !card.HideFromUsers && m_context.cardFilter(card) && !currentSelectedDeck.Contains(card)).ToList();
        currentlyDisplayed.Sort(SortCards);

        // Waits one frame before rebuilding the displays.
        yield return 0;  

        RefreshCardDisplay();
        // When the list is empty this float division gives infinity rather than throwing.
        m_normalizedScrollJump = (float)m_scrollJump / (float)currentlyDisplayed.Count;
        m_troopScrollList.horizontalNormalizedPosition = 0;
    }

    void ApplyFilter(CardDisplaySortMode mode, bool refresh = false)
    {
        // None is never applied. The current mode is skipped unless a refresh is requested.
        if (mode == CardDisplaySortMode.None || (mode == currentSortMode && !refresh))
            return;
        if (sortCoroutine != null)
        {
            StopCoroutine(sortCoroutine);
        }
        sortCoroutine = StartCoroutine(ApplyFilterCoroutine(mode));
    }

    // Filters cards by the set sort mode
    // -1 is returned for left argument is of higher priority
    // 1 is returned for right argument is of higher priority (swap positions)
    // 0 is returned if same priority
    int SortCards(Card a, Card b)
    {
        int result = 0;
        switch (currentSortMode)
        {
            case CardDisplaySortMode.DeploymentCost:

                // Sorts by ascending cost, then rarity, then name. For example, costs 3 and 5 give
                // -2, so a comes first. The cast assumes deployment cards, which only the Units
                // screen sorts by cost.
                result = (a.ServerData as DeploymentCardServerData).DeploymentCost - (b.ServerData as DeploymentCardServerData).DeploymentCost;

                if (result == 0)
                    result = (int)a.ServerData.Rarity - (int)b.ServerData.Rarity;

                if (result == 0)
                    result = string.Compare(a.DeploymentName, b.DeploymentName);
                break;

            case CardDisplaySortMode.Rarity:

                // Sorts by ascending rarity value, then tier, then name.
                result = (int)a.ServerData.Rarity - (int)b.ServerData.Rarity;

                if (result == 0)
                    result = a.ServerData.Tier - b.ServerData.Tier;

                if (result == 0)
                    result = string.Compare(a.DeploymentName, b.DeploymentName);
                break;
        }
        return result;
    }

    // Updates the screen with the current filtered cards
    void RefreshCardDisplay()
    {
        // Every display goes back into the pool before any is reused, so the pool stays at its
        // full size between refreshes.
        foreach (var display in displayedCards)
        {
            display.gameObject.SetActive(false);
            displayObjectPool.Enqueue(display);
        }

        displayedCards.Clear();

        int t = 0;

        for (int i = 0; i < currentlyDisplayed.Count; i++)
        {
            var display = displayObjectPool.Dequeue();
            display.gameObject.SetActive(true);
            display.DisplayCard(currentlyDisplayed[i]);
            display.index = i;
            display.transform.SetParent(m_cardDisplayRoot, false);
            // Owned cards are moved to the front in list order using the counter t, and unowned
            // cards take index i. For example, with [A owned, B not owned, C owned], A goes to 0,
            // B to 1, then C to 1, which pushes B to 2.
            if (Inventory.HasCard(currentlyDisplayed[i]))
            {
                display.transform.SetSiblingIndex(t++);
            }
            else
            {
                display.transform.SetSiblingIndex(i);
            }
            displayedCards.Add(display);
        }
    }

    // Set icons and loadout index
    void RefreshDeck()
    {
        // Relies on m_cardSlots having at least deckSize entries.
        for (int i = 0; i < m_context.deckSize; i++)
        {
            if (currentSelectedDeck[i] != null)
            {
                m_cardSlots[i].gameObject.SetActive(true);
                m_cardSlots[i].Display(currentSelectedDeck[i].baseCard);
                //  NOTE: this is a component, but gets messed up during any 
                //  level up calls. It's more of a backup so if shit hits the fan
                //  we can error check and make this here, get that benefit
                var element = m_cardSlots[i].GetComponent<MultiplayerRosterCard>();
                element.DisplayCard(currentSelectedDeck[i].baseCard);

                m_cardSlots[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                m_cardSlots[i].gameObject.SetActive(false);
                m_cardSlots[i].transform.parent.gameObject.SetActive(false);
            }
        }
        
        m_deckChoiceDisplay.Choose(currentSelectedDeckIndex);
        // The label is one-based, so index 1 shows as "SQUAD 2" or "LOADOUT 2".
        m_deckChoiceName.text = string.Format("{0} {1}",m_context.deckTitle, currentSelectedDeckIndex + 1);
        UpdateCostText();
    }

    void UpdateCostText()
    {
        if (m_screenType == EScreenType.Units)
        {
            // Integer division truncates the average, so costs 3, 4 and 4 give 11 / 3 = 3. An
            // empty deck shows 0.
            int average = 0;
            int total = 0;

            for (int i = 0; i < m_context.deckSize; i++)
            {
                if (currentSelectedDeck[i] != null)
                {
                    average += (currentSelectedDeck[i].baseCard.ServerData as DeploymentCardServerData).DeploymentCost; 
                    total++;
                }
            }
            
            if (total > 0)
                average /= total;

            m_averageDeploymentCostText.text = average.ToString();
        }
    }

    // Display tally of cards owned in assigned screen type
    void UpdateTally()
    {
        var totalCardsView = from card in MultiplayerDatabase.GetCardOfType<Card>()
                             where ((card != null) && m_context.cardFilter(card) && !card.HideFromUsers)
                             select card;

        totalCards = totalCardsView.Count();

        // Enumerates the query again and counts only cards the inventory returns an item for.
        totalOwnedCards = totalCardsView.Where(c => Inventory.GetCard(c) != null).Count();

        m_collectedText.text = string.Format(m_collectedTextFormat, totalOwnedCards, totalCards);
    }

    // NOTE: this context class serves as a way to handle conditional and
    //          data differences between the two screens (Gear and Units)
    class Context
    {
        /// <summary>
        /// Each field is filled in Start for the chosen screen type and then read by the shared
        /// methods instead of checking m_screenType.
        /// </summary>
        public System.Func<Card, bool> cardFilter;
        public System.Action Init;
        public MultiplayerProfile.Deck[] decks;
        public System.Action SetDeck;
        public System.Action<int> OnAddCard;
        public int deckSize;
        public string deckTitle;
    }
}
