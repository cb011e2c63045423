/*
 * Defines a card that grants currency or consumables instead of levelling up. When the card is
 * received, OnReceiveCard passes the item's count to GiveResources, which adds that amount to the
 * player's inventory according to the card's type. Consumable grants are also reported to
 * analytics. GetResourceCount reads how much of the same type the player currently holds.
 */
using UnityEngine;

public class ResourceOrCurrencyCard : Card 
{
    /// <summary>
    /// Unity stores enum fields by their integer values, so inserting or reordering members changes
    /// what existing card assets mean.
    /// </summary>
    [System.Serializable]
    public enum ItemType
    {
        None,
        Soft_Currency,
        Hard_Currency,
        Thermal,
        Armor_Piercing,
        Slo_Mo,
        Bundle
    }

	/// <summary>
	/// Set per card; None grants nothing and gives a count of 0.
	/// </summary>
	public ItemType type;

    /// <summary>
    /// Level-up is disabled for every resource card, whatever its type.
    /// </summary>
    public override bool CanLevelUp { get { return false; } }

    private void GiveResources(int value)
    {
        // None, or any value not listed, matches no case and grants nothing.
        switch (type )
        {
            case ItemType.Soft_Currency:
                GameClient.PersistentData.PlayerInventory.Instance.AddCash(value, null);
                break;

            case ItemType.Hard_Currency:
                GameClient.PersistentData.PlayerInventory.Instance.AddGold(value, null);
                break;

            // The item names differ from the consumable types: Thermal grants Optics,
            // Armor_Piercing grants TacRounds and Slo_Mo grants SlowTime. Only consumable grants
            // are reported to analytics, not cash or gold.
            case ItemType.Thermal:
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.Optics, value);
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.Optics.ToString(), "Currency Card");
                break;

            case ItemType.Armor_Piercing:
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.TacRounds, value);
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.TacRounds.ToString(), "Currency Card");
                break;

            case ItemType.Slo_Mo:
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.SlowTime, value);
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.SlowTime.ToString(), "Currency Card");
                break;

            // A bundle grants value of each of the three consumables; for example, a count of 2
            // adds 2 Optics, 2 SlowTime and 2 TacRounds, with one analytics event for each.
            case ItemType.Bundle:
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.Optics, value);
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.SlowTime, value);
                GameClient.PersistentData.PlayerInventory.Instance.AddConsumable(ConsumableManager.EConsumableType.TacRounds, value);

                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.TacRounds.ToString(), "Currency Card");
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.SlowTime.ToString(), "Currency Card");
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnItemAcquired(ConsumableManager.EConsumableType.Optics.ToString(), "Currency Card");
                break;
        }
    }

    public int GetResourceCount()
    {
        switch (type)
        {
            case ItemType.Soft_Currency:
                return GameClient.PersistentData.PlayerInventory.Instance.cash;

            case ItemType.Hard_Currency:
                return GameClient.PersistentData.PlayerInventory.Instance.gold;

            case ItemType.Thermal:
                return GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.Optics);

            case ItemType.Armor_Piercing:
                return GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.TacRounds);

            case ItemType.Slo_Mo:
                return GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.SlowTime);

            // A bundle has no single count, so it falls through to 0 like None.
            case ItemType.Bundle:
                break;
        }
        return 0;
    }

    public override void OnReceiveCard(Inventory.Item instance)
    {
        // The amount granted is the received item's count.
        GiveResources(instance.count);
    }
}
