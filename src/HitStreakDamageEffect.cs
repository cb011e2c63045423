/*
 * Raises the player's streak damage multiplier by a fraction of itself, but only while the sniper
 * reports a hit streak at the moment the modifier runs; enemies get a null key. The perk value is
 * stored on activation before the modifier is registered.
 */
using UnityEngine;

public class HitStreakDamageEffect : PerkEffect
{
    private const string modifierKey = "Hit Streak Damage Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Streak Damage Multiplier" : null;
    }

    protected override void OnActivate(bool isEnemy, float[] values)
    {
        multiplier = values[0];

        ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter);
    }

    protected override void OnDeactivate(bool isEnemy)
    {
        ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
    }

    private float ModifierBehaviorGetter(float pct)
    {
        if(Sniper.Instance.InHitStreak())
        {
            // Multiplier 0.5 turns 2 into 3.
            return pct + (pct * multiplier);
        }

        return pct;
    }
}
