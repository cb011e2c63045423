/*
 * Turns incoming hits into damage reactions for its owner and supplies the sample points and
 * collider list used by cover checks. NPC and sniper hits go through ProcessHit, which adds up
 * non-lethal damage within a 2-second window and picks a hurt state or a glancing animation from
 * its ratio to maximum hit points. Player raycast hits either mark the owner for death or call
 * Owner.Hit. Init must run before OnSpawn, which enables the collider Init found. Tick drives the
 * damage window and the hurt animation timer.
 */
using System;
using UnityEngine;

public class TargetController : IOComponent
{
	[TooltipAttribute("Percentage of hitpoints required to consider this a glancing wound - not a scratch, but not a critical wound either")]
	public float GlancingHitThreshold = 0.00001f;
	[TooltipAttribute("Percentage of hitpoints required to consider this a critical wound")]
	public float CriticalHitThreshold = 0.33f;

	/// <summary>
	/// Init takes the first collider among the children, inactive ones included. It is re-enabled
	/// on every spawn.
	/// </summary>
	[HideInInspector]public Collider m_RoughCollision;

	[HideInInspector]public bool ShotByPlayer = false;
	/// <summary>
	/// A value of -1 means no objective. OnDeath completes the objective once and then resets this.
	/// </summary>
	[HideInInspector]public int ObjectiveIndex = -1;

	// True if target should not be aggressed by other AIs
	public bool AIProof = false;

	private float m_HurtTimer;
	private int m_GlancingHitAnim;

	[HideInInspector]public float defaultDamageMultiplier;

	// cumulated damage delt over an interval            
	// this is to prevent a lot of individually minor schrapnel hits                        
	// from adding up to a complete kill. Cumulated damage is refreshed after a set interval
	private float CumulatedDamage;
    // timer to refresh the CumulatedDamage                    
    private float CumulatedRefreshTimer;

	private Vector3 m_CollisionPoint;
	private Collider[] m_Colliders;
	/// <summary>
	/// This list runs parallel to m_Colliders. Cover2 receives it as ignored objects, so a ray
	/// stopped by the target's own colliders still counts as exposed. It is null from death until
	/// the next spawn.
	/// </summary>
	private GameObject[] m_ColliderGameObjects;

	public Collider[] colliders
	{
		get
		{
			return m_Colliders;
		}
	}

	public GameObject[] colliderGameObjects
	{
		get
		{
			return m_ColliderGameObjects;
		}
	}

	public void ResetCumulatedDamage()
	{
		CumulatedDamage = 0f;
	}
    

	public bool CanTakeCover(InteractiveObject attacker)
	{	
		bool success = false;

		Cover2.Value cover;
		// With no attacker, the view comes from the camera. With the base RayCollisionPoint
		// returning zero, all three sample points coincide, so Cover2 casts one ray and returns
		// only Full or Concealed.
		if  (attacker == null)
			cover = Cover2.Calculate(CameraManager.Instance.transform.position, this, RayCollisionPoint(0).y, RayCollisionPoint(1), RayCollisionPoint(2));
		else
			cover = Cover2.Calculate(attacker.AlertnessController.ViewPointObject.transform.position, this, RayCollisionPoint(0).y, RayCollisionPoint(1), RayCollisionPoint(2));
		if (cover != Cover2.Value.Open)
		{


			Vector3 direction;
			if (attacker == null)
			{
				direction = CameraManager.Instance.transform.position - transform.position;
				Debug.DrawLine(transform.position + new Vector3(0, 0.25f, 0), transform.position + new Vector3(0, 0.25f, 0) + (CameraManager.Instance.transform.position - transform.position).normalized * 0.5f, Color.cyan, 2f);

			}
			else
			{
				direction = attacker.transform.position - transform.position;
				Debug.DrawLine(transform.position + new Vector3(0, 0.25f, 0), transform.position + new Vector3(0, 0.25f, 0) + (attacker.transform.position - transform.position).normalized * 0.5f, Color.cyan, 2f);
			}
			Ray ray = new Ray(transform.position + new Vector3(0, 0.25f, 0), direction);
			// The 2-unit ray from 0.25 above the origin hits every layer except layer 9. Cover
			// counts only when something that close stands between the target and the viewer.
			if (Physics.Raycast(ray, 2, ~(1 << 9)))
			{
				success = true;
			}
		}



		return success;
	}

