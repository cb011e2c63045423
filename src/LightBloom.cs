/*
 * A billboard that hides its renderer when a ray toward the camera manager hits a collider other
 * than the main camera's child MeshCollider. If the ray hits nothing, the renderer is shown.
 */
using HfxGraphics.Utils;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LightBloom : Billboard
{
	private MeshRenderer m_MeshRenderer;

	private void Start()
	{
		m_MeshRenderer = GetComponent<MeshRenderer>();
	}

	protected override void Update()
	{
		base.Update();
		if (m_MeshRenderer != null)
		{
			MeshCollider cameraCollider = CameraManager.Instance.main.GetComponentInChildren<MeshCollider>();
			// Without such a collider, the renderer's enabled state is left as it was.
			if (cameraCollider != null)
			{
				RaycastHit hitInfo = default(RaycastHit);
				Ray ray = new Ray(base.transform.position, CameraManager.Instance.transform.position - base.transform.position);
				bool occluded = Physics.Raycast(ray, out hitInfo);
				if (occluded && hitInfo.collider.gameObject == cameraCollider.gameObject)
				{
					occluded = false;
				}
				m_MeshRenderer.enabled = !occluded;
			}
		}
	}
}
