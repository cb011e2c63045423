/// <summary>
/// Gives flying AI one fixed spawn point and one fixed idle destination per team from mission data:
/// blue entries for team 0, red entries for any other team.
/// </summary>
public class FlyingNavwebHelper : NavwebHelper
{
	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		if (team == 0)
		{
			return MultiplayerMissionData.Instance.BlueFlyingNavInfo.SpawnPoint;
		}
		return MultiplayerMissionData.Instance.RedFlyingNavInfo.SpawnPoint;
	}

	public override string GetDestinationPoint(int team, string spawnWaypoint)
	{
		if (team == 0)
		{
			return MultiplayerMissionData.Instance.BlueFlyingNavInfo.IdleWaypoint;
		}
		return MultiplayerMissionData.Instance.RedFlyingNavInfo.IdleWaypoint;
	}
}
