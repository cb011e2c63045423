/*
 * Counts each waypoint component as it wakes and draws a sphere gizmo at its position.
 */
using UnityEngine;

public class BaseWPData : MonoBehaviour
{
	public static int Count;

    protected void Draw(float radius)
    {
        Gizmos.DrawSphere(transform.position, radius);
    }
	
	private void Awake()
	{
		++Count;
	}
}
