/**
 * Class for modifying rigidbodies in a bonemodel of a character.
**/

using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// After activation it damps the rig's rigidbodies each frame through three states: FullVelocity,
/// Damping with a fading speed cap, and Off, which freezes the rig and disables the component. Call
/// Initiate before Activate, since Activate needs the bones and hips body that Initiate collects.
/// </summary>
public class VelocityLimiter : MonoBehaviour {

	public RagDollManager manager;
	/// <summary>
	/// Speed cap in the Damping state; SetMaxVelocity rewrites it each frame, so the inspector
	/// value survives only as m_iniMaxVelocity, stored on the first Initiate.
	/// </summary>
	public float maxVelocity = 12.5f;
	/// <summary>
	/// Seconds in FullVelocity before the ground check that can switch to Damping.
	/// </summary>
	public float fadeDelay = .6f;
	/// <summary>
	/// Seconds over which the speed cap falls linearly from its initial value to zero.
	/// </summary>
	public float fadeDuration = 4.0f;

	/// <summary>
	/// Start time of the current velocity fade; also the reference for ReleaseObstacleCheck and
	/// IsSleeping.
	/// </summary>
	float m_timer;

	[SerializeField] float m_iniMaxVelocity;

	VelocityState m_VState;

	public bool groundDamping = true;
	public float groundDampingDistance = .15f;
	/// <summary>
	/// Layer mask for ground raycasts; by default only layer 15.
	/// </summary>
	[SerializeField] LayerMask m_ground = 1 << 15;

	public bool reduceJitter = true;
	/// <summary>
	/// A bone that moves more than jitterDistance * deltaTime in one frame, that is faster than 2
	/// units per second by default, has its velocity eased toward zero.
	/// </summary>
	public float jitterDistance = 2.0f;
	
	/// <summary>
	/// Hips rigidbody found by name in GetBones; the height, distance and overspeed checks measure
	/// from it.
	/// </summary>
	[SerializeField]Rigidbody m_body;
	/// <summary>
	/// Minimum seconds between ground raycasts in DistanceFromGround.
	/// </summary>
	float m_evaluateDelay = .1f;
	float m_sleepDistance;
	float m_groundDistance;
	float m_lerpValue;
	float m_evaluateTimer;

	/// <summary>
	/// Hips height and position at activation, the baselines for HeightCheck and DistanceCheck.
	/// </summary>
	[SerializeField]float m_iniY;

	[SerializeField]Vector3 m_iniPos;

	[SerializeField]bool m_debug = false;

	/// <summary>
	/// Rigidbodies the checks act on; index 0 gets lighter damping and is skipped by the relax and
	/// descramble passes. The position lists are filled in the same order, so indices line up.
	/// </summary>
	public List<Rigidbody> m_bones = new List<Rigidbody>();

	/// <summary>
	/// Bone positions from the previous and current frame; their difference gives each bone's
	/// per-frame displacement.
	/// </summary>
	[SerializeField]List<Vector3> previousPositions = new List<Vector3>();
	[SerializeField]List<Vector3> currentPositions = new List<Vector3>();

	[SerializeField]bool m_obstaclesReleased;

	/// <summary>
	/// Colliders with their original radii at matching indices, so EvaluateScaling can grow each
	/// collider back from a small radius.
	/// </summary>
	[SerializeField]List<SphereCollider> s_colliders = new List<SphereCollider>();
	[SerializeField]List<CapsuleCollider> c_colliders = new List<CapsuleCollider>();
	[SerializeField]List<float> s_values = new List<float>();
	[SerializeField]List<float> c_values = new List<float>();

	/// <summary>
	/// Swapper and index used to bake this doll's mesh once it freezes.
	/// </summary>
	RagDollSwaper m_swaper;
	int m_currentDollIndex;

	public void SetSwaper(RagDollSwaper swap, int index){
		m_swaper = swap;
		m_currentDollIndex = index;
	}

	float lerpValue;

