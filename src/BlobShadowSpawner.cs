/*
 * Spawns a blob shadow from a prefab as a child of this object and moves it to the child transform
 * named "Bn_Hips" every frame. After FadeOut it hides the shadow once enough real time has passed.
 */
using HfxCore;
using UnityEngine;

public class BlobShadowSpawner : MonoBehaviour
{

	public GameObject blobShadowPrefab;
	private GameObject m_BlobProjector;
	private Transform m_HipsTransform;
    [HideInInspector]
	public bool characterIsDead = false;
	private Transform[] m_Bones;
	public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	private float timeNow = 0.0f;
    /// <summary>
    /// Before FadeOut runs, timeNow stays 0 and this stays -1, so Update sees an elapsed value of
    /// 1; with the default two-key curve that does not exceed curve.length, and the shadow stays
    /// visible.
    /// </summary>
    private float timeOfDeath = -1;
	
	private void Awake()
	{
		if (m_BlobProjector == null && blobShadowPrefab != null)
        {
            m_BlobProjector = (GameObject)Instantiate(blobShadowPrefab, transform);
			m_BlobProjector.transform.position = Vector3.zero;
			m_BlobProjector.transform.rotation = new Quaternion(0.7f, 0f, 0f, 0.7f);
			m_Bones = gameObject.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < m_Bones.Length; ++i)
			{
				if (m_Bones[i].gameObject.name == "Bn_Hips")
				{
					m_HipsTransform = m_Bones[i];
					break;
				}
			}
		}
	}
	
	public void Update()
	{
		if (m_BlobProjector != null && m_HipsTransform != null)
        {
			m_BlobProjector.transform.position = m_HipsTransform.position;
		}

		if (characterIsDead)
		{
			// Real time is used here, so the delay does not change with Time.timeScale.
			timeNow = Time.realtimeSinceStartup;
		}
		
        // curve.length is the curve's key count, so the elapsed seconds are compared against that
        // count.
        if (m_BlobProjector != null && (timeNow - timeOfDeath) > curve.length)
		{
			m_BlobProjector.SetActive(false);
		}
    }
	
	private void OnDestroy()
    {
		UnityEngine.Object.Destroy(m_BlobProjector);
		m_BlobProjector = null;
	}

	public void FadeOut()
	{
		timeOfDeath = Time.realtimeSinceStartup;
		characterIsDead = true;
	}
}
