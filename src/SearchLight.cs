/*
 * Shootable search light. When a hit lands on its first box collider, it switches off its light
 * cone and plays a particle effect created from a prefab at Start.
 */
using UnityEngine;
using HfxCore;

public class SearchLight : InteractiveObject
{
    public GameObject LightCone;
    public GameObject particleEffectPrefab;
    public GameObject particlesRoot;

    private GameObject m_ParticleSystemGameObject;
    private ParticleSystem m_ParticleSystem;

    protected void Start()
    {
        // Particles are created before Init, parented under particlesRoot and kept inactive until
        // a qualifying hit.
        SpawnParticles();

        Init();
    }

    private void OnDestroy()
    {
        CleanupParticles();
    }

    // PUBLIC MEMBERS
    public override void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
    {
        // missedHit is always passed to the base Hit as false.
        base.Hit(damage, attacker, ray, trigger, glancingHit, false, instantUpdate);

        RaycastHit hit;
        BoxCollider[] boxColliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
        // The ray is cast again to find what it hits first; only the first BoxCollider in the
        // hierarchy counts as breaking the light.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider == boxColliders[0])
        {
            LightCone.SetActive(false);
            TriggerParticles();
        }
    }

    private void TriggerParticles()
    {
        if (m_ParticleSystem != null)
        {
            m_ParticleSystem.gameObject.SetActive(true);
            m_ParticleSystem.Play();
        }
    }

    private void SpawnParticles()
    {
        // A repeated spawn replaces the old instance instead of adding another.
        if (m_ParticleSystemGameObject != null)
        {
            CleanupParticles();
        }

        var newParticleSystem = Instantiate(particleEffectPrefab);
        m_ParticleSystem = newParticleSystem.GetComponent<ParticleSystem>();
        m_ParticleSystemGameObject = newParticleSystem;

        if (m_ParticleSystem != null)
        {
            m_ParticleSystem.transform.SetParent(particlesRoot.transform, false);
            m_ParticleSystemGameObject.SetActive(false);
        }
    }

    private void CleanupParticles()
    {
        if (m_ParticleSystemGameObject != null)
        {
            m_ParticleSystemGameObject.SmartDestroy();
            m_ParticleSystem = null;
        }
    }
}
