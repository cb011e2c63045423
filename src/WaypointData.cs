/*
 * Editor-placed graph node that draws its sphere and lines to its Connections as gizmos. On Start
 * it calls the overridable Register, then destroys its GameObject, so only the manager's Waypoint
 * copy remains at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointData : BaseWPData
{
	[Tooltip( "Connect other waypoints by dragging them into this list." )]
	public List< WaypointData > Connections;
    public Color WaypointColor = Color.white;
	
	
	protected void DrawGizmo( Color color )
	{
        if (IsHighlighted())
        {
            Gizmos.color = new Color(1.0f, 0.85f, 0.2f);
        }
        else
        {
            Gizmos.color = color;
        }

		if( Connections != null && Connections.Count > 0 )
		{
			foreach( WaypointData item in Connections )
			{
				if( item != null )
				{
                    // The comparison's sign flips between A-to-B and B-to-A, so a two-way link
                    // draws as two lines offset in opposite directions.
                    Vector3 offset = new Vector3( 0, 0.05f * name.CompareTo( item.name ), 0);
					Gizmos.DrawLine( transform.position + offset, item.transform.position + offset );
				}
			}
		}
		
		Draw( 0.25f );
	}
	private void OnDrawGizmos()
	{
		DrawGizmo( WaypointColor );
	}
	
	protected virtual void Register()
	{
		WaypointManager.Instance.Register( this, WaypointData.Count );
	}
	private void Start()
	{
		Register();
		
		Destroy( gameObject );
	}

    private bool IsHighlighted()
    {
        return false;
    }
}
