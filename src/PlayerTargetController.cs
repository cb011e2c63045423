/*
 * Queues hits aimed at the player, applies each one after its own delay, and drives the health
 * regeneration, damage ring and on-screen blood feedback that follow from them. NPC shots wait for
 * the tracer's flight time, sniper hits wait a near-zero delay, and the instant variant is
 * processed straight away. Tick runs once per frame: it counts down the regeneration and ring-fade
 * timers, then calls ProcessHits, which ages the queue and applies every hit that is due. Init
 * must run before any hit arrives, because it creates the queue and looks up the damage indicator
 * and the colour correction effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTargetController : TargetController
{
    public Transform HitPosition;

    [Tooltip("Hit area for enemies")]
    public float VerticalHitRange;
    [Tooltip("Hit area for enemies")]
    public float HorizontalHitRange;
    [Tooltip("Speed at which the camera lerps back to neutral position when player dies")]
    public float ResetSpeed;

    [Tooltip("Used to calculate bloodsplat position")]
    public float VerticalMultiplier;
    [Tooltip("Used to calculate bloodsplat position")]
    public float HorizontalMultiplier;
    [Tooltip("Distance from center where a blood splat can't display")]
    public float CentralSafeZone;

    /// <summary>
    /// Pending hits, in arrival order. ProcessHits removes each entry once its delay has run out,
    /// whether or not it did damage.
    /// </summary>
    protected List<ShotInfo> IncomingHits;

    protected DamageIndicator m_DamageIndicator;
    public float DamageFadeSpeed;
    public float DamageTime;
    public float DamageBaseIndicator;
    [Tooltip("Time needed after a hit to start regenerating life")]
    public float NoRegenTimer;
    [Tooltip("HP/Second")]
    public float RegenSpeed;
    /// <summary>
    /// Counts down from NoRegenTimer after each applied hit. Tick regenerates only once it is zero
    /// or below.
    /// </summary>
    protected float m_NoRegenTimer;

    [Tooltip("Opaque value / faded out value whenever we receive a hit")]
    public Vector2 BloodRingAlpha;
    [Tooltip("Time required to go from opaque to  faded out when receiving a hit")]
    public float BloodRingFadeTime;
    /// <summary>
    /// Counts down from BloodRingFadeTime after each applied hit. Tick uses the remaining fraction
    /// to fade the ring's alpha.
    /// </summary>
    protected float m_BloodRingFadeTime;

    protected ColorCorrection3dLUT m_ColorCorrection3dLUT;

    protected class ShotInfo
    {
        /// <summary>
        /// Seconds left before the hit is applied. ProcessHits subtracts the frame delta time from
        /// it on every call.
        /// </summary>
        public float delay;
        public float damage;
        /// <summary>
        /// Only the origin is read. It places the blood splat relative to the camera.
        /// </summary>
        public Ray  ray;
        public InteractiveObject attacker;
    }

    public override void Init()
    {
        m_RoughCollision = null;
        IncomingHits = new List<ShotInfo>();
        m_DamageIndicator = CameraManager.Instance.main.GetComponentInChildren<PostEffects>().damageIndicator;
        PostEffects[] postEffects = FindObjectsOfType<PostEffects>();
        if (postEffects.Length == 1)
        {
            m_ColorCorrection3dLUT = postEffects[0].colorCorrection;
        }
        else if (postEffects.Length > 0)
        {
            m_ColorCorrection3dLUT = postEffects[0].colorCorrection;
        }
        m_NoRegenTimer = 0.0f;
    }
    
    public override void Uninit()
    {
        m_DamageIndicator = null;
        m_ColorCorrection3dLUT = null;
        base.Uninit();
    }

    /// <summary>
    /// Sets the ring to full width and the faded alpha, which is the state it is in with no recent
    /// damage.
    /// </summary>
    public void ResetBloodRing()
    {
        m_DamageIndicator.UpdateWidth(1f);
        m_DamageIndicator.UpdateAlpha(BloodRingAlpha.y);
    }

    public override Transform GetDefaultAimTargetPosition(Vector3 shootingPosition)
    {
        // The random offsets are overwritten on the next lines, so the shared HitPosition
        // transform is returned to every caller with its local position left at zero.
        Vector3 horizontalOffset = CameraManager.Instance.transform.right * Random.Range(-HorizontalHitRange, HorizontalHitRange);
        Vector3 verticalOffset = CameraManager.Instance.transform.up * Random.Range(-VerticalHitRange, VerticalHitRange);

        HitPosition.transform.localPosition = horizontalOffset + verticalOffset;
        HitPosition.transform.localPosition = Vector3.zero;
        return HitPosition;
    }

    public override float GetDefaultDamageMultiplier(bool playerHit)
    {
        // Scales damage to the player's maximum health. For example, 200 HitPoints gives 100 / 200
        // = 0.5.
        return 100.0f / Owner.HitPoints;
    }

    public override void OnSniperHit(float damage, string trigger, Ray shot)
    {
        ShotInfo shotInfo = new ShotInfo();
        shotInfo.damage = damage;
        // The tiny positive delay keeps the hit in the queue until the next ProcessHits call,
        // instead of applying it here.
        shotInfo.delay = 0.00001f;
        shotInfo.ray = new Ray();
        shotInfo.attacker = null;
        IncomingHits.Add(shotInfo);
    }

    public void OnSniperHitInstant(float damage, string trigger = "", Ray shot = default(Ray))
    {
        ShotInfo shotInfo = new ShotInfo();
        shotInfo.damage = damage;
        shotInfo.delay = 0.0f;
        shotInfo.ray = new Ray();
        shotInfo.attacker = null;
        IncomingHits.Add(shotInfo);
        // Applies the hit now. This call also subtracts one more frame delta time from every other
        // queued hit.
        ProcessHits();
    }

    public override void OnNPCHit(Ray ray, float damage, InteractiveObject attacker, string trigger, bool missedHit)
    {
        // The hit waits for the tracer's flight time, so the damage lands when the tracer reaches
        // HitPosition.
        float flightTime = TracerBulletManager.Instance.FireTracer(ray.origin, HitPosition.transform.position);

        ShotInfo shotInfo = new ShotInfo();
        shotInfo.damage = damage;
        shotInfo.delay = flightTime;
        shotInfo.ray = ray;
        shotInfo.attacker = attacker;
        IncomingHits.Add(shotInfo);
    }

    public virtual bool CanTargetPlayer()
    {
        // The player can be hit only while scoped in and not reloading. BulletImmunity is the
        // inverse.
        return Sniper.Instance.IsZoomed() && !Sniper.Instance.IsReloading();
    }

    protected virtual bool BulletImmunity()
    {
        return !CanTargetPlayer();
    }

    protected virtual void ProcessHits()
    {
        // While su is true, due hits are removed without doing damage. It is true after a
        // successful mission, when the queue is empty, or while BulletImmunity holds.
        bool su = true; // Sniper's Unreachable!

        if (MissionManager.Instance != null && MissionManager.Instance.CurrentMissionStatus != null && MissionManager.Instance.CurrentMissionStatus.Success)
        {
            su = true;
        }
        else
        {
            su = IncomingHits.Count <= 0 || this.BulletImmunity();
        }

        // Walks the list backwards so that RemoveAt(i) does not shift entries that have not been
        // visited yet.
        for (int i = IncomingHits.Count - 1; i >= 0; i--)
        {
            IncomingHits[i].delay -= ScriptManager.Instance.DeltaTime;
            if (IncomingHits[i].delay <= 0f)
            {
                // Hits that fall due after the player is already dead are dropped without effect.
                if (Owner.CurrentHitPoints > 0f)
                {
                    if (!su)
                    {
                        Owner.CurrentHitPoints -= IncomingHits[i].damage;

                        if (m_ColorCorrection3dLUT != null)
                        {
                            m_ColorCorrection3dLUT.DisplayBloodImpact();
                        }

                        m_NoRegenTimer = NoRegenTimer;
                        // The ring width follows the remaining health. For example, 60 of 100 HP
                        // with DamageBaseIndicator 2 gives a width of 1.2.
                        m_DamageIndicator.UpdateWidth(Owner.CurrentHitPoints / Owner.HitPoints * DamageBaseIndicator);
                        m_DamageIndicator.UpdateAlpha(BloodRingAlpha.x);
                        m_BloodRingFadeTime = BloodRingFadeTime;
                    }

                    // Checked only after damage has been applied. Once health is at or below zero,
                    // later hits fail the check above, so OnSniperDeath is not reached again
                    // through this path.
                    if (Owner.CurrentHitPoints <= 0f)
                    {   
                        Sniper.Instance.OnSniperDeath();
                    }
                    else if (!su && !Sniper.Instance.isDroneMission)
                    {
                        // Blood position
                        float attackerAngle = Utils.GetAngleToPosition(CameraManager.Instance.transform.position, IncomingHits[i].ray.origin);
                        float screenAngle = Utils.GetAngleToPosition(Vector3.zero, CameraManager.Instance.transform.forward);
                        // Wraps the offset into the range -180 to 180. For example, 350 becomes
                        // -10, so the splat appears on the near side of the screen.
                        float angleOffset = screenAngle - attackerAngle;

                        if (angleOffset > 180)
                            angleOffset -= 360;
                        if (angleOffset < -180)
                            angleOffset += 360;

                        float distance =
                            (new Vector2(
                                    CameraManager.Instance.transform.position.x,
                                    CameraManager.Instance.transform.position.z) - new Vector2(
                                    IncomingHits[i].ray.origin.x,
                                    IncomingHits[i].ray.origin.z)).magnitude;
                        float screenDirMagnitude = new Vector2(
                                    CameraManager.Instance.transform.forward.x,
                                    CameraManager.Instance.transform.forward.z).magnitude;
                        // The vertical angle is taken in a plane of height against horizontal
                        // distance to the shooter. This makes it independent of the horizontal
                        // direction.
                        float attackerAngleVertical =
                            Utils.GetAngleToPosition(new Vector2(
                                CameraManager.Instance.transform.position.y,
                                0f), new Vector2(
                                IncomingHits[i].ray.origin.y,
                                distance));
                        float screenAngleVertical =
                            Utils.GetAngleToPosition(Vector2.zero, new Vector2(
                                CameraManager.Instance.transform.forward.y,
                                screenDirMagnitude));
                        float angleOffsetVertical = screenAngleVertical - attackerAngleVertical;

                        if (angleOffsetVertical > 180)
                            angleOffsetVertical -= 360;
                        if (angleOffsetVertical < -180)
                            angleOffsetVertical += 360;

                        float horizontal = -angleOffset * HorizontalMultiplier;
                        float vertical   = -angleOffsetVertical * VerticalMultiplier;
                        // Dividing by the FOV factor spreads the offsets further when that factor
                        // is below 1.
                        float factor     = 1.0f / Sniper.Instance.FOVFactor();
                        horizontal *= factor;
                        vertical *= factor;
                        Vector2 direction = new Vector2(horizontal, vertical);

                        // Splats that would land inside the safe-zone circle are moved out onto
                        // its edge. A hit marker is shown only when the splat is already outside
                        // that circle.
                        bool pushBackToCenter = direction.sqrMagnitude < CentralSafeZone * CentralSafeZone;
                        direction = direction.normalized * CentralSafeZone;

                        // The marker angle is taken before the x component is rescaled on the next
                        // line.
                        float hitMarkerDirection = Utils.GetAngleToPosition(Vector2.zero, direction);
                        direction.x = direction.x * (HorizontalMultiplier / -VerticalMultiplier);

                        if (pushBackToCenter)
                        {
                            horizontal = direction.x;
                            vertical = direction.y;
                        }

                        UIBloodSplats bloodSplats = EffectsUIManager.Instance.uiBloodSplats;
                        bloodSplats.DisplayBloodSplat(horizontal, vertical, false, 0f);
                
                        if (!pushBackToCenter)
                        {
                            UIBloodSplats hitMarker = EffectsUIManager.Instance.uiHitMarkers;
                            hitMarker.DisplayBloodSplat(direction.x, direction.y, true, hitMarkerDirection);
                        }
                    }   
                }

                IncomingHits.RemoveAt(i);
            }
        }
    }

    public override void Tick()
    {
        base.Tick();

        if (m_NoRegenTimer > 0.0f)
        {
            m_NoRegenTimer -= ScriptManager.Instance.DeltaTime;
        }

        // Regeneration needs the no-regen timer to have expired and the player to be alive and
        // below maximum health. For example, RegenSpeed 10 with a delta of 0.02 adds 0.2 HP per
        // tick, capped at HitPoints.
        if (m_NoRegenTimer <= 0.0f && Owner.CurrentHitPoints > 0.0f && Owner.CurrentHitPoints < Owner.HitPoints)
        {
            Owner.CurrentHitPoints = System.Math.Min(Owner.HitPoints, Owner.CurrentHitPoints + ScriptManager.Instance.DeltaTime * RegenSpeed);
            m_DamageIndicator.UpdateWidth(Owner.CurrentHitPoints / Owner.HitPoints * DamageBaseIndicator);
        }

        if (m_BloodRingFadeTime > 0)
        {
            m_BloodRingFadeTime = System.Math.Max(0f, m_BloodRingFadeTime - ScriptManager.Instance.DeltaTime);
            // The ring's alpha goes from BloodRingAlpha.x right after a hit to BloodRingAlpha.y
            // when the timer reaches zero.
            m_DamageIndicator.UpdateAlpha(Mathf.Lerp(BloodRingAlpha.y, BloodRingAlpha.x, m_BloodRingFadeTime / BloodRingFadeTime));
        }

        if (Sniper.GodModeOn)
        {
            // In god mode, queued hits are discarded before ProcessHits can apply them.
            IncomingHits.Clear();
            return;
        }

        if (Owner.CurrentHitPoints <= 0.0f)
        {
            // Sniper death - camera rotate towards flat position (reset)
            Sniper.Instance.transform.rotation = Quaternion.Lerp(Sniper.Instance.transform.rotation, Sniper.Instance.InitialOrientation, ScriptManager.Instance.DeltaTime * ResetSpeed);
        }

        // Still runs after death, so the remaining due hits leave the queue without effect.
        ProcessHits();
    }
}
