/*
 * Adds character behaviour on top of InteractiveObject: timed bleed damage, random special idle
 * animations, turning into cover, laser setup and death handling. On a lethal hit, KillOnHit picks
 * a death animation from the explosion direction, the gun type, the leaning override and the
 * character's facing relative to the sniper. It then looks up the matching ragdoll timing and
 * force, sets the animator and calls the base kill. OnSpawn creates the list of bleed events and
 * OnDeath clears it; Tick advances them once per second of ScriptManager delta time while the
 * character has hit points left.
 */
using System.Collections.Generic;
using HfxCore;
using UnityEngine;

public class Character : InteractiveObject
{
	/// <summary>
	/// One bleed effect. Its first Tick only clears freshEvent and deals nothing; each later Tick
	/// decrements ticksLeft and reports damage while it stays at or above 0. With a duration of 3,
	/// calls 2, 3 and 4 return true (ticksLeft 2, 1, 0), and call 5 returns false with ticksLeft at
	/// -1, so the event is dropped. With a duration of 0, the first call returns false and Expired
	/// is true, so it is dropped without dealing any damage.
	/// </summary>
	public class BleedEvent
	{
		public float percentDamage;

		public int ticksLeft;

		public bool freshEvent;

		private float timer;

		public BleedEvent(float damage, int duration)
		{
			percentDamage = damage;
			ticksLeft = duration;
			freshEvent = true;
			timer = 0f;
		}

		public bool Tick()
		{
			if (freshEvent)
			{
				freshEvent = false;
				return false;
			}
			ticksLeft--;
			return ticksLeft >= 0;
		}

		public bool Expired()
		{
			return ticksLeft <= 0;
		}
	}

	public float MinRandomIdleDelay = 10f;

	public float MaxRandomIdleDelay = 40f;

	[Tooltip("Debug renderer to display who is this character target in a gunfight.")]
	public Laser laserPrefab;

	private float m_JumpPreventionTimer;

	private Laser m_Laser;

	protected float m_SpecialRandomIdle;

	[HideInInspector]
	public DeathAnim DeathAnimOverride;

	private bool m_RotateToCover;

	private float m_CoverRotation;

	public BlobShadowSpawner blobShadow;

	private LaserConfig m_LaserConfigOverride;

	protected List<BleedEvent> m_BleedEvents;

	protected float m_BleedTimer;

	public Laser Laser
	{
		get
		{
			return m_Laser;
		}
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		blobShadow = base.gameObject.GetComponentInChildren<BlobShadowSpawner>();
		SetAnimatorValue("DeathAnim", 0);
		base.OnSpawn(angle, waypoint);
		m_RotateToCover = false;
		DeathAnimOverride = DeathAnim.None;
		SetAnimatorValue("Strafing", false);
		if (MarkingController != null && MarkingController.AlwaysMarked && UIIndex >= 0)
		{
			UIManager.Instance.CharacterUIPool[UIIndex].Mark();
			MarkingController.SetMarked(false, false);
		}
		// Must exist before AddBleed is called, since AddBleed adds to it without a null check.
		m_BleedEvents = new List<BleedEvent>();
		m_BleedTimer = 0f;
	}

	public void PlayContextual(int anim)
	{
		Animator.SetInteger("PlayContextual", anim);
	}

	public void PlayCoverAnim(CoverAnim anim)
	{
		Animator.SetInteger("CoverAction", (int)anim);
	}

