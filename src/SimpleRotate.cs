/*
 * Spins its transform each frame by speed in degrees per second, scaled by frame time.
 */
using UnityEngine;
/****************************************************************
* Class for rotating objects
****************************************************************/
public class SimpleRotate : MonoBehaviour {

	public Vector3 speed;

	void Update () {
		transform.Rotate (speed * Time.deltaTime);
	}
}
