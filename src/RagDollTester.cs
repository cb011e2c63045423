using UnityEngine;

/**
 * Class for testing of the ragdoll effect.
**/

public class RagDollTester : MonoBehaviour {

	RagDollManager m_manager;
	public GameObject impact;
	public float force = 10;

	// Use this for initialization

	void Start ()
	{
		// The ragdoll is only triggered in the editor, so a build with this component left on does
		// nothing.
		if (Application.isEditor)
		{
			m_manager = GetComponent<RagDollManager> ();
			if (m_manager && impact)
			{
				m_manager.Initialize();

				// Initialize runs first so the manager is set up before the ragdoll is activated
				// at the impact point.
				m_manager.ActivateRagDoll(impact.transform.position, force);
				
			}
		}
	}

}