	/// <summary>
	/// Activation time; EvaluateVelocity waits 3 and 5 seconds from it before forcing state
	/// changes.
	/// </summary>
	float timer;

	bool initialized;

	/// <summary>
	/// Compared against Time.time before the airborne velocity reset in EvaluateVelocity; Activate
	/// sets it to the activation time.
	/// </summary>
	float maxTimer;


	/// <summary>
	/// Restarts the ragdoll: full velocity, the initial speed cap, physics back on for every bone,
	/// and fresh height, position and timing baselines.
	/// </summary>
	public void Activate(RagDollManager man)
	{
		manager = man;
		enabled = true;

		m_VState = VelocityState.FullVelocity;
		m_timer = Time.time;
		if (initialized) {
			maxVelocity = m_iniMaxVelocity;
		}
		
		// Compared directly with Time.time in DistanceFromGround; once play time exceeds this
		// value the next ground query raycasts at once.
		m_evaluateTimer = Random.Range (0, .5f);

	
		int max = m_bones.Count;

		for(int i = 0; i < max;++i)
		{
			// Undoes FreezeRagDoll, which made bones kinematic and non-colliding.
			if (m_bones [i].isKinematic) {
				m_bones[i].isKinematic = false;
			}
			if (!m_bones [i].detectCollisions) {
				m_bones[i].detectCollisions = true;
			}
		}

		// Iniy is used for comparing a height related limit, includes initiaal position comparison
		m_iniY = m_body.transform.position.y;
		m_iniPos = m_body.transform.position;

		m_obstaclesReleased = false;

		timer = Time.time;

		maxTimer = Time.time;

		// Seeds previousPositions so the first CombinedCheck has a baseline to measure
		// displacement against.
		JitterPrevious ();

	}
	/// <summary>
	/// Collects the bones and, on the first call only, stores the inspector speed cap so later
	/// activations can restore it after the fade has driven it down.
	/// </summary>
	public void Initiate()
	{
		GetBones ();
		if (!initialized) {
			initialized = true;
			m_iniMaxVelocity = maxVelocity;
		}
	}

	/// <summary>
	/// Gets the child colliders and shrinks them, not used at this moment
	/// </summary>

	void GetColliders()
	{
		// Collects all child sphere and capsule colliders, stores their radii at matching indices,
		// then shrinks each to 5%, so 0.2 becomes 0.01.
		SphereCollider[] sColliders = GetComponentsInChildren<SphereCollider>();
		CapsuleCollider[] cColliders = GetComponentsInChildren<CapsuleCollider>();
		s_colliders.Clear ();
		s_values.Clear ();
			int max = sColliders.Length;
		for(int i = 0; i < max;++i)
		{
			s_colliders.Add(sColliders[i]);
			s_values.Add(sColliders[i].radius);
			sColliders[i].radius = sColliders[i].radius * .05f;
		}
		c_colliders.Clear ();
		c_values.Clear ();
		max = cColliders.Length;
		for(int i = 0; i < max;++i)
		{
			c_colliders.Add(cColliders[i]);
			c_values.Add(cColliders[i].radius);
			cColliders[i].radius = cColliders[i].radius * .05f;
		}
	}

	/// <summary>
	/// Evaluates the scaling, not used at this moment
	/// </summary>
	void EvaluateScaling()
	{
		// keep colliders small in the first x milliseconds to limit jitter
		lerpValue = (Time.time - timer) / .5f;
		if (lerpValue > 1) {
			lerpValue = 1;
		}
		// Radii lerp from 0.005 to their stored value by lerpValue, the time since activation over
		// 0.5 s clamped at 1; after 0.25 s a 0.2 radius is 0.1025.
		int max = s_colliders.Count;
		for(int i = 0; i < max;++i)
		{
			s_colliders[i].radius = Mathf.Lerp(.005f, s_values[i], lerpValue);
		}
		max = c_colliders.Count;
		for(int i = 0; i < max;++i)
		{
			c_colliders[i].radius = Mathf.Lerp(.005f, c_values[i], lerpValue);
		}
	}

