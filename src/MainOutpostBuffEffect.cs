/*
 * Scales the player's main outpost health multiplier up by the stored fraction with no condition;
 * the enemy side gets a null key. The modifier key is fixed, so activation and deactivation must
 * pass the same isEnemy value to address the same entry.
 */
using UnityEngine;

public class MainOutpostBuffEffect : PerkEffect
{
    private const string modifierKey = "Fortified III Gear Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "MainOutpost Health Multiplier" : null;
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
        // Multiplier 0.25 turns 1.0 into 1.25.
        return pct + (pct * multiplier);
    }
}
