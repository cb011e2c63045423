/*
 * Wraps one instantiated particle prefab so it can be spawned, reset, triggered, timed and shut
 * down repeatedly, as pool entries are. Spawn instantiates the prefab once under a parent.
 * InitParticleEffects then caches every ParticleSystem and TrailRenderer under it and leaves them
 * all stopped and inactive. Trigger reactivates the root, replays each system and starts the
 * duration timer, which Tick counts down before calling Deactivate. Deactivate either stops the
 * systems at once or lets them die out, and Finish hides the root when the active count reaches
 * zero.
 */
using UnityEngine;
using System.Collections;
using HfxCore;

[System.Serializable]
public class ParticleEffect 
{
	/// <summary>
	/// Pairs a cached system with the loop flag read from it at init, so Trigger can restore
	/// looping after a waiting deactivate has turned it off.
	/// </summary>
	protected class ParticleSystemSettings {
		public ParticleSystem particleSystem = null;
		public bool loop = false;
	}

	[System.Serializable]
	public struct Settings 
	{
		[Tooltip("For use with ParticleEffectsPool. This should match a key in the pool")]
		public string particleEffectPoolKey;
		[Tooltip("Timer for how long to wait until looping particles are disabled. 0 is infinite")]
		public float duration;
	}

	protected const string k_VfxBundleName = "vfx";
	protected const string k_DefaultParticlesRoot = "Hlpr_Particles";

	[Tooltip("Prefab reference for the particle effect.")]
	public GameObject particlesPrefab;
	public Settings settings;

	protected TrailRenderer[] m_Trails = null;
	protected ParticleSystemSettings[] m_ParticleSystems = null;
	/// <summary>
	/// Count of systems still winding down during a waiting Deactivate; Finish hides the root only
	/// once this drops to zero or below.
	/// </summary>
	protected int m_ActiveParticleSystems = 0;

	protected GameObject m_Root = null;
	protected float m_Timer = 0.0f;
	protected bool m_IsStarted = false;
	protected bool m_IsFinished = false;

	public GameObject root { get { return m_Root; }}
	/// <summary>
	/// True only after a started effect has been stopped, so an effect not triggered since its last
	/// reset reports false.
	/// </summary>
	public bool isFinished { get { return m_IsStarted && m_IsFinished; }}

	public void Spawn(Transform parent, bool trigger = false)
	{
		LoadParticlesAsset(parent, trigger);
	}

	public void UnSpawn()
	{
		UnloadParticlesAsset();
	}

	public void Reset()
	{
		InitParticleEffects();
	}

	public void Tick()
	{
		if (m_Timer > 0.0f) {
			// The countdown is scaled by game speed, so with duration 2 and GameSpeed 2 it expires
			// after one real second; a duration of 0 never counts down, leaving the effect
			// running.
			m_Timer -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
			if (m_Timer <= 0.0f) {
				// Stop right away when the timer expires, so that effects whose particle
				// systems outlast the timer can still be returned to the pool.
				Deactivate(false);
			}
		}
	}

	protected void StartTimer()
	{
		m_Timer = settings.duration;
		m_IsStarted = true;
	}

	protected void StopTimer()
	{
		m_IsFinished = true;
	}

	protected void ResetTimer()
	{
		m_IsStarted = false;
		m_IsFinished = false;
		m_Timer = 0.0f;
	}

	public virtual void Trigger() 
	{
		if (m_Root != null) {
			// Activate Root (which will Activate all children and grandchildren), instead
			// of just activating our ParticleSystemSetting targets.
			m_Root.SetActive(true);

			if (m_ParticleSystems != null && m_ParticleSystems.Length > 0) {
				for (int i = 0; i < m_ParticleSystems.Length; i++) {
					ParticleSystemSettings p = m_ParticleSystems[i];
					ParticleSystem ps = p.particleSystem;

					ps.gameObject.SetActive(true);

					ps.loop = p.loop;
					ParticleSystem.EmissionModule emission = ps.emission;
					emission.enabled = true;

					// Even though Emission has been enabled, Stop and Play still need to be called.
					ps.Stop(true);
					ps.Play();
				}
			}

			// Effects with no systems and no trails never set m_IsStarted, so Deactivate ignores
			// them and isFinished stays false.
			if ((m_Trails != null && m_Trails.Length > 0) || 
			    (m_ParticleSystems != null && m_ParticleSystems.Length > 0)) {
				StartTimer();
			}
		}
	}

	public virtual void Deactivate(bool waitUntilFinished = false)
	{
		// Bail if the effect was not started, or Root GameObject is not active.
		if (m_IsStarted && m_Root != null && m_Root.activeSelf) {
			// Stop all particle systems
			if (m_ParticleSystems != null) {
				// Only systems whose GameObject is active are counted, which matches the ones the
				// waiting routine will later deactivate and decrement.
				m_ActiveParticleSystems = 0;

				if (waitUntilFinished) 
				{
					for (int i = 0; i < m_ParticleSystems.Length; i++) {
						ParticleSystemSettings p = m_ParticleSystems[i];
						ParticleSystem ps = p.particleSystem;

						if (ps.gameObject.activeSelf) {
							m_ActiveParticleSystems++;
						}
					}

					for (int i = 0; i < m_ParticleSystems.Length; i++) {
						CoroutineStarter.Launch(DeactivateParticleSystemWhenFinished(m_ParticleSystems[i]));
					}
				} 
				else 
				{
					// This causes complete shutdown of particle system... 

					for (int i = 0; i < m_ParticleSystems.Length; i++) {
						DeactivateParticleSystem(m_ParticleSystems[i]);
					}
				}
			}

			// When waiting, the count is usually above zero here, so the root stays visible until
			// the last routine calls Finish. Without waiting, each system has already lowered the
			// count, so the root is hidden now.
			Finish();
		}
	}

