using UnityEngine;

public class VFXPingPongObject : MonoBehaviour
{
	// Position when the object is initialized, use it as a basepoint for the offset
	public Vector3	startPosition;
	
	// How much to add to the position
	public Vector3	offset		= new Vector3( 0.0f, 5.0f, 0.0f );

	// Speed of lerp
	[Range(0f, 100f)]
	public float	speed		= 1.0f;
	
	// Internal value
	private float m_lerpValue;

	/// <summary>
	/// Set up params
	/// </summary>
	void Start ()
	{
		// Record position
		startPosition = this.transform.position;
	}

	void Update ()
	{
		Pong();
	}
	
	private void Pong()
	{
		// Driven by Time.time, so objects with the same speed move in step. A full round trip
		// takes 2/speed seconds.
		m_lerpValue = Mathf.PingPong(Time.time * speed, 1.0f);

		// move from start to start+offset

		this.transform.position = Vector3.Lerp(startPosition, startPosition + offset, m_lerpValue);
	}
}
