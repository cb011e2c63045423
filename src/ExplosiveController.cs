/*
 * Makes an object explode when it takes a killing hit, when it dies, or in both cases, as
 * ExplodeWhen chooses. The explosion damages living targets within Radius, with damage falling off
 * beyond CoreRadius, and hides the renderers as HideWhen chooses. Outside multiplayer, and for
 * non-hostile owners, the damage is applied locally; with SyncDamage in multiplayer play it is
 * also broadcast through MultiplayerManager. For hostile owners in multiplayer play no local hits
 * are made here, and victims stored by StoreVictims are damaged instead. After death, Tick waits
 * for the particle effects, then hides the renderers and sets m_disarmed, and ReadyForRecycling
 * becomes true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveController : IOComponent
{
	public enum ExplodeBehaviors
	{
		Never,
		Killshot,
		Death,
		Both
	}

	[Tooltip("Determines when explosions should be triggered")]
	public ExplodeBehaviors ExplodeWhen = ExplodeBehaviors.Death;

	[Tooltip("Determines when the attached renderers should be disabled")]
	public ExplodeBehaviors HideWhen = ExplodeBehaviors.Death;

	[Tooltip("Explosion Radius")]
	public float Radius;

	[Tooltip("Additional Damage applied in the explosion [Radius]")]
	public float ExplosionDamage;

	[Tooltip("Hurt same faction units")]
	public bool FriendlyFire;

	[Tooltip("TRUE if damage resolves instantly onscreen, FALSE if it's synched pvp damage by default. Always true when not in PVP.")]
	public bool SyncDamage = true;

	[Tooltip("Percentage of explosion damage lost when reaching the explosion boundary")]
	[Range(0f, 1f)]
	public float DamageAttenuation;

	[Tooltip("Part of the radius in which the explosion deals full damage")]
	public float CoreRadius;

	[Tooltip("Is set to a string, will trigger this sound upon explosion")]
	public string ExplodeSound;

	[Tooltip("particle effect prefabs")]
	public ParticleEffects particleEffects;

	/// <summary>
	/// The first Projector among the children. It is hidden on spawn and shown when the explosion
	/// happens.
	/// </summary>
	private Projector m_DamageProjector;

	/// <summary>
	/// Set by OnDeath. It chooses between the Death and Killshot hide rules and gates the cleanup
	/// in Tick.
	/// </summary>
	protected bool m_OnDeath;

	protected bool m_triggered;

	protected bool m_disarmed;

	private string[] RPCVictims;

	private float[] RPCDamage;

	/// <summary>
	/// Maps renderer name to the enabled state seen on first spawn. Renderers that share a name
	/// share one entry.
	/// </summary>
	private Dictionary<string, bool> rendererStates;

	public bool Triggered()
	{
		return m_triggered;
	}

	public bool ReadyForRecycling
	{
		get
		{
			return m_triggered && m_disarmed;
		}
	}

	public override void Init()
	{
		base.Init();
		m_triggered = false;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		RPCDamage = null;
		RPCVictims = null;
		base.OnSpawn(angle, waypoint);
		m_triggered = false;
		ResetVisibility();
		particleEffects.Init(base.transform, false);
		Projector[] projectors = GetComponentsInChildren<Projector>(true);
		if (projectors.Length > 0)
		{
			m_DamageProjector = projectors[0];
			if (m_DamageProjector != null)
			{
				m_DamageProjector.gameObject.SetActive(false);
			}
		}
		m_OnDeath = false;
		m_triggered = false;
		m_disarmed = false;
	}

	public override void OnUnSpawn()
	{
		base.OnUnSpawn();
		particleEffects.Uninit();
	}

	public override void Tick()
	{
		base.Tick();
		// Cleanup runs on the first tick after death on which particleEffects.Update() returns
		// true, and clearing m_OnDeath makes it run once.
		if (particleEffects.Update() && m_OnDeath)
		{
			m_OnDeath = false;
			CleanupExplosives();
		}
	}

	public bool IsFinished()
	{
		return particleEffects.isFinished;
	}

	public override void OnHit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
		base.OnHit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
		if (m_triggered || ExplodeWhen == ExplodeBehaviors.Never)
		{
			return;
		}
		// A killing hit is one whose damage is at least Owner.CurrentHitPoints, read after
		// base.OnHit has run. m_triggered stops a second explosion.
		if (damage >= Owner.CurrentHitPoints && (ExplodeWhen == ExplodeBehaviors.Killshot || ExplodeWhen == ExplodeBehaviors.Both))
		{
			Explode();
		}
	}

	public override void OnDeath()
	{
		base.OnDeath();
		// Set before Explode so that the Death hide rule applies to this explosion.
		m_OnDeath = true;
		if (!m_triggered && (ExplodeWhen == ExplodeBehaviors.Death || ExplodeWhen == ExplodeBehaviors.Both))
		{
			Explode();
		}
	}

	private int GetTeam()
	{
		// The teams are 0 and 1. A hostile owner is on the other side of the local team: with
		// local team 0, a hostile owner gives 1.
		return (!Owner.Hostile) ? MultiplayerManager.Instance.Team : (1 - MultiplayerManager.Instance.Team);
	}

	public virtual void Explode()
	{
		m_triggered = true;
		particleEffects.Trigger();
		// Both always hides, Death hides only for an explosion from OnDeath, and Killshot hides
		// only for one from OnHit.
		if (HideWhen == ExplodeBehaviors.Both || (m_OnDeath && HideWhen == ExplodeBehaviors.Death) || (!m_OnDeath && HideWhen == ExplodeBehaviors.Killshot))
		{
			SetVisibility(false);
		}
		List<string> victimNames = new List<string>();
		List<float> victimDamages = new List<float>();
		Vector3 explosionCenter = base.transform.position;
		AudioManager.Instance.PlaySound(ExplodeSound, Sound.AttachTo(base.transform), Sound.FallbackClip("Small Explosion"));
		Dictionary<string, InteractiveObject>.Enumerator enumerator = ScriptManager.Instance.SpawnedInstances.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<string, InteractiveObject> entry = enumerator.Current;
			Vector3 offset = entry.Value.transform.position - explosionCenter;
			if (!(offset.sqrMagnitude < Radius * Radius) || (!FriendlyFire && Owner.Hostile == entry.Value.Hostile))
			{
				continue;
			}
			InteractiveObject victim = entry.Value;
			if (!(victim.GetComponent<TargetController>() != null) || !(victim.CurrentHitPoints > 0f) || !(victim.gameObject != base.gameObject))
			{
				continue;
			}
			float damageLoss;
			if (Radius != CoreRadius)
			{
				// Linear falloff past the core. With Radius 10, CoreRadius 4, DamageAttenuation
				// 0.5 and distance 7, the loss is (7−4)/6×0.5 = 0.25. A negative result inside the
				// core is clamped to 0.
				damageLoss = Math.Max(0f, (offset.magnitude - CoreRadius) / (Radius - CoreRadius) * DamageAttenuation);
			}
			else
			{
				damageLoss = 0f;
			}
			// The damage scales with the victim's HitPoints. For example, ExplosionDamage 0.5,
			// loss 0.25, multiplier 1 and HitPoints 200 give 75.
			float damage = ExplosionDamage * (1f - damageLoss) * victim.GetComponent<TargetController>().GetDefaultDamageMultiplier(false) * victim.HitPoints;
			if (MultiplayerMission.SingletonInstance != null && MultiplayerMission.SingletonInstance.GameEnded)
			{
				damage = 0f;
			}
			// Hits are applied locally unless this is multiplayer play with a hostile owner.
			if (!(MultiplayerManager.Instance != null) || !Owner.Hostile || !MultiplayerManager.MultiplayerPlay)
			{
				victim.Hit(damage, Owner, default(Ray), "OnHit", false, false, SyncDamage || MultiplayerManager.Instance == null);
				if (MultiplayerManager.Instance != null && SyncDamage && MultiplayerManager.MultiplayerPlay)
				{
					victimNames.Add(victim.Name);
					victimDamages.Add(damage);
					TallyLocalKill(victim);
				}
			}
		}
		// A local victim list is broadcast. Otherwise a list stored earlier by StoreVictims is
		// applied, so the stored list must arrive before Explode runs.
		if (victimNames.Count > 0)
		{
			MultiplayerManager.Instance.SpawnExplosion(GetTeam(), Owner.Name, victimNames.ToArray(), victimDamages.ToArray());
		}
		else if (RPCVictims != null && RPCVictims.Length > 0)
		{
			DamageMultipleTargets(RPCVictims, RPCDamage);
		}
		if (m_DamageProjector != null)
		{
			m_DamageProjector.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Held until the next Explode uses them or OnSpawn clears them.
	/// </summary>
	public void StoreVictims(string[] victims, float[] damage)
	{
		RPCVictims = victims;
		RPCDamage = damage;
	}

	public void DamageMultipleTargets(string[] victims, float[] damage)
	{
		// The two arrays are parallel, so damage[i] goes to victims[i]. Unknown names, dead
		// victims and this object itself are skipped.
		for (int i = 0; i < victims.Length; i++)
		{
			if (ScriptManager.Instance.SpawnedInstances.ContainsKey(victims[i]))
			{
				InteractiveObject victim = ScriptManager.Instance.SpawnedInstances[victims[i]];
				if (victim.GetComponent<TargetController>() != null && victim.CurrentHitPoints > 0f && victim.gameObject != base.gameObject)
				{
					victim.Hit(damage[i], Owner, default(Ray), "OnHit", false, false, true);
					TallyLocalKill(victim);
				}
			}
		}
	}

	/// <summary>
	/// Same as DamageMultipleTargets but with no attacker, and without the check that skips this
	/// object.
	/// </summary>
	public static void DamageMultipleTargetsMissingSource(string[] victims, float[] damage)
	{
		for (int i = 0; i < victims.Length; i++)
		{
			if (ScriptManager.Instance.SpawnedInstances.ContainsKey(victims[i]))
			{
				InteractiveObject victim = ScriptManager.Instance.SpawnedInstances[victims[i]];
				if (victim.GetComponent<TargetController>() != null && victim.CurrentHitPoints > 0f)
				{
					victim.Hit(damage[i], null, default(Ray), "OnHit", false, false, true);
					TallyLocalKill(victim);
				}
			}
		}
	}

	private static void TallyLocalKill(InteractiveObject io)
	{
		// Reports a death to MultiplayerManager only when the hit left the object at zero or fewer
		// hit points. The team comes from the object's hostility, as in GetTeam.
		if (io.CurrentHitPoints <= 0f)
		{
			int team = (!io.Hostile) ? MultiplayerManager.Instance.Team : (1 - MultiplayerManager.Instance.Team);
			MultiplayerManager.Instance.PostDeath(team, io.name, io.GetComponent<AIController>().Owner.Name, false);
		}
	}

	public void SetVisibility(bool enabled)
	{
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer meshRenderer in renderers)
		{
			meshRenderer.enabled = enabled;
		}
	}

	/// <summary>
	/// The first call records each renderer's enabled state, and later calls restore the recorded
	/// state, which undoes the hiding done by the previous explosion.
	/// </summary>
	public void ResetVisibility()
	{
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
		if (rendererStates == null)
		{
			rendererStates = new Dictionary<string, bool>(renderers.Length);
		}
		foreach (MeshRenderer meshRenderer in renderers)
		{
			if (rendererStates.ContainsKey(meshRenderer.name))
			{
				meshRenderer.enabled = rendererStates[meshRenderer.name];
			}
			else
			{
				rendererStates.Add(meshRenderer.name, meshRenderer.enabled);
			}
		}
	}

	/// <summary>
	/// All renderers are hidden unless HideWhen is Never, and then the object is marked
	/// deactivated.
	/// </summary>
	protected void CleanupExplosives()
	{
		if (HideWhen != ExplodeBehaviors.Never)
		{
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer meshRenderer in renderers)
			{
				meshRenderer.enabled = false;
			}
		}
		OnDeactivate();
	}

	/// <summary>
	/// An override that neither calls this base method nor sets m_disarmed keeps ReadyForRecycling
	/// false.
	/// </summary>
	protected virtual void OnDeactivate()
	{
		m_disarmed = true;
	}
}