	public void SetParent(Transform parent, bool worldPositionStays, bool searchForDefaultNode)
	{
		if (m_Root != null && parent != null) {
			if (searchForDefaultNode) {
				parent = GetParentNode(parent);
			}
			m_Root.transform.SetParent(parent, worldPositionStays);

			if (!worldPositionStays) {
				m_Root.transform.localPosition = Vector3.zero;
				m_Root.transform.localRotation = Quaternion.identity;
			}
		}
	}

	private Transform GetParentNode(Transform root)
	{
		Transform parent = root;
		Transform particleRoot = Utils.RecursiveFind(parent, k_DefaultParticlesRoot);
		parent = (particleRoot != null ? particleRoot : parent);
		return parent;
	}

	private void LoadParticlesAsset(Transform parent, bool trigger)
	{
		// The prefab is instantiated only once; later Spawn calls reuse the existing root and just
		// reinitialise it.
		if (m_Root == null && particlesPrefab != null) {
			parent = GetParentNode(parent);
			
			m_Root = GameObject.Instantiate(particlesPrefab, parent, false) as GameObject;
		}

		InitParticleEffects();
		if (trigger) Trigger();
	}

	protected virtual void InitParticleEffects()
	{
		if (m_Root != null) {
			m_Root.transform.localPosition = Vector3.zero;
			m_Root.transform.localRotation = Quaternion.identity;

			// Components are gathered only on the first init, including those on inactive
			// children, so later resets reuse the cache and the loop flags recorded from the
			// prefab.
			if (m_ParticleSystems == null) {
				ParticleSystem[] Ps = m_Root.GetComponentsInChildren<ParticleSystem>(true);

				m_ParticleSystems = new ParticleSystemSettings[Ps.Length];
				for (int i = 0; i < m_ParticleSystems.Length; i++) {
					ParticleSystem ps = Ps[i];
					ParticleSystemSettings p = new ParticleSystemSettings {
						particleSystem = ps,
						loop = ps.loop,
					};
					m_ParticleSystems[i] = p;
				}
			}
			
			for (int i = 0; i < m_ParticleSystems.Length; i++) {
				ParticleSystem ps = m_ParticleSystems[i].particleSystem;
				ps.Stop();

				ParticleSystem.EmissionModule emission = ps.emission;
				emission.enabled = false;

				ps.gameObject.SetActive(false);
			}

			if (m_Trails == null) {
				m_Trails = m_Root.GetComponentsInChildren<TrailRenderer>(true);
			}

			// Should all be inactive, especially our effects!
			m_Root.SetActive(false);
		}

		// Clearing both flags makes isFinished read false until the effect is triggered and
		// stopped again.
		ResetTimer();
	}

	private void UnloadParticlesAsset()
	{
		UninitParticleEffects();
		if (m_Root != null) {
			HfxCore.UnityHelper.SmartDestroy(ref m_Root);			
		}
	}

	protected virtual void UninitParticleEffects()
	{
		if (m_ParticleSystems != null) {
			for (int i = 0; i < m_ParticleSystems.Length; i++) {
				m_ParticleSystems[i].particleSystem = null;
			}
			m_ParticleSystems = null;
		}

		m_Trails = null;

		// Remove outstanding timers, redundant.
		ResetTimer();
	}

	#region Particle Cleanup

	// Using this sytem because .IsAlive() doesnt seem to work properly.
	private IEnumerator DeactivateParticleSystemWhenFinished(ParticleSystemSettings p)
	{
		// Turns off emission and looping so the live particles can play out. It then polls once
		// per frame until the system is no longer alive or is gone, and deactivates it, which
		// lowers the active count before Finish is called.
		ParticleSystem ps = p.particleSystem;
		if (ps != null && ps.gameObject.activeSelf) {
			ParticleSystem.EmissionModule emission = ps.emission;
			emission.enabled = false;
			ps.loop = false;

			while (ps != null && ps.IsAlive()) {
				yield return null;
			}

			DeactivateParticleSystem(p);
			Finish();
		}
	}

	private void DeactivateParticleSystem(ParticleSystemSettings p)
	{
		ParticleSystem ps = p.particleSystem;
		if (ps != null) {
			ps.Stop(true);

			ParticleSystem.EmissionModule emission = ps.emission;
			emission.enabled = false;

			ps.gameObject.SetActive(false);
		}

		m_ActiveParticleSystems--;
	}

	private void Finish() {
		if (m_ActiveParticleSystems <= 0) {
			StopTimer();

			if (m_Root != null) {
				m_Root.SetActive(false);
			}
		}
	}

	#endregion
}
