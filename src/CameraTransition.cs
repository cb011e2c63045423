/*
 * Moves the main camera through a chain of target cameras, one per AccelerationCurve. Play hides
 * the targets, resets the curves and hands rendering to OverrideCamera. UpdateTransition, called
 * each frame, lerps Camera.main toward the current target with the curve's running total as the
 * factor.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CameraTransition
{
	public Camera OverrideCamera;
	public List<Camera> Cameras;
	public List<AccelerationCurve> Transitions;

	float m_CameraTransitionPct;
	int m_TransitionIndex;
	bool m_Backward;

	/// <summary>
	/// A plain serializable class gets no Unity messages, so this runs only through Play.
	/// </summary>
	void Awake()
	{
		foreach(Camera cam in Cameras)
		{
			cam.gameObject.SetActive(false);
		}
		OverrideCamera.enabled = false;
	}

	public void Play()
	{
		Awake();

		m_Backward = false;
        
		// Reset all the transition timers
		foreach(AccelerationCurve curve in Transitions)
		{
			curve.Reset();
		}
		m_TransitionIndex = 0;
		m_CameraTransitionPct = 0.0f;

		// Start our caching camera
        if(Camera.main != null)
        {
		// Copies the main camera's pose component by component into the override camera.
		OverrideCamera.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		OverrideCamera.transform.rotation = new Quaternion(Camera.main.transform.rotation.x, Camera.main.transform.rotation.y, Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);
		
			// Hand over from the main camera to the override camera
		Camera.main.enabled = false;
            }
		OverrideCamera.gameObject.SetActive(true);
		OverrideCamera.enabled = true;
	}

	public bool Expired()
	{
		return (m_Backward) && (!(m_TransitionIndex < Transitions.Count));
	}

	public void Deactivate()
	{
		OverrideCamera.gameObject.SetActive(false);
		OverrideCamera.enabled = false;
	}

	public bool UpdateTransition()
	{
		if(Transitions == null || Transitions.Count == 0)
        {
            return false;
        }

		if(m_TransitionIndex < Transitions.Count)
		{
			// At most one finished curve is skipped per call.
			if (!(Transitions[m_TransitionIndex].IsRunning()))
			{
				m_TransitionIndex++;
			} 
		}

		if(m_TransitionIndex < Transitions.Count)
		{
			// Lerp clamps the factor to 0–1. Lerping from the current pose each frame also makes
			// the approach speed up.
			m_CameraTransitionPct = Transitions[m_TransitionIndex].SpendTime(Time.deltaTime);

			// Cameras is indexed by transition index, so it needs an entry for each curve.
			Quaternion rot = Quaternion.Lerp(Camera.main.transform.rotation, Cameras[m_TransitionIndex].transform.rotation, m_CameraTransitionPct);
			Camera.main.transform.rotation = rot;

			Vector3 pos = Vector3.Lerp(Camera.main.transform.position, Cameras[m_TransitionIndex].transform.position, m_CameraTransitionPct);
			Camera.main.transform.position = pos;
		}
		else
		{
			// Returns false once every curve has finished, or when there are no curves.
			return false;
		}
		return true;
	}
}
