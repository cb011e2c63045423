/*
 * Destructible prop that adds its own death handling and an optional green health meter on top of
 * the base hit handling.
 */
using UnityEngine;

public class Prop : InteractiveObject
{
    [Tooltip("Is set to a string, will call this animator trigger upon death")]
    public string DeathTrigger;
    [Tooltip("Set to true to assign a life meter")]
    public bool HasLifeMeter;

    public override void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
    {
        // The check below compares the damage with CurrentHitPoints as left by the base Hit.
        base.Hit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);

        // die
        if (damage >= CurrentHitPoints)
        {
            // At or above that value, the prop is unregistered from the UI, set to 0 and killed,
            // and DeathTrigger plays on the first Animator found.
            UIManager.Instance.Unregister(UIIndex);
            UIIndex = -1;
            CurrentHitPoints = 0;

            OnDeath();

            // play animation on death
            if (!string.IsNullOrEmpty(DeathTrigger))
            {
                // Searches this object and its children instead of using the cached Animator
                // field.
                Animator animator = GetComponentInChildren<Animator>();
                if (animator != null)
                    animator.SetTrigger(DeathTrigger);
            }
        }
        else
        {
            CurrentHitPoints -= damage;
        }

        // show health bar
        if (UIIndex >= 0 && CurrentHitPoints > 0)
        {
            UIManager.Instance.CharacterUIPool[UIIndex].ShowMeter(CurrentHitPoints);
        }
    }

    public override void ActivateInstance()
    {
        // Replaces the base registration: a meter appears only when HasLifeMeter is set, whether
        // the prop is hostile or not.
        if (HasLifeMeter)
            UIIndex = UIManager.Instance.Register(this,
                UIManager.Instance.GreenMeterColor, true);
    }
}