	// get all rigidbodies for later velocity modfications and contraints on acceleration
	void GetBones()
	{
		// Only active child rigidbodies are returned; three named helper objects are left out of
		// m_bones, but every rigidbody still adds a sleeps entry, so sleeps can be longer than
		// m_bones.
		Rigidbody[] bones = gameObject.GetComponentsInChildren<Rigidbody> ();
		m_bones.Clear ();
		sleeps.Clear ();
		int max = bones.Length;
		
		for(int i = 0 ; i < max; ++i)
		{
			if(bones[i].gameObject.name != "Roughcollision" && 
			   bones[i].gameObject.name != "Hlpr_Root" && 
			   bones[i].gameObject.name != "gun_inda_air")
			{
				m_bones.Add(bones[i]);
			}
			sleeps.Add(0);
			// m_body keeps its previous value if no rigidbody is named Bn_Hips.
			if(bones[i].name == "Bn_Hips")
			{
				m_body = bones[i];
			}
		}
	}

	/// <summary>
	/// LateUpdate is called once per frame after all the Update methods are called.
	/// </summary>
	void LateUpdate()
	{
		// Runs after all Update calls, so it sees the frame's positions; it stops once
		// EvaluateVelocity disables the component.
		CombinedCheck ();
	}

	/// <summary>
	/// Releases the obstacle check, used for specific rigs that have obstructions (Mole_Vo)
	/// </summary>
	void ReleaseObstacleCheck()
	{
		// Fires once, 0.05 s after m_timer; the flag is cleared only by Activate.
		if (Time.time > m_timer + .05f && !m_obstaclesReleased) {
			m_obstaclesReleased = true;
			manager.ResetObstacles();
		}
	}

