/*
 * Chooses spawn and destination waypoints for defensive AI, with team 0 treated as blue and any
 * other team value as red. GetSpawnPoint returns a random entry from a forward list while the
 * lane's outpost stands and forward spawning is asked for, and from a main-base list otherwise.
 * GetDestinationPoint passes the spawn waypoint to CheckCurrentBase to pick a waypoint set. It
 * then drops waypoints that living AI controllers already target, picks a side, and picks a point
 * by its number through ConvertWaypointsToPoints and GetRandomPointNonAdjacentPreferred.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefensiveNavwebHelper : NavwebHelper
{
	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		List<string> spawnPoints = null;
		// Teams other than the local MultiplayerManager team go to GetCheatSpawnPoint, which
		// applies the same outpost, lane and forward-spawn tests to the same lists.
		if (team == MultiplayerManager.Instance.Team)
		{
			if (team == 0)
			{
				// Lane 1 is the left lane, and every other lane value falls to the right-lane
				// branch. The forward list is used only when UseForwardSpawn is true and that
				// lane's outpost is alive.
				if (lane == 1)
				{
					if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") && UseForwardSpawn)
					{
						spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints;
					}
					else
					{
						spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftMainBaseSpawnPoints;
					}
				}
				else if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base") && UseForwardSpawn)
				{
					spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints;
				}
				else
				{
					spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightMainBaseSpawnPoints;
				}
			}
			else if (lane == 1)
			{
				// For red, lane 1 tests Red_L_Base but reads the Right lists, and other lanes read
				// the Left lists, while CheckCurrentBase maps red Left spawn points to Red_L_Base.
				if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base") && UseForwardSpawn)
				{
					spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints;
				}
				else
				{
					spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightMainBaseSpawnPoints;
				}
			}
			else if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") && UseForwardSpawn)
			{
				spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints;
			}
			else
			{
				spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftMainBaseSpawnPoints;
			}
		}
		else
		{
			return GetCheatSpawnPoint(team, lane, UseForwardSpawn);
		}
		// The integer Random.Range excludes its upper bound, so the index is always in range; on
		// an empty list it returns 0 and the indexer throws.
		return spawnPoints[Random.Range(0, spawnPoints.Count)];
	}

	/// <summary>
	/// Repeats the selection made for the local team in GetSpawnPoint, without the team check.
	/// </summary>
	private string GetCheatSpawnPoint(int team, int lane, bool UseForwardSpawn = true)
	{
		List<string> spawnPoints = null;
		if (team == 0)
		{
			if (lane == 1)
			{
				if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") && UseForwardSpawn)
				{
					spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints;
				}
				else
				{
					spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftMainBaseSpawnPoints;
				}
			}
			else if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base") && UseForwardSpawn)
			{
				spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints;
			}
			else
			{
				spawnPoints = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightMainBaseSpawnPoints;
			}
		}
		else if (lane == 1)
		{
			if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base") && UseForwardSpawn)
			{
				spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints;
			}
			else
			{
				spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightMainBaseSpawnPoints;
			}
		}
		else if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") && UseForwardSpawn)
		{
			spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints;
		}
		else
		{
			spawnPoints = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftMainBaseSpawnPoints;
		}
		return spawnPoints[Random.Range(0, spawnPoints.Count)];
	}

	public override string GetDestinationPoint(int team, string spawnWP)
	{
		List<string> freeWaypoints;
		string currentBase = CheckCurrentBase(team, spawnWP);
		if (team == 0)
		{
			if (currentBase == "Blue_L_Base")
			{
				// Each set is copied so the removals below leave the mission data untouched. A
				// left-outpost spawn maps to FrontBaseWaypoints and a right-outpost spawn to
				// MiddleBaseWaypoints.
				freeWaypoints = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.FrontBaseWaypoints);
			}
			else if (currentBase == "Blue_R_Base")
			{
				freeWaypoints = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.MiddleBaseWaypoints);
			}
			else
			{
				freeWaypoints = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.MainBaseWaypoints);
			}
		}
		else if (currentBase == "Red_L_Base")
		{
			freeWaypoints = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.FrontBaseWaypoints);
		}
		else if (currentBase == "Red_R_Base")
		{
			freeWaypoints = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.MiddleBaseWaypoints);
		}
		else
		{
			freeWaypoints = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.MainBaseWaypoints);
		}
		// Drops each waypoint that a living AI controller already heads for, removing one
		// occurrence per controller.
		foreach (InteractiveObject spawned in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController aiController = spawned.GetComponent<MPBaseAIController>();
			if (spawned.CurrentHitPoints > 0f && aiController != null && freeWaypoints.Contains(aiController.DestinationWP))
			{
				freeWaypoints.Remove(aiController.DestinationWP);
			}
		}
		List<string> leftWaypoints = new List<string>();
		List<string> otherWaypoints = new List<string>();
		for (int i = 0; i < freeWaypoints.Count; i++)
		{
			// Takes the name from the character before its first underscore to the end and looks
			// for an L, so "XL_05" gives "L_05" and counts as left. A name with no underscore, or
			// with one at index 0, makes Substring throw.
			if (freeWaypoints[i].Substring(freeWaypoints[i].IndexOf("_") - 1).Contains("L"))
			{
				leftWaypoints.Add(freeWaypoints[i]);
			}
			else
			{
				otherWaypoints.Add(freeWaypoints[i]);
			}
		}
		// An empty set gives null here rather than an empty string.
		if (freeWaypoints.Count == 0)
		{
			return null;
		}
		// The tie test uses integer division: 5 free with 2 left counts as a tie, and so does 1
		// free with 0 left.
		if (leftWaypoints.Count == freeWaypoints.Count / 2)
		{
			// The integer Random.Range(0, 1) can only return 0, so this takes leftWaypoints unless
			// that list is empty. The list chosen here is never empty because freeWaypoints is
			// not.
			List<string> chosenWaypoints = (Random.Range(0, 1) != 0 || leftWaypoints.Count == 0) ? otherWaypoints : leftWaypoints;
			return chosenWaypoints[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(chosenWaypoints))];
		}
		// Otherwise the larger side wins, and an even split goes to otherWaypoints.
		if (leftWaypoints.Count > otherWaypoints.Count)
		{
			return leftWaypoints[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(leftWaypoints))];
		}
		return otherWaypoints[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(otherWaypoints))];
	}

	/// <summary>
	/// Returns one number per name, in the same order, so an index into the result is also an index
	/// into the names. Parsing starts at the first digit 1 to 9, skipping leading zeros, so
	/// "WPG_0113" gives 113. A tail that is not a whole number parses to 0, and a name with no such
	/// digit makes Substring throw.
	/// </summary>
	private List<int> ConvertWaypointsToPoints(List<string> points)
	{
		List<int> waypointNumbers = new List<int>();
		for (int i = 0; i < points.Count; i++)
		{
			int result = default(int);
			int.TryParse(points[i].Substring(points[i].IndexOfAny("123456789".ToCharArray())), out result);
			waypointNumbers.Add(result);
		}
		return waypointNumbers;
	}

	/// <summary>
	/// Draws up to Count random indices and returns the first whose value has both value+1 and
	/// value-1 in the list, such as 5 in [4, 5, 6]. Draws can repeat, and if none hits, any random
	/// index is returned.
	/// </summary>
	private int GetRandomPointNonAdjacentPreferred(List<int> pointsAvaliable)
	{
		int candidateIndex = 0;
		for (int i = 0; i < pointsAvaliable.Count; i++)
		{
			candidateIndex = Random.Range(0, pointsAvaliable.Count);
			if (pointsAvaliable.Contains(pointsAvaliable[candidateIndex] + 1) && pointsAvaliable.Contains(pointsAvaliable[candidateIndex] - 1))
			{
				return candidateIndex;
			}
		}
		return Random.Range(0, pointsAvaliable.Count);
	}

	/// <summary>
	/// Names the base by list membership: the left forward list first, then the right forward list,
	/// and the main base otherwise, which also covers unknown waypoints.
	/// </summary>
	private string CheckCurrentBase(int team, string spawnWP)
	{
		string baseName;
		if (team == 0)
		{
			if (MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWP))
			{
				baseName = "Blue_L_Base";
			}
			else if (MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints.Contains(spawnWP))
			{
				baseName = "Blue_R_Base";
			}
			else
			{
				baseName = "Blue_Main_Base";
			}
		}
		else if (MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWP))
		{
			baseName = "Red_L_Base";
		}
		else if (MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints.Contains(spawnWP))
		{
			baseName = "Red_R_Base";
		}
		else
		{
			baseName = "Red_Main_Base";
		}
		return baseName;
	}
}
