/*
 * Shrinks the glint size value for the player or the enemy side, picking the key from isEnemy, and
 * applies the reduction only when a chance roll succeeds. Activation stores the fraction and the
 * chance, then registers the modifier, and deactivation removes it using the same key pair.
 */
using UnityEngine;

public class LensFilterEffect : PerkEffect
{
    private const string modifierKey = "Lens Filter Gear Modifier";

    private float multiplier;
    private float effectChance;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Glint Size Multiplier" : "Enemy Glint Size Multiplier";
    }

    protected override void OnActivate(bool isEnemy, float[] values)
    {
        multiplier = values[0];
        effectChance = values[1];

        ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter);
    }

    protected override void OnDeactivate(bool isEnemy)
    {
        ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
    }

    private float ModifierBehaviorGetter(float pct)
    {
        // effectChance is assigned from the perk values on activation.
        if (RollChance(effectChance))
        {
            // A fresh roll happens on every evaluation, so the same glint can be reduced on one
            // query and not the next; multiplier 0.4 turns 10 into 6.
            return pct - (pct * multiplier);
        }

        return pct;
    }
}
