/*
 * Sinks a pooled dead model and hands it back to the swaper. Two seconds after the holder is
 * enabled it moves down one unit per second of ScriptManager delta time, and two seconds after
 * that Recycle returns its mesh renderers to the swaper, moves its other children to garbage and
 * deactivates it. SetSwaper must be called first, and outside multiplayer the component disables
 * itself on enable.
 */
using UnityEngine;

public class RagDollSinker : MonoBehaviour
{
	private float m_timer = 0;

	private RagDollSwaper swaper;

	private void Update()
	{
		if (Time.time > m_timer + 2) {
			transform.Translate(Vector3.down * 1 * ScriptManager.Instance.DeltaTime);

			if (Time.time > m_timer + 4) {
				Recycle ();
			}
		}
	}

	public void SetSwaper(RagDollSwaper swap)
	{
		swaper = swap;
	}

	private void Recycle()
	{
		transform.parent = swaper.transform;
		name = "recycled_dead_model";

		MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();

		for (int i=0,count=mrs.Length;i<count;i++)
		{		
			mrs [i].gameObject.transform.parent = swaper.transform;
			mrs [i].gameObject.SetActive(false); 
			mrs [i].name = "recycled_mesh_renderer"; 
		}

		for (int i=0,count = transform.childCount; i<count; i++)
		{
			// GetChild(0) is used on every pass because reparenting removes that child and shifts
			// the rest down.
			transform.GetChild(0).parent = swaper.garbage.transform;
		}

		gameObject.SetActive (false); 
	}

	private void OnEnable()
	{		
		m_timer = Time.time;
		if (MultiplayerManager.Instance != null)
		{
			m_timer = Time.time;
		}
		else
		{
			enabled = false;
		}
	}
}
