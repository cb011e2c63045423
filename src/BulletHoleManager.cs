/*
 * Places pooled bullet-hole effects at hit points using a fixed ring of slots, reusing the oldest
 * slot once every slot has been used. Start fills the ring from the shared ParticleEffectsPool,
 * with settings chosen by mission type. Update ticks each filled slot every frame and rebuilds the
 * ring after inspector edits. ApplyBulletHole moves, orients and triggers the slot at the current
 * index. Awake publishes the instance and registers it in SingletonList, and OnDestroy unregisters
 * it and hands every slot back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
public class BulletHoleManager : MonoBehaviour, ISingleton
{
    private static BulletHoleManager _Instance;
    /// <summary>
    /// Set in Awake and cleared by Destroy, so it is null before the component wakes and after it
    /// is torn down.
    /// </summary>
    public static BulletHoleManager Instance { get { return _Instance; } }

    /// <summary>
    /// Pool key and duration used when the current mission is not a drone mission;
    /// GetEffectSettings picks between this and droneBulletHoleSettings.
    /// </summary>
    public ParticleEffect.Settings bulletHoleSettings = new ParticleEffect.Settings
                                                            {
                                                                particleEffectPoolKey = "BulletHole", 
                                                                duration = 1f
                                                            };
    public ParticleEffect.Settings droneBulletHoleSettings = new ParticleEffect.Settings
                                                            {
                                                                particleEffectPoolKey = "DroneBulletHole",
                                                                duration = 1f
                                                            };

    /// <summary>
    /// Length of the ring built by GetEffects; an inspector change takes effect on the next Update
    /// through the dirty flag.
    /// </summary>
    public int bulletHolePoolSize = 10;

    private ParticleEffect[] m_BulletHoles;
    /// <summary>
    /// Next slot ApplyBulletHole will use; the modulo step keeps it within 0..length-1, and it
    /// resets to 0 whenever the ring is rebuilt.
    /// </summary>
    private int m_BulletHoleIndex = 0;
    private bool m_Dirty;

    private void Awake()
    {
        _Instance = this;
        SingletonList.Add(_Instance);
    }
    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    private void OnDestroy()
    {
        // Unregisters the singleton first, then releases the ring back to the shared pool.
        Destroy();
        ReturnEffects();
    }

    private void Start()
    {
        GetEffects();
        
        // Clears any dirty flag raised before Start, because the ring was just built here and the
        // first Update would otherwise rebuild it again.
        m_Dirty = false;
    }

    private void OnValidate()
    {
        // Marking dirty is intentionally being done so that we can wait
        // until all inspector changes have been made before
        // generating effects.
        m_Dirty = true;
    }

    private void Update()
    {
        // The old ring is returned before GetEffects runs, since GetEffects replaces the array
        // without returning what it held.
        if (m_Dirty)
        {
            m_Dirty = false;
            ReturnEffects();
            GetEffects();
        }

        // Ticks every non-null slot each frame, whether or not it has been triggered.
        for (int i = 0; i < m_BulletHoles.Length; ++i)
        {
            if (m_BulletHoles[i] != null)
            {
                m_BulletHoles[i].Tick();
            }
        }
    }

    public void ApplyBulletHole(GameObject target, Vector3 hitPos, Vector3 normal)
    {
        // Does nothing when the ring was never built or bulletHolePoolSize is 0, which also keeps
        // the modulo below from dividing by zero.
        if (m_BulletHoles != null && m_BulletHoles.Length > 0)
        {
            if (m_BulletHoles[m_BulletHoleIndex] != null)
            {
                // LookRotation of the negated normal points the effect's forward axis into the hit
                // surface.
                Quaternion decalRotation = Quaternion.LookRotation(-normal);
                m_BulletHoles[m_BulletHoleIndex].root.transform.position = hitPos;
                m_BulletHoles[m_BulletHoleIndex].root.transform.localRotation = decalRotation;
                m_BulletHoles[m_BulletHoleIndex].root.SetActive(true);
                m_BulletHoles[m_BulletHoleIndex].Trigger();
            }
            // Advances even past empty slots, so the ring order stays fixed; with a ring of 3 the
            // index runs 0, 1, 2, 0, and the fourth hit reuses the first hole.
            m_BulletHoleIndex = (m_BulletHoleIndex + 1) % m_BulletHoles.Length;
        }
    }

    private void GetEffects()
    {
        // Slots stay null when the shared pool has no free effect, and Tick and ApplyBulletHole
        // skip them.
        m_BulletHoles = new ParticleEffect[bulletHolePoolSize];
        // Settings are read once per rebuild, so a mission change only affects the ring at the
        // next rebuild.
        var settings = GetEffectSettings();
        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        for (int i = 0; i < m_BulletHoles.Length; ++i)
        {
            var effect = ParticleEffectsPool.GetEffect(settings);

            if (effect != null)
            { 
                effect.SetParent(transform, false, false);
                // Slots start inactive and become visible only when ApplyBulletHole activates
                // them.
                effect.root.SetActive(false);
                Renderer renderer = effect.root.GetComponent<MeshRenderer>();

                // Falls back to a particle renderer when the effect root has no mesh renderer.
                if (renderer == null)
                {
                    renderer = effect.root.GetComponent<ParticleSystemRenderer>();
                }

                if (renderer != null)
                {
                    // Each slot gets a distinct negative value, slot i receiving -(i + 1): slot 0
                    // gets -1 and slot 4 gets -5.
                    propertyBlock.SetFloat("_Units", -(i + 1));
                    renderer.SetPropertyBlock(propertyBlock);
                }

                m_BulletHoles[i] = effect;
            }
        }

        m_BulletHoleIndex = 0;
    }

    private void ReturnEffects()
    {
        if (m_BulletHoles != null)
        {
            for (int i = 0; i < m_BulletHoles.Length; ++i)
            { 
                // Hands back every slot, empty ones included, then clears the array so nothing
                // uses the ring until GetEffects runs again.
                ParticleEffectsPool.ReturnEffect(m_BulletHoles[i]);
                m_BulletHoles[i] = null;
            }

            m_BulletHoles = null;
        }
    }

    private ParticleEffect.Settings GetEffectSettings()
    {
        // When booting straight into a mission, the drone choice comes from the debug mission's
        // required gun; otherwise it comes from the mission manager's current mission type. Every
        // other case falls back to bulletHoleSettings.
        if (FlowManager.BootFromMission)
        {
            if (ScriptManager.Instance.DebugMission != null &&
                ScriptManager.Instance.DebugMission.RequiredGun == Gun.GunType.Drone)
	        {
		        return droneBulletHoleSettings;
	        }
        }
        else if (MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.Drone)
        {
            return droneBulletHoleSettings;
        }

        return bulletHoleSettings;
    }
}
