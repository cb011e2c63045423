/*
 * Collects amounts of cash, gold, blueprints and three consumables into one bundle, then either
 * credits them to a player inventory or checks and deducts them as a price. AddLogicalItem and
 * AddGains fill the bundle, and the three currency amounts saturate at Int32.MaxValue instead of
 * wrapping. AwardItems credits cash and each nonzero consumable, and logs an "IAP" acquisition for
 * each of those consumables. TryPayFromInventory deducts only after IsPayableByInventory passes.
 * LazyStoreBundle keeps the raw gains and folds them into the totals the first time an overridden
 * amount is read.
 */
using System;
using System.Collections.Generic;
using HFXOnline.Houston.DataModel;

namespace GameClient.Store
{
    public class StoreBundle
    {
        const string k_ErrIntegerOverflow = "Integer overflow.";
        const string k_ArgumentCannotBeNegative = "Argument cannot be negative.";


        #region Constructors

        public StoreBundle()
        {
        }

        #endregion


        #region Class Methods

        /// <summary>
        /// Treats a null bundle like one whose amounts are all zero, so callers can skip both
        /// checks.
        /// </summary>
        public static bool IsNullOrEmpty(StoreBundle bundle)
        {
            return bundle == null || bundle.isEmpty;
        }

        #endregion  // Class Methods


        #region Public Properties

        public virtual int cash            { get; private set; }
        public virtual int gold            { get; private set; }
        public int         blueprints      { get; private set; }
        public Blueprint   blueprintType   { get; private set; }

        public virtual int consumableOptics    { get; private set; }
        public virtual int consumableSlowTime  { get; private set; }
        public virtual int consumableTacRounds { get; private set; }


        /// <summary>
        /// Blueprints count as currency, so a bundle of blueprints alone passes IsCurrencyBundle
        /// and can be paid from inventory.
        /// </summary>
        public bool includesCurrency
        {
            get { return cash != 0 || gold != 0 || blueprints != 0; }
        }

        public bool includesConsumables
        {
            get
            {
                return consumableOptics    != 0 ||
                       consumableSlowTime  != 0 ||
                       consumableTacRounds != 0;
            }
        }

        public bool isEmpty
        {
            get { return !includesCurrency && !includesConsumables; }
        }

        #endregion  // Public Properties


        #region Instance Methods

        /// <summary>
        /// Resets the amounts only, leaving blueprintType set to the last type given.
        /// </summary>
        public virtual void ClearItems()
        {
            cash = gold = blueprints = consumableOptics = consumableSlowTime
                = consumableTacRounds = 0;
        }

        /// <summary>
        /// Negative quantities throw before any amount changes, so nothing here can subtract. Item
        /// kinds without a case, such as none, are ignored.
        /// </summary>
        public void AddLogicalItem(ELogicalItem logicalItem,
                                   int          quantity,
                                   Card         type = null)
        {
            if (quantity < 0)
            {
                throw new ArgumentException(k_ArgumentCannotBeNegative,
                                            "quantity");
            }

            switch (logicalItem)
            {
                case ELogicalItem.money:
                    cash = SafeAdd(cash, quantity);
                    break;

                case ELogicalItem.gold:
                    gold = SafeAdd(gold, quantity);
                    break;

                // Each blueprint add replaces blueprintType. A null type stores null, and a Card
                // that is not a Blueprint throws on the cast.
                case ELogicalItem.blueprints:
                    blueprints    = SafeAdd(blueprints, quantity);
                    blueprintType = (Blueprint) type;
                    break;

                case ELogicalItem.optics:
                    consumableOptics += quantity;
                    break;

                case ELogicalItem.slowTime:
                    consumableSlowTime += quantity;
                    break;

                case ELogicalItem.tacRounds:
                    consumableTacRounds += quantity;
                    break;
            }
        }

        /// <summary>
        /// Each key is mapped through Identifier.GetLogicalItem and added with no type, so
        /// blueprint gains leave blueprintType null.
        /// </summary>
        public void AddGains(IEnumerable<KeyValuePair<string, int>> gains)
        {
            foreach (var gain in gains)
            {
                ELogicalItem li = Identifier.GetLogicalItem(gain.Key);
                AddLogicalItem(li, gain.Value);
            }
        }

        public void AwardItems(
            GameClient.PersistentData.PlayerInventory playerInventory)
        {
            if (cash != 0)
                playerInventory.AddCash(cash);

            if (consumableOptics != 0)
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor
                    .OnItemAcquired(ConsumableManager.EConsumableType.Optics.ToString(),
                                    "IAP");

                playerInventory.AddConsumable(
                    ConsumableManager.EConsumableType.Optics,
                    consumableOptics);
            }

            if (consumableSlowTime != 0)
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor
                    .OnItemAcquired(ConsumableManager.EConsumableType.SlowTime.ToString(),
                                    "IAP");

