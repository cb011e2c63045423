using UnityEngine;

/// <summary>
/// Base class whose methods all return null; subclasses supply the waypoint names.
/// </summary>
public class NavwebHelper
{
	// Get the spawn waypoint for a team and lane.
	public virtual string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		// Null means no spawn waypoint.
		return null;
	}

	// Get the destination waypoint for a team and lane.
	public virtual string GetDestinationPoint(int team, int lane)
	{
		// Null means no destination waypoint.
		return null;
	}

	// Get the destination waypoint for a team from a spawn waypoint.
	public virtual string GetDestinationPoint(int team, string spawnWP)
	{
		// Null means no destination for the given spawn waypoint.
		return null;
	}
}