	/// <summary>
	/// Non-lethal positive damage accumulates, and each hit restarts the 2-second window. For
	/// example, with 100 HitPoints, three hits of 12 in quick succession give a ratio of 0.36,
	/// which reaches the 0.33 critical threshold and triggers HurtState. Damage of zero or less
	/// falls to the else branch, which acts only if that damage is still at least CurrentHitPoints.
	/// </summary>
	private void ProcessHit(float damage, InteractiveObject attacker, string trigger)
	{
		if (damage < Owner.CurrentHitPoints && damage > 0f)
		{
			// Cumulate damage
			CumulatedDamage += damage;
			CumulatedRefreshTimer = 2f;

			// Check for ratio
			float ratio = CumulatedDamage / Owner.HitPoints;
			if (ratio >= CriticalHitThreshold)
			{
				if (Owner.AIController.CurrentState is HurtState)
				{
					(Owner.AIController.CurrentState as HurtState).Refresh(trigger == "HitLeg");
				}
				else
				{
					Owner.AIController.SetState(new HurtState(Owner.AIController, trigger == "HitLeg"));
				}
			}
			else if (ratio >= GlancingHitThreshold)
			{
				// The roll gives 1 to 3 and repeats until it differs from the last glancing
				// animation. After a spawn the last value is -1, so the first roll is always kept.
				int animation = UnityEngine.Random.Range(1, 4);
				while (animation == m_GlancingHitAnim)
				{
					animation = UnityEngine.Random.Range(1, 4);
				}
				m_GlancingHitAnim = animation;
				Owner.SetAnimatorTrigger("GlancingHit" + m_GlancingHitAnim);
				
			}

		}
		else 
			// Check for critical health value
			if (damage >= Owner.CurrentHitPoints)
			{
				// only kill npc's when AI is active .. other wise on preview mode this is done manually
				if (Owner.AIController != null)
				if (Owner.AIController.CurrentState != null)
					Owner.AIController.SetState(null);
			}
	}

	public virtual void OnSniperHit(float damage, string trigger, Ray shot)
	{
		ProcessHit(damage, null, trigger);
	}

	protected virtual Vector3 FindImpactPosition(Ray ray)
	{
		// The base version ignores the ray and uses the bounds centre of the first child collider,
		// inactive ones included.
		return GetComponentInChildren<Collider>(true).bounds.center;
	}

	public virtual void OnNPCHit(Ray ray, float damage, InteractiveObject attacker, string trigger, bool missedHit)
	{
		Vector3 impactPosition = FindImpactPosition(ray);

		// Tracers are drawn only when a tracer manager exists and the attacker is not a
		// Projectile.
		if (TracerBulletManager.Instance != null && !(attacker is Projectile))
		{
			if (missedHit)
			{
				// raycast to environment to see where the bullet hits when the shot is aimed a little too high or low
				RaycastHit hit;
				// A missed shot traces to the first environment surface within 100 units along the
				// aim line. If none is hit, the tracer ends 100 times the origin-to-impact vector
				// away.
				if (Physics.Raycast(ray.origin, (impactPosition) - ray.origin, out hit, 100, Cover2.k_EnvironmentLayer))
				{
					TracerBulletManager.Instance.FireTracer(ray.origin, hit.point);
				}
				else
				{
					TracerBulletManager.Instance.FireTracer(ray.origin, ray.origin + (impactPosition - ray.origin) * 100f);
				}
			}
			else
			{
				TracerBulletManager.Instance.FireTracer(ray.origin, impactPosition);
			}
		}

		// A hit with zero or negative damage still draws a tracer but does not change
		// LastAttacker.
		if (damage > 0)
		{
			if (Owner.CombatController != null)
				Owner.CombatController.LastAttacker = attacker;
			
			ProcessHit(damage, attacker, trigger);

		}
	}

	// returns the default damage multiplier of the hit target
	public virtual float GetDefaultDamageMultiplier(bool playerHit = false)
	{
		return defaultDamageMultiplier;
	}

	public void SetDefaultDamageMultiplier(float multiplier)
	{
		defaultDamageMultiplier = multiplier;
	}


	public virtual Transform GetDefaultAimTargetPosition(Vector3 shootingPosition)
	{
		return transform;
	}