                playerInventory.AddConsumable(
                    ConsumableManager.EConsumableType.SlowTime,
                    consumableSlowTime);
            }

            if (consumableTacRounds != 0)
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor
                    .OnItemAcquired(ConsumableManager.EConsumableType.TacRounds.ToString(),
                                    "IAP");

                playerInventory.AddConsumable(
                    ConsumableManager.EConsumableType.TacRounds,
                    consumableTacRounds);
            }
        }

        public bool IsCurrencyBundle()
        {
            return  includesCurrency  &&  !includesConsumables;
        }

        /// <summary>
        /// An empty bundle is always payable. Otherwise the bundle must hold currency only, with no
        /// consumables, and each amount must not exceed what the player holds. Blueprints are
        /// counted from the static Inventory, not from playerInventory.
        /// </summary>
        public bool IsPayableByInventory(
            GameClient.PersistentData.PlayerInventory playerInventory)
        {
            if (isEmpty)
                return true;

            int blueprintQuantityInInventory = 0;
            if (blueprintType != null)
            {
                Inventory.Item item = Inventory.GetCard(blueprintType);
                // A blueprint type with no inventory entry counts as zero held, so any positive
                // blueprint price then fails.
                blueprintQuantityInInventory = (item != null) ? item.count : 0;
            }

            return IsCurrencyBundle()                         &&
                   cash        <= playerInventory.cash        &&
                   gold        <= playerInventory.gold        &&
                   blueprints  <= blueprintQuantityInInventory;
        }

        /// <summary>
        /// Checks before deducting, so a failed check leaves the inventory unchanged. The blueprint
        /// count is removed only when a type is set.
        /// </summary>
        public bool TryPayFromInventory(
            GameClient.PersistentData.PlayerInventory playerInventory)
        {
            if (!IsPayableByInventory(playerInventory))
                return false;

            if (cash != 0)
                playerInventory.UseCash(cash);

            if (gold != 0)
                playerInventory.UseGold(gold);

            if (blueprintType != null)
                Inventory.RemoveCard(blueprintType, blueprints);

            return true;
        }

        #endregion  // Instance Methods


        #region Private Methods

        /// <summary>
        /// Both inputs are non-negative here, so in the default unchecked context an overflow wraps
        /// negative and falls below augend. For example, 2,147,483,640 + 10 wraps negative, so the
        /// sum is clamped to 2,147,483,647.
        /// </summary>
        private int SafeAdd(int augend, int addend)
        {
            int sum = augend + addend;
            if (sum < augend)
                sum = Int32.MaxValue;
            return sum;
        }

        #endregion  // Private Methods
    }

    /// <summary>
    /// Defers parsing the gains until an amount is needed. Only the virtual getters flush, so
    /// reading blueprints or blueprintType first sees zero and null.
    /// </summary>
    public sealed class LazyStoreBundle : StoreBundle
    {
        #region Constructors

        public LazyStoreBundle(IEnumerable<KeyValuePair<string, int>> gains)
        {
            m_gains = gains;
        }

        #endregion


        #region Instance Methods

        /// <summary>
        /// m_gains is cleared before AddGains runs because AddLogicalItem reads the overridden
        /// getters through SafeAdd. Those reads call back into here, and the null field stops the
        /// recursion and keeps the gains from being counted twice.
        /// </summary>
        private void FlushGains()
        {
            if (m_gains != null)
            {
                IEnumerable<KeyValuePair<string, int>> gains = m_gains;
                m_gains = null;
                AddGains(gains);
            }
        }

        /// <summary>
        /// Flushes before every read, so the base value returned already includes any pending
        /// gains.
        /// </summary>
        T FlushedEvaluation<T>(Func<T> evaluator)
        {
            FlushGains();
            return evaluator();
        }

        #endregion  // Instance Methods


        #region Public Properties

        public override int cash
        {
            get { return FlushedEvaluation(() => base.cash); }
        }

        public override int gold
        {
            get { return FlushedEvaluation(() => base.gold); }
        }

        public override int consumableOptics
        {
            get
            {
                return FlushedEvaluation(() => base.consumableOptics);
            }
        }

        public override int consumableSlowTime
        {
            get
            {
                return FlushedEvaluation(() => base.consumableSlowTime);
            }
        }

        public override int consumableTacRounds
        {
            get
            {
                return FlushedEvaluation(() => base.consumableTacRounds);
            }
        }

        #endregion  // Public Properties


        #region Public Methods

        /// <summary>
        /// Drops pending gains first, so a later read cannot bring back the cleared amounts.
        /// </summary>
        public override void ClearItems()
        {
            m_gains = null;
            base.ClearItems();
        }

        #endregion  // Public Methods


        #region Data Members

        IEnumerable<KeyValuePair<string, int>> m_gains;

        #endregion  // Data Members
    }

}
