/*
 * Card that applies its perk effect when equipped and removes it when unequipped, passing in stat
 * values scaled to the card level.
 */
using UnityEngine;

/// <summary>
/// Cards that the player equips and has some specific properties. Ex. Bandages, Molotovs, Assault
/// </summary>
public class InteractiveCard : Card
{
    public PerkEffect perkEffect;

    public virtual void OnEquip(int level)
    {
        OnActivate(false, level);
    }
    public virtual void OnEquip(bool isEnemy, int level)
    {
        if (perkEffect != null)
        {
            OnActivate(isEnemy, level);
        }
    }

    public virtual void OnUnequip(bool isEnemy = false)
    {
        if (perkEffect != null)
        {
            OnDeactivate(isEnemy);
        }
    }

    /// <summary>
    /// Builds one value per UpgradableStats entry at the given level, in the same order, so the
    /// perk effect receives them by index.
    /// </summary>
    protected virtual void OnActivate(bool isEnemy, int level)
    {
        float[] values = new float[UpgradableStats.Length];
        for (int i = 0; i < UpgradableStats.Length; ++i)
        {
            values[i] = GetValue(UpgradableStats[i].statName, level);
        }

        perkEffect.Activate(isEnemy, values);
    }
    protected virtual void OnDeactivate(bool isEnemy)
    {
        perkEffect.Deactivate(isEnemy);
    }
    /// <summary>
    /// Random.value falls between 0 and 1, so a chance of 0 or less never succeeds and a chance
    /// above 1 always does.
    /// </summary>
    protected bool RollChance(float chance)
    {
        float roll = Random.value;
        return roll < chance;
    }
}
