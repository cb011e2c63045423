/*
 * Turns an animated character into a physics ragdoll when it is shot. ActivateRagDoll runs
 * Initialize, which does one-time setup: it gathers the rigidbodies, Bn_ bone transforms and
 * colliders under this object and adds six RagDollKicker sections. ActivateRagDoll then schedules
 * ShootRagDoll through LateUpdate a few hundredths of a second later. ShootRagDoll turns off the
 * Animator, makes bones and colliders physical, releases the weapon rigidbody, then fills each
 * kicker's kick and twist vectors from the hit point before triggering them. Obstacle colliders
 * near the doll stay disabled until Reset or ResetObstacles turns them back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagDollManager : MonoBehaviour
{
	
	/// <summary>
	/// Set to Impact by ShootRagDoll before EvaluateShot, then narrowed by EvaluateClosest when the
	/// nearest node is a head, arm or leg bone; nothing here clears it between shots.
	/// </summary>
	public ShotType shotType;
	/// <summary>
	/// One kicker per body section, each bound in Initialize to a rigidbody found by name (neck,
	/// hips, forearms, shins); VerifyValidity requires all six before a shot.
	/// </summary>
	private RagDollKicker m_head;
	private RagDollKicker m_body;
	private RagDollKicker m_leftArm;
	private RagDollKicker m_rightArm;
	private RagDollKicker m_leftLeg;
	private RagDollKicker m_rightLeg;
	/// <summary>
	/// Outward spread forces computed by SpreadLegs and SpreadArms and added onto the limb kickers'
	/// kickForce at the end of EvaluateShot.
	/// </summary>
	private Vector3 m_leftLegKick;
	private Vector3 m_rightLegKick;
	private Vector3 m_leftArmKick;
	private Vector3 m_rightArmKick;
	/// <summary>
	/// Guards the one-time setup in Initialize; later calls skip straight to resetting the doll.
	/// </summary>
	private bool initiliazed;
	public VelocityLimiter velocity;
	private Animator m_animator;
	private bool m_ftsUpdated;

	/// <summary>
	/// Every rigidbody under this object in depth-first order, except those named Roughcollision;
	/// relaxPos and relaxRot share these indices, and index 0 is left out of bonesDistance.
	/// </summary>
	public List<Rigidbody> m_bones = new List<Rigidbody>();
	/// <summary>
	/// Transforms whose names start with Bn_, searched by EvaluateClosest for the node nearest the
	/// impact.
	/// </summary>
	private List<Transform> m_nodes = new List<Transform>();
	/// <summary>
	/// All child colliders, including those on inactive objects, switched together by
	/// EnableColliders.
	/// </summary>
	private List<Collider> m_colliders = new List<Collider>();
	/// <summary>
	/// Obstacle colliders that ObstaclesCheck switched off; ResetObstacles turns them back on and
	/// empties the list.
	/// </summary>
	private List<Collider> m_obstacles = new List<Collider>();
	
	/// <summary>
	/// The Hlpr_Root rigidbody, its original parent and its collider; DetachWeapon acts only when
	/// both rigidbody and collider were found, and re-seats the weapon under the stored parent.
	/// </summary>
	private Rigidbody m_weaponRb;
	private Transform m_weaponParent;
	private Collider m_weaponCollider;
	/// <summary>
	/// Set by ActivateRagDoll so LateUpdate fires ShootRagDoll once Time.time passes m_timer;
	/// cleared before the shot so it fires once.
	/// </summary>
	private bool mustEvaluate;
	private float m_currentForce;
	/// <summary>
	/// World-space hit point from ActivateRagDoll, used for ApplyImpact's direction, the
	/// nearest-node search and the front/back test.
	/// </summary>
	private Vector3 m_currentImpact;
	private float m_timer;
	/// <summary>
	/// Layers whose colliders near the doll are disabled by ObstaclesCheck for the duration of a
	/// shot.
	/// </summary>
	public LayerMask obstacles;
	public LayerMask disabled;
	/// <summary>
	/// Local position and rotation of each m_bones entry captured during the first Initialize, in
	/// the same order.
	/// </summary>
	public List<Vector3> relaxPos = new List<Vector3>();
	public List<Quaternion> relaxRot = new List<Quaternion>();
	/// <summary>
	/// Sum of distances from each bone after the first to its parent transform, measured at first
	/// Initialize; e.g. two bones 0.3 and 0.4 from their parents give 0.7.
	/// </summary>
	public float bonesDistance;
	private int m_dollIndex;
	
	// Recover child bones recursively.
	private void FindNodes(GameObject obj)
	{
		// Case-sensitive prefix match; recursion still descends through non-matching objects, so
		// Bn_ bones nested under helpers are found.
		if (obj.name.StartsWith("Bn_"))
		{
			m_nodes.Add(obj.transform);
		}
		var count = obj.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			FindNodes(obj.transform.GetChild(i).gameObject);
		}
	}
	/// <summary>
	/// Walks parent before children, so m_bones order follows the hierarchy; the same walk picks
	/// out the weapon rigidbody.
	/// </summary>
	private void FindBones(GameObject obj)
	{
		var rb = obj.GetComponent<Rigidbody>();
		if (rb)
		{
			// Roughcollision itself is skipped so the shot never toggles it, but its children are
			// still searched below.
			if (rb.gameObject.name != "Roughcollision")
			{
				m_bones.Add(rb);
				// Interpolation and 30 solver iterations are set once here; EnableRigiBodies and
				// SetInterpolation later switch interpolation on and off.
				rb.interpolation = RigidbodyInterpolation.Interpolate;
				rb.solverIterations = 30;
			}
			// Hlpr_Root also goes into m_bones above, so EnableRigiBodies touches it too;
			// DetachWeapon runs after EnableRigiBodies in both Reset and ShootRagDoll, so its
			// weapon settings win.
			if (rb.gameObject.name == "Hlpr_Root")
			{
				m_weaponRb = rb;
				// Parent captured at discovery so DetachWeapon(false) can reattach the weapon
				// after it was unparented.
				m_weaponParent = m_weaponRb.transform.parent;
				var c = m_weaponRb.GetComponent<Collider>();
				if (c)
				{
					m_weaponCollider = c;
				}
			}
		}

		var count = obj.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			FindBones(obj.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Can be called repeatedly: the guarded block runs once, while the Reset and DetachWeapon at
	/// the end run on every call, returning the doll to kinematic bones and disabled colliders.
	/// </summary>
	public void Initialize()
	{
		if (!initiliazed)
		{
			initiliazed = true;
			m_animator = GetComponent<Animator>();
			velocity = GetComponent<VelocityLimiter>();
			// The limiter is initiated and left disabled here; ActivateRagDoll calls Activate on
			// it later.
			if (velocity)
			{
				velocity.Initiate();
				velocity.enabled = false;
			}
			// This component starts disabled, so LateUpdate does nothing until ActivateRagDoll
			// enables it.
			enabled = false;

			// Existing kickers are destroyed first so exactly six exist afterwards; passing true
			// to DestroyImmediate also allows removal on assets.
			var kickers = GetComponents<RagDollKicker>();
			if (kickers != null && kickers.Length > 0)
			{
				for (int i = 0; i < kickers.Length; i++)
				{
					DestroyImmediate(kickers[i], true);
				}
			}
			// Create new kickers for each section;
			m_head = gameObject.AddComponent<RagDollKicker>();
			m_body = gameObject.AddComponent<RagDollKicker>();
			m_leftArm = gameObject.AddComponent<RagDollKicker>();
			m_rightArm = gameObject.AddComponent<RagDollKicker>();
			m_leftLeg = gameObject.AddComponent<RagDollKicker>();
			m_rightLeg = gameObject.AddComponent<RagDollKicker>();
			// Bones must be gathered before the FindRigidBody calls below, which search only
			// m_bones.
			m_bones.Clear();
			FindBones(gameObject);
			m_nodes.Clear();
			FindNodes(gameObject);
			// Passing true includes colliders on inactive objects, so they are toggled as well.
			var colliders = GetComponentsInChildren<Collider>(true);
			m_colliders.Clear();
			var count = colliders.Length;
			for (int i = 0; i < count; i++)
			{
				m_colliders.Add(colliders[i]);
			}
			
			// Lookup is case-insensitive, so Bn_neck also matches a bone named Bn_Neck; a name
			// with no match leaves that kicker's rigidBody null.
			m_head.rigidBody = FindRigidBody("Bn_neck");
			m_body.rigidBody = FindRigidBody("Bn_Hips");
			m_leftArm.rigidBody = FindRigidBody("Bn_Forearm_L");
			m_rightArm.rigidBody = FindRigidBody("Bn_Forearm_R");
			m_leftLeg.rigidBody = FindRigidBody("Bn_Shin_L");
			m_rightLeg.rigidBody = FindRigidBody("Bn_Shin_R");
			relaxPos.Clear();
			relaxRot.Clear();

			bonesDistance = 0f;
			// Snapshot of the starting pose, so relaxPos[i] and relaxRot[i] belong to m_bones[i].
			var max = m_bones.Count;
			Transform bone = null;
			for (int i = 0; i < max; i++)
			{
				bone = m_bones[i].transform;
				relaxPos.Add(bone.localPosition);
				relaxRot.Add(bone.localRotation);
				// The first bone is skipped, so a doll with n bones sums n-1 parent distances.
				if (i != 0)
				{
					bonesDistance += Vector3.Distance(bone.position, bone.parent.position); 
				}
			}

		}



		// Runs on every call, so each activation starts from restored obstacles, disabled
		// colliders, kinematic bones and an attached weapon.
		Reset();
		DetachWeapon(false);

	}

	/// <summary>
	/// Returns the doll to its non-physical state. DetachWeapon must follow EnableRigiBodies
	/// because the weapon rigidbody is also in m_bones and would otherwise keep the bone settings.
	/// </summary>
	public void Reset()
	{
		ResetObstacles();
		EnableColliders(false);
		EnableRigiBodies(false);
		DetachWeapon(false);
	}

	/// <summary>
	/// true releases the weapon as a free, gravity-driven body with its collider on; false snaps it
	/// back to the stored parent at zero local offset, frozen and asleep.
	/// </summary>
	private void DetachWeapon(bool value)
	{
		if (m_weaponRb && m_weaponCollider)
		{
			if (value)
			{
				// Unparenting lets the weapon move on its own instead of following the bone
				// transform it hangs from.
				m_weaponRb.transform.parent = null;
				m_weaponRb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				m_weaponRb.constraints = RigidbodyConstraints.None;
				m_weaponRb.interpolation = RigidbodyInterpolation.Interpolate;
				m_weaponCollider.enabled = true;
			}
			else
			{
				// Re-seating at local zero and identity undoes any drift from an earlier fall.
				m_weaponRb.transform.parent = m_weaponParent;
				m_weaponRb.transform.localPosition = Vector3.zero;
				m_weaponRb.transform.localRotation = Quaternion.identity;
				m_weaponRb.constraints = RigidbodyConstraints.FreezeAll;
				m_weaponRb.collisionDetectionMode = CollisionDetectionMode.Discrete;
				m_weaponRb.Sleep();
				m_weaponRb.interpolation = RigidbodyInterpolation.None;
				m_weaponCollider.enabled = false;
			}
			// Velocity is cleared in both directions, so a reattached weapon keeps no motion and a
			// released one starts at rest before KickGun pushes it.
			m_weaponRb.velocity = Vector3.zero;
			m_weaponRb.isKinematic = !value;
			m_weaponRb.detectCollisions = value;
			m_weaponRb.useGravity = value;
			
		}

	}
	

	/// <summary>
	/// Apply a little kick to the gun to make it more exciting.
	/// </summary>
	private void KickGun()
	{
		// Each axis gets -500 to -1000, so the push always points toward negative world x, y and
		// z, with magnitude between about 866 and 1732 (500·√3 to 1000·√3).
		if (m_weaponRb)
		{
			var dir = Vector3.zero;
			dir.x -= Random.Range(500f, 1000f);
			dir.y -= Random.Range(500f, 1000f);
			dir.z -= Random.Range(500f, 1000f);
			m_weaponRb.AddForce(dir);
		}

	}

	/// <summary>
	/// Destroyed entries are skipped, not removed, so the list keeps its size.
	/// </summary>
	private void EnableColliders(bool value)
	{
		if (m_colliders != null && m_colliders.Count > 0)
		{
			for (int i = 0; i < m_colliders.Count; i++)
			{
				if (m_colliders[i])
				{
					m_colliders[i].enabled = value;

				}
			}
		}

	}

	/// <summary>
	/// Undoes ObstaclesCheck; destroyed entries are passed over and the list is cleared even when
	/// it was empty.
	/// </summary>
	public void ResetObstacles()
	{
		if (m_obstacles != null && m_obstacles.Count > 0)
		{
			for (int i = 0; i < m_obstacles.Count; i++)
			{
				if (m_obstacles[i])
				{
					m_obstacles[i].enabled = true;
				}

			}

		}

		m_obstacles.Clear();
	}

	/// <summary>
	/// Of the colliders within 1.5 units of this object's origin, those on an obstacles layer are
	/// disabled and recorded so ResetObstacles can restore them.
	/// </summary>
	private void ObstaclesCheck()
	{
		
		var cols = Physics.OverlapSphere(transform.position, 1.5f);
		var max = cols.Length;
		if (max > 0)
		{
			for (int i = 0; i < max; i++)
			{
				if (IsInLayerMask(cols[i].gameObject, obstacles))
				{
					m_obstacles.Add(cols[i]);
					cols[i].enabled = false;
				}
			}
		}

	}

	/// <summary>
	/// Tests the object's layer bit in the mask; e.g. layer 8 gives 1 &lt;&lt; 8 = 256, so a mask
	/// of 256 or 260 returns true and a mask of 4 returns false.
	/// </summary>
	private bool IsInLayerMask(GameObject obj, LayerMask mask)
	{
		return ((mask.value & (1 << obj.layer)) > 0);
	}

	/// <summary>
	/// true makes each bone a dynamic, gravity-driven body with continuous collision detection;
	/// false freezes all constraints, puts it to sleep and makes it kinematic. Both paths zero
	/// linear and angular velocity so no motion carries over.
	/// </summary>
	private void EnableRigiBodies(bool value)
	{
		if (m_bones != null && m_bones.Count > 0)
		{
			for (int i = 0, max = m_bones.Count; i < max; i++)
			{
				if (m_bones[i])
				{
					if (value)
					{
						m_bones[i].collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
						m_bones[i].constraints = RigidbodyConstraints.None;
						m_bones[i].interpolation = RigidbodyInterpolation.Interpolate;
					}
					else
					{
						m_bones[i].constraints = RigidbodyConstraints.FreezeAll;
						m_bones[i].collisionDetectionMode = CollisionDetectionMode.Discrete;
						m_bones[i].Sleep();
						m_bones[i].interpolation = RigidbodyInterpolation.None;
					}
					m_bones[i].velocity = Vector3.zero;
					m_bones[i].angularVelocity = Vector3.zero;
					// isKinematic is written only when it differs from the target.
					if (m_bones[i].isKinematic != !value)
					{
						m_bones[i].isKinematic = !value;
					}
					if (m_bones[i].detectCollisions == value)
					{
						m_bones[i].detectCollisions = value;
					}
					m_bones[i].useGravity = value;

					
				}
				
				
				

			}

		}

	}

	/// <summary>
	/// Case-insensitive name search over m_bones; with duplicate names the last match wins, and
	/// null is returned when nothing matches or m_bones is empty.
	/// </summary>
	private Rigidbody FindRigidBody(string lookName)
	{
		Rigidbody result = null;
		if (m_bones != null && m_bones.Count > 0)
		{
			for (int i = 0; i < m_bones.Count; i++)
			{
				if (m_bones[i] && m_bones[i].gameObject.name.ToLower() == lookName.ToLower())
				{
					result = m_bones[i];
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Checks only that the six kicker components exist, which holds after the first Initialize;
	/// their rigidBody references are not checked.
	/// </summary>
	private bool VerifyValidity()
	{
		var result = false;
		if (m_body && m_leftArm && m_leftLeg && m_rightArm && m_rightLeg && m_head)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The first frame after m_timer fires ShootRagDoll exactly once.
	/// </summary>
	private void LateUpdate()
	{
		if (mustEvaluate)
		{
			if (Time.time > m_timer)
			{
				mustEvaluate = false;
				// Cleared before shooting so no later frame fires again; disabling also stops
				// further LateUpdate calls.
				enabled = false;
				ShootRagDoll();
			}
		}
	}

	/// <summary>
	/// Writes interpolation only on bones whose mode differs from the requested one.
	/// </summary>
	private void SetInterpolation(bool value)
	{
		if (m_bones != null && m_bones.Count > 0)
		{
			for (int i = 0, max = m_bones.Count; i < max; i++)
			{
				if (m_bones[i])
				{
					if (value)
					{
						if (m_bones[i].interpolation != RigidbodyInterpolation.Interpolate)
						{
							m_bones[i].interpolation = RigidbodyInterpolation.Interpolate;
						}
					}
					else
					{
						if (m_bones[i].interpolation != RigidbodyInterpolation.None)
						{
							m_bones[i].interpolation = RigidbodyInterpolation.None;
						}
					}

				}
				
				
				
			}
			
		}

	}

	/// <summary>
	/// Entry point for a hit at world point impact: stores the hit, arms the delayed shot, disables
	/// nearby obstacles and activates the velocity limiter.
	/// </summary>
	public void ActivateRagDoll(Vector3 impact, float force)
	{
		// Initialize's Reset switches bone interpolation off through EnableRigiBodies(false), so
		// SetInterpolation(true) must come after it to turn it back on.
		Initialize();
		SetInterpolation(true);
		m_currentForce = force;
		m_currentImpact = impact;
		enabled = true;
		mustEvaluate = true;
		// The shot waits a random 0.01 to 0.05 s, so ShootRagDoll runs from LateUpdate on the next
		// frame or a few frames later.
		m_timer = Time.time + Random.Range(0.01f, 0.05f);
		// Obstacles are disabled now, before ShootRagDoll makes the bones physical.
		ObstaclesCheck();
		// If no limiter was found during Initialize, one is looked up again; if still missing,
		// activation continues without it.
		if (velocity)
		{
			velocity.Activate(this);
		}
		else
		{
			velocity = GetComponent<VelocityLimiter>();
			if (velocity)
			{
				velocity.Activate(this);
			}
		}
	}

	/// <summary>
	/// Does nothing unless all six kickers exist. Physics is switched on before forces are built
	/// and sent, and KickGun comes after DetachWeapon(true), since force added to a kinematic
	/// rigidbody has no effect.
	/// </summary>
	public void ShootRagDoll()
	{
		if (VerifyValidity())
		{
			if (m_animator)
			{
				m_animator.enabled = false;
			}
			EnableColliders(true);
			EnableRigiBodies(true);
			DetachWeapon(true);
			// Forcing Impact makes EvaluateShot take its Impact branch, which derives forces from
			// the hit point; EvaluateClosest may then change shotType to a body-part value.
			shotType = ShotType.Impact;
			EvaluateShot();
			SendForce();
			KickGun();
		}

	} 

	/// <summary>
	/// Pull legs to a spreaded position.
	/// </summary>
	private void SpreadLegs()
	{
		// Each leg's offset from the midpoint is half their separation. It is scaled by a random 1
		// to 100000, capped at length 100000, then scaled by a random 0 to 1. E.g. shins 0.4 apart
		// give a 0.2 offset; ×50000 = 10000 (under the cap), ×0.5 = 5000 outward.
		var lPos = m_leftLeg.rigidBody.transform.position;
		var rPos = m_rightLeg.rigidBody.transform.position;
		var middle = Vector3.Lerp(lPos, rPos, 0.5f);
		m_leftLegKick = Vector3.ClampMagnitude((lPos - middle) * Random.Range(1f, 100000f), 100000f)  * Random.Range(0f, 1f);
		m_rightLegKick = Vector3.ClampMagnitude((rPos - middle) * Random.Range(1f, 100000f), 100000f)  * Random.Range(0f, 1f);

	}

	/// <summary>
	/// Works like SpreadLegs but with a random 1 to 50000 scale, plus an upward 1000 to 10000 on
	/// each arm.
	/// </summary>
	private void SpreadArms()
	{
		var lPos = m_leftArm.rigidBody.transform.position;
		var rPos = m_rightArm.rigidBody.transform.position;
		var middle = Vector3.Lerp(lPos, rPos, 0.5f);
		m_leftArmKick = Vector3.ClampMagnitude((lPos - middle) * Random.Range(1f, 50000f), 100000f)  * Random.Range(0f, 1f);
		m_rightArmKick = Vector3.ClampMagnitude((rPos - middle) * Random.Range(1f, 50000f), 100000f)  * Random.Range(0f, 1f);
		m_leftArmKick.y += Random.Range(1000f, 10000f);
		m_rightArmKick.y += Random.Range(1000f, 10000f);

	}

	/// <summary>
	/// Direction runs from the impact to the kicker's bone, clamped to length 1, so bones nearer
	/// than one unit get a proportionally weaker kick. E.g. bone 0.5 units from the hit along +z,
	/// random 0.8, force 12, multiplier 1: 0.5·0.8·12·20000 = 96000 along +z, or 24000 with
	/// multiplier 0.25. This overwrites kickForce rather than adding to it.
	/// </summary>
	private void ApplyImpact(RagDollKicker kicker, float multiplier)
	{
		// Redrawn at 10 to 15 on each call, so the hips and a limb kicked in the same shot get
		// independent strengths.
		m_currentForce = Random.Range(10f, 15f);
		var point = kicker.rigidBody.transform.position;
		kicker.kickForce = Vector3.ClampMagnitude(point - m_currentImpact, 1f) * Random.Range(0.75f, 1f) * m_currentForce * 20000f * multiplier;
	}
	/// <summary>
	/// Applies the kick up to the body.
	/// </summary>
	private void KickUp()
	{
		// Adds to the kickForce the switch already set, so it must run after the switch in
		// EvaluateShot.
		m_body.kickForce.y += Random.Range(2000f, 3000f);
	}

	/// <summary>
	/// Check which bone got hit.
	/// </summary>
	private void EvaluateClosest()
	{
		// Linear nearest-node search; on ties the earlier node in m_nodes is kept, and with no Bn_
		// nodes nothing further happens.
		GameObject closest = null;
		var distance = float.PositiveInfinity;
		var current = 0f;
		if (m_nodes != null && m_nodes.Count > 0)
		{
			for (int i = 0, max = m_nodes.Count; i < max; i++)
			{
				current = Vector3.Distance(m_currentImpact, m_nodes[i].transform.position);
				if (current < distance)
				{
					distance = current;
					closest = m_nodes[i].gameObject;
				}
			}
		}

		if (closest)
		{
			var evaluated = false;
			if (closest.name == "Bn_Head")
			{
				shotType = ShotType.HeadShot;
				evaluated = true;
			}

			// Spine and neck hits are marked handled without changing shotType, so on the
			// ShootRagDoll path it stays Impact and only the hips impact applies.
			if (!evaluated && closest.name == "Bn_Spine3")
			{
				evaluated = true;
			}
			if (!evaluated && closest.name == "Bn_Neck")
			{
				evaluated = true;
			}
			if (!evaluated && closest.name == "Bn_Spine_1" || closest.name == "Bn_Spine_2")
			{
				evaluated = true;	
			}

			if (!evaluated && closest.name == "Bn_Clavical_L" || closest.name == "Bn_Arm_L" || closest.name == "Bn_Forearm_L" || closest.name == "Bn_Hand_L" || closest.name == "Bn_Index_L")
			{
				shotType = ShotType.TorsoLeft;
				evaluated = true;
			}
			if (!evaluated && closest.name == "Bn_Clavical_R" || closest.name == "Bn_Arm_R" || closest.name == "Bn_Forearm_R" || closest.name == "Bn_Hand_R" || closest.name == "Bn_Index_R")
			{
				shotType = ShotType.TorsoRight;
				evaluated = true;
			}

			if (!evaluated && closest.name == "Bn_Thigh_L" || closest.name == "Bn_Shin_L" || closest.name == "Bn_Foot_L" || closest.name == "Bn_Toe_L_nub")
			{
				shotType = ShotType.LegLeft;
				evaluated = true;
			}
			if (!evaluated && closest.name == "Bn_Thigh_R" || closest.name == "Bn_Shin_R" || closest.name == "Bn_Foot_R" || closest.name == "Bn_Toe_R_nub")
			{
				shotType = ShotType.LegRight;
				evaluated = true;
			}
			

			// Computed once; among the branches below, only the sign of the hips twist depends on
			// it.
			var isFront = IsFront(m_currentImpact);
			if (shotType == ShotType.HeadShot)
			{
				// Head hits get a light kick on the head (×0.1) and no twist.
				ApplyImpact(m_head, 0.1f);
			}
			// Arm-side and leg-side hits kick the limb on that side and twist the hips about y,
			// with the sign flipped between front and back. Right-side torso hits twist opposite
			// to left-side ones, while both leg sides use the left-torso signs.
			if (shotType == ShotType.TorsoRight)
			{
				ApplyImpact(m_rightArm, 0.25f);
				if (isFront)
				{
					m_body.twistForce.y = 5000f;
				}
				else
				{
					m_body.twistForce.y = -5000f;
				}
			}
			if (shotType == ShotType.TorsoLeft)
			{
				ApplyImpact(m_leftArm, 0.25f);
				if (isFront)
				{
					m_body.twistForce.y = -5000f;
				}
				else
				{
					m_body.twistForce.y = 5000f;
				}
			}
			if (shotType == ShotType.LegRight)
			{
				ApplyImpact(m_rightLeg, 0.3f);
				if (isFront)
				{
					m_body.twistForce.y = -5000f;
				}
				else
				{
					m_body.twistForce.y = 5000f;
				}
			}
			if (shotType == ShotType.LegLeft)
			{
				ApplyImpact(m_leftLeg, 0.3f);
				if (isFront)
				{
					m_body.twistForce.y = -5000f;
				}
				else
				{
					m_body.twistForce.y = 5000f;
				}
			}
		}
	}

	/// <summary>
	/// Use vector distance to best guess which body is hit from front and back.
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	private bool IsFront(Vector3 position)
	{
		var result = true;
		// Compares the hit point's distance to points 2.5 units above and below the hips along the
		// hips' own up axis; true when it is at least as close to the upper point. E.g. upright
		// hips at the origin and a hit at (0,1,0): 1.5 from up, 3.5 from down, so true.
		var body = m_body.rigidBody.transform;
		var origin = body.position;
		// Translate moves in the transform's local space, temporarily displacing the hips bone;
		// rotation is untouched.
		body.Translate(Vector3.up * 2.5f);
		var up = body.position;
		body.Translate(Vector3.down * 5f);
		var down = body.position;

		
		var distanceFromUp = Vector3.Distance(position, up);
		var distanceFromDown = Vector3.Distance(position, down);
		if (distanceFromDown < distanceFromUp)
		{
			result = false;
		}
		// The restore is required; without it the hips would stay 2.5 units below where they
		// started.
		body.position = origin;
		return result;
	}
	
	/// <summary>
	/// Triggers KickDoll on each of the six kickers, after EvaluateShot has filled their force
	/// fields.
	/// </summary>
	private void SendForce()
	{
		m_head.KickDoll();
		m_body.KickDoll();
		m_leftArm.KickDoll();
		m_leftLeg.KickDoll();
		m_rightArm.KickDoll();
		m_rightLeg.KickDoll();
	}

	/// <summary>
	/// Zeroes all four force vectors on every kicker.
	/// </summary>
	private void ResetForces()
	{
		m_body.kickForce = Vector3.zero;
		m_body.kickForceRandom = Vector3.zero;
		m_body.twistForce = Vector3.zero;
		m_body.twistForceRandom = Vector3.zero;

		m_head.kickForce = Vector3.zero;
		m_head.kickForceRandom = Vector3.zero;
		m_head.twistForce = Vector3.zero;
		m_head.twistForceRandom = Vector3.zero;

		m_rightLeg.kickForce = Vector3.zero;
		m_rightLeg.kickForceRandom = Vector3.zero;
		m_rightLeg.twistForce = Vector3.zero;
		m_rightLeg.twistForceRandom = Vector3.zero;

		m_leftLeg.kickForce = Vector3.zero;
		m_leftLeg.kickForceRandom = Vector3.zero;
		m_leftLeg.twistForce = Vector3.zero;
		m_leftLeg.twistForceRandom = Vector3.zero;

		m_leftArm.kickForce = Vector3.zero;
		m_leftArm.kickForceRandom = Vector3.zero;
		m_leftArm.twistForce = Vector3.zero;
		m_leftArm.twistForceRandom = Vector3.zero;

		m_rightArm.kickForce = Vector3.zero;
		m_rightArm.kickForceRandom = Vector3.zero;
		m_rightArm.twistForce = Vector3.zero;
		m_rightArm.twistForceRandom = Vector3.zero;


	}

	/// <summary>
	/// Based on the impact point evaluate which force to apply.
	/// </summary>
	private void EvaluateShot()
	{
		// On the ShootRagDoll path shotType is Impact here; the other cases write fixed preset
		// kick, random-range and twist vectors. Each listed case sets all four vectors on all six
		// kickers, so nothing from an earlier shot survives.
		switch (shotType)
		{
			case ShotType.None:
				{
				 	m_head.kickForce = Vector3.zero;
					m_head.kickForceRandom = Vector3.zero;
					m_head.twistForce = Vector3.zero;
					m_head.twistForceRandom = Vector3.zero;

					m_body.kickForce = Vector3.zero;
					m_body.kickForceRandom = Vector3.zero;
					m_body.twistForce = Vector3.zero;
					m_body.twistForceRandom = Vector3.zero;

					m_leftArm.kickForce = Vector3.zero;
					m_leftArm.kickForceRandom = Vector3.zero;
					m_leftArm.twistForce = Vector3.zero;
					m_leftArm.twistForceRandom = Vector3.zero;

					m_rightArm.kickForce = Vector3.zero;
					m_rightArm.kickForceRandom = Vector3.zero;
					m_rightArm.twistForce = Vector3.zero;
					m_rightArm.twistForceRandom = Vector3.zero;

					m_leftLeg.kickForce = Vector3.zero;
					m_leftLeg.kickForceRandom = Vector3.zero;
					m_leftLeg.twistForce = Vector3.zero;
					m_leftLeg.twistForceRandom = Vector3.zero;

					m_rightLeg.kickForce = Vector3.zero;
					m_rightLeg.kickForceRandom = Vector3.zero;
					m_rightLeg.twistForce = Vector3.zero;
					m_rightLeg.twistForceRandom = Vector3.zero;
				}
				break;
			// Clears all forces, then ApplyImpact gives the hips a full-strength push away from
			// the hit. EvaluateClosest then adds a limb kick and hips twist for the nearest body
			// part.
			case ShotType.Impact:
				{
				 	m_head.kickForce = Vector3.zero;
					m_head.kickForceRandom = Vector3.zero;
					m_head.twistForce = Vector3.zero;
					m_head.twistForceRandom = Vector3.zero;

					m_body.kickForce = Vector3.zero;
					m_body.kickForceRandom = Vector3.zero;
					m_body.twistForce = Vector3.zero;
					m_body.twistForceRandom = Vector3.zero;

					m_leftArm.kickForce = Vector3.zero;
					m_leftArm.kickForceRandom = Vector3.zero;
					m_leftArm.twistForce = Vector3.zero;
					m_leftArm.twistForceRandom = Vector3.zero;

					m_rightArm.kickForce = Vector3.zero;
					m_rightArm.kickForceRandom = Vector3.zero;
					m_rightArm.twistForce = Vector3.zero;
					m_rightArm.twistForceRandom = Vector3.zero;

					m_leftLeg.kickForce = Vector3.zero;
					m_leftLeg.kickForceRandom = Vector3.zero;
					m_leftLeg.twistForce = Vector3.zero;
					m_leftLeg.twistForceRandom = Vector3.zero;

					m_rightLeg.kickForce = Vector3.zero;
					m_rightLeg.kickForceRandom = Vector3.zero;
					m_rightLeg.twistForce = Vector3.zero;
					m_rightLeg.twistForceRandom = Vector3.zero;
					ApplyImpact(m_body, 1f);
					EvaluateClosest();
				}
				break;
			// Head preset: the hips receive the largest upward and forward push, with the legs
			// pushed apart along x.
			case ShotType.HeadShot:
				{
			 	m_head.kickForce = new Vector3(0f, 3500f, 0f);
				m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
				m_head.twistForce = new Vector3(-5000f, 0f, 0f);
				m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

				m_body.kickForce = new Vector3(0f, 35000f, 55000f);
				m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
				m_body.twistForce = new Vector3(5000f, 0f, 0f);
				m_body.twistForceRandom = new Vector3(5000f, 10000f, 0f);

				m_leftArm.kickForce = new Vector3(0f, 10000f, -5000f);
				m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
				m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
				m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

				m_rightArm.kickForce = new Vector3(0f, 10000f, -5000f);
				m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
				m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
				m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

				m_leftLeg.kickForce = new Vector3(5000f, 0f, 0f);
				m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 0f);
				m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
				m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

				m_rightLeg.kickForce = new Vector3(-5000f, 0f, 0f);
				m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
				m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
				m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.NeckShot:
				{
				 	m_head.kickForce = new Vector3(0f, -3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, 20000f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(5000f, 0f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 10000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 15000, -5000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 15000f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 0f, 0f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 0f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 0f, 0f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.TorsoLeft:
				{
					m_head.kickForce = new Vector3(0f, -3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, 50000f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(5000f, -500000f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 5000f, -10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 15000f, 5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 0f, 20000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, -20000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.TorsoRight:
				{
					m_head.kickForce = new Vector3(0f, -3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, -50000f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(5000f, 500000f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 5000f, 10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 15000f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 0f, -20000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, 20000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.StomachShot:
				{
				 	m_head.kickForce = new Vector3(0f, 3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0);

					m_body.kickForce = new Vector3(0f, -50000f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(50000f, 0f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 0f, 10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 0f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 20000f, -20000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, -20000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.PelvisShot:
				{
				 	m_head.kickForce = new Vector3(0f, 3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, -0f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(50000f, 0f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 5000f, 10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 5000f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 20000f, -20000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, -20000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.LegLeft:
				{
				 	m_head.kickForce = new Vector3(0f, 3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, -0f, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(50000f, 0f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 5000f, 10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 5000f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 20000f, 10000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, -60000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 0f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			case ShotType.LegRight:
				{
				 	m_head.kickForce = new Vector3(0f, 3500f, 0f);
					m_head.kickForceRandom = new Vector3(0f, 1000f, 0f) ;
					m_head.twistForce = new Vector3(-5000f, 0f, 0f);
					m_head.twistForceRandom = new Vector3(0f, 2000f, 0f);

					m_body.kickForce = new Vector3(0f, -10000, 50000f);
					m_body.kickForceRandom = new Vector3(0f, 10000f, 5000f);
					m_body.twistForce = new Vector3(50000f, 10000f, 0f);
					m_body.twistForceRandom = new Vector3(5000f, 1000f, 0f);

					m_leftArm.kickForce = new Vector3(0f, 5000f, 10000f);
					m_leftArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_leftArm.twistForce = new Vector3(0f, 0f, 0f);
					m_leftArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightArm.kickForce = new Vector3(0f, 5000f, -5000f);
					m_rightArm.kickForceRandom = new Vector3(0f, 5000f, 1000f);
					m_rightArm.twistForce = new Vector3(0f, 0f, 0f);
					m_rightArm.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_leftLeg.kickForce = new Vector3(5000f, 20000f, -60000f);
					m_leftLeg.kickForceRandom = new Vector3(2500f, 10000f, 5000f);
					m_leftLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_leftLeg.twistForceRandom = new Vector3(0f, 0f, 0f);

					m_rightLeg.kickForce = new Vector3(-5000f, 20000f, 10000f);
					m_rightLeg.kickForceRandom = new Vector3(1000f, 0f, 5000f);
					m_rightLeg.twistForce = new Vector3(0f, 0f, 0f);
					m_rightLeg.twistForceRandom = new Vector3(0f, 0f, 0f);
				}
				break;
			

		}
		// Spread and upward terms are added after the switch so they apply on top of every branch;
		// SpreadLegs and SpreadArms read the limb rigidbodies, so those must be set.
		SpreadLegs();
		SpreadArms();
		KickUp();
		// Only kickForce receives the spread terms; twist vectors keep what the branch set.
		m_leftLeg.kickForce += m_leftLegKick;
		m_rightLeg.kickForce += m_rightLegKick;
		m_leftArm.kickForce += m_leftArmKick;
		m_rightArm.kickForce += m_rightArmKick;
	}
}
