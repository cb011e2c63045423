/*
 * Handles hits on the shield bearer. Every sniper or NPC hit calls SustainHit. NPC hits from
 * attackers in front of the unit are scaled down by ShieldAbsorption and reported to analytics. A
 * killing hit turns off the shield collider and lets the parent rigidbody rotate. Environment
 * raycast hits are ignored.
 */
using System;
using UnityEngine;

public class ShieldBearerTargetController : MPTargetController
{
	private Collider ShieldCollider;

	/// <summary>
	/// Multiplier from the most recent NPC hit, applied by GetDefaultDamageMultiplier.
	/// </summary>
	private float DamageMultiplier = 1f;

	public override void OnSpawn (float angle, string waypoint)
	{
		base.OnSpawn (angle, waypoint);
		// Turns back on a collider that a killing hit turned off in an earlier life.
		this.ShieldCollider = base.Owner.transform.RecursiveFind ("CollisionPlane").GetComponent<Collider> ();
		this.ShieldCollider.enabled = true;
	}

	private void DisableShield ()
	{
		this.ShieldCollider.enabled = false;
		Rigidbody parentBody = this.ShieldCollider.gameObject.transform.parent.GetComponent<Rigidbody> ();
		parentBody.freezeRotation = false;
	}

	public override void OnSniperHit (float damage, string trigger, Ray shot)
	{
		(base.Owner.AIController as ShieldBearerAI).SustainHit ();
		if (damage >= base.Owner.CurrentHitPoints)
		{
			this.DisableShield ();
		}
		base.OnSniperHit (damage, string.Empty, shot);
	}

	public override void OnNPCHit (Ray ray, float damage, InteractiveObject attacker, string trigger, bool missedHit)
	{
		(base.Owner.AIController as ShieldBearerAI).SustainHit ();
		float facingDot;
		Vector3 forward = base.Owner.transform.forward;
		facingDot = Vector3.Dot (forward.normalized, (attacker.transform.position - base.Owner.transform.position).normalized);
		// A dot product above 0.25 (about 75 degrees either side of facing) counts as a frontal
		// hit. For example, with ShieldAbsorption 0.8 the multiplier is about 0.2, and 0.8 is
		// reported as absorbed.
		this.DamageMultiplier = ((facingDot <= 0.25f) ? 1f : (1.000001f - (base.Owner.AIController as ShieldBearerAI).ShieldAbsorption));
		GameClient.Analytics.AnalyticsManager.valueStore.OnDamageAbsorbed(1f - this.DamageMultiplier, MultiplayerManager.Instance.Team == (base.Owner.AIController as ShieldBearerAI).Team);
		if (damage >= base.Owner.CurrentHitPoints)
		{
			this.DisableShield ();
		}
		base.OnNPCHit (ray, damage, attacker, trigger, missedHit);
	}

	public override float GetDefaultDamageMultiplier (bool playerHit)
	{
		// Player hits always take full damage; only NPC hits use the shield multiplier.
		float shieldMultiplier = (!playerHit) ? this.DamageMultiplier : 1f;
		return base.GetDefaultDamageMultiplier (playerHit) * shieldMultiplier;
	}

	public override bool ProcessRaycastCollision (float gunDamage, Ray ray, Vector3 collisionPoint, float length = float.PositiveInfinity, GameObject collider = null)
	{
		// Rays that strike the Environment layer are reported as no collision and skip the base
		// processing.
		if (collider.layer == LayerMask.NameToLayer ("Environment"))
		{
			return false;
		}
		return base.ProcessRaycastCollision (gunDamage, ray, collisionPoint, length, collider);
	}
}
