/*
 * Moves a character between animated and physics-driven ragdoll states, and keeps its motion when
 * the ragdoll takes over. EnableRagdoll(time, force, ...) or DetachWeapon starts a countdown.
 * During the countdown, each FixedTick records recent bone positions through StoreRagdollForce.
 * When the countdown ends, either only the weapon is freed, or UseRagdoll is set and every body
 * gets an impulse built from its recorded velocity, with the bullet force added to the bone
 * nearest the impact. FixedTick then applies UseRagdoll, puts the bodies to sleep after a fixed
 * delay, sinks the body one unit into the ground and sets ReadyForRecycling. Recycle restores the
 * physics settings and unspawns the owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollController : IOComponent
{
    /// <summary>
    /// Seconds after the ragdoll turns on before its bodies are put to sleep and
    /// onRagdollFullyDisabled fires.
    /// </summary>
    private const float k_FullyDisableTimeMax = 3.0f;

    private class RagdollEntry
    {
        public Rigidbody rigidBody;
        public Collider  collision;
        /// <summary>
        /// Parallel sample histories with deltaTimes. StoreRagdollForce trims both to
        /// RagdollSettings.QueueSize.
        /// </summary>
        public List<Vector3>    positions;
        public List<float>      deltaTimes;
        public Vector3          bulletForce;
    };

    public delegate void OnRagdollFullyDisabled();

    private List<RagdollEntry> m_Data;
    public bool            UseRagdoll;
    private bool            m_RagdollEnabled;
    private float           m_RagdollCountdown;
    private float           m_ForceMultiplier;
    private bool            m_WeaponOnly;
    private InteractiveObject m_Turret;
    private float           m_FullDisableTimer;
    public bool             FullyDisabled;


    [Tooltip("Don't drop weapon at death")]
    public bool HoldToWeapon;

    [Tooltip("Speed at which the body enters the floor after stilling")]
    public float MeltSpeed;
    float MeltDelta;

    [HideInInspector]
    public bool ReadyForRecycling;

    GameObject Weapon;
    Vector3 WeaponLocalPosition;
    Quaternion WeaponLocalRotation;
    public OnRagdollFullyDisabled onRagdollFullyDisabled;
    public bool GunUser = true;

    public override void Init()
    {
        m_Turret = null;
        // Owner is assigned before base.Init, so it is already set when base.Init runs.
        Owner = GetComponent<InteractiveObject>();
        base.Init();
        m_Data = new List<RagdollEntry>();

        Transform reference = Utils.RecursiveFind(transform, "Reference");
        // Passing true includes inactive children. These bones can be hidden while the character
        // is animated.
        Rigidbody[] children = reference.gameObject.GetComponentsInChildren<Rigidbody>(true);

        for (int i = 0; i < children.Length; ++i)
        {
            RagdollEntry newEntry = new RagdollEntry();
            newEntry.rigidBody = children[i];
            newEntry.collision = children[i].gameObject.GetComponent<Collider>();
            m_Data.Add(newEntry);

            // If several nodes match, the last one becomes Weapon. Its rest pose is saved so the
            // melt step can put it back.
            if (IsWeaponNode(i))
            {
                Weapon = children[i].gameObject;
                WeaponLocalRotation = Weapon.transform.localRotation;
                WeaponLocalPosition = Weapon.transform.localPosition;
            }
        }

        // Without a weapon node, GunUser is cleared so that the melt step never touches a null
        // Weapon.
        if (GunUser && Weapon == null)
            GunUser = false;

        // Starts as enabled so that the first FixedTick with UseRagdoll false runs DisableRagdoll
        // and switches every bone to kinematic.
        m_RagdollEnabled = true;
        ResetEntries();
    }

    void ResetEntries()
    {
        for (int i = 0; i < m_Data.Count; ++i)
        {
            m_Data[i].rigidBody.velocity = Vector3.zero;

            if (IsWeaponNode(i))
            {
                // The weapon's rotation stays frozen until StoreRagdollForce releases it.
                m_Data[i].rigidBody.freezeRotation = true;
            }

            m_Data[i].bulletForce = Vector3.zero;
            m_Data[i].positions = new List<Vector3>();
            m_Data[i].deltaTimes = new List<float>();
        }
    }

    public override void OnSpawn(float angle, string waypoint)
    {
        base.OnSpawn(angle, waypoint);
        UseRagdoll = false;
        MeltDelta = 0f;
        m_FullDisableTimer = 0f;
        FullyDisabled      = false;
    }

    void EnableRagdoll()
    {
        // The guard makes the repeated calls from FixedTick do nothing after the first one.
        if (!m_RagdollEnabled)
        {
            m_FullDisableTimer = k_FullyDisableTimeMax;
            FullyDisabled       = false;
            m_RagdollEnabled    = true;
            Owner.Animator.enabled = false;
            Collider rough = Owner.TargetController.m_RoughCollision;
            rough.enabled = false;

            MeshCollider[] meshesWithCollider = GetComponentsInChildren<MeshCollider>(true);
            for (int i = 0; i < meshesWithCollider.Length; ++i)
            {
                // Only convex mesh colliders stay enabled once the bodies become non-kinematic.
                if (!meshesWithCollider[i].convex)
                {
                    meshesWithCollider[i].enabled = false;
                }
            }

            for (int i = 0; i < m_Data.Count; ++i)
            {
                if (m_Data[i].rigidBody != null)
                {
                    // With HoldToWeapon set, the weapon bone stays kinematic and keeps its
                    // collider state, so it stays with the body.
                    if (!IsWeaponNode(i) || !HoldToWeapon)
                    {
                        m_Data[i].rigidBody.isKinematic = false;
                        if (m_Data[i].collision != null)
                        {
                            m_Data[i].collision.enabled = true;
                        }
                    }
                    
                    m_Data[i].rigidBody.velocity = Vector3.zero;
                }
            }
        }
    }

    public void DisableRagdoll()
    {
        // The mirror of EnableRagdoll. It returns control to the animator and the rough collider,
        // and makes every bone kinematic with its collider off.
        if (m_RagdollEnabled)
        {
            m_FullDisableTimer = 0f;
            FullyDisabled       = false;
            m_RagdollEnabled   = false;
            Owner.Animator.enabled = true;
            Collider rough = Owner.TargetController.m_RoughCollision;
            rough.enabled = true;
            for (int i = 0; i < m_Data.Count; ++i)
            {
                if(m_Data[i].collision != null)
                {
                    m_Data[i].collision.enabled = false;
                }

                if (m_Data[i].rigidBody != null)
                {
                    m_Data[i].rigidBody.isKinematic = true;
                    m_Data[i].rigidBody.velocity = Vector3.zero;
                }
            }
        }
    }

    public override void FixedTick()
    {
        // Once melting has finished, nothing more happens until Recycle clears the flag.
        if (ReadyForRecycling)
            return;

        StoreRagdollForce();

        if (UseRagdoll)
        {
            EnableRagdoll();
        }
        else
        {
            DisableRagdoll();
        }

        if( m_FullDisableTimer > 0.0f )
        {
            m_FullDisableTimer -= Time.deltaTime;
            // This runs only on the tick when the timer crosses zero. After that the timer stays
            // negative, which is what starts the melt below.
            if( m_FullDisableTimer <= 0.0f )
            {
                for (int i = 0; i < m_Data.Count; ++i)
                {
                    // A very high sleep threshold lets the bodies go to sleep, so the ragdoll
                    // stops simulating.
                    m_Data[i].rigidBody.sleepThreshold = 999999.9f;
                }

                FullyDisabled = true;

                if (this.onRagdollFullyDisabled != null)
                {
                    this.onRagdollFullyDisabled();
                }
            }
        }

        // Colliders and gravity are turned off so the body can sink through the floor. For
        // example, MeltSpeed 0.5 with a delta of 0.02 moves it 0.01 per tick and reaches the
        // one-unit depth after about 100 ticks.
        if (MeltSpeed > 0f && m_FullDisableTimer < 0)
        {
            int i;
            for (i = 0; i < m_Data.Count; ++i)
            {
                if (m_Data[i].collision != null)
                    m_Data[i].collision.enabled = false;
                m_Data[i].rigidBody.useGravity = false;
            }
            Vector3 move = new Vector3(0f, -ScriptManager.Instance.DeltaTime * MeltSpeed, 0f);
            MeltDelta += move.y;
            if (GunUser)
                Weapon.transform.position += move;
            transform.localPosition += move;

            if (MeltDelta < -1f)
            {
                // Puts the weapon back under "Hlpr_Root" in its saved pose, ready for the
                // character to be reused.
                if (GunUser)
                {
                    Transform hipsNode = Utils.RecursiveFind(transform, "Hlpr_Root");
                    Weapon.transform.SetParent(hipsNode);
                    Weapon.transform.localRotation = WeaponLocalRotation;
                    Weapon.transform.localPosition = WeaponLocalPosition;
                }

                // Clean up
                ResetEntries();
                ReadyForRecycling = true;
            }
        }
    }

    /// <summary>
    /// Does not turn the ragdoll on by itself. It sets the countdown, and StoreRagdollForce enables
    /// the ragdoll when the countdown expires.
    /// </summary>
    public void EnableRagdoll(float time, float force, Vector3 bulletImpact, Vector3 impactPoint, bool triggerInterpolation)
    {
        // Release turret
        if (m_Turret != null)
        {
            m_Turret.GetComponent<TurretAIController>().ReleaseOperator();
            m_Turret = null;
        }

        m_WeaponOnly = false;
        m_RagdollCountdown = time;
        m_ForceMultiplier = force;

        // Picks the collider whose bounds come closest to the impact point, within a squared
        // distance of 9999. If no collider is that close, entry 0 receives the bullet force.
        float minCollisionDistanceSqrd = 9999.0f;
        int minCollisionIndex = 0;
        for (int i = 0; i < m_Data.Count; ++i)
        {
            if (m_Data[i].collision != null)
            {
                Vector3 intersection = m_Data[i].collision.ClosestPointOnBounds(impactPoint);
                float distSqrd = (intersection - impactPoint).sqrMagnitude;
                if (distSqrd < minCollisionDistanceSqrd)
                {
                    minCollisionDistanceSqrd = distSqrd;
                    minCollisionIndex = i;
                }
            }

            if(triggerInterpolation)
            {
                m_Data[i].rigidBody.interpolation = RigidbodyInterpolation.Interpolate;
            }
        }

        // Because the index starts at 0, this check passes whenever m_Data is not empty.
        if (0 <= minCollisionIndex && minCollisionIndex < m_Data.Count)
        {
            m_Data[minCollisionIndex].bulletForce = bulletImpact;
        }
    }

    public void AttachTurret(InteractiveObject turret)
    {
        m_Turret = turret;
    }

    public void DetachWeapon(float time)
    {
        // Uses the same countdown, but when it ends only the weapon is freed and the body stays
        // animated.
        m_RagdollCountdown = time;
        m_WeaponOnly = true;
    }

    private bool IsWeaponNode(int nodeIndex)
    {
        // A weapon bone is recognised by its parent's name, not by any component.
        return  m_Data[nodeIndex].rigidBody != null &&
                m_Data[nodeIndex].rigidBody.transform.parent.name == "Hlpr_Root";
    }

    private void StoreRagdollForce()
    {
        if (m_RagdollCountdown > 0.0f)
        {
            int i;
            for (i = 0; i < m_Data.Count; ++i)
            {
                if (m_Data[i].rigidBody != null)
                {

                    m_Data[i].positions.Add(m_Data[i].rigidBody.gameObject.transform.position);
                    m_Data[i].deltaTimes.Add(Time.deltaTime);

                    // Keeps only the latest QueueSize samples, so the velocity estimate covers a
                    // short recent window.
                    if (m_Data[i].positions.Count > RagdollSettings.Instance.QueueSize)
                    {
                        m_Data[i].positions.RemoveAt(0);
                        m_Data[i].deltaTimes.RemoveAt(0);
                    }

                }
            }

            // The countdown is scaled by GameSpeed, but the stored samples use the unscaled
            // Time.deltaTime.
            m_RagdollCountdown -= (Time.deltaTime * ScriptManager.Instance.GameSpeed);
            if (m_RagdollCountdown <= 0.0f)
            {

                // If we choose to detach weapon, just disable the weapon rigidbody
                if (m_WeaponOnly)
                {
                    for (i = 0; i < m_Data.Count; ++i)
                    {
                        if (IsWeaponNode(i) && !HoldToWeapon)
                        {
                            m_Data[i].rigidBody.isKinematic = false;
                            if (m_Data[i].collision != null)
                            {
                                m_Data[i].collision.enabled = true;
                            }

                            m_Data[i].rigidBody.velocity = Vector3.zero;
                            m_Data[i].rigidBody.freezeRotation = false;
                        }
                    }

                }
                else
                {
                    // If we choose to shot the whole body apply ragdoll system
                    UseRagdoll = true;
                    EnableRagdoll();
                }


                for (i = 0; i < m_Data.Count; ++i)
                {
                    if (m_Data[i].rigidBody != null)
                    {
                        Vector3 force = m_Data[i].bulletForce;
                        // Average velocity is the distance from the first to the last sample
                        // divided by the sum of all stored delta times. For example, a 1.5 unit
                        // move over 0.5 s gives 3 units per second.
                        Vector3 delta = (m_Data[i].positions[m_Data[i].positions.Count - 1] - m_Data[i].positions[0]);
                        float totalTime = 0f;

                        int j;
                        for( j = 0; j < m_Data[i].positions.Count; ++j )
                        {
                            totalTime += m_Data[i].deltaTimes[j];
                        }

                        delta = delta / totalTime;

                        Vector3 totalForce = force + delta * m_ForceMultiplier;

                        if (i == 0)
                        {
                            // Entry 0 gets a velocity change in addition to the scaled impulse
                            // that follows.
                            m_Data[i].rigidBody.AddForce(totalForce, ForceMode.VelocityChange);
                        }

                        if (!IsWeaponNode(i) || !HoldToWeapon)
                        {
                            m_Data[i].rigidBody.AddForce(totalForce * RagdollSettings.Instance.LimbForcePct, ForceMode.Impulse);
                        }

                        if (IsWeaponNode(i) && !HoldToWeapon)
                        {
                            m_Data[i].rigidBody.AddForce(totalForce * 0.135f, ForceMode.Impulse);

                            Transform rigidbodyTransform = m_Data[i].rigidBody.transform;
                            if (rigidbodyTransform != null)
                            {
                                // Reparenting while keeping world position detaches the weapon
                                // from the bones, so it falls on its own.
                                rigidbodyTransform.SetParent(Owner.transform.parent, true);
                                m_Data[i].rigidBody.freezeRotation = false;
                            }
                        }

                    }
                }
            }
        }
    }

    public void Recycle()
    {
        ReadyForRecycling = false;
        MeltDelta = 0f;

        for (int i = 0; i < m_Data.Count; ++i)
        {
            if (m_Data[i].collision != null)
                m_Data[i].collision.enabled = true;
            m_Data[i].rigidBody.useGravity = true;
            // Restores the low sleep threshold that was raised when the ragdoll was fully
            // disabled.
            m_Data[i].rigidBody.sleepThreshold = 0.005f;
        }
        DisableRagdoll();

        // Unspawns by the owner's name once the bones are back in their animated state.
        GameScript.Unspawn(Owner.name);
    }
}