	/// <summary>
	/// Combined check that handles the velocity control, modifies the jitter and evaluates all reduction routines
	/// </summary>
	void CombinedCheck()
	{
		// Fades the speed cap and advances the state machine before measuring movement.
		SetMaxVelocity ();
		
		EvaluateVelocity ();
		
		currentPositions.Clear ();
		int max = m_bones.Count;
		
		
		
		for(int i = 0; i < max; ++i)
		{
			currentPositions.Add(m_bones[i].position);
		}
		bool allAsleep = false;
		int asleepCount = 0;
		
		bool dismemberBool = false;
		float distanceToBones = 0;

		if (previousPositions != null && previousPositions.Count > 0) {
			max = previousPositions.Count;
			int dismemberCount = 0;
			for(int i = 0; i < max; ++i)
			{
				
				// Per-frame displacement; the thresholds below multiply speeds by deltaTime, so at
				// 0.02 s the sleep test allows under 0.0005 units.
				float d = Vector3.Distance(previousPositions[i], currentPositions[i]);
				
				if(d > jitterDistance * Time.deltaTime && reduceJitter)
				{
					m_bones[i].velocity = Vector3.Lerp(m_bones[i].velocity, Vector3.zero, Time.deltaTime);
				}
				
				// A bone counts as resting when physics has put it to sleep or it moved less than
				// 0.025 units per second; resting time accumulates and resets on movement.
				if(m_bones[i].IsSleeping() || d < .025f * Time.deltaTime)
				{
					sleeps[i] += Time.deltaTime;
				}else{
					sleeps[i] = 0;
				}
				
				if(sleeps[i] > m_sleepTreshold)
				{
					asleepCount ++;
				}
				
				// Bones more than one unit from the hips are stopped; a fifth such bone ends the
				// loop early and relaxes the rig, which also keeps asleepCount below max this
				// frame.
				float d2 = Vector3.Distance(m_body.transform.position, m_bones[i].transform.position);
				
				if(d2 > 1.0f)
				{
					m_bones[i].velocity = Vector3.zero;
					m_bones[i].angularVelocity = Vector3.zero;
					dismemberCount ++;
					if(dismemberCount > 4)
					{
						dismemberBool = true;
						break;
					}
				}
				
				// Any bone faster than 0.25 units per second (the first bone only if it moved over
				// one unit this frame) cuts hips velocity to a quarter, keeping a downward y, and
				// halves its spin.
				if(d > .25f * Time.deltaTime)
				{
					
					if((i == 0 && d > 1) || i != 0)
					{
						
						float yvel = m_body.velocity.y;
						
						Vector3 newVel = m_body.velocity;
						
						newVel = newVel * .25f;
						
						if(yvel < 0)
						{
							newVel.y = yvel;
						}
						
						m_body.velocity = newVel;
						
						m_body.angularVelocity = m_body.angularVelocity * .5f;
					}
				}
				
				// Frame-rate scaled drag: at deltaTime 0.02 the first bone keeps 99% of velocity
				// and 98% of spin, the others 97% and 90%.
				if(i == 0)
				{
					m_bones[i].velocity *= (1 - Time.deltaTime / 2f);
					
					m_bones[i].angularVelocity *= (1 - Time.deltaTime);
					
				}else{
					
					m_bones[i].velocity *= (1-  Time.deltaTime * 1.50f);
					
					m_bones[i].angularVelocity *= (1 - Time.deltaTime * 5f);
				}
				
				// Sum of bone-to-parent lengths, compared below with manager.bonesDistance to
				// detect a stretched rig.
				if(i != 0 && m_bones[i].gameObject.name != "Hlpr_Root")
				distanceToBones += Vector3.Distance(m_bones[i].transform.position, m_bones[i].transform.parent.position);
				
				// Called inside the per-bone loop, so these run once per bone each frame and their
				// damping compounds.
				DampGun();
				HeightCheck();
				DistanceCheck();
				
				ReleaseObstacleCheck();

				
				
			}
			
			// All bones resting switches to Off; the freeze happens in the next EvaluateVelocity.
			if(asleepCount == max)
			{
				allAsleep = true;
				
			}else{
				
				if(dismemberBool)
				{
					RelaxRig ();						
				}

				// A length gap over 0.75 eases non-root bones; over 2 it also stops them.
				float dif = Mathf.Abs(distanceToBones - manager.bonesDistance);

				if(dif > .75)
				{
					Descramble();
					
					if(dif > 2)
					{
				
						RelaxRig ();
					}
				}
				
			}
			
			if(previousPositions.Count > 0 && currentPositions.Count > 0){
				
				if(allAsleep)
				{
					m_VState = VelocityState.Off;
				}
				
			}
			
		}

		// Current positions become the baseline for the next frame.
		JitterPrevious ();
	
	}
	/// <summary>
	/// Resets the sleeps.
	/// </summary>
	void ResetSleeps()
	{
		int max = sleeps.Count;
		for(int i = 0; i < max;++i)
		{
			sleeps[i] = 0;
		}
	}

	/// <summary>
	/// Sets the max velocity.
	/// </summary>
	void SetMaxVelocity()
	{
		// Linear fade from the initial cap, restarted whenever m_timer moves: with 12.5 and 4 s,
		// one second in gives 9.375. Once it reaches zero or below it is no longer updated until
		// restored.
		if (maxVelocity > 0) {
			maxVelocity = (1.0f - ((Time.time - m_timer) / fadeDuration)) * m_iniMaxVelocity;
		}
	
	}
	/// <summary>
	/// Checks whether the rig is scrambled.
	/// </summary>
	void ScrambleCheck()
	{

		// Same stretch test as the end of CombinedCheck, run on its own.
		float distanceToBones = 0;
		
		int max = m_bones.Count;
		
		for(int i = 0; i < max; ++i)
		{
			if(i != 0 && m_bones[i].gameObject.name != "Hlpr_Root")
				distanceToBones += Vector3.Distance(m_bones[i].transform.position, m_bones[i].transform.parent.position);
		}
		
		float dif = Mathf.Abs(distanceToBones - manager.bonesDistance);
		
		if(dif > .75)
		{
			Descramble();
			
			if(dif > 2)
			{
				
				RelaxRig ();
			}
		}
	}


