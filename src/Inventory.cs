/*
 * Keeps the player's owned cards in a static store that holds every Item twice: in a dictionary
 * keyed by card name and in an insertion-ordered list, with each Item recording its own list
 * position in index. AddCard and RemoveCard keep the two collections and those indices in step.
 * AddCard also raises the received events, caps counts at the card's stack limit and persists
 * through MultiplayerProfile. InsertItem fills the store without events or saving, and Clear
 * empties both collections but keeps event subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class Inventory
{
    #region Delegates

    public delegate void ItemCallback(Item i);
    #endregion

    #region Constants

    private const string k_ArgumentCannotBeNegative = "Argument cannot be negative.";
    private const string k_InsufficientInventory = "Insufficient inventory.";
    #endregion

    #region Members


    private static Dictionary<string, Item> m_itemLookup = new Dictionary<string, Item>(); //allows for fast lookups

    private static List<Item> m_orderedItems = new List<Item>(); //used when we need to preserve order for list comparisons
    #endregion

    #region Event Handlers

    public static event ItemCallback OnReceivedItem;

    /// <summary>
    /// Raised only when AddCard creates an entry for a card not yet owned, before OnReceivedItem
    /// fires in the same call.
    /// </summary>
    public static event ItemCallback OnReceivedNewItem;

    #endregion

    #region Properties

    public static int Count { get { return m_orderedItems.Count; } }

    #endregion

    #region Class Definitions


    [Serializable]
    public class Item
    {
        #region Members

        public Card baseCard;
		public int count;
		public int level;
        public int totalAcquiredHistory;
        public int index;

        #endregion

        #region Construction

        /// <summary>
        /// A fresh item owns nothing: count and acquired total are 0, level is 1, and index stays
        /// -1 until AddCard gives it a list position.
        /// </summary>
        public Item(Card baseCard = null)
        {
            this.baseCard = baseCard;
            count = 0;
            level = 1;
            index = -1;
            totalAcquiredHistory = 0;
        }

        public void SetCard(string name, int level)
        {
            this.baseCard = MultiplayerDatabase.GetCard(name);
            this.level = level;
        }

        #endregion

        #region Overrides

        public override bool Equals( object obj )
        {
            // downcast to item
            Item card = obj as Item;
            // use equality comparison operator
            return this == card;
        }

        // the asset name we want to use as our compare value
        public override int GetHashCode( )
        {
            // An item without a card hashes to 0; otherwise the hash follows the card name, the
            // same key the dictionary uses.
            if(ReferenceEquals(baseCard, null)) return 0;
            return baseCard.name.GetHashCode();
        }

        public override string ToString()
        {
            return "CARD "+baseCard.ToString()+":"+"\n"+
                   "count: "+count+"\n"+
                   "level: "+level;
        }

        #endregion

        #region Operators

        //overload the == operator to compare simple null values or cast Inventory item references
        public static bool operator ==( Item a, Item b )
        {
            bool aIsNull = ReferenceEquals(a, null);
            bool bIsNull = ReferenceEquals(b, null);

            // Exactly one side is null: it still counts as equal when the other item has no card,
            // so an Item with a null baseCard equals null.
            if(aIsNull ^ bIsNull) {
                return aIsNull && b.baseCard == null || bIsNull && a.baseCard == null;
            }

            if(aIsNull && bIsNull) return true;

            // Two items are equal when their cards compare equal, whatever their count or level.
            return a.baseCard == b.baseCard;
        }

        public static bool operator !=( Item a, Item b )
        {
            return !( a == b);
        }


        #endregion
    }
    #endregion

    #region Methods

    public static void OnReboot()
    {
        OnReceivedItem = null;
        OnReceivedNewItem = null;
    }

    public static void Clear()
    {
        m_itemLookup.Clear();
        m_orderedItems.Clear();
    }

    public static bool HasCard( string name )
    {
        return m_itemLookup.ContainsKey(name);
    }

    public static bool HasCard( Card card )
    {
        return m_itemLookup.ContainsKey(card.name);
    }

    public static Item NullItem( Card card )
    {
        return new Item() { baseCard = card };
    }

    public static Item GetCard( Card card )
    {
        if(card == null) return null;

        Item item = null;
        m_itemLookup.TryGetValue(card.name, out item);
        return item;
    }

    public static Item GetCard( int i )
    {
        if(i < 0) return null;

        return m_orderedItems[i];
    }

    public static Item GetCard( string name )
    {
        Item item = null;
        m_itemLookup.TryGetValue(name, out item);
        return item;
    }

    /// <summary>
    /// Unowned cards come back as a throwaway Item with count 0 that is not added to the store.
    /// </summary>
    public static Item GetCardOrNullItem(Card card)
    {
        return (GetCard(card) ?? NullItem(card));
    }

    public static void AddCard( Card card, int count = 1 )
    {
        Item item = GetCard(card);
        if(item != null)
        {
            item.count += count;
            item.totalAcquiredHistory += count;
        }
        else
        {
            item = new Item();
            item.baseCard = card;
            item.count = count;
            item.totalAcquiredHistory = count;
            item.index = m_orderedItems.Count;
            m_itemLookup.Add(card.name, item);
            m_orderedItems.Add(item);

            // The whole card list is saved only when a new card appears, while every call saves
            // the single item at the end.
            if(OnReceivedNewItem != null) OnReceivedNewItem(item);

            MultiplayerProfile.Instance.SaveCards();
        }

        // Fires before the stack cap below, so listeners see the count before any excess is
        // removed.
        if(OnReceivedItem != null)
            OnReceivedItem(item); // = inventory item, not card definition

        // With maxStack 10, an item at totalAcquiredHistory 8 that receives 5 reaches 13, so extra
        // is 3. Its count then drops by 3, the total is pinned at 10, and the player gets 3 times
        // compensationValue in cash. A maxStack of 0 or less means no cap.
        if(item.baseCard.maxStack > 0 && item.totalAcquiredHistory > item.baseCard.maxStack)
        {
            int extra = item.totalAcquiredHistory - item.baseCard.maxStack;
            item.count -= extra;
            item.totalAcquiredHistory = item.baseCard.maxStack;
            GameClient.PersistentData.PlayerInventory.Instance.AddCash((int)extra*item.baseCard.compensationValue);
        }

        MultiplayerProfile.Instance.SaveCard(item);

    }

    public static void AddItem( Item item )
    {
        AddCard(item.baseCard, item.count);
    }

    // a version of AddItem which doesn't fire event handlers
    public static void InsertItem( Item item )
    {
        m_itemLookup[item.baseCard.name] = item; //replace what's already there

        Blueprint baseCardBlueprint = item.baseCard as Blueprint;

        if (baseCardBlueprint != null)
        {
            Gun baseCardGun = baseCardBlueprint.GetGun();

            if (baseCardGun != null)
            {
                // Blueprint items take their level from the gun's stored level plus one.
                item.level = WeaponManager.Instance.GetGunLevel(baseCardGun.name) + 1;
            }
        }

        m_orderedItems.Add(item);
    }

    public static void RemoveCard( Card card, int count = -1 )
    {
        Item item = GetCard(card);
        if(item != null)
        {
            // A negative count (the default -1), or a count at least the owned amount, removes the
            // entry; removing 2 of 3 leaves 1.
            if(count < 0 || count >= item.count)
            {
                m_itemLookup.Remove(card.name);
                // Removing from the list shifts later items down one place, so their stored index
                // is rewritten to match.
                m_orderedItems.RemoveAt(item.index);
                //update indices
                for(int i = item.index; i < m_orderedItems.Count; ++i)
                    m_orderedItems[i].index = i;
            }
            else
                item.count -= count;
        }
    }

    /// <summary>
    /// Spends only when the card is owned and amount is at most its count. Otherwise nothing is
    /// spent, onSuccess is not called, and the shop's recommended crate is shown if one exists.
    /// </summary>
    public static void TrySpendCards(Card card, int amount, System.Action onSuccess)
    {
        if(amount < 0) throw new ArgumentException(k_ArgumentCannotBeNegative, "amount");

        Item ownedCard = Inventory.GetCard(card);
        int ownedQuantity = 0;

        if(ownedCard != null)
            ownedQuantity = ownedCard.count;

        if(ownedCard != null && amount <= ownedQuantity)
        {
            ownedCard.count -= amount;

            MultiplayerProfile.Instance.SaveCard(ownedCard);

            if(onSuccess != null)
                onSuccess();
        }
        else
        {
            Crate recommendedCrate = MultiplayerDatabase.GetRecommendedShopCrate(card);

            if(recommendedCrate != null)
            {
                PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, new CrateInfoPopup.Context { crate = recommendedCrate, isShopOffer = true });
            }
        }
    }

    /// <summary>
    /// Lazily yields matching items in dictionary order, not list order.
    /// </summary>
    public static IEnumerable<Item> GetItemsOfType<T>() where T : Card
    {
        foreach(Item v in m_itemLookup.Values)
        {
            if(v.baseCard is T)
                yield return v;
        }
    }

    /// <summary>
    /// Returns the live list itself, so changes made through it change the store.
    /// </summary>
    public static List<Item> GetItems()
    {
        return m_orderedItems;
    }

    #endregion
}
