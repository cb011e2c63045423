// Replacement for the maker's HFXOnline.Houston StoreData: the dynamic store's items, trades, categories, promotions and packs, with their lookups.
using System;
using System.Collections.Generic;

namespace HFXOnline.Houston.DataModel
{
    /// <summary>
    /// The dynamic store as the game server describes it (built by StoreServiceHelper.MakeStoreData).
    /// Primary trades are bought with real money (a store product), secondary trades with an
    /// in-game item (the cost).
    /// </summary>
    public class StoreData
    {
        /// <summary>The kinds of a store product.</summary>
        public enum EPackType
        {
            ePack_Consumable,
            ePack_Durable,
        }

        /// <summary>An amount of an item.</summary>
        public class ItemQuantity
        {
            public uint itemId;
            public uint quantity;
        }

        /// <summary>Something the store can give, with named parameters (e.g. "class", "logicalName").</summary>
        public class Item
        {
            public uint id;
            public string title;
            public string description;
            internal Dictionary<string, string> parameters = new Dictionary<string, string>();

            /// <summary>The parameter's value, or defaultValue when the item has no such parameter.</summary>
            public string GetParamValue(string name, string defaultValue = null)
            {
                string value;
                return parameters.TryGetValue(name, out value) ? value : defaultValue;
            }
        }

        /// <summary>What a trade gives, the categories and promotions it is in, and named arguments.</summary>
        public class Trade
        {
            public uint id;
            public List<ItemQuantity> gettings = new List<ItemQuantity>();
            public List<uint> categoryIds = new List<uint>();
            public List<uint> promoIds = new List<uint>();
            public Dictionary<string, string> args = new Dictionary<string, string>();

            /// <summary>The argument's value, or null when the trade has no such argument.</summary>
            public string GetArgument(string name)
            {
                string value;
                args.TryGetValue(name, out value);
                return value;
            }
        }

        /// <summary>A trade paid for with a store product.</summary>
        public class PrimaryTrade : Trade
        {
            public string productId;
        }

        /// <summary>A trade paid for with an amount of an in-game item.</summary>
        public class SecondaryTrade : Trade
        {
            public ItemQuantity cost;
        }

        /// <summary>A named group of trades.</summary>
        public class Category
        {
            internal uint id;
            public string categoryName;
            public HashSet<uint> tradeIds = new HashSet<uint>();
        }

        /// <summary>A promotion, valid from startDate (included) to endDate (excluded), in UTC.</summary>
        public class Promo
        {
            internal uint id;
            public DateTime startDate;
            public DateTime endDate;
        }

        /// <summary>A store product and its price.</summary>
        public class Pack
        {
            internal string productId;
            public float price;
        }

        /// <summary>Items, categories and promotions by id.</summary>
        public class Database
        {
            public Dictionary<uint, Item> m_itemDict = new Dictionary<uint, Item>();
            public Dictionary<uint, Category> m_categoryDict = new Dictionary<uint, Category>();
            public Dictionary<uint, Promo> m_promoDict = new Dictionary<uint, Promo>();
        }

        public Item[] items;
        public PrimaryTrade[] primaryTrades;
        public Database database;

        readonly Category[] m_categories;
        readonly Pack[] m_packs;
        readonly SecondaryTrade[] m_secondaryTrades;

        internal StoreData(Item[] items, Category[] categories, Promo[] promos, Pack[] packs,
                           PrimaryTrade[] primaryTrades, SecondaryTrade[] secondaryTrades)
        {
            this.items = items;
            this.primaryTrades = primaryTrades;
            m_categories = categories;
            m_packs = packs;
            m_secondaryTrades = secondaryTrades;

            database = new Database();
            foreach (Item item in items)
            {
                database.m_itemDict[item.id] = item;
            }
            foreach (Category category in categories)
            {
                database.m_categoryDict[category.id] = category;
            }
            foreach (Promo promo in promos)
            {
                database.m_promoDict[promo.id] = promo;
            }
        }

        /// <summary>The first category with this name, or null.</summary>
        public Category FindCategory(string categoryName, StringComparison comparison)
        {
            return Array.Find(m_categories, c => string.Equals(c.categoryName, categoryName, comparison));
        }

        /// <summary>The primary trade with this id, or null.</summary>
        public PrimaryTrade FindPrimaryTrade(uint id)
        {
            return Array.Find(primaryTrades, t => t.id == id);
        }

        /// <summary>The secondary trade with this id, or null.</summary>
        public SecondaryTrade FindSecondaryTrade(uint id)
        {
            return Array.Find(m_secondaryTrades, t => t.id == id);
        }

        /// <summary>The pack (store product) the primary trade is bought with, or null.</summary>
        public Pack GetPrimaryTradeProduct(PrimaryTrade trade)
        {
            return Array.Find(m_packs, p => string.Equals(p.productId, trade.productId, StringComparison.Ordinal));
        }

        /// <summary>The quantity of the trade's first (usually only) getting.</summary>
        public uint GetSingleQuantity(Trade trade)
        {
            return trade.gettings[0].quantity;
        }
    }
}