	/// <summary>
	/// Descramble movements that have no place in ragdolls
	/// </summary>
	void Descramble()
	{
		// Scales non-root velocities by 0.975 per call.
		int max = m_bones.Count;
		
		for(int i = 0; i < max; ++i)
		{
			if(i != 0)
			{
				m_bones[i].velocity = m_bones[i].velocity * .975f;
				m_bones[i].angularVelocity = m_bones[i].angularVelocity * .975f;
			}
		}
	}

	/// <summary>
	/// Checks the distance, and damps down horizontal movements
	/// </summary>
	void DistanceCheck()
	{
		// Beyond 7 units from the activation position, horizontal velocity is damped.
		float dist = Vector3.Distance(m_body.transform.position, m_iniPos);
		
		if(dist > 7)
		{	
			DampXZ();
		}
		
	}
	/// <summary>
	/// Damps the X Z movements, relaxes forward and sideways movements
	/// </summary>
	void DampXZ()
	{
		int max = m_bones.Count;
		for(int i = 0; i < max;++i)
		{
			if(m_bones[i])
			{
				// Keeps 95% of horizontal velocity and all vertical velocity; destroyed bones are
				// skipped.
				Vector3 vel = m_bones[i].velocity;
				Vector3 newVel = vel * .95f;
				
				newVel.y = vel.y;
				
				m_bones[i].velocity = newVel;
			}
		}
	}
	/// <summary>
	/// Remove all height related forces when limb is above initial height, this isn't the most accurate, but in correspondence with the DistanceCheck it works quite well due to the damping effect
	/// </summary>
	void HeightCheck()
	{
		// Above one unit over the activation height, upward motion of non-root bones is eased
		// toward zero.
		if (m_body.transform.position.y > m_iniY + 1) {
			KillYVelocity ();
		}
	}

	void KillYVelocity()
	{
		int max = m_bones.Count;


		for(int i = 0; i < max; ++i)
		{
	
			if(m_bones[i] && i != 0)
			{
				Vector3 newVel = m_bones[i].velocity;
				// Only rising velocity is reduced, by 5% per call; falling is left alone.
				if(newVel.y > 0){
				
					newVel.y = Mathf.Lerp(newVel.y,0, .05f);
				
				}
				
				m_bones[i].velocity = newVel;
				
			}
		}
	}
	/// <summary>
	/// Lets the limbs not forming the prime motion relax
	/// </summary>
	void RelaxRig()
	{
		int max = m_bones.Count;
		for(int i = 0; i < max; ++i)
		{
			// Stops all bones but the first, which keeps the main motion.
			if(m_bones[i] && i != 0)
			{
				
				m_bones[i].velocity = Vector3.zero;
				
				m_bones[i].angularVelocity = Vector3.zero;
				
			}
		}
	}
	/// <summary>
	/// Dampens the gun movement
	/// </summary>
	void DampGun()
	{
	}

	/// <summary>
	/// Reduces extreme velocity of the body by comparing distances recorded between currentPositions and previousPositions
	/// </summary>
	void ReduceExtremeVelocity()
	{
		// Standalone version of the hips overspeed cut in CombinedCheck, using the first bone's
		// displacement with a one unit per second threshold.
		if (previousPositions != null && previousPositions.Count > 0 && currentPositions != null && currentPositions.Count > 0) {
			float d = Vector3.Distance (previousPositions [0], currentPositions [0]);

			if(d > 1*Time.deltaTime)
			{

				float yvel = m_body.velocity.y; 
				
				Vector3 newVel = m_body.velocity;
				
				newVel = newVel * .25f;

				if(yvel < 0)
				{
					newVel.y = yvel;
				}

				m_body.velocity = newVel;

				m_body.angularVelocity = m_body.angularVelocity * .5f;

			}
		}
	}

