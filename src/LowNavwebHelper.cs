/*
 * Chooses spawn and assault waypoints for AI. When mission data holds outpost spawn points,
 * GetSpawnPoint picks the lane's outpost list while that outpost has hit points and its main-base
 * list after that. Without that data it uses plain lane lists for the local team and
 * GetCheatSpawnPoint for the other team. GetDestinationPoint returns a random lane assault point
 * that no living AI already targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class LowNavwebHelper : NavwebHelper
{
	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		List<string> spawnPoints = null;
		// This branch runs for every team, local or not, and indexes OutpostSpawnPoints by team,
		// so team must be a valid index.
		if (MultiplayerMissionData.Instance.OutpostSpawnPoints != null && MultiplayerMissionData.Instance.OutpostSpawnPoints.Length > 0)
		{
			string[] outpostNames;
			if (team == 0)
			{
				outpostNames = new string[3] { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base" };
			}
			else
			{
				outpostNames = new string[3] { "Red_Main_Base", "Red_L_Base", "Red_R_Base" };
			}
			// Lane 1 uses the left outpost, outpostNames[1]; any other lane uses the right outpost,
			// outpostNames[2].
			if (lane == 1)
			{
				// Outpost state comes from the spawned instance's hit points, looked up by name,
				// not from OutpostAlive.
				if (ScriptManager.Instance.SpawnedInstances[outpostNames[1]].CurrentHitPoints > 0f)
				{
					spawnPoints = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Left;
				}
				else
				{
					spawnPoints = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Main_Left;
				}
			}
			else if (ScriptManager.Instance.SpawnedInstances[outpostNames[2]].CurrentHitPoints > 0f)
			{
				spawnPoints = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Right;
			}
			else
			{
				spawnPoints = MultiplayerMissionData.Instance.OutpostSpawnPoints[team].Main_Right;
			}
		}
		else if (team == MultiplayerManager.Instance.Team)
		{
			if (team == 0)
			{
				if (lane == 1)
				{
					spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[0].Left;
				}
				else
				{
					spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[0].Right;
				}
			}
			else if (lane == 1)
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[1].Left;
			}
			else
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[1].Right;
			}
		}
		else
		{
			return GetCheatSpawnPoint(team, lane);
		}
		// The chosen list must not be empty, since Random.Range(0, 0) returns 0 and the indexer
		// would throw.
		return spawnPoints[Random.Range(0, spawnPoints.Count)];
	}

	/// <summary>
	/// Reads the opposing team's outposts, and the second test overrides the first. For team 0,
	/// lane 1 gives Left, lane 2 gives Right until Red_R_Base falls and Left after that, and other
	/// lanes give Right while Red_R_Base stands and Left otherwise. Team 1 mirrors this with
	/// Blue_L_Base and the sides swapped. One of the two tests always passes, so spawnPoints is
	/// never null at the return.
	/// </summary>
	private string GetCheatSpawnPoint(int team, int lane)
	{
		List<string> spawnPoints = null;
		if (team == 0)
		{
			if (lane == 2 || MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") || !MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base"))
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[0].Right;
			}
			if (lane == 1 || !MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base"))
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[0].Left;
			}
		}
		else
		{
			if (lane == 1 || MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") || !MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base"))
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[1].Left;
			}
			if (lane == 2 || !MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base"))
			{
				spawnPoints = MultiplayerMissionData.Instance.SpawnPoints[1].Right;
			}
		}
		return spawnPoints[Random.Range(0, spawnPoints.Count)];
	}

	public override string GetDestinationPoint(int team, int lane)
	{
		List<string> freeAssaultPoints;
		if (team == 0)
		{
			if (lane == 1)
			{
				// Copies the lane list so the removals leave mission data unchanged. Lane 1 is
				// left and every other lane is right.
				freeAssaultPoints = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[0].Left.ToArray());
			}
			else
			{
				freeAssaultPoints = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[0].Right.ToArray());
			}
		}
		else if (lane == 1)
		{
			freeAssaultPoints = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[1].Left.ToArray());
		}
		else
		{
			freeAssaultPoints = new List<string>(MultiplayerMissionData.Instance.AssaultPoints[1].Right.ToArray());
		}
		// Removes points that a living AI controller already targets.
		foreach (InteractiveObject spawned in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController aiController = spawned.GetComponent<MPBaseAIController>();
			if (spawned.CurrentHitPoints > 0f && aiController != null && freeAssaultPoints.Contains(aiController.DestinationWP))
			{
				freeAssaultPoints.Remove(aiController.DestinationWP);
			}
		}
		// Returns an empty string when every point is taken.
		return (freeAssaultPoints.Count <= 0) ? string.Empty : freeAssaultPoints[Random.Range(0, freeAssaultPoints.Count)];
	}
}
