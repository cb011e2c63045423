/*
 * Adds the stored fraction on top of the player's auto deploy troop armor value every time the
 * modifier runs; the enemy side has a null key. Activation and deactivation share the fixed
 * modifier key.
 */
using UnityEngine;

public class NormalTroopArmorEffect : PerkEffect
{
    private const string modifierKey = "Body Armor I Gear Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Auto Deploy Troop Armor" : null;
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
        // Multiplier 0.5 raises 4 armor to 6.
        return pct + (pct * multiplier);
    }
}
