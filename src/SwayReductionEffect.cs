/*
 * Reduces the player's scoped sway for a limited time after zooming in. The modifier callback
 * starts a coroutine when zoomed and none is running. The coroutine sets the shared
 * reductionPercent to the stored swayReduction for effectDuration seconds, then to zero, and
 * zeroes it again when zoom ends. The callback only reads reductionPercent, so the reduction
 * follows the coroutine's timing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwayReductionEffect : PerkEffect
{
    private const string modifierKey = "Bipod Gear Modifier";

    private float swayReduction;
    /// <summary>
    /// Only the coroutine sets this, so sway is unchanged until a zoomed evaluation has started
    /// one.
    /// </summary>
    private float reductionPercent;
    private float effectDuration;
    private bool effectActive;

    private string GetValueKey(bool isEnemy)
    {
        return (!isEnemy) ? "Scoped Sway Reduction Multiplier" : null;
    }

    protected override void OnActivate(bool isEnemy, float[] values)
    {
        swayReduction = values[0];
        effectDuration = values[1];

        ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter);
    }

    protected override void OnDeactivate(bool isEnemy)
    {
        ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
    }

    private float ModifierBehaviorGetter(float pct)
    {
        if (TriggerEffectConditions())
        {
            ScriptManager.Instance.StartCoroutine(EffectCoroutine());
        }

        // With swayReduction 0.5, pct 2.0 becomes 1.0 during the window and stays 2.0 after it.
        return pct - (pct * reductionPercent);
    }

    private IEnumerator EffectCoroutine()
    {
        effectActive = true;
        float durationTimer = effectDuration;

        while(Sniper.Instance.IsZoomed())
        {
            // The check comes before the decrement, so the frame on which the timer crosses zero
            // still applies the reduction; it drops on the next frame.
            if (durationTimer > 0f)
            {
                durationTimer -= ScriptManager.Instance.DeltaTime;
                reductionPercent = swayReduction;
            }
            else
            {
                reductionPercent = 0f;
                // Pinning the timer at zero keeps the else branch taken until zoom ends, so the
                // window does not restart within one zoom.
                durationTimer = 0f;
            }
            
            yield return 0;
        }

        reductionPercent = 0f;

        // Clearing the flag lets the next zoom start a new coroutine with a full duration.
        effectActive = false;
    }

    private bool TriggerEffectConditions()
    {
        return !effectActive && Sniper.Instance.IsZoomed();
    }
}
