/*
 * A Character that, when a hit would be lethal, makes its child Rigidbody non-kinematic with a
 * push along the shot, then delays OnDeath until the body has stopped falling.
 */
using UnityEngine;

public class FlyingCharacter : Character
{
	private bool falling;

	private float deathTimer;

	/// <summary>
	/// Skips ragdoll setup and the base kill; it unregisters the health meter and calls OnDeath now
	/// only when the body is not falling.
	/// </summary>
	public override void KillOnHit(InteractiveObject attacker)
	{
		int deathAnimId = SelectDeathAnim(attacker == null, (!(attacker is Prop)) ? Vector3.zero : attacker.transform.position);
		SetAnimatorValue("DeathAnim", deathAnimId);
		SetAnimatorTrigger("Dead");
		if (blobShadow != null)
		{
			blobShadow.FadeOut();
		}
		if (UIIndex >= 0)
		{
			UIManager.Instance.Unregister(UIIndex);
			UIIndex = -1;
		}
		if (!falling)
		{
			OnDeath();
		}
	}

	public override void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
		Rigidbody fallingBody = GetComponentInChildren<Rigidbody>();
		if (fallingBody != null && damage >= CurrentHitPoints)
		{
			fallingBody.isKinematic = false;
			fallingBody.interpolation = RigidbodyInterpolation.Interpolate;
			if (ray.direction != Vector3.zero)
			{
				fallingBody.AddForceAtPosition(ray.direction.normalized * 10f, TargetController.GetEntranceWoundLocation(), ForceMode.Impulse);
			}
			deathTimer = 0f;
			falling = true;
		}
		base.Hit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
	}

	protected override void Tick()
	{
		base.Tick();
		if (falling)
		{
			deathTimer += Time.deltaTime * ScriptManager.Instance.GameSpeed;
			// Falling faster than 1 unit/s while above y = -50 resets the timer, so OnDeath waits
			// for 1.5 s of slow or no falling, or for the body to drop below -50.
			if (GetComponentInChildren<Rigidbody>().velocity.y < -1f && GetComponentInChildren<Rigidbody>().transform.position.y > -50f)
			{
				deathTimer = 0f;
			}
			if (deathTimer >= 1.5f)
			{
				falling = false;
				OnDeath();
			}
		}
	}
}
