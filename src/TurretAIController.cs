/// <summary>
/// Runs a turret that an operator can man. OnSpawn finds the turret object and its parent.
/// SetOperator copies the turret's combat stats to the user and turns them to the turret's yaw;
/// Tick then steps through a staged attach until the turret sits under the operator's root bone,
/// and ReleaseOperator returns it. With no operator, Tick eases the turret toward a rest rotation.
/// </summary>
public class TurretAIController : AIController
{
	[UnityEngine.Tooltip("Distance from the operating waypoint")]
	public float WaypointOffset;
	[UnityEngine.Tooltip("Name of the turret gameobject to detach")]
	public string TurretObject;
	[UnityEngine.Tooltip("Operator alertness override")]
	public UnityEngine.Vector3 VisionRange;
	[UnityEngine.HideInInspector()]
	public InteractiveObject Operator;

	private UnityEngine.GameObject m_Turret;
	private UnityEngine.Transform m_TurretParent;
	/// <summary>
	/// Attach stage: 0 waiting to face the turret, 1 one-second timer running, 2 waiting for the
	/// aim animation, 3 attached.
	/// </summary>
	private int m_AttachedTurret;
	private float m_Timer;

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);
		Operator = null;
		m_Turret = Utils.RecursiveFind(Owner.transform, TurretObject).gameObject;
		// The parent is placed WaypointOffset units along its local z and kept so ReleaseOperator
		// can reattach the turret to it.
		m_Turret.transform.parent.localPosition = new UnityEngine.Vector3(0f, 0f, WaypointOffset);
		m_TurretParent = m_Turret.transform.parent;
		m_AttachedTurret = 0;
	}

	public override void Tick()
	{
		if (Operator == null)
		{
			// Quaternion.Lerp with frame time as t covers that fraction of the remaining turn
			// toward 270 degrees about x on each tick.
			m_Turret.transform.localRotation = UnityEngine.Quaternion.Lerp(m_Turret.transform.localRotation, UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(270f, 0f, 0f)), ScriptManager.Instance.DeltaTime);
		}
		else if (m_AttachedTurret < 3)
		{
			UnityEngine.Vector3 operatorAngles = Operator.transform.eulerAngles;
			// A stage advances only while the operator's yaw is within 0.001 degrees of the
			// turret's.
			if (System.Math.Abs(UnityEngine.Mathf.DeltaAngle(operatorAngles.y, m_Turret.transform.eulerAngles.y)) <= 0.001f)
			{
				if (m_AttachedTurret == 0)
				{
					m_AttachedTurret = 1;
					Operator.SetAnimatorValue("PlayContextual", 4);
					m_Timer = 1f;
				}
				else if (m_AttachedTurret == 1)
				{
					m_Timer -= ScriptManager.Instance.DeltaTime;
					if (m_Timer <= 0f)
					{
						m_AttachedTurret = 2;
						Operator.Animator.SetBool("Shooting", true);
					}
				}
				else if (Operator.Animator.GetCurrentAnimatorStateInfo(1).IsName("Aim_Blend"))
				{
					// Layer 1 reaching Aim_Blend completes the attach: the turret keeps its world
					// pose under the root bone, and the operator stops moving and tracking, takes
					// the turret's player-targeting rule and vision range, and gets both hit
					// thresholds set to 1.
					m_AttachedTurret = 3;
					UnityEngine.Transform rootBone = Utils.RecursiveFind(Operator.transform, "Hlpr_Root");
					m_Turret.transform.SetParent(rootBone, true);
					Operator.GetComponent<RagdollController>().AttachTurret(Owner);
					Operator.PathController.SetMovementData(null, true);
					Operator.CombatController.AllowTracking = false;
					Operator.CombatController.CanTargetPlayer = Owner.CombatController.CanTargetPlayer;
					Operator.TargetController.CriticalHitThreshold = 1f;
					Operator.TargetController.GlancingHitThreshold = 1f;
					Operator.AlertnessController.VisionRange = VisionRange;
				}
			}
		}
	}

	public void SetOperator(InteractiveObject user)
	{
		// Restarts the attach sequence; the operator starts fully alert with a full magazine and
		// sees from the turret's muzzle-flash helper.
		m_AttachedTurret = 0;
		Operator = user;
		user.GetComponent<RagdollController>().DetachWeapon(0.5f);
		user.PathController.TargetAngle = m_Turret.transform.eulerAngles.y;
		user.AlertnessController.AlertnessLevel = 100f;
		CombatController combat = user.CombatController;
		combat.Damage = Owner.CombatController.Damage;
		combat.FireRate = Owner.CombatController.FireRate;
		combat.Ammo = Owner.CombatController.Ammo;
		combat.AmmoLeft = Owner.CombatController.Ammo;
		combat.AimTimer = Owner.CombatController.AimTimer;
		combat.AttackSound = Owner.CombatController.AttackSound;
		combat.ReclipTime = 0f;
		user.AlertnessController.ViewPointObject = Utils.RecursiveFind(m_Turret.transform, "Hlpr_MuzzleFlash").gameObject;
	}

	public void ReleaseOperator()
	{
		Operator = null;
		// Passing true keeps the turret's world pose while it goes back under its spawn parent.
		m_Turret.transform.SetParent(m_TurretParent, true);
		m_AttachedTurret = 0;
	}
}
