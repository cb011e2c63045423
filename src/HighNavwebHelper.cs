/*
 * Pairs each team's high spawn points with its assault points by index. A spawn point is offered
 * only while no living AI heads for its paired assault point, and the destination for a spawn
 * point is the assault point at the same index.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighNavwebHelper : NavwebHelper
{
	private List<string> GetSpawnPoints(int team)
	{
		return MultiplayerMissionData.Instance.SpawnPoints[team].High;
	}

	private List<string> GetAssaultPoints(int team)
	{
		return MultiplayerMissionData.Instance.AssaultPoints[team].High;
	}

	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		List<string> spawnPoints = GetSpawnPoints(team);
		List<string> assaultPoints = GetAssaultPoints(team);
		List<string> freeSpawnPoints = new List<string>(spawnPoints.ToArray());
		foreach (InteractiveObject spawned in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController aiController = spawned.GetComponent<MPBaseAIController>();
			if (!(spawned.CurrentHitPoints > 0f) || !(aiController != null))
			{
				continue;
			}
			// Indexes spawnPoints with the assaultPoints index, so the spawn list must be at least
			// as long as the assault list.
			for (int i = 0; i < assaultPoints.Count; i++)
			{
				if (assaultPoints[i] == aiController.DestinationWP)
				{
					freeSpawnPoints.Remove(spawnPoints[i]);
				}
			}
		}
		// Returns an empty string when every spawn point is taken.
		return (freeSpawnPoints.Count > 0) ? freeSpawnPoints[Random.Range(0, freeSpawnPoints.Count)] : string.Empty;
	}

	public override string GetDestinationPoint(int team, string spawnWP)
	{
		List<string> spawnPoints = GetSpawnPoints(team);
		List<string> assaultPoints = GetAssaultPoints(team);
		for (int i = 0; i < spawnPoints.Count; i++)
		{
			if (spawnPoints[i] == spawnWP)
			{
				return assaultPoints[i];
			}
		}
		// An unknown spawn waypoint gives an empty string.
		return string.Empty;
	}
}