	protected override void Tick()
	{
		base.Tick();
		if (CurrentHitPoints > 0f && m_BleedEvents != null && m_BleedEvents.Count > 0)
		{
			m_BleedTimer += ScriptManager.Instance.DeltaTime;
			// Each full second of accumulated time runs one tick for every bleed event; the
			// remainder carries over, so 1.3 s leaves 0.3 s.
			if (m_BleedTimer > 1f)
			{
				m_BleedTimer -= 1f;
				for (int i = 0; i < m_BleedEvents.Count; i++)
				{
					if (m_BleedEvents[i].Tick())
					{
						// Damage is a fraction of HitPoints: 0.05 with 200 HitPoints deals 10.
						float damage = m_BleedEvents[i].percentDamage * HitPoints;
						InteractiveObject lastAttacker = CombatController.LastAttacker;
						Hit(damage, this, default(Ray), string.Empty, false, false, MultiplayerManager.Instance == null);
						// Restores the attacker recorded before the self-inflicted bleed hit.
						CombatController.LastAttacker = lastAttacker;
					}
					else if (m_BleedEvents[i].Expired())
					{
						m_BleedEvents.RemoveAt(i);
						i--;
					}
				}
			}
		}
		if (m_SpecialRandomIdle > 0f)
		{
			// A running countdown; when it reaches zero it fires TriggerSpecialIdle1 to
			// TriggerSpecialIdle4 (the integer upper bound 5 is exclusive) and restarts at 10 to
			// 40 s by default.
			m_SpecialRandomIdle -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
			if (m_SpecialRandomIdle <= 0f)
			{
				m_SpecialRandomIdle = Random.Range(MinRandomIdleDelay, MaxRandomIdleDelay);
				SetAnimatorTrigger("TriggerSpecialIdle" + Random.Range(1, 5));
			}
		}
		else if (PathController != null && !PathController.InTransit() && AlertnessController != null && AlertnessController.AlertnessLevel == 0f)
		{
			// The countdown only starts while the character stands still at zero alertness; once
			// started, it keeps running whatever the alertness.
			m_SpecialRandomIdle = Random.Range(MinRandomIdleDelay, MaxRandomIdleDelay);
		}
		if (m_RotateToCover)
		{
			float newAngle = Utils.RotateTowardsAngle(base.transform.rotation.eulerAngles.y, m_CoverRotation, 540f, false);
			base.transform.rotation = Quaternion.Euler(new Vector3(0f, newAngle, 0f));
			// The turn ends only when the returned angle equals the cover angle exactly.
			if (newAngle == m_CoverRotation)
			{
				m_RotateToCover = false;
			}
		}
	}

	public override void OnDeath()
	{
		base.OnDeath();
		ToggleLaser(false);
		if (TargetController is HumanoidTargetController && !(TargetController is MPTargetController))
		{
			HumanoidTargetController humanoidTargetController = TargetController as HumanoidTargetController;
			humanoidTargetController.effects.TriggerBloodPoolEffect(humanoidTargetController.HitRegion);
		}
		if (m_BleedEvents != null && m_BleedEvents.Count > 0)
		{
			m_BleedEvents.Clear();
		}
	}

