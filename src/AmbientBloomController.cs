/*
 * Scene holder for the cubemap that AmbientBloom finds and binds.
 */
using UnityEngine;

public class AmbientBloomController : MonoBehaviour
{
	public Cubemap cubemap = null;
}
