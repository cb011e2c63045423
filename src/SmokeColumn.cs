/*
 * Grows the object's Y scale linearly from its starting value toward maxYScale over stretchTime
 * seconds, clamped between 1 and maxYScale.
 */
using UnityEngine;

public class SmokeColumn : MonoBehaviour {
	
	[Range(1.0f, 3.0f)]	
	public float maxYScale = 1.0f;
	
	public float stretchTime = 60.0f;
	
	private float m_StartingYScale = 1.0f;
	
	void Start() {
		m_StartingYScale = transform.localScale.y;
	}
	
	void Update() {
		Vector3 localScale = transform.localScale;
		
		// For example, a start of 1, a max of 3 and 60 s give about 0.033 per second.
		float scaleModifier = (maxYScale - m_StartingYScale) / stretchTime;
		
		localScale.y = Mathf.Clamp(localScale.y + Time.deltaTime * scaleModifier, 1.0f, maxYScale);
		transform.localScale = localScale;
	}
}
