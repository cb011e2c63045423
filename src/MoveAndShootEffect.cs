/*
 * Raises the player's move-and-shoot multiplier by a fraction, but only while the player instance
 * fetched from the multiplayer manager reports being at a new vantage; enemies get a null key. The
 * check is made on each evaluation, so the bonus switches on and off with the vantage state.
 */
using UnityEngine;

public class MoveAndShootEffect : PerkEffect
{
    private const string modifierKey = "Move And Shoot Modifier";

    private float multiplier;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Move and Shoot Multiplier" : null;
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
        MPPlayerAIController localPlayer = MultiplayerManager.Instance.GetPlayerInstance(-1) as MPPlayerAIController;

        // With multiplier 0.2, a value of 1.0 becomes 1.2 at a new vantage and stays 1.0
        // otherwise.
        if(MultiplayerManager.Instance.GetPlayerInstance(-1).AtNewVantage())
        {
            return pct + (pct * multiplier);
        }
        
        return pct;
    }
}
