/*
 * Child waypoint placed in the editor. It draws a small sphere and a line to Parent, registers
 * with WaypointManager against the shared BaseWPData.Count on Start, and then destroys its
 * GameObject.
 */
using UnityEngine;

public class SubWaypoint : BaseWPData
{
	[Tooltip( "Main WP. This waypoint will copy cover values and make a bidirectional link to the parent." )]
	public WaypointData Parent;

	private void OnDrawGizmos()
	{
		Draw( 0.15f );
		if( Parent != null )
		{
			Gizmos.DrawLine( transform.position, Parent.transform.position );
		}
	}
	private void Start()
	{
		WaypointManager.Instance.Register( this, BaseWPData.Count );
		
		Destroy( gameObject );
	}
}
