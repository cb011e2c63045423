/*
 * Each frame, while this object has a parent, puts the main camera at this object and turns it
 * toward the parent. The turn factor grows from zero with time since the parent last changed,
 * scaled by RotationSpeed.
 */
using UnityEngine;

public class CameraTracker : MonoBehaviour 
{
	Transform m_Parent;
	float m_LerpTimer;
	public float RotationSpeed;

    void Update()
    {
		if(transform.parent != null)
        {
			m_LerpTimer += Time.deltaTime;
			if(transform.parent != m_Parent)
            {
				m_Parent = transform.parent;
				m_LerpTimer = 0.0f;
			}

            Camera.main.transform.position = transform.position;
			Camera.main.transform.forward = Vector3.Lerp(Camera.main.transform.forward, transform.parent.position - transform.position, m_LerpTimer * RotationSpeed);
        }
    }
}
