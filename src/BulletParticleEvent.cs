/*
 * Plays a pooled particle effect once the parent transform has covered enough of the bullet's
 * path, then finishes when the effect reports it is done.
 */
using UnityEngine;

public class BulletParticleEvent : BulletEvent
{
    [Tooltip("Particle effect's settings")]
    public ParticleEffect.Settings particleEffectSettings;

    private ParticleEffect m_ParticleEffect;
    protected bool m_DeactivatingParticles;

    [Tooltip("When the particles should start. Zero is at the beginning of the bullets flight, One is at the end of the bullet's flight.")]
    public float startAtTimeline = 1f;

    public override void Initialize(GoldenBullet bullet)
    {
        base.Initialize(bullet);

        m_ParticleEffect = ParticleEffectsPool.GetEffect(particleEffectSettings);
        if (m_ParticleEffect != null)
        {
            m_ParticleEffect.SetParent(bullet.transform, false, false);
            // The effect stays hidden on the bullet until activation.
            m_ParticleEffect.root.SetActive(false);
        }
        m_DeactivatingParticles = false;
    }
    public override void Uninitialize()
    {
        base.Uninitialize();

        if (m_ParticleEffect != null)
        {
            ParticleEffectsPool.ReturnEffect(m_ParticleEffect);
            m_ParticleEffect = null;
        }
    }

    public override bool IsReadyToStart(float deltaTime)
    {
        // Maps the parent's remaining distance to the target onto a clamped scale of 0 at the
        // start and 1 at the target. For a path of 100 with 25 remaining this gives 0.75, so a
        // startAtTimeline of 0.75 or less is ready.
        float timeLine = Mathf.InverseLerp(Vector3.Distance(m_Bullet.from(), m_Bullet.to()), 0f, Vector3.Distance(GetParentTransform().position, m_Bullet.to()));

        return startAtTimeline <= timeLine;
    }

    public override void Activate()
    {
        if (m_ParticleEffect == null)
        {
            // Without an effect, hasStarted stays false, so the manager keeps polling this event
            // each frame.
            return;
        }

        ActivateParticlesSystems();

        base.Activate();
    }

    public override void Update()
    {
        base.Update();

        if (m_ParticleEffect != null)
        {
            m_ParticleEffect.Tick();

            if (m_ParticleEffect.isFinished)
            {
                // Deactivating makes IsFinished true, which lets the manager drop this event.
                Deactivate();
            }
        }
    }

    protected void ActivateParticlesSystems()
    {
        if (m_ParticleEffect != null)
        {
            m_ParticleEffect.SetParent(GetParentTransform(), false, false);
            m_ParticleEffect.root.SetActive(true);
            m_ParticleEffect.Trigger();
        }
    }
}
