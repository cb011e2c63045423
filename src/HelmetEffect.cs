/*
 * Adds a modifier to the enemy headshot damage-reduction value and gives the player side a null
 * key. Each time the modifier runs, a chance roll decides whether to scale the value down.
 * Activation stores both perk values before registering the modifier, and deactivation removes it
 * under the same keys.
 */
using UnityEngine;

public class HelmetEffect : PerkEffect
{
    private const string modifierKey = "Helmet Gear Modifier";

    private float multiplier;
    private float effectChance;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? null : "Enemy Headshot Damage Reduction Multiplier";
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
        if(RollChance(effectChance))
        {
            // Reduces by a fraction of itself, so multiplier 0.3 turns 1.0 into 0.7.
            return pct - (pct * multiplier);
        }

        return pct;
    }
}
