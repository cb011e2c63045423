/*
 * Keeps per-key lists of pre-spawned ParticleEffect instances, built on Awake from a
 * ParticleEffectsPoolSettings asset. They are reached through static GetEffect and ReturnEffect
 * calls on the single registered instance. GetEffect removes the last effect for a key and resets
 * it. ReturnEffect reparents an effect under the pool, adds it back and stops it, or unspawns it
 * when no pool accepts it. On destroy the instance unregisters itself and unspawns every pooled
 * effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleEffectsPool : MonoBehaviour, ISingleton
{
	private struct ParticleList {
		public List<ParticleEffect> list;
		public string key;
	}

	public ParticleEffectsPoolSettings settings = null;

	private Dictionary<string, ParticleList> m_Pool = null;
    private static ParticleEffectsPool s_Instance = null;

    /// <summary>
    /// Only the first pool registered becomes the instance; later pools stay unregistered and
    /// static calls never reach them.
    /// </summary>
    public static void RegisterPaticleEffectsPool(ParticleEffectsPool pool) {
		if (s_Instance == null) {
			s_Instance = pool;
            SingletonList.Add(s_Instance);
		}
	}

    public void Destroy() {
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    public static void UnRegisterParticleEffectsPool(ParticleEffectsPool pool) {
		if (s_Instance == pool) {
            s_Instance.Destroy();
		}
	}

	public static ParticleEffect GetEffect(ParticleEffect.Settings settings) 
	{
		ParticleEffect effect = null;
		if (s_Instance != null) {
			effect = s_Instance.GetEffectInternal(settings.particleEffectPoolKey);
		}
		if (effect != null) {
			// The caller's settings replace the pooled ones, key included, so the key used to
			// fetch an effect is the key it is returned under.
			effect.settings = settings;
		}
		return effect;
	}

	public static void ReturnEffect(ParticleEffect particleEffect) 
	{
		if (particleEffect != null) {
			bool isFinished = false;
			if (s_Instance != null) {
				isFinished = s_Instance.ReturnEffectInternal(particleEffect);
			}
			if (!isFinished) {
				particleEffect.UnSpawn();
			}
		}
	}

	private void Awake()
	{
		m_Pool = new Dictionary<string, ParticleList>();
		LoadParticleEffectsPool();

        RegisterPaticleEffectsPool(this);
		
	}
	 
	private void OnDestroy() {
		UnRegisterParticleEffectsPool(this);

		UnloadParticleEffectsPool();
		m_Pool = null;
	}

	private void LoadParticleEffectsPool()
	{
		Transform root = transform;
		
		if (settings != null) {
			// The count field drives the loop, so each parallel list must hold at least that many
			// items; the key, prefab and size at index i describe one entry.
			for (int i = 0; i < settings.numberOfParticleEffects; i++) {
				string key = settings.particleEffectsKeys[i];
				GameObject prefab = settings.particleEffects[i];
				int size = settings.particleEffectsPoolSize[i];

				ParticleList pe = new ParticleList {
					list = new List<ParticleEffect>(size),
					key = key,
				};

				for (int j = 0; j < size; j++) {
					ParticleEffect effect = new ParticleEffect {
						particlesPrefab = prefab,
					};

					effect.settings.particleEffectPoolKey = key;
					effect.Spawn(root);
					pe.list.Add(effect);
				}

				// Dictionary.Add throws on a duplicate key, so keys must be unique across both
				// effect lists.
				m_Pool.Add(key, pe);
			}

			for (int i = 0; i < settings.numberOfAnimatedParticleEffects; i++) {
				string key = settings.animatedParticleEffectsKeys[i];
				Animator prefab = settings.animatedParticleEffects[i];
				int size = settings.animatedParticleEffectsPoolSize[i];
				
				ParticleList pe = new ParticleList {
					list = new List<ParticleEffect>(size),
					key = key,
				};
				
				for (int j = 0; j < size; j++) {
					AnimatedParticleEffect effect = new AnimatedParticleEffect {
						particlesPrefab = prefab.gameObject,
					};
					
					effect.settings.particleEffectPoolKey = key;
					effect.Spawn(root);
					pe.list.Add(effect);
				}
				
				m_Pool.Add(key, pe);
			}
		}
	}
	
	private void UnloadParticleEffectsPool()
	{
		foreach (KeyValuePair<string, ParticleList> pair in m_Pool) {
			List<ParticleEffect> pl = pair.Value.list;

			int numEffects = pl.Count;
			for (int i = 0; i < numEffects; i++) {
				pl[i].UnSpawn();
			}

			pl.Clear();
		}

		m_Pool.Clear();
	}

	#region Particle Pool Logic

	private ParticleEffect GetEffectInternal (string key) 
	{
		ParticleList pl;
		if (m_Pool.TryGetValue(key, out pl)) {
			int numEffects = pl.list.Count;
			if (numEffects > 0) {
				// Takes from the end, so with three pooled effects index 2 goes out first, and the
				// most recently returned effect is reused next.
				int index = numEffects - 1;
				ParticleEffect particleEffect = pl.list[index];
				pl.list.RemoveAt(index);

				particleEffect.Reset();
				return particleEffect;
			}
		} else if (!string.IsNullOrEmpty(key)) {
		}
		return null;
	}
	
	private bool ReturnEffectInternal (ParticleEffect particleEffect)
	{
		Transform root = transform;
		if (particleEffect != null) {
			string key = particleEffect.settings.particleEffectPoolKey;
			particleEffect.SetParent(root, false, false);
			
			ParticleList pl;
			if (m_Pool.TryGetValue(key, out pl)) {
				// The Contains check keeps an effect returned twice from being listed twice; the
				// key was known either way, so true is returned and the caller does not unspawn
				// it.
				if (!pl.list.Contains(particleEffect)) {
					pl.list.Add(particleEffect);
					particleEffect.Deactivate(false);
				}
				return true;
			}
		}
		
		return false;
	}

	#endregion
}
