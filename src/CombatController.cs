/*
 * Holds a character's combat settings (aim timing, ammo, damage, fire rate, cover odds) and the
 * runtime state its AI reads and changes. OnSpawn resets that state, creates empty offense and
 * defense waypoint queues and the per-waypoint cover table, caches this object's sounds, and turns
 * on projectile mode when ProjectileBundle is set. The queue and cover-table methods therefore
 * only work after OnSpawn has run. Tick counts down FightDuration and then sends the AI into
 * EnterCoverFightState with the cover data of its current waypoint. Projectile shots go through
 * LoadProjectileInstance, which either relays the shot through MultiplayerManager or calls
 * SpawnProjectile directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatController : IOComponent
{
	/// <summary>
	/// Cover and fight settings stored for one waypoint key. GetFightingPosition picks one of the
	/// fightingPositions entries at random each time it is called.
	/// </summary>
	private class CoverFightData
	{
		public float coverDuration;

		public float fightDuration;

		public float coverAngle;

		public float fightAngle;

		public CoverPosition coverPosition;

		public List<CoverPosition> fightingPositions;

		public CoverFightData(float _coverAngle, float _coverDuration, CoverPosition _coverPosition, float _fightAngle, float _fightDuration, CoverPosition _fightingPosition)
		{
			this.coverDuration = _coverDuration;
			this.coverAngle = _coverAngle;
			this.fightDuration = _fightDuration;
			this.fightAngle = _fightAngle;
			this.coverPosition = _coverPosition;
			this.fightingPositions = new List<CoverPosition>();
			this.fightingPositions.Add(_fightingPosition);
		}

		/// <summary>
		/// Parses a comma-separated list of CoverPosition names. For example, "Left, Right" loses
		/// its spaces to become "Left,Right" and then gives [Left, Right]. Enum.Parse throws on any
		/// piece that is not a member name, and that includes an empty piece.
		/// </summary>
		public CoverFightData(float _coverAngle, float _coverDuration, CoverPosition _coverPosition, float _fightAngle, float _fightDuration, string _fightingPositions)
		{
			coverDuration = _coverDuration;
			coverAngle = _coverAngle;
			fightDuration = _fightDuration;
			fightAngle = _fightAngle;
			coverPosition = _coverPosition;
			fightingPositions = new List<CoverPosition>();
			string[] positionNames = _fightingPositions.Replace(" ", string.Empty).Split(',');
			for (int i = 0; i < positionNames.Length; i++)
			{
				CoverPosition parsedPosition = (CoverPosition)Enum.Parse(typeof(CoverPosition), positionNames[i]);
				fightingPositions.Add(parsedPosition);
			}
		}
	}

	private class OffenseWaypoint
	{
		public string waypoint;

		public float angle;

		public string movementType;

		public bool crouch;
	}

	private class DefenseWaypoint
	{
		public string waypoint;

		public float angle;

		public float healthThreshold;

		/// <summary>
		/// Compared instead of healthThreshold when ShouldGoToNextDefenseWaypoint is told the
		/// character is in cover.
		/// </summary>
		public float coverHealthTreshold;

		public bool crouch;
	}

	public enum CoverPosition
	{
		Hunker,
		Crouch,
		Stand,
		Left,
		Right,
		/// <summary>
		/// Returned by the cover getters when there is no cover data for the current waypoint.
		/// </summary>
		None
	}

	[Tooltip("Can shoot squad members.")]
	public bool CanTargetSquadMembers = true;

	[Tooltip("Can be alerted by player, target and shoot him using normal attacks.")]
	public bool CanTargetPlayer;

	/// <summary>
	/// Keyed by waypoint name. An entry under the empty-string key serves as the fallback for any
	/// waypoint that has no entry of its own (see GetCoverData).
	/// </summary>
	private Dictionary<string, CoverFightData> CoverFightDataDict;

	[HideInInspector]
	public InteractiveObject PreviousTarget;

	[HideInInspector]
	public InteractiveObject LastAttacker;

	[Tooltip("Time needed for target acquisition")]
	public float AimTimer = 4f;

	/// <summary>
	/// GetAimTimer returns this once after each spawn or ResetInitialAim, and AimTimer after that.
	/// </summary>
	[Tooltip("Time needed for first target acquisition")]
	public float InitialAimTimer = 4f;

	[Tooltip("Chances to hit a partial cover target")]
	public float CoverAccuracy = 0.5f;

	[Range(0f, 1f)]
	[Tooltip("Chances of going to cover after getting hurt")]
	public float ChancesToTakeCover = 1f;

	[Tooltip("Will aim for largest groups rather than the closest target")]
	public bool PrioritizeClusters;

	private List<OffenseWaypoint> OffenseWaypoints;

	private List<DefenseWaypoint> DefenseWaypoints;

	[Range(0f, 1f)]
	[Tooltip("% chances of the character stopping movement when picking a target / shooting")]
	public float StationaryShooting = 1f;

	[Tooltip("If checked, the character will be able to turn around while shooting at an enemy. We don't want this on static enemies, like turret operators.")]
	public bool AllowTracking = true;

	[HideInInspector]
	public bool InFullCover;

	[HideInInspector]
	public float FightDuration;

	[HideInInspector]
	public CoverPosition FightPosition;

	[Tooltip("Won't be distracted by enemy fire")]
	public bool IgnoreSquadOppression;

	[Tooltip("")]
	public bool IgnorePreviousTargets;

	[Tooltip("Set to true if model will display a laser line while taking aim")]
	public bool UseLaserSight;

	[Tooltip("Set to true if the model doesn't need an aiming state")]
	public bool UseAutomaticWeapon;

	/// <summary>
	/// Magazine size. AmmoLeft is refilled to this value on spawn, and Tick ends a fight countdown
	/// as soon as AmmoLeft is zero.
	/// </summary>
	[Tooltip("How many shots may be fired before falling in a <Reclip> state.")]
	public int Ammo;

	[Tooltip("How many shots left in the magazine.")]
	public int AmmoLeft;

	[Tooltip("How much time the character stays in a <Reclip> state when out of ammo.")]
	public float ReclipTime;

	[Tooltip("Damage per bullet")]
	public float Damage;
	[NonSerialized]
	public float BaseDamage; // Damage as loaded, before the mission's damage multiplier

	[Tooltip("Time between two bullets.")]
	public float FireRate;

	private bool InitialAim;

	public string BarkSound;

	public string WindUpSound;

	public string AttackSound;

	public string WindDownSound;

	public bool LoopAttackSound;

	/// <summary>
	/// Cache keys built in OnSpawn from the game object name and released in OnDeath.
	/// </summary>
	private string WindUpSoundID;

	private string AttackSoundID;

	private string WindDownSoundID;

	[HideInInspector]
	public InteractiveObject OverrideTarget;

	[HideInInspector]
	public bool OverrideCombat;

	[HideInInspector]
	public string LastDefenseWaypoint;

	[HideInInspector]
	public bool usesProjectile;

	public string ProjectilePath;

	public string ProjectileBundle;

	public bool useProjectileWithBullet;

	public bool startWithProjectileLoaded;

	[HideInInspector]
	public bool ShotBullet;

	private Transform m_ProjectileRoot;

	private string m_ProjectileName;

	public int MaxProjectileCount = 1;

	/// <summary>
	/// Replaces any earlier entry for the same waypoint. Pass an empty waypoint name to set the
	/// fallback entry. Needs the dictionary that OnSpawn creates.
	/// </summary>
	public void AddCoverData(string waypoint, float _coverAngle, float _coverDuration, CoverPosition _coverPosition, float _fightAngle, float _fightDuration, CoverPosition _fightingPosition)
	{
		CoverFightDataDict[waypoint] = new CoverFightData(_coverAngle, _coverDuration, _coverPosition, _fightAngle, _fightDuration, _fightingPosition);
	}

	public void AddCoverData(string waypoint, float _coverAngle, float _coverDuration, CoverPosition _coverPosition, float _fightAngle, float _fightDuration, string _fightingPositions)
	{
		CoverFightDataDict[waypoint] = new CoverFightData(_coverAngle, _coverDuration, _coverPosition, _fightAngle, _fightDuration, _fightingPositions);
	}

	/// <summary>
	/// One-shot flag check: the first call after spawn or ResetInitialAim clears InitialAim and
	/// returns InitialAimTimer, and every later call returns AimTimer.
	/// </summary>
	public float GetAimTimer()
	{
		if (InitialAim)
		{
			InitialAim = false;
			return InitialAimTimer;
		}
		return AimTimer;
	}

	public override void Init()
	{
		base.Init();
		// Copied once at Init, so later writes to Damage leave BaseDamage unchanged.
		BaseDamage = Damage;
	}

	public void ResetInitialAim()
	{
		InitialAim = true;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);
		ShotBullet = false;
		PreviousTarget = null;
		LastAttacker = null;
		Owner.SetAnimatorValue("AutomaticWeapon", UseAutomaticWeapon);
		// Recreated on every spawn, so waypoints and cover data assigned during a previous life
		// are dropped.
		OffenseWaypoints = new List<OffenseWaypoint>();
		DefenseWaypoints = new List<DefenseWaypoint>();
		CoverFightDataDict = new Dictionary<string, CoverFightData>();
		InitialAim = true;
		AmmoLeft = Ammo;
		InFullCover = false;
		LastDefenseWaypoint = string.Empty;
		FightDuration = 0f;
		// Suffixing the object name keeps the three cached sounds of different objects apart, as
		// long as their names differ.
		WindUpSoundID = base.gameObject.name + " WindUp";
		AttackSoundID = base.gameObject.name + " Attack";
		WindDownSoundID = base.gameObject.name + " WindDown";
		if (!string.IsNullOrEmpty(WindUpSound))
		{
			AudioManager.Instance.CacheSound(WindUpSoundID, WindUpSound, Sound.AttachTo(base.transform));
		}
		if (!string.IsNullOrEmpty(AttackSound))
		{
			if (LoopAttackSound)
			{
				// Looping variant. If AttackSound cannot be used, the fallbacks are the faction
				// default gun sound, chosen by Hostile, and then "Default Gun".
				AudioManager.Instance.CacheSound(AttackSoundID, AttackSound, Sound.AttachTo(base.transform), Sound.FallbackClip((!GetComponent<InteractiveObject>().Hostile) ? "Default Good Guy Gun" : "Default Bad Guy Gun"), Sound.FallbackClip("Default Gun"), new Sound.Option(Sound.Loop));
			}
			else
			{
				AudioManager.Instance.CacheSound(AttackSoundID, AttackSound, Sound.AttachTo(base.transform), Sound.FallbackClip((!GetComponent<InteractiveObject>().Hostile) ? "Default Good Guy Gun" : "Default Bad Guy Gun"), Sound.FallbackClip("Default Gun"));
			}
		}
		if (!string.IsNullOrEmpty(WindDownSound))
		{
			AudioManager.Instance.CacheSound(WindDownSoundID, WindDownSound, Sound.AttachTo(base.transform));
		}
		// Projectile mode depends only on ProjectileBundle. Without startWithProjectileLoaded the
		// character spawns with AmmoLeft at 0, which also makes Tick cut any fight countdown
		// short.
		usesProjectile = !string.IsNullOrEmpty(ProjectileBundle);
		if (usesProjectile)
		{
			m_ProjectileName = ProjectileBundle;
			m_ProjectileRoot = Utils.RecursiveFind(base.transform, "Hlpr_Projectile");
			if (!startWithProjectileLoaded)
			{
				AmmoLeft = 0;
			}
		}
		// The bark plays only in multiplayer, and only for a character whose MPBaseAIController
		// team is the local team.
		if (MultiplayerManager.Instance != null && Owner.AIController is MPBaseAIController && (Owner.AIController as MPBaseAIController).Team == MultiplayerManager.Instance.Team && !string.IsNullOrEmpty(BarkSound))
		{
			AudioManager.Instance.PlaySound(BarkSound);
		}
	}

	/// <summary>
	/// Does nothing if no "Hlpr_Projectile" child was found on spawn or the pool returns no
	/// instance. Otherwise it names, registers, parents and fires a pooled projectile.
	/// </summary>
	public void SpawnProjectile(string target, Vector3 positionDefault)
	{
		if (!(m_ProjectileRoot == null))
		{
			GameObject instance = SpawnerManager.Instance.GetInstance(m_ProjectileName);
			if (!(instance == null))
			{
				InteractiveObject projectileObject = instance.GetComponent<InteractiveObject>();
				projectileObject.OnSpawn(0f, string.Empty);
				int counter = 1;
				string baseName = $"{Owner.Name}_{m_ProjectileName}";
				// Picks the first unused numbered name: if "<owner>_<bundle>1" and
				// "<owner>_<bundle>2" are registered, this one becomes "<owner>_<bundle>3". Add
				// would throw on a duplicate key.
				while (ScriptManager.Instance.SpawnedInstances.ContainsKey(baseName + counter))
				{
					counter++;
				}
				projectileObject.Name = baseName + counter;
				projectileObject.SetDeploymentCard(Owner.GetDeploymentCard(), true);
				projectileObject.DeploymentIndex = Owner.DeploymentIndex;
				projectileObject.Hostile = Owner.Hostile;
				projectileObject.ModelKey = m_ProjectileName;
				// Parenting with a zero local offset and rotation places the projectile exactly at
				// the helper transform.
				instance.transform.SetParent(m_ProjectileRoot, false);
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.name = projectileObject.Name;
				ScriptManager.Instance.SpawnedInstances.Add(projectileObject.Name, instance.GetComponent<InteractiveObject>());
				Projectile projectile = instance.GetComponent<Projectile>();
				projectile.Hostile = Owner.Hostile;
				float damage = Damage;
				Vector3 defaultPosition = positionDefault;
				// A registered target gives an aim point at its current position, which replaces
				// positionDefault. MPBase targets take Damage scaled by the owner controller's
				// BuildingDamageMultiplier.
				if (ScriptManager.Instance.SpawnedInstances.ContainsKey(target))
				{
					InteractiveObject targetObject = ScriptManager.Instance.SpawnedInstances[target];
					defaultPosition = targetObject.transform.position;
					if (targetObject is MPBase)
					{
						damage = Damage * (Owner.AIController as MPBaseAIController).BuildingDamageMultiplier;
					}
				}
				projectile.Activate(defaultPosition, damage);
				// Cleared again on the next OnSpawn.
				ShotBullet = true;
			}
		}
	}

	public void LoadProjectileInstance(InteractiveObject target, Transform wound = null)
	{
		MPBaseAIController mpController = Owner.AIController as MPBaseAIController;
		// The aim point is the wound position when one is given, otherwise the target's default
		// aim point as seen from this character.
		Vector3 positionDefault = (!(wound != null)) ? target.TargetController.GetDefaultAimTargetPosition(base.transform.position).position : wound.position;
		// With an MPBaseAIController during multiplayer play, only the local team's side sends the
		// spawn request and the other side does nothing here. In every other case the projectile
		// is spawned locally.
		if (mpController != null && MultiplayerManager.MultiplayerPlay)
		{
			if (mpController.Team == MultiplayerManager.Instance.Team)
			{
				MultiplayerManager.Instance.SpawnProjectile(Owner.Name, target.name, positionDefault);
			}
		}
		else
		{
			SpawnProjectile(target.name, positionDefault);
		}
	}

	public override void OnDeath()
	{
		// A looping attack sound has to be stopped before its cache entry is cleared.
		if (LoopAttackSound)
		{
			StopAttackSound();
		}
		if (!string.IsNullOrEmpty(WindUpSoundID))
		{
			AudioManager.Instance.ClearCachedSound(WindUpSoundID);
		}
		if (!string.IsNullOrEmpty(AttackSoundID))
		{
			AudioManager.Instance.ClearCachedSound(AttackSoundID);
		}
		if (!string.IsNullOrEmpty(WindDownSound))
		{
			AudioManager.Instance.ClearCachedSound(WindDownSoundID);
		}
		base.OnDeath();
	}

	public bool HasDefenseWaypoint()
	{
		return DefenseWaypoints.Count > 0;
	}

	public bool HasOffenseWaypoint()
	{
		return OffenseWaypoints.Count > 0;
	}

	/// <summary>
	/// Only the front queued waypoint counts, and the comparison is inclusive. For example,
	/// hpPercent 0.5 with a threshold of 0.5 returns true. An empty queue returns false.
	/// </summary>
	public bool ShouldGoToNextDefenseWaypoint(float hpPercent, bool inCover)
	{
		if (HasDefenseWaypoint())
		{
			if (inCover)
			{
				return hpPercent <= DefenseWaypoints[0].coverHealthTreshold;
			}
			return hpPercent <= DefenseWaypoints[0].healthThreshold;
		}
		return false;
	}

	/// <summary>
	/// Removes the front waypoint and returns it, and applies its crouch flag to the path
	/// controller. An empty queue returns "" and 0 and leaves LastDefenseWaypoint as it was.
	/// </summary>
	public void GetNextDefenseWaypoint(out string waypoint, out float angle)
	{
		if (!HasDefenseWaypoint())
		{
			waypoint = string.Empty;
			angle = 0f;
			return;
		}
		waypoint = DefenseWaypoints[0].waypoint;
		angle = DefenseWaypoints[0].angle;
		if (Owner.PathController != null)
		{
			Owner.PathController.CrouchAtDestination = DefenseWaypoints[0].crouch;
		}
		DefenseWaypoints.RemoveAt(0);
		LastDefenseWaypoint = waypoint;
	}

	/// <summary>
	/// Same front-of-queue removal as the defense queue, but no last waypoint is recorded.
	/// </summary>
	public void GetNextOffenseWaypoint(out string waypoint, out float angle, out string movementType)
	{
		if (!HasOffenseWaypoint())
		{
			waypoint = string.Empty;
			angle = 0f;
			movementType = string.Empty;
			return;
		}
		waypoint = OffenseWaypoints[0].waypoint;
		angle = OffenseWaypoints[0].angle;
		movementType = OffenseWaypoints[0].movementType;
		if (Owner.PathController != null)
		{
			Owner.PathController.CrouchAtDestination = OffenseWaypoints[0].crouch;
		}
		OffenseWaypoints.RemoveAt(0);
	}

	public void AssignDefenseWaypoint(string waypoint, float angle, float healthThreshold, float coverHealthTrehshold, bool crouchAtDestination = false)
	{
		DefenseWaypoint entry = new DefenseWaypoint
		{
			waypoint = waypoint,
			angle = angle,
			coverHealthTreshold = coverHealthTrehshold,
			healthThreshold = healthThreshold,
			crouch = crouchAtDestination
		};
		// Appended at the end, so waypoints come out in the order they were assigned.
		DefenseWaypoints.Add(entry);
	}

	public void AssignOffenseWaypoint(string waypoint, float angle, string movementType = "", bool crouchAtDestination = false)
	{
		OffenseWaypoint entry = new OffenseWaypoint
		{
			waypoint = waypoint,
			angle = angle,
			movementType = movementType,
			crouch = crouchAtDestination
		};
		OffenseWaypoints.Add(entry);
	}

	public void ClearCombatWaypoints()
	{
		OffenseWaypoints.Clear();
		DefenseWaypoints.Clear();
	}

	public bool CanITakeCoverFromMyAttackers()
	{
		// Only outside multiplayer, the roll fails with probability 1 − ChancesToTakeCover. With
		// the default of 1 it never fails.
		if (MultiplayerManager.Instance == null && UnityEngine.Random.Range(0f, 1f) > ChancesToTakeCover)
		{
			return false;
		}
		TargetController targetController = Owner.TargetController;
		// Every living instance whose PreviousTarget is this owner must see the owner in full
		// cover from its view point. One partial or open result returns false, and having no
		// attackers returns true.
		foreach (KeyValuePair<string, InteractiveObject> spawnedInstance in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject other = spawnedInstance.Value;
			if (!(other.HitPoints > 0f) || !(other.CombatController != null) || !(other.CombatController.PreviousTarget == Owner))
			{
				continue;
			}
			Vector3 viewPoint = other.AlertnessController.ViewPointObject.transform.position;
			if (Cover2.Calculate(viewPoint, targetController, 0f, targetController.RayCollisionPoint(2), targetController.RayCollisionPoint(2), false) != Cover2.Value.Full)
			{
				return false;
			}
		}
		return true;
	}

	public void PlayWindUpSound()
	{
		if (!string.IsNullOrEmpty(WindUpSound))
		{
			AudioManager.Instance.PlayCachedSound(WindUpSoundID);
		}
	}

	public void PlayAttackSound()
	{
		AudioManager.Instance.PlayCachedSound(AttackSoundID);
	}

	public void StopAttackSound()
	{
		AudioManager.Instance.StopSound(AttackSoundID);
	}

	public void PlayWindDownSound()
	{
		if (!string.IsNullOrEmpty(WindDownSound))
		{
			AudioManager.Instance.PlayCachedSound(WindDownSoundID);
		}
	}

	/// <summary>
	/// Looks up the current waypoint's name first and then the empty-string fallback. Returns null
	/// when there is no current waypoint or neither key exists.
	/// </summary>
	private CoverFightData GetCoverData()
	{
		if (Owner.PathController.CurrentWaypoint != null)
		{
			if (CoverFightDataDict.ContainsKey(Owner.PathController.CurrentWaypoint.Name))
			{
				return CoverFightDataDict[Owner.PathController.CurrentWaypoint.Name];
			}
			if (CoverFightDataDict.ContainsKey(string.Empty))
			{
				return CoverFightDataDict[string.Empty];
			}
		}
		return null;
	}

	public CoverPosition GetCoverPosition(out float angle, out float duration)
	{
		CoverFightData coverData = GetCoverData();
		if (coverData != null)
		{
			angle = coverData.coverAngle;
			duration = coverData.coverDuration;
			return coverData.coverPosition;
		}
		angle = 0f;
		duration = 0f;
		return CoverPosition.None;
	}

	public CoverPosition GetFightingPosition(out float angle, out float duration)
	{
		CoverFightData coverData = GetCoverData();
		if (coverData != null)
		{
			angle = coverData.fightAngle;
			duration = coverData.fightDuration;
			// The integer Random.Range excludes its upper bound, so each listed position is
			// equally likely.
			return coverData.fightingPositions[UnityEngine.Random.Range(0, coverData.fightingPositions.Count)];
		}
		angle = 0f;
		duration = 0f;
		return CoverPosition.None;
	}

	public override void Tick()
	{
		if (FightDuration > 0f)
		{
			// For example, FightDuration 3 with DeltaTime 0.5 leaves 2.5. An empty magazine forces
			// 0 so the fight ends on this tick.
			FightDuration -= ScriptManager.Instance.DeltaTime;
			if (AmmoLeft == 0)
			{
				FightDuration = 0f;
			}
			if (FightDuration <= 0f)
			{
				if (!(Owner.AIController.CurrentState is HurtState))
				{
					float angle;
					float duration;
					CoverPosition coverPosition = GetCoverPosition(out angle, out duration);
					// Left and Right fight positions are passed on to the new state, while the
					// other positions use the shorter constructor.
					if (FightPosition == CoverPosition.Left || FightPosition == CoverPosition.Right)
					{
						Owner.AIController.SetState(new EnterCoverFightState(Owner.AIController, coverPosition, angle, duration, FightPosition));
					}
					else
					{
						Owner.AIController.SetState(new EnterCoverFightState(Owner.AIController, coverPosition, angle, duration));
					}
				}
				else
				{
					// A tiny positive value keeps the countdown active, so the transition is tried
					// again next tick once HurtState has ended.
					FightDuration = 0.001f;
				}
			}
		}
	}
}