	void DismemberCheck()
	{
		int dismemberCount = 0;
		
		int max = m_bones.Count;
		
		for(int i = 0; i < max;++i)
		{
			if(m_bones[i])
			{
				float distanceToBonesCenter = Vector3.Distance(m_body.transform.position, m_bones[i].transform.position);
				
				if(distanceToBonesCenter > 1.0f)
				{
					m_bones[i].velocity = Vector3.zero;
					m_bones[i].angularVelocity = Vector3.zero;
					
					dismemberCount++;
					if(dismemberCount > 4)
					{
						RelaxRig ();
						// Pushes i past max to leave the loop after relaxing the rig.
						i = max + 10;
					}
				}
			}
		}
	}

	void ResetVelocity()
	{
		// Returns to FullVelocity with the full cap and a fresh fade start.
		maxVelocity = m_iniMaxVelocity;			                 
		
		enabled = true;
		
		m_VState = VelocityState.FullVelocity;
		m_timer = Time.time;
	}

	float DistanceFromGround(Vector3 position)
	{
		float groundDistance = Mathf.Infinity;
		// Throttled: at most one raycast per m_evaluateDelay, shared by all callers, so other
		// calls return Infinity and fail every below-threshold test.
		if (Time.time > m_evaluateTimer) {
		
			Vector3 ray = position;

			Vector3 ray2 = position;

			// Linecast from 100 units above to 100 below the point; the result is the distance to
			// the first ground hit.
			ray.y += 100;
			
			ray2.y += -100;

			RaycastHit hit;

			if(Physics.Linecast(ray, ray2, out hit, m_ground))
			{					
				groundDistance = Vector3.Distance(hit.point, position);
			}

			m_evaluateTimer = Time.time + m_evaluateDelay;

		}
		return groundDistance;
	}

	/// <summary>
	/// Puts every bone to rest and takes it out of simulation and collision; Activate reverses
	/// this.
	/// </summary>
	void FreezeRagDoll()
	{
		int max = m_bones.Count;
		for(int i = 0; i < max;++i)
		{
			if(m_bones[i])
			{
				m_bones[i].velocity = Vector3.zero;
				m_bones[i].Sleep();
				m_bones[i].isKinematic = true;
				m_bones[i].detectCollisions = false;
			}  
		}
		
	}

	/// <summary>
	/// Standalone version of the jitter damping in CombinedCheck.
	/// </summary>
	void JitterCheck()
	{
		currentPositions.Clear ();
		int max = m_bones.Count;
		
		
		
		for(int i = 0; i < max; ++i)
		{
			currentPositions.Add(m_bones[i].position);
		}

		if (previousPositions != null && previousPositions.Count > 0) {
			max = previousPositions.Count;
			for(int i = 0; i < max; ++i)
			{
				
				float d = Vector3.Distance(previousPositions[i], currentPositions[i]);
				
				if(d > jitterDistance * Time.deltaTime && reduceJitter)
				{
					m_bones[i].velocity = Vector3.Lerp(m_bones[i].velocity, Vector3.zero, Time.deltaTime);
				}
			}
		}
	}

	void JitterPrevious()
	{
		previousPositions.Clear ();
		int max = m_bones.Count;
		for(int i = 0; i < max; ++i)
		{
			previousPositions.Add(m_bones[i].position);
		}
	}

	/// <summary>
	/// Seconds each bone has been resting, indexed like m_bones; a bone over m_sleepTreshold counts
	/// as asleep.
	/// </summary>
	[SerializeField]List<float> sleeps = new List<float>();

