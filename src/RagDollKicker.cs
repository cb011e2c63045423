/*
 * Each KickDoll call pushes a rigidbody with one randomized force and torque, taking the rigidbody
 * from this object on first use when none is assigned.
 */
using System;
using UnityEngine;

public class RagDollKicker : MonoBehaviour
{
	public Rigidbody rigidBody;

	public Vector3 kickForce;
	public Vector3 kickForceRandom;
	public Vector3 twistForce;
	public Vector3 twistForceRandom;
	
	
	Vector3 m_randomForce;
	Vector3 m_currentForce;
	Vector3 m_randomTorque;
	Vector3 m_currentTorque;

	/// <summary>
	/// Each axis is offset uniformly within plus or minus rnd, e.g. ini.x 10 and rnd.x 2 give 8 to
	/// 12.
	/// </summary>
	Vector3 RandomVector3(Vector3 ini, Vector3 rnd)
	{
		Vector3 result = Vector3.zero; 
		result.x = UnityEngine.Random.Range(-rnd.x, rnd.x);
		result.y = UnityEngine.Random.Range(-rnd.y, rnd.y);
		result.z = UnityEngine.Random.Range(-rnd.z, rnd.z);
		Vector3 ranvec = ini + result;
		return ranvec;
	}
	
	public void KickDoll()
	{
		if (rigidBody) 
		{
			m_currentForce = RandomVector3(kickForce, kickForceRandom);
			m_currentTorque = RandomVector3(twistForce, twistForceRandom);
			rigidBody.AddForce(m_currentForce);
			rigidBody.AddTorque(m_currentTorque);
		}
		else 
		{
			// The call recurses only once a rigidbody is found, so with none it simply returns.
			rigidBody = this.GetComponent<Rigidbody>();
			if(rigidBody)
			{
				KickDoll();
			}
		}
	}
}
