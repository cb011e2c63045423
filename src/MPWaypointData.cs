/*
 * Waypoint with per-team cover lists. It registers through the manager overload that copies cover
 * names. Its white gizmo turns blue, red or magenta when blue cover, red cover or both are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MPWaypointData : WaypointData
{
	public List< WaypointData > BlueCover;
	public List< WaypointData > RedCover;
	

	protected override void Register()
	{
		WaypointManager.Instance.Register( this, MPWaypointData.Count );
	}
	private void OnDrawGizmos()
	{
		Color Color = WaypointColor;

		if( WaypointColor == Color.white )
		{
			if( BlueCover.Count == 0 )
			{
                Color.r *= 0.33f;
				Color.g *= 0.33f;
			}
		
			if( RedCover.Count == 0 )
			{
				Color.g *= 0.33f;
				Color.b *= 0.33f;
			}
		
			if( BlueCover.Count == 0 )
			{
				Color.b = 1.0f;
			}
		
			if( RedCover.Count == 0 )
			{
				Color.r = 1.0f;
			}
		}
		
		
		DrawGizmo( Color );
	}
}
