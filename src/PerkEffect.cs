/*
 * Base for perk effects: Activate and Deactivate guard the calls into subclass hooks, and
 * RollChance gives subclasses a shared random test.
 */
using UnityEngine;

public class PerkEffect : ScriptableObject
{
    private bool CanActivate(bool isEnemy)
    {
        return ValueManager.Instance != null;
    }

    public void Activate(bool isEnemy, params float[] values)
    {
        // Empty values or a missing ValueManager skips OnActivate, so values[0] is always present
        // when OnActivate is reached through Activate.
        if (values.Length > 0 && ValueManager.Instance != null)
        {
            OnActivate(isEnemy, values);
        }
    }

    public void Deactivate(bool isEnemy = false)
    {
        if (ValueManager.Instance != null)
        {
            OnDeactivate(isEnemy);
        }
    }

    protected virtual void OnActivate(bool isEnemy, float[] values) { }
    protected virtual void OnDeactivate(bool isEnemy) { }

    protected bool RollChance(float chance)
    {
        // Random.value lies in 0 to 1, so 0.25 succeeds about one time in four, 0 or less never,
        // and above 1 always.
        return Random.value < chance;
    }
}
