/*
 * Drives an animated particle effect taken from the pool. Initialize parks the effect on the
 * bullet; Activate moves it to the parent transform and fires the initial trigger. After that,
 * further named triggers fire as the bullet's distance passes set marks.
 */
using UnityEngine;

public sealed class BulletEventAnimated : BulletEvent
{
    [HideInInspector]
    public string initialTrigger;
    [HideInInspector]
    public string[] animatorTriggers = new string[0];
    [HideInInspector]
    public float[] animatorTriggerDistances = new float[0];

    [HideInInspector]
    public int numberOfTriggers;

    public ParticleEffect.Settings particleEffectSettings;

    AnimatedParticleEffect m_ParticleEffect;

    override public void Initialize(GoldenBullet bullet)
    {
        base.Initialize(bullet);

        ParticleEffect effect = ParticleEffectsPool.GetEffect(particleEffectSettings);
        // Only an AnimatedParticleEffect is kept; with any other result the field stays as it was,
        // and the animation calls below do nothing while it is null.
        if (effect != null && effect is AnimatedParticleEffect)
        {
            var animEffect = effect as AnimatedParticleEffect;
            animEffect.SetParent(bullet.transform, false, false);
            m_ParticleEffect = animEffect;
        }
    }

    override public void Uninitialize()
    {
        base.Uninitialize();

        if (m_ParticleEffect != null)
        {
            ParticleEffectsPool.ReturnEffect(m_ParticleEffect);
            m_ParticleEffect = null;
        }
    }

    override public void Activate()
    {
        base.Activate();

        if(m_ParticleEffect!=null)
        {
            m_ParticleEffect.SetParent(GetParentTransform(), false, false);
            TriggerAnimation(initialTrigger);
        }
    }

    override public void Update()
    {
        base.Update();

        var bulletInfo = m_Bullet.MainBullet();
        float currentDistance = bulletInfo.BulletDistance;
        float previousDistance = bulletInfo.PreviousBulletDistance;

        // numberOfTriggers bounds the loop, so both trigger arrays must hold at least that many
        // entries.
        for (int i = 0; i < numberOfTriggers; ++i)
        {
            float triggerDistance = animatorTriggerDistances[i];
            // Fires when the distance drops through a mark between frames, so each mark fires once
            // per pass: previous 12, current 9 and mark 10 trigger, while previous 9, current 8 do
            // not.
            if (currentDistance <= triggerDistance && previousDistance > triggerDistance)
            {
                TriggerAnimation(animatorTriggers[i]);
            }
        }
    }

    void TriggerAnimation(string trigger)
    {
        if (m_ParticleEffect != null && !string.IsNullOrEmpty(trigger))
        {
            m_ParticleEffect.trigger = trigger;
            m_ParticleEffect.isTrigger = true;
            m_ParticleEffect.Trigger();
        }
    }
}
