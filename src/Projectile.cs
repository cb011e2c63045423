/*
 * Prop that flies in a straight line at a fixed speed from where it was activated to a target
 * point, then dies and goes back to the spawner pool. Activate records source and target, detaches
 * from the launcher and arms the projectile. Each Tick advances a flight timer and interpolates
 * the position, calling HitTarget on arrival. After the hit, Tick waits for the trail and
 * explosion to finish before unspawning. With no ExplosiveController it waits a fixed two-second
 * delay instead. Reload puts it back on the launcher, and the extra serialization hooks carry
 * flight state so a remote copy can resume mid-flight.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class Projectile : Prop
{

    [Tooltip("Units moved / second")]
    [FormerlySerializedAs("Speed")]
    new public float speed;
    [Tooltip("Optional particle system to trigger when projectile is active")]
    public ParticleEffect.Settings trailParticleEffect;

    private ParticleEffect m_Trail;

    private Vector3 m_SourcePosition;
    private Vector3 m_TargetPosition;
    /// <summary>
    /// Seconds for the whole flight, set by Activate and DeserializeExtraData.
    /// </summary>
    [HideInInspector] public float totalFlightTime;
    private float m_FlightTimer;
    private bool m_Armed;
    private bool m_HitTarget;
    private float m_DeathTimer;
    /// <summary>
    /// Fallback despawn delay, counted only when no ExplosiveController is present.
    /// </summary>
    private float m_DeathDelay = 2.0f;
    private ExplosiveController m_ExplosiveController;
    /// <summary>
    /// Parent held before launch, so Reload can reattach the projectile.
    /// </summary>
    private Transform m_LauncherParent;

    protected override void Tick()
    {
        if (m_Trail != null)
        {
            m_Trail.Tick();
        }

        // In flight: armed and not yet hit.
        if (m_HitTarget == false && m_Armed == true)
        {
            m_FlightTimer += ScriptManager.Instance.DeltaTime;
            // Vector3.Lerp clamps the fraction to 1. Once the timer passes totalFlightTime, the
            // position lands exactly on the target and the equality check below fires.
            float lerp = m_FlightTimer / totalFlightTime;
            Vector3 position = Vector3.Lerp(m_SourcePosition, m_TargetPosition, lerp);
            transform.position = position;

            if (position == m_TargetPosition)
            {
                HitTarget();
            }
        }
        else if (m_HitTarget == true)
        {
            //despawn after explosion or particle effect or some fixed time amout (fixed time is a failsafe for when none are present);
            bool allParticlesFinished = true;

            if(m_Trail != null)
            {
                // Each effect that is present must be finished; &= keeps any false.
                allParticlesFinished &= m_Trail.isFinished;
            }
            
            if (m_ExplosiveController != null)
            {
                allParticlesFinished &= m_ExplosiveController.IsFinished();
            }
            else
            {
                m_DeathTimer += ScriptManager.Instance.DeltaTime;
                allParticlesFinished &= (m_DeathTimer >= m_DeathDelay);
            }

            if (allParticlesFinished == true)
            {
                OnUnSpawn();
                // The lookup uses the GameObject name. With no entry, the object is unspawned but
                // not handed back to the spawner.
                if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
                {
                    SpawnerManager.Instance.ReturnInstance(ScriptManager.Instance.SpawnedInstances[name].gameObject);
                    ScriptManager.Instance.SpawnedInstances.Remove(name);
                }
            }
        }

        // Base Tick runs after the flight step, so components see this frame's position.
        base.Tick();
    }

    public override void OnSpawn(float angle, string waypoint)
    {
        base.OnSpawn(angle, waypoint);
        gameObject.SetActive(true);

        // The trail is a pooled effect parented to the projectile and kept off until Activate.
        ParticleEffect trail = ParticleEffectsPool.GetEffect(trailParticleEffect);
        if (trail != null)
        {
            trail.SetParent(transform, false, false);
            m_Trail = trail;
            ToggleTrailParticles(false);
        }

        ToggleTrailParticles(false);

        // Looked up on every spawn and cleared on unspawn, so flight and despawn logic see only
        // this spawn's explosive.
        m_ExplosiveController = GetComponent<ExplosiveController>();
    }

    public override void OnUnSpawn()
    {
        base.OnUnSpawn();

        m_ExplosiveController = null;

        if (m_Trail != null)
        {
            ParticleEffectsPool.ReturnEffect(m_Trail);
            m_Trail = null;
        }
    }

    public void HitTarget()
    {
        // Stops the flight, shuts off the trail and runs death handling; Tick then starts the
        // despawn wait.
        m_HitTarget = true;
        m_Armed = false;

        if (m_Trail != null)
        {
            m_Trail.Deactivate(true);
        }
        OnDeath();
    }

    public void Reload()
    {
        // Falls back to the current parent if the projectile was never launched.
        transform.SetParent(m_LauncherParent != null ? m_LauncherParent : transform.parent, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        ToggleTrailParticles(false);
    }

    /// <summary>
    /// Must follow OnSpawn, which looks up the ExplosiveController that receives the damage.
    /// </summary>
    public void Activate(Vector3 targetPosition, float damage)
    {
        gameObject.SetActive(true);
        ToggleTrailParticles(true);

        if(m_ExplosiveController != null)
        {
            m_ExplosiveController.ExplosionDamage = damage;
        }

        m_SourcePosition = transform.position;
        m_TargetPosition = targetPosition;

        if (transform.parent != null) m_LauncherParent = transform.parent;
        // worldPositionStays keeps the launch position after detaching. Example: 30 units from
        // source to target at speed 15 gives a totalFlightTime of 2 seconds.
        transform.SetParent(null, true);
        m_FlightTimer = 0.0f;
        totalFlightTime = (m_TargetPosition - m_SourcePosition).magnitude / speed;
        m_Armed = true;
        m_HitTarget = false;
        m_DeathTimer = 0.0f;

        // Faces the target, then rotates -90 degrees about the local x axis.
        transform.forward = m_TargetPosition - m_SourcePosition;
        transform.Rotate(-90, 0, 0);
    }

    public void Activate(InteractiveObject target, float damage)
    {
        // With an MP target controller the aim point comes from that controller; if it returns
        // null, the projectile is not activated.
        MPBaseTargetController targetController = target.TargetController as MPBaseTargetController;
        if (targetController != null)
        {
            Transform targetPosition = targetController.GetDefaultAimTargetPosition(transform.position);
            if (targetPosition != null)
            {
                Activate(targetPosition.position, damage);
            }
        }
        else
        {
            Activate(target.transform.position, damage);
        }
    }


    private void ToggleTrailParticles(bool enabled)
    {
        if (m_Trail != null)
        {
            if (enabled == true)
            {
                m_Trail.Trigger();
            }
            else
            {
                m_Trail.Deactivate(true);
            }
        }
    }

    protected override void SerializeExtraData()
    {
        // Explosion damage is written only when an ExplosiveController exists, so both sides must
        // agree on its presence for the stream to stay aligned.
        if (m_ExplosiveController != null)
        {
            PhotonHelper.Add(m_ExplosiveController.ExplosionDamage);
        }
        
        PhotonHelper.Add(m_SourcePosition);
        PhotonHelper.Add(m_TargetPosition);
        PhotonHelper.Add(m_FlightTimer);
        PhotonHelper.Add(m_HitTarget);
        PhotonHelper.Add(m_DeathTimer);
    }

    protected override void DeserializeExtraData()
    {
        if (m_ExplosiveController != null)
        {
            PhotonHelper.Extract(out m_ExplosiveController.ExplosionDamage);
        }

        PhotonHelper.Extract(out m_SourcePosition);
        PhotonHelper.Extract(out m_TargetPosition);
        PhotonHelper.Extract(out m_FlightTimer);
        PhotonHelper.Extract(out m_HitTarget);
        PhotonHelper.Extract(out m_DeathTimer);

        gameObject.SetActive(true);
        ToggleTrailParticles(true);

        // Rebuilds the flight as Activate does, but keeps the received timer and hit flag so the
        // remote copy continues from the sender's progress.
        if (transform.parent != null) m_LauncherParent = transform.parent;
        transform.SetParent(null, true);
        totalFlightTime = (m_TargetPosition - m_SourcePosition).magnitude / speed;
        m_Armed = true;

        transform.forward = m_TargetPosition - m_SourcePosition;
        transform.Rotate(-90, 0, 0);
    }
}