	protected int SelectDeathAnim(bool killedBySniper, Vector3 explosionSource)
	{
		// A zero source means no explosion; KillOnHit passes zero unless the attacker is a Prop.
		if (explosionSource != Vector3.zero)
		{
			float forwardDot = Vector3.Dot((explosionSource - base.transform.position).normalized, base.transform.forward);
			float rightDot = Vector3.Dot((explosionSource - base.transform.position).normalized, base.transform.right);
			// A dot of 0.5 is 60 degrees, so front and behind mean within 60 degrees of forward or
			// backward, and left and right cover the remaining directions.
			bool explosionInFront = (forwardDot >= 0.5);
			bool explosionOnRight = System.Math.Abs(forwardDot) < 0.5 && rightDot >= 0.0;
			bool explosionOnLeft = System.Math.Abs(forwardDot) < 0.5 && rightDot < 0.0;
			bool explosionBehind = (forwardDot <= -0.5);
			if (explosionInFront && TestCollision(0f))
			{
				// Front explosions give id 10 or 11, behind 8 or 9, left 12 and right 13.
				return 10 + Random.Range(0, 2);
			}
			if (explosionBehind && TestCollision(180f))
			{
				return 8 + Random.Range(0, 2);
			}
			if (explosionOnLeft && TestCollision(90f))
			{
				return 12;
			}
			if (explosionOnRight && TestCollision(-90f))
			{
				return 13;
			}
		}
		if (Sniper.Instance.SniperGun.Type == Gun.GunType.Shotgun)
		{
			if (Random.Range(0, 2) == 0)
			{
				return 14;
			}
			return 15;
		}
		PathController pathController = PathController;
		// A non-zero override, such as Leaning from SetLeaning, wins only while the character is
		// not moving along a path.
		if (DeathAnimOverride != 0 && (pathController == null || !pathController.InTransit()))
		{
			return (int)DeathAnimOverride;
		}
		DeathAnim deathAnim = DeathAnim.Crumple_A;
		float angleToSniper = Utils.GetAngleToPosition(base.transform.position, Sniper.Instance.transform.position);
		// Brings the angle to the sniper into 0 to 360 so it compares with the transform's yaw.
		if (angleToSniper < 0f)
		{
			angleToSniper += 360f;
		}
		float angleGap = System.Math.Abs(base.transform.rotation.eulerAngles.y - angleToSniper);
		// Facing means within 60 degrees of the sniper direction on either side, including across
		// the wraparound: a yaw of 350 and an angle of 20 give a gap of 330, which counts. Facing
		// away means a gap of 120 to 240.
		bool facingSniper = angleGap <= 60.0 || angleGap >= 300.0;
		bool facingAway = angleGap >= 120.0 && angleGap <= 240.0;
		if (GoldenBullet.Instance.gameObject.activeInHierarchy)
		{
			if (facingAway)
			{
				if (TestCollision(0f))
				{
					deathAnim = DeathAnim.FinalBullet_Back;
				}
			}
			else if (facingSniper)
			{
				if (TestCollision(180f))
				{
					deathAnim = DeathAnim.FinalBullet_Front;
				}
			}
		}
		else if (killedBySniper && facingSniper)
		{
			if (TestCollision(180f))
			{
				deathAnim = DeathAnim.Default_SniperHit;
			}
		}
		// Only the plain crumple gets a 50% chance to switch to Crumple_B.
		if (deathAnim == DeathAnim.Crumple_A && Random.Range(0, 2) == 0)
		{
			if (TestCollision(0f))
			{
				deathAnim = DeathAnim.Crumple_B;
			}
		}
		return (int)deathAnim;
	}

	public override void KillOnHit(InteractiveObject attacker)
	{
		int deathAnimId = SelectDeathAnim(attacker == null, (!(attacker is Prop)) ? Vector3.zero : attacker.transform.position);
		float ragdollDelay = -1f;
		float bulletImpact = 0f;
		float ragdollForce = 0f;
		for (int i = 0; i < RagdollSettings.Instance.Data.Count; i++)
		{
			// When several entries match the id, the last one wins.
			if ((int)RagdollSettings.Instance.Data[i].Anim == deathAnimId)
			{
				ragdollDelay = Random.Range(RagdollSettings.Instance.Data[i].Delays[0], RagdollSettings.Instance.Data[i].Delays[1]);
				bulletImpact = RagdollSettings.Instance.Data[i].BulletImpact;
				ragdollForce = RagdollSettings.Instance.Data[i].Force;
			}
		}
		// -1 marks that no ragdoll entry matched, so the default delay range, impact and force
		// apply.
		if (ragdollDelay == -1f)
		{
			ragdollDelay = Random.Range(RagdollSettings.Instance.DefaultDelay[0], RagdollSettings.Instance.DefaultDelay[1]);
			bulletImpact = RagdollSettings.Instance.DefaultBulletImpact;
			ragdollForce = RagdollSettings.Instance.DefaultForce;
		}
		if (GetComponent<RagdollController>() != null)
		{
			// Zero impact enables the ragdoll with no impulse; otherwise the impulse points along
			// the camera's forward, scaled by the impact, at the bullet hit position.
			if (bulletImpact == 0f)
			{
				GetComponent<RagdollController>().EnableRagdoll(ragdollDelay, ragdollForce, Vector3.zero, Vector3.zero, GoldenBullet.Instance.gameObject.activeInHierarchy);
			}
			else
			{
				Vector3 bulletHitPosition = GetComponent<HumanoidTargetController>().GetBulletHitPosition();
				GetComponent<RagdollController>().EnableRagdoll(ragdollDelay, ragdollForce, CameraManager.Instance.transform.forward.normalized * bulletImpact, bulletHitPosition, GoldenBullet.Instance.gameObject.activeInHierarchy);
			}
		}
		SetAnimatorValue("DeathAnim", deathAnimId);
		SetAnimatorTrigger("Dead");
		if (blobShadow != null)
		{
			blobShadow.FadeOut();
		}
		base.KillOnHit(attacker);
	}

