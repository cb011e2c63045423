/*
 * Gives the player a damage bonus that grows the longer the sniper stays zoomed. The modifier
 * callback starts a coroutine on a zoomed evaluation when none is running. The coroutine raises
 * the shared damageMultiplier field once per second up to a cap and zeroes it when zoom ends,
 * while the callback applies whatever value the field holds. effectActive keeps the callback from
 * starting a second coroutine.
 */
using UnityEngine;
using System.Collections;

public class OutOfCoverEffect : PerkEffect
{
    private const string modifierKey = "Out Of Cover Bonus Modifier";

    private float increasePercent;
    private float maxPercent;
    private float damageMultiplier;
    private bool effectActive;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Out of Cover Multiplier" : null;
    }

    protected override void OnActivate(bool isEnemy, float[] values)
    {
        increasePercent = values[0];
        maxPercent = values[1];
        // Activation resets the growing bonus, so a reactivated perk starts from zero.
        damageMultiplier = 0f;

        ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter);
    }

    protected override void OnDeactivate(bool isEnemy)
    {
        ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
    }

    private float ModifierBehaviorGetter(float pct)
    {
        if (!effectActive && Sniper.Instance.IsZoomed())
        {
            // The coroutine starts only from an evaluation made while zoomed; zooming without any
            // evaluation builds no bonus.
            ScriptManager.Instance.StartCoroutine(EffectCoroutine());
        }

        return pct + (pct * damageMultiplier);
    }

    private IEnumerator EffectCoroutine()
    {
        effectActive = true;
        float tickTimer = 0f;

        while(Sniper.Instance.IsZoomed())
        {
            tickTimer += ScriptManager.Instance.DeltaTime;

            if(tickTimer >= 1f)
            {
                // Clamp holds the bonus between 0 and maxPercent. With increasePercent 0.1 and
                // maxPercent 0.25 it goes 0.1, 0.2, 0.25 and stays there, so pct 100 becomes 125.
                damageMultiplier = Mathf.Clamp(damageMultiplier + increasePercent, 0f, maxPercent);
                // Resetting to zero rather than subtracting one second drops any time that
                // overshot the second.
                tickTimer = 0f;
            }

            yield return 0;
        }

        Debug.LogError("Damage Multiplier Reset");

        // Leaving zoom drops the bonus at once and clears the flag, so the next zoom starts a
        // fresh coroutine.
        damageMultiplier = 0f;

        effectActive = false;
    }
}
