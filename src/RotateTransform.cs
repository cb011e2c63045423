using UnityEngine;

public class RotateTransform : MonoBehaviour {

	public Vector3 rotate = Vector3.zero;
	
	// Update is called once per frame
	void Update () {
		// The rotation is in degrees per second, independent of frame rate.
		transform.Rotate(rotate * Time.deltaTime);
	}
}