	/// <summary>
	/// The indices of RayCollisionPoint's sample points, in the order cover checks pass them.
	/// </summary>
	public enum UnifiedRayCollisionPointEnum
	{
		LEFTFOOT = 0,
		TOP = 1,
		CHEST = 2
	}

	/// <summary>
	/// Cover checks read index 0's y as the top height and indices 1 and 2 as (sideways, height)
	/// offsets. All of them are zero in this base version.
	/// </summary>
	public virtual Vector2 RayCollisionPoint(int index)
	{
		return Vector2.zero;
	}

	public override void Init()
	{
		// At least one child collider is required, or the index throws.
		m_RoughCollision = gameObject.GetComponentsInChildren<Collider>(true)[0];
		defaultDamageMultiplier = 1f;
	}

	public virtual bool ProcessRaycastCollision(float gunDamage, Ray ray, Vector3 collisionPoint,
		float length = Mathf.Infinity, GameObject collider = null)
	{
		m_CollisionPoint = collisionPoint;

		// The flag is set even when the owner is already dead.
		ShotByPlayer = true;
		if (Owner.CurrentHitPoints > 0f)
		{
			// Lethal damage bypasses Hit. Without an AIController the sniper records the casualty;
			// otherwise the AI is marked for death with the shot direction and distance.
			// Non-lethal damage is scaled by the AP multiplier only while AP is on. The method
			// returns true whether or not damage was applied.
			if (gunDamage >= Owner.CurrentHitPoints)
			{
				if(Owner.AIController == null)
				{
					// Player killed AI
					Sniper.Instance.AddCasuality(Owner, ray.direction, (ray.origin - collisionPoint).magnitude);
					Owner.KilledBy = null;
				}
				else
				{
					Owner.AIController.MarkForDeath(ray.direction, (ray.origin - collisionPoint).magnitude);
				}
			}
			else
			{
				// take hit damage
				Owner.Hit(gunDamage * ( !ConsumableManager.Instance.AP ? 1.0f : ConsumableManager.Instance.APDamageMultiplier), null, ray, "OnHit", false, false, true);
			}
		}

		return true;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		m_RoughCollision.enabled = true;

		ShotByPlayer = false;
		ObjectiveIndex = -1;

		m_HurtTimer = 0f;
		m_GlancingHitAnim = -1;

		CumulatedDamage = 0f;
		CumulatedRefreshTimer = 0f;

		// Unlike Init, this call leaves out inactive colliders.
		m_Colliders = gameObject.GetComponentsInChildren<Collider>();
		m_ColliderGameObjects = new GameObject[m_Colliders.Length];
		for (int c = 0; c < m_ColliderGameObjects.Length; c++)
		{
			m_ColliderGameObjects[c] = m_Colliders[c].gameObject;
		}
	}

	public override void OnDeath()
	{
		if (ObjectiveIndex >= 0)
		{
			UIManager.Instance.CompleteObjective(ObjectiveIndex);
			ObjectiveIndex = -1;
		}

		m_ColliderGameObjects = null;
		m_Colliders = null;
	}

	public virtual Vector3 GetEntranceWoundLocation()
	{
		return m_CollisionPoint;
	}

	public virtual Vector3 GetExitWoundLocation()
	{
		return m_CollisionPoint;
	}
    
	public void UpdateHurtTimer()
	{
		m_HurtTimer = 0.5f;
	}

	public override void Tick()
	{
		// Once the window runs out, the damage total resets, so hits more than 2 seconds apart are
		// not added together.
		if (CumulatedRefreshTimer > 0f)
		{
			CumulatedRefreshTimer -=  ScriptManager.Instance.DeltaTime;
			if (CumulatedRefreshTimer <= 0f)
			{
				CumulatedDamage = 0f;
			}
		}

		if (m_HurtTimer > 0)
		{
			// Clamping to zero lets the equality test fire exactly once per UpdateHurtTimer call,
			// which sets the timer to 0.5.
			m_HurtTimer = Math.Max(0f, m_HurtTimer -  ScriptManager.Instance.DeltaTime);
			if (m_HurtTimer == 0f)
			{
				// stop hurt animation
				Owner.SetAnimatorValue("Hurt", false);
			}
		}
	}
}
