/*
 * Drives an AI that targets the sniper player with a visible laser. After a one-second initial aim
 * the laser switches on and sweeps between points on a circle around the camera, and the circle
 * shrinks after each sweep. Once the sweeps run out, the laser closes on the camera, holds for a
 * second and fires, then returns to PickTargetState. Three seconds without sight ends the state,
 * and so does the multiplayer target respawning, dying or changing vantage point. Tick orders the
 * work: pause checks, target checks, initial aim, shot countdown, then sweeping and gun aiming.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

internal class ShootAtSniperState : AIState
{
	private AIController Owner;
	private Character m_Character;
	private float m_EntranceAngle;
	private float m_ExitAngle;
	private Vector3 m_EntrancePoint;
	private Vector3 m_ExitPoint;
	private Vector3 m_FocalPoint;
	private float m_SweepSpeed;
	private float m_Radius;
	private int m_SweepsLeft;
	private float m_SweepAcceleration;
	private float m_AimSpeed;
	private float m_ShootTimer;
	private float m_LostTargetTimer;
	private float m_LostTargetDelay;
	private float m_InitialAimTimer;
	private float m_AimTimerReset;
	private float m_RadiusReduction;
	private Vector2 m_ExitAngleMinMax;
	private Transform m_ClipTransform;
	private Transform m_MuzzleTransform;
	private MPPlayerAIController m_PlayerAIController;
	private int m_PlayerVantageIndex;
	/// <summary>
	/// True while the lost-target timer runs; sweep counting, radius shrinking and the shot
	/// countdown all pause then.
	/// </summary>
	private bool m_LostTarget
	{
		get
		{
			return m_LostTargetTimer > 0f;
		}
	}

	/// <summary>
	/// Reads the sweep settings from the PlayerSnipingController. CommonInit calls it after Owner
	/// is set, which the delegate relies on.
	/// </summary>
	private Action ControllerInit;
	 
	public ShootAtSniperState(AIController _Owner)
	{
		ControllerInit = delegate
		{
			m_SweepsLeft = Owner.GetComponent<PlayerSnipingController>().LaserSweepCount;
			m_SweepAcceleration = Owner.GetComponent<PlayerSnipingController>().LaserSweepSpeed;
			m_AimSpeed = Owner.GetComponent<PlayerSnipingController>().LaserAimSpeed;
			m_Radius = Owner.GetComponent<PlayerSnipingController>().LaserSweepSpread;
			m_RadiusReduction = Owner.GetComponent<PlayerSnipingController>().SweepRadiusReduction;
			m_ExitAngleMinMax = Owner.GetComponent<PlayerSnipingController>().ExitAngleMinMax;
		};
		CommonInit(_Owner);
		IEffectsUser effectsUser = Owner.Owner.TargetController as IEffectsUser;
		if (effectsUser != null)
		{
			effectsUser.effects.TriggerWeaponGlintEffect(1f);
		}
	}

	private void CommonInit(AIController _Owner)
	{
		Owner = _Owner;
		Debug.Log(Owner.Owner.Name + " -> ShootAtSniper State");
		IsAlertState = true;
		m_Character = Owner.Owner as Character;
		m_MuzzleTransform = null;
		IEffectsUser effectsUser = Owner.Owner.TargetController as IEffectsUser;
		if (effectsUser != null)
		{
			Transform[] muzzleTransforms = effectsUser.effects.muzzleFlash.muzzleTransforms;
			if (muzzleTransforms != null && muzzleTransforms.Length > 0)
			{
				m_MuzzleTransform = muzzleTransforms[0];
			}
		}
		if (m_MuzzleTransform == null)
		{
			// Falls back to the named helper transform when the effects user provides no muzzle
			// transform.
			m_MuzzleTransform = Utils.RecursiveFind(Owner.gameObject.transform, "Hlpr_MuzzleFlash");
		}
		m_ClipTransform = Utils.RecursiveFind(Owner.gameObject.transform, "Hlpr_Clip");
		if (Owner.Owner.PathController != null)
		{
			Owner.Owner.PathController.ClearTargetWaypoint();
			// Stops path travel and turns the body toward the camera position.
			Owner.Owner.PathController.TargetAngle = Utils.GetAngleToPosition(Owner.transform.position, CameraManager.Instance.transform.position);
		}
		Owner.Owner.SetAnimatorValue("Shooting", true);
		m_AimTimerReset = 1f;
		m_LostTargetTimer = 0f;
		m_LostTargetDelay = 3f;
		// Aiming begins with a one-second delay before the laser appears.
		m_InitialAimTimer = m_AimTimerReset;
		Owner.Owner.SetAnimatorValue("VerticalAimPercentage", 0f);
		Owner.Owner.SetAnimatorValue("LateralAimPercentage", 0f);
		if (ControllerInit != null)
		{
			ControllerInit();
		}
		if (MultiplayerManager.Instance != null)
		{
			// Team 0 tracks BlueSniper and any other team tracks RedSniper. The current vantage
			// index is stored so that a later change can end the state.
			m_PlayerAIController = ScriptManager.Instance.SpawnedInstances[(MultiplayerManager.Instance.Team != 0) ? "RedSniper" : "BlueSniper"].GetComponent<MPPlayerAIController>();
			m_PlayerVantageIndex = m_PlayerAIController.CurrentVantageIndex;
		}
	}

	private void SetLaserAngles(bool init)
	{
		if (m_SweepsLeft > 0)
		{
			if (init)
			{
				// Random.Range on ints returns 0 or 1, so the sign factor is -1 or 1. The angle
				// itself falls within -20..20.
				m_EntranceAngle = UnityEngine.Random.Range(-20f, 20f) * (float)(-1 + UnityEngine.Random.Range(0, 2) * 2);
			}
			else
			{
				m_EntranceAngle = m_ExitAngle;
			}
			// The exit sits roughly opposite the entrance. For example, entrance -12 with offset
			// 30 and sign +1 gives -12 - 180 + 30 = -162, which wraps to 198.
			m_ExitAngle = m_EntranceAngle - 180f + UnityEngine.Random.Range(m_ExitAngleMinMax.x, m_ExitAngleMinMax.y) * (float)(-1 + UnityEngine.Random.Range(0, 2) * 2);
			if (m_ExitAngle < 0f)
			{
				m_ExitAngle += 360f;
			}
			Vector3 toCamera = CameraManager.Instance.transform.position - m_MuzzleTransform.position;
			// side is horizontal and perpendicular to the line of sight. Rotating it about that
			// line by an angle and scaling by m_Radius places a point on a circle around the
			// camera.
			Vector3 side = Vector3.Cross(toCamera, Vector3.up).normalized;
			m_EntrancePoint = CameraManager.Instance.transform.position + Quaternion.AngleAxis(m_EntranceAngle, toCamera) * side * m_Radius;
			// The radius shrinks between entrance and exit, so each sweep ends nearer the camera;
			// with reduction 0.2, a radius of 5 becomes 4. It stays fixed on the first sweep and
			// while the target is lost.
			if (!init && !m_LostTarget)
			{
				m_Radius *= 1f - m_RadiusReduction;
			}
			m_ExitPoint = CameraManager.Instance.transform.position + Quaternion.AngleAxis(m_ExitAngle, toCamera) * side * m_Radius;
		}
		else
		{
			// With no sweeps left, the final pass runs from the last exit point straight onto the
			// camera.
			m_EntrancePoint = m_ExitPoint;
			m_ExitPoint = CameraManager.Instance.transform.position;
		}
		m_FocalPoint = m_EntrancePoint;
		m_Character.Laser.Move(m_MuzzleTransform.position, m_FocalPoint, true);
		// Every sweep restarts at the base aim speed.
		m_SweepSpeed = m_AimSpeed;
	}

	public override void OnDelete()
	{
		m_Character.ToggleLaser(false);
		base.OnDelete();
	}

	public override void OnHurt(bool forceCover)
	{
		// Switches the laser off, then refreshes an existing HurtState or enters a new one that
		// does not force cover.
		m_Character.ToggleLaser(false);
		if (Owner.CurrentState is HurtState)
		{
			(Owner.CurrentState as HurtState).Refresh(false);
		}
		else
		{
			Owner.SetState(new HurtState(Owner, false));
		}
	}

	public override bool Tick()
	{
		// While the golden bullet or mission summary is showing, the laser is hidden and nothing
		// else runs.
		if (GoldenBullet.Instance.gameObject.activeInHierarchy || UIManager.Instance.MissionSummary.gameObject.activeInHierarchy)
		{
			m_Character.ToggleLaser(false);
			return true;
		}
		if (m_PlayerAIController != null)
		{
			string sReason = null;
			if (m_PlayerAIController.IsRespawning())
			{
				sReason = "target is respawning";
			}
			else if (m_PlayerAIController.Owner.CurrentHitPoints <= 0f)
			{
				sReason = "target is dead";
			}
			else if (m_PlayerVantageIndex != m_PlayerAIController.CurrentVantageIndex)
			{
				sReason = "target changed vantage points";
			}
			// Any reason ends the shooting and returns to target picking.
			if (!string.IsNullOrEmpty(sReason))
			{
				PostShot();
				return true;
			}
		}
		bool targetHidden = Cover2.Calculate(m_ClipTransform.position, Camera.main.transform.position, false, false, null) == Cover2.Value.Full;
		bool canTarget = !targetHidden;
		if (m_PlayerAIController != null)
		{
			canTarget = m_PlayerAIController.CanTarget();
		}
		else
		{
			canTarget = Sniper.Instance.CanTargetPlayer();
		}
		// Time without sight accumulates, and three seconds of continuous loss ends the state; any
		// frame with sight resets the count.
		if (!canTarget)
		{
			m_LostTargetTimer += ScriptManager.Instance.DeltaTime;
			if (m_LostTargetTimer >= m_LostTargetDelay)
			{
				m_LostTargetTimer = 0f;
				PostShot();
				return true;
			}
		}
		else
		{
			m_LostTargetTimer = 0f;
		}
		// During the initial aim only the countdown runs. When it crosses zero, the laser appears
		// with fresh angles.
		if (m_InitialAimTimer > 0f)
		{
			m_InitialAimTimer -= ScriptManager.Instance.DeltaTime;
			if (m_InitialAimTimer <= 0f)
			{
				m_Character.ToggleLaser(true);
				SetLaserAngles(true);
			}
			return true;
		}
		if (m_ShootTimer > 0f && !m_LostTarget)
		{
			m_ShootTimer -= ScriptManager.Instance.DeltaTime;
			if (m_ShootTimer <= 0f)
			{
				ShootBullet();
				PostShot();
			}
			else if (m_ShootTimer >= 0.99f)
			{
				AudioManager.Instance.PlaySound("ui_mark_focus", new Sound.Option[0]);
			}
			return true;
		}
		CalculateFocalPoint();
		AimGunAtFocalPoint();
		return true;
	}

	private void CalculateFocalPoint()
	{
		// Fraction of the current sweep covered; for example, 3 units along an 8-unit sweep gives
		// 0.375.
		float progress = (m_FocalPoint - m_EntrancePoint).magnitude / (m_ExitPoint - m_EntrancePoint).magnitude;
		if (m_FocalPoint != CameraManager.Instance.transform.position)
		{
			// Speed rises before the midpoint and falls after it. At progress 0.2 it gains dt *
			// 0.3 * acceleration, and the next line keeps it at least the aim speed.
			m_SweepSpeed += ScriptManager.Instance.DeltaTime * (0.5f - progress) * m_SweepAcceleration;
		}
		m_SweepSpeed = Math.Max(m_SweepSpeed, m_AimSpeed);
		m_FocalPoint += (m_ExitPoint - m_EntrancePoint).normalized * m_SweepSpeed * ScriptManager.Instance.DeltaTime;
		// A sweep counts near its exit. With 2 sweeps, counts 1 and 0 start a new circle sweep and
		// the final camera pass, and reaching -1 starts the one-second shot timer.
		if (progress >= 0.95f)
		{
			if (!m_LostTarget)
			{
				m_SweepsLeft--;
			}
			if (m_SweepsLeft < 0)
			{
				m_ShootTimer = 1f;
			}
			else
			{
				SetLaserAngles(false);
			}
		}
		m_Character.Laser.Move(m_MuzzleTransform.position, m_FocalPoint, true);
	}

	private Vector3 AimGunAtFocalPoint()
	{
		// Lateral aim covers -45..45 degrees from the facing. Beyond that range the body turns (45
		// - -45) * 0.75 = 67.5 degrees toward the target's side.
		float minAngle = -45f;
		float maxAngle = -minAngle;
		float verticalScale = 2f;
		Vector3 clipPosition = m_ClipTransform.position;
		Vector3 focalPoint = m_FocalPoint;
		float angleToPosition = Utils.GetAngleToPosition(Owner.transform.position, focalPoint);
		float facingAngle = Owner.transform.rotation.eulerAngles.y;
		// The delta is wrapped into -180..180; for example, 350 - 10 = 340 becomes -20.
		float angleDelta = angleToPosition - facingAngle;
		if (Math.Abs(angleDelta) > 180f)
		{
			if (angleDelta < 0f)
			{
				angleDelta += 360f;
			}
			else
			{
				angleDelta -= 360f;
			}
		}
		if (angleDelta < minAngle || angleDelta > maxAngle)
		{
			float newAngle = facingAngle;
			if (angleDelta < 0f)
			{
				newAngle -= (maxAngle - minAngle) * 0.75f;
			}
			else
			{
				newAngle += (maxAngle - minAngle) * 0.75f;
			}
			if (newAngle < 0f)
			{
				newAngle += 360f;
			}
			if (newAngle > 360f)
			{
				newAngle -= 360f;
			}
			Owner.Owner.PathController.TargetAngle = newAngle;
		}
		// Maps -45..45 onto -1..1 and clamps; a delta of 15 gives -1 + 2 * 60 / 90 = 0.333.
		float animatorFloat = -1f + 2f * (angleDelta - minAngle) / (maxAngle - minAngle);
		animatorFloat = Math.Min(animatorFloat, 1f);
		animatorFloat = Math.Max(animatorFloat, -1f);
		Owner.Owner.SetAnimatorValue("LateralAimPercentage", animatorFloat);
		Vector3 toFocal = focalPoint - clipPosition;
		float height = toFocal.y;
		Vector2 flat = new Vector2(toFocal.x, toFocal.z);
		float flatDistance = flat.magnitude;
		// Takes the sine of the height-to-ground-distance ratio and doubles it for the vertical
		// aim parameter.
		float sine = Mathf.Sin(height / flatDistance);
		float verticalAim = sine * verticalScale;
		Owner.Owner.SetAnimatorValue("VerticalAimPercentage", verticalAim);
		Owner.Owner.SetAnimatorValue("Shooting", true);
		return focalPoint;
	}

	private void ShootBullet()
	{
		Owner.Owner.CombatController.PlayAttackSound();
		IEffectsUser effectsUser = Owner.Owner.TargetController as IEffectsUser;
		if (effectsUser != null)
		{
			effectsUser.effects.TriggerMuzzleFlashEffect();
		}
		// In multiplayer the damage is sent scaled by 100. In single player it goes straight to
		// the sniper's PlayerTargetController with an empty ray.
		float damageMultiplier = ValueManager.Instance["Sniper Headshot Damage Taken Multiplier"];
		if (MultiplayerManager.Instance != null)
		{
			MultiplayerManager.Instance.NPCShotPlayer(MultiplayerManager.Instance.Team, Owner.Owner.Name, m_MuzzleTransform.position, m_FocalPoint, damageMultiplier * Owner.Owner.CombatController.Damage * 100f, true);
		}
		else
		{
			Sniper.Instance.GetComponent<PlayerTargetController>().OnSniperHit(damageMultiplier * Owner.Owner.CombatController.Damage, string.Empty, default(Ray));
		}
		m_InitialAimTimer = m_AimTimerReset;
		m_ShootTimer = 3f;
	}

	private bool PostShot()
	{
		// Hides the laser, clears the shooting flag and replaces this state with PickTargetState.
		m_Character.ToggleLaser(false);
		Owner.Owner.SetAnimatorValue("Shooting", false);
		Owner.SetState(new PickTargetState(Owner));
		return true;
	}

}
