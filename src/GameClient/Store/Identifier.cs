using System;
using System.Collections.Generic;

namespace GameClient.Store
{
    /// <summary>
    /// Declare code constants and static methods to match internal and server
    /// identifiers to our corresponding code objects.
    /// </summary>
    internal static class Identifier
    {
        public const string k_consumableItemCategory    = "consumableItem";
        public const string k_consumablePackCategory    = "consumablePack";
        public const string k_gunForCurrencyCategory    = "secondaryStoreGun";
        /// <summary>
        /// Category names starting with this prefix carry a callout.
        /// </summary>
        public const string k_calloutCategoryPrefix     = "callout:";

        public const string k_itemParamClass            = "class";
        public const string k_itemParamLogicalName      = "logicalName";

        public const string k_itemClassSlowTime         = "slowTime";
        public const string k_itemClassOptics           = "optics";
        public const string k_itemClassTacRounds        = "tacRounds";
        public const string k_itemClassGun              = "gun";

        public const string k_logNameMoney              = "money";
        public const string k_logNameGold               = "gold";

        private struct LogicalItemDescriptor
        {
            public ELogicalItem m_logicalItem;
            public string       m_logicalName;
            public LogicalItemDescriptor(ELogicalItem item, string name)
            {
                m_logicalItem   = item;
                m_logicalName   = name;
            }
        }
                                 
        /// <summary>
        /// Maps server logical names to ELogicalItem; the comparison ignores case.
        /// </summary>
        private static List<LogicalItemDescriptor> k_logicalItemDescriptorList = new List<LogicalItemDescriptor>()
        {
            new LogicalItemDescriptor(ELogicalItem.money,       "money"),
            new LogicalItemDescriptor(ELogicalItem.gold,        "gold"),
            new LogicalItemDescriptor(ELogicalItem.slowTime,    "slowTime1"),
            new LogicalItemDescriptor(ELogicalItem.tacRounds,   "tacRounds1"),
            new LogicalItemDescriptor(ELogicalItem.optics,      "optics1")
        };
                                 
        /// <summary>
        /// Get our 'logical item' for any 'logical name'
        /// </summary>
        public static ELogicalItem GetLogicalItem(string logicalName)
        {
            if (!string.IsNullOrEmpty(logicalName))
            {
                // Searched from the end, so if a name were listed twice the later entry would win.
                for (int index = k_logicalItemDescriptorList.Count - 1; index >= 0; --index)
                {
                    if (string.Compare( logicalName, 
                                        k_logicalItemDescriptorList[index].m_logicalName,
                                        StringComparison.OrdinalIgnoreCase ) == 0)
                    {
                        // This is a container for logical names that correspond to our
                        // logical items. Ideally assets in the game, views, et al would
                        // use the logical items.
                        //
                        // To reduce the amount of change required, we can use this lookup
                        // to match up an asset in the game with configuration and service
                        // items, while keeping our current logic mostly as it is.
                        //
                        return k_logicalItemDescriptorList[index].m_logicalItem;
                    }
                }
            }

            // An empty, null or unmatched name gives none.
            return ELogicalItem.none;
        }

    }
}