	public void AddBleed(float percentDamage, int numberOfTicks)
	{
		m_BleedEvents.Add(new BleedEvent(percentDamage, numberOfTicks));
		UIManager.Instance.AddGunPerkFeed("BLEED");
	}

	public void HideHealthMeter()
	{
		if (UIIndex >= 0 && CurrentHitPoints > 0f)
		{
			UIManager.Instance.CharacterUIPool[UIIndex].HideMeter();
		}
	}

	private float GetTargetAngle(Vector3 targetPosition)
	{
		return Utils.GetAngleToPosition(base.transform.position, targetPosition);
	}

	public void SetMoveAnim(EMovementAnim anim)
	{
		SetAnimatorValue("MovementType", (int)anim);
	}

	public void SetCover(CoverSide side, bool moveToCover = false, float coverAngle = 0f)
	{
		m_RotateToCover = false;
		if (moveToCover)
		{
			m_RotateToCover = true;
			base.PathController.TargetAngle = coverAngle;
			m_CoverRotation = coverAngle;
		}
		// Any side but None sets MoveToCover, so SetOffCover clears it and also stops any pending
		// turn.
		SetAnimatorValue("MoveToCover", side != CoverSide.None);
	}

	public void SetOffCover()
	{
		SetCover(CoverSide.None);
	}

	public void ChangeLaserConfig(LaserConfig config)
	{
		if (m_Laser != null)
		{
			m_Laser.UpdateConfig(config);
		}
		else
		{
			// With no laser yet, the config waits, and SpawnLaser applies it once and then clears
			// it.
			m_LaserConfigOverride = config;
		}
	}

	public void SpawnLaser()
	{
		if (laserPrefab != null)
		{
			if (m_Laser != null)
			{
				HfxCore.UnityHelper.SmartDestroy(ref m_Laser);
			}
			m_Laser = Object.Instantiate(laserPrefab, base.transform) as Laser;
			m_Laser.transform.localPosition = Vector3.zero;
			m_Laser.transform.localRotation = Quaternion.identity;
			if (m_LaserConfigOverride != null)
			{
				m_Laser.UpdateConfig(m_LaserConfigOverride);
				m_LaserConfigOverride = null;
			}
		}
	}

	public void ToggleLaser(bool isEnabled)
	{
		if (m_Laser != null && m_Laser.enabled != isEnabled)
		{
			m_Laser.enabled = isEnabled;
		}
	}

	public bool TestCollision(float angle)
	{
		return true;
	}

	public bool IsAlert()
	{
		return AlertnessController.AlertnessLevel >= 100f;
	}

	public void StopLeaning()
	{
		SetAnimatorValue("Leaning", false);
		DeathAnimOverride = DeathAnim.None;
	}

	public void SetLeaning()
	{
		SetAnimatorValue("Leaning", true);
		// SelectDeathAnim returns this override whenever the character is not in transit.
		DeathAnimOverride = DeathAnim.Leaning;
	}

	private void JumpOverDeadBodies()
	{
		if (m_JumpPreventionTimer > 0f)
		{
			m_JumpPreventionTimer -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
			return;
		}
		foreach (InteractiveObject spawned in ScriptManager.Instance.SpawnedInstances.Values)
		{
			if (spawned.CurrentHitPoints <= 0f)
			{
				Transform hips = Utils.RecursiveFind(spawned.transform, "Bn_Hips");
				// A sqrMagnitude below 2.25 means the hips of a dead instance lie within 1.5
				// units.
				if ((hips.position - base.gameObject.transform.position).sqrMagnitude < 2.25f)
				{
					m_JumpPreventionTimer = 2f;
					SetAnimatorTrigger("Jump");
					break;
				}
			}
		}
	}

	public override void ActivateInstance()
	{
		Color color = UIManager.Instance.RedMeterColor;
		// Hostile characters get the red meter color, all others blue.
		if (!Hostile)
		{
			color = UIManager.Instance.BlueMeterColor;
		}
		UIIndex = UIManager.Instance.Register(this, color, true);
	}
}
