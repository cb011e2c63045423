using UnityEngine;

public class VFXLerpOnceObject : MonoBehaviour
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

	/// <summary>
	/// Set up params
	/// </summary>
	void Start()
	{
		// Record position
		startPosition = this.transform.position;

		m_lerpValue = 0f;
	}

	/// <summary>
	/// Reset lerp when enabled
	/// </summary>
	void OnEnable()
	{
		// Re-enabling plays the move again from the recorded startPosition.
		m_lerpValue = 0f;
	}

	void Update()
	{
		Lerp();
	}

	private void Lerp()
	{
		m_lerpValue += Time.deltaTime * speed;

		// Clamped to 1 so the last frame lands exactly on start+offset. It disables itself only
		// after that position is written.
		if (m_lerpValue > 1.0f)
		{
			m_lerpValue = 1.0f;

			this.enabled = false;
		}

		// move from start to start+offset
		this.transform.position = Vector3.Lerp(startPosition, startPosition + offset, m_lerpValue);
	}
}
