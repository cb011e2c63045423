/*
 * While selected in the editor, this refreshes MeshCropper's world-space bounds corners from the
 * transform and draws the box as a green wireframe.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshCropperGizmo : MeshCropper 
{
	private void OnDrawGizmosSelected()
	{
		m_BoundsMin = transform.position - transform.rotation * (transform.localScale / 2.0f);
		m_BoundsMax = transform.position + transform.rotation * (transform.localScale / 2.0f);

		//Effect bounds
		Gizmos.color	= Color.green;
		Gizmos.matrix	= transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}
}
