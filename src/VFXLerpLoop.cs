using UnityEngine;

public class VFXLerpLoop : MonoBehaviour
{
	// Position when the object is initialized, use it as a basepoint for the offset
	public Vector3 startPosition;

	// How much to add to the position
	public Vector3 offset = new Vector3(0.0f, 5.0f, 0.0f);

	// Speed of lerp
	[Range(0.0f, 100.0f)]
	public float speed = 1.0f;

	// Internal value
	private float m_lerpValue;

	// Use this for initialization
	void Start()
	{
		// Record position
		startPosition = this.transform.position;

		m_lerpValue = 0f;
	}

	void OnEnable()
	{
		// On first enable this runs before Start. Later enables restart from the recorded
		// startPosition, not from the current position.
		m_lerpValue = 0f;
	}

	// Update is called once per frame
	void Update()
	{
		Lerp();
	}

	/// <summary>
	/// Lerp linearly back and forth
	/// </summary>
	private void Lerp()
	{
		m_lerpValue += Time.deltaTime * speed;

		// Snaps back to the start every cycle. One cycle lasts 1/speed seconds, so speed 2 gives
		// 0.5 s.
		if (m_lerpValue > 1.0f)
		{
			m_lerpValue = 0;
		}

		// move from start to start+offset
		this.transform.position = Vector3.Lerp(startPosition, startPosition + offset, m_lerpValue);
	}
}
