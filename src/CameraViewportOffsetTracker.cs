/*
 * Each frame sets the global shader vector _ViewportOffset to how far the world origin's viewport
 * position has moved since Awake recorded its starting position.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraViewportOffsetTracker : MonoBehaviour
{
	Vector3 m_CurrentScreenPos;
	Vector3 m_InitialScreenPos;

	Camera m_Camera;

	private void Init()
	{
		m_Camera = GetComponent<Camera>();
		m_CurrentScreenPos = Vector3.zero;
		m_InitialScreenPos = m_Camera.WorldToViewportPoint(Vector3.zero);
	}

	void Awake()
	{
		Init();
	}

	void Update()
	{
		m_CurrentScreenPos = m_Camera.WorldToViewportPoint(Vector3.zero);

		Shader.SetGlobalVector("_ViewportOffset", m_CurrentScreenPos - m_InitialScreenPos);
	}
}
