/*
 * Boosts the player's marked target damage multiplier by a fixed fraction of itself every time the
 * modifier runs; enemies get a null key. The fraction comes from the first perk value and is
 * captured at activation.
 */
using UnityEngine;

public class MarkedTargetEffect : PerkEffect
{
    private const string modifierKey = "Market Target Damage Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Marked Target Damage Multiplier" : null;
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
        // Multiplier 1.0 doubles the value, so 1.5 becomes 3.0.
        return pct + (pct * multiplier);
    }
}
