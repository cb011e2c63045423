using System.Collections.Generic;
using UnityEngine;

public class LowNavwebHelper : NavwebHelper
{
	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		List<string> list = null;
		// When outpost spawn data exists, it takes precedence for every team. The dictionary
		// indexer throws if the team's outpost instance was never spawned.
		if (MultiplayerMissionData.Instance.OutpostSpawnPoints != null && MultiplayerMissionData.Instance.OutpostSpawnPoints.Length > 0)
		{
			string[] array;
			if (team == 0)
			{
				array = new string[3] { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base" };
			}
			else
			{
				array = new string[3] { "Red_Main_Base", "Red_L_Base", "Red_R_Base" };
			}
			// Lane 1 uses the left outpost, array[1]; any other lane uses the right outpost,
			// array[2].
			if (lane == 1)
			{
				if (ScriptManager.Instance.SpawnedInstances[array[1]].CurrentHitPoints > 0f)
				{
					list = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Left;
				}
				else
				{
					list = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Main_Left;
				}
			}
			else if (ScriptManager.Instance.SpawnedInstances[array[2]].CurrentHitPoints > 0f)
			{
				list = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Right;
			}
			else
			{
				list = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Main_Right;
			}
		}
		else if (team == MultiplayerManager.Instance.Team)
		{
			if (team == 0)
			{
				if (lane == 1)
				{
					list = MultiplayerMissionData.Instance.SpawnPoints[0].Left;
				}
				else
				{
					list = MultiplayerMissionData.Instance.SpawnPoints[0].Right;
				}
			}
			else if (lane == 1)
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[1].Left;
			}
			else
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[1].Right;
			}
		}
		else
		{
			// Without outpost data, non-local teams are routed by whether the enemy's outposts are
			// alive.
			return GetCheatSpawnPoint(team, lane);
		}
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// The two checks run in sequence, so when both match, the second assignment wins.
	/// </summary>
	private string GetCheatSpawnPoint(int team, int lane)
	{
		List<string> list = null;
		if (team == 0)
		{
			if (lane == 2 || MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") || !MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base"))
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[0].Right;
			}
			if (lane == 1 || !MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base"))
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[0].Left;
			}
		}
		else
		{
			if (lane == 1 || MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") || !MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base"))
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[1].Left;
			}
			if (lane == 2 || !MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base"))
			{
				list = MultiplayerMissionData.Instance.SpawnPoints[1].Right;
			}
		}
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Takes a lane rather than a spawn waypoint. It removes targets held by living AI units from a
	/// copy of that lane's assault list.
	/// </summary>
	public override string GetDestinationPoint(int team, int lane)
	{
		List<string> list;
		if (team == 0)
		{
			if (lane == 1)
			{
				list = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[0].Left.ToArray());
			}
			else
			{
				list = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[0].Right.ToArray());
			}
		}
		else if (lane == 1)
		{
			list = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[1].Left.ToArray());
		}
		else
		{
			list = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[1].Right.ToArray());
		}
		foreach (InteractiveObject value in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController component = value.GetComponent<MPBaseAIController>();
			if (value.CurrentHitPoints > 0f && component != null && list.Contains(component.DestinationWP))
			{
				list.Remove(component.DestinationWP);
			}
		}
		// Returns string.Empty when no free assault point remains.
		return (list.Count <= 0) ? string.Empty : list[Random.Range(0, list.Count)];
	}
}