	[SerializeField]float m_sleepTreshold = .5f;
	/// <summary>
	/// Checks the sleeping state of the limbs;
	/// </summary>
	/// <returns><c>true</c> if this instance is sleeping; otherwise, <c>false</c>.</returns>
	bool IsSleeping()
	{
		// Waits one second after m_timer, then updates sleeps like CombinedCheck, so calling both
		// in one frame counts resting time twice. With no bones max is 0, and it returns true
		// without changing state.
		bool allAsleep = false;
		int max = m_bones.Count;
		int asleepCount = 0;

		if(Time.time > m_timer + 1f && previousPositions.Count > 0 && currentPositions.Count > 0 && m_bones.Count > 0)
		{
			for(int i = 0; i < max; ++i)
			{
				float d = Vector3.Distance(previousPositions[i], currentPositions[i]);
				
				if(m_bones[i].IsSleeping() || d < .025f * Time.deltaTime)
				{
					sleeps[i] += Time.deltaTime;
				}else{
					sleeps[i] = 0;
				}
				
				if(sleeps[i] > m_sleepTreshold)
				{
					asleepCount = asleepCount + 1;
				}
			}
			
		}

		
		if (asleepCount == max) {
			allAsleep = true;
		}
		
		if(previousPositions.Count > 0 && currentPositions.Count > 0){
			
			if(allAsleep)
			{
				m_VState = VelocityState.Off;
			}
			
		}
		
		return allAsleep;
	}
	/// <summary>
	/// Main routine for evaluating velocity over time, and to determine the state
	/// </summary>
	void EvaluateVelocity()
	{
		switch(m_VState)
		{
		case VelocityState.FullVelocity :
	
			// After fadeDelay seconds the fade restarts, and the rig switches to Damping if the
			// first bone is within one unit of ground; separately, after 3 s since activation,
			// being within 2 units also switches.
			float percent = (Time.time - m_timer) / fadeDelay;
			
			if(percent > 1)
			{
				m_timer = Time.time;

				if(DistanceFromGround(m_bones[0].transform.position) < 1f){
			
					m_VState = VelocityState.Damping;
				}
				
			}

			if(Time.time > timer + 3 && DistanceFromGround(m_bones[0].transform.position) < 2){
			
				m_VState = VelocityState.Damping;
			}
			
			break;
		case VelocityState.Damping :
			
			SetMaxVelocity();
			
			if(m_bones != null && m_bones.Count > 0)
			{
				int max = m_bones.Count;
				for(int i = 0; i < max; ++i)
				{
					
					// Frame-scaled drag keeps about 98% per frame at 0.02 s; bones above the
					// fading cap are stopped.
					m_bones[i].velocity *= (1 - Time.deltaTime * .95f);
					
					if(m_bones[i].velocity.magnitude > maxVelocity)
					{
						m_bones[i].velocity = Vector3.zero;
						m_bones[i].velocity = Vector3.Lerp(m_bones[i].velocity, Vector3.zero, Time.deltaTime);
					}
				}
			}

			// After 5 s since activation with the first bone within half a unit of ground, the rig
			// is frozen next frame.
			if(Time.time > timer + 5f && DistanceFromGround(m_bones[0].transform.position) < .5f){
			
				m_VState = VelocityState.Off;
			}
			
			break;
		case VelocityState.Off :
			// This freezes ragdolls that have come to rest
			FreezeRagDoll();
			enabled = false;
			if(m_swaper)m_swaper.BakeMesh(m_currentDollIndex);
			ResetSleeps();
			
			break;
		}
		
		if(m_VState != VelocityState.Off)
		{
			
			// Resets to FullVelocity only while Time.time is before maxTimer and the hips are more
			// than one unit above ground.
			if(m_body && Time.time < maxTimer && DistanceFromGround(m_body.transform.position) > 1)
			{					
				ResetVelocity();
			}
			
			if(m_bones != null && m_bones.Count > 0)
			{
				int max = m_bones.Count;
				for(int i = 0; i < max; ++i)
				{
					
					// lets the limbs touch the ground at floorGround damping distances away from the floor
					
					if(groundDamping && m_VState == VelocityState.Damping)
					{
						m_groundDistance = DistanceFromGround(m_bones[i].transform.position);
						
						if(m_groundDistance < groundDampingDistance)
						{
							// Near the ground, velocity is pulled toward zero more the closer the
							// bone is: at 0.03 units with the 0.15 default, a lerp of 0.8 leaves
							// 20%.
							m_lerpValue = 1 - (m_groundDistance / groundDampingDistance);
							
							m_bones[i].velocity = Vector3.Lerp(m_bones[i].velocity, Vector3.zero, m_lerpValue);
						}
					}
				}
			}
		}
	}
}
