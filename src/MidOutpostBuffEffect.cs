/*
 * Boosts the player's mid outpost health multiplier by the stored fraction with no condition;
 * enemy activation maps to a null key. Activation overwrites multiplier, so reactivating this
 * instance replaces the earlier fraction used by the same callback.
 */
using UnityEngine;

public class MidOutpostBuffEffect : PerkEffect
{
    private const string modifierKey = "Fortified II Gear Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Mid Outpost Health Multiplier" : null;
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
        // Multiplier 0.1 turns 2.0 into 2.2.
        return pct + (pct * multiplier);
    }
}
