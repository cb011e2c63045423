using System.Collections.Generic;
using UnityEngine;

public class DefensiveNavwebHelper : NavwebHelper
{
	/// <summary>
	/// Picks a random spawn waypoint by team (0 or other) and lane (1 or other). A forward outpost
	/// list is used only when that outpost is alive and UseForwardSpawn is set; otherwise the
	/// main-base list is used.
	/// </summary>
	public override string GetSpawnPoint(int team, int lane, bool UseForwardSpawn)
	{
		List<string> list = null;
		// Only the local player's team takes this branch. Other teams go through
		// GetCheatSpawnPoint, which applies the same selection.
		if (team == MultiplayerManager.Instance.Team)
		{
			if (team == 0)
			{
				if (lane == 1)
				{
					if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") && UseForwardSpawn)
					{
						list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints;
					}
					else
					{
						list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftMainBaseSpawnPoints;
					}
				}
				else if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base") && UseForwardSpawn)
				{
					list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints;
				}
				else
				{
					list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightMainBaseSpawnPoints;
				}
			}
			else if (lane == 1)
			{
				if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base") && UseForwardSpawn)
				{
					// For the red team, lane 1 reads the Right lists and the other lane reads the
					// Left lists.
					list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints;
				}
				else
				{
					list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightMainBaseSpawnPoints;
				}
			}
			else if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") && UseForwardSpawn)
			{
				list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints;
			}
			else
			{
				list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftMainBaseSpawnPoints;
			}
		}
		else
		{
			return GetCheatSpawnPoint(team, lane, UseForwardSpawn);
		}
		// Random.Range with int bounds excludes the maximum, so any index is valid. An empty list
		// throws.
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Repeats the selection in GetSpawnPoint without the local-team check. UseForwardSpawn
	/// defaults to true.
	/// </summary>
	private string GetCheatSpawnPoint(int team, int lane, bool UseForwardSpawn = true)
	{
		List<string> list = null;
		if (team == 0)
		{
			if (lane == 1)
			{
				if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_L_Base") && UseForwardSpawn)
				{
					list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints;
				}
				else
				{
					list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftMainBaseSpawnPoints;
				}
			}
			else if (MultiplayerMission.SingletonInstance.OutpostAlive("Blue_R_Base") && UseForwardSpawn)
			{
				list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints;
			}
			else
			{
				list = MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightMainBaseSpawnPoints;
			}
		}
		else if (lane == 1)
		{
			if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_L_Base") && UseForwardSpawn)
			{
				list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints;
			}
			else
			{
				list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightMainBaseSpawnPoints;
			}
		}
		else if (MultiplayerMission.SingletonInstance.OutpostAlive("Red_R_Base") && UseForwardSpawn)
		{
			list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints;
		}
		else
		{
			list = MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftMainBaseSpawnPoints;
		}
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Chooses a target from the waypoint set of the base that spawnWP belongs to. A fresh copy is
	/// built each time, so removing entries never changes the shared mission data.
	/// </summary>
	public override string GetDestinationPoint(int team, string spawnWP)
	{
		List<string> list;
		string text = CheckCurrentBase(team, spawnWP);
		if (team == 0)
		{
			if (text == "Blue_L_Base")
			{
				list = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.FrontBaseWaypoints);
			}
			else if (text == "Blue_R_Base")
			{
				list = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.MiddleBaseWaypoints);
			}
			else
			{
				list = new List<string>(MultiplayerMissionData.Instance.BlueDefensiveNavInfo.MainBaseWaypoints);
			}
		}
		else if (text == "Red_L_Base")
		{
			list = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.FrontBaseWaypoints);
		}
		else if (text == "Red_R_Base")
		{
			list = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.MiddleBaseWaypoints);
		}
		else
		{
			list = new List<string>(MultiplayerMissionData.Instance.RedDefensiveNavInfo.MainBaseWaypoints);
		}
		// Drops targets already held by living AI units. Remove deletes only the first match, so a
		// name listed twice can stay available.
		foreach (InteractiveObject value in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController component = value.GetComponent<MPBaseAIController>();
			if (value.CurrentHitPoints > 0f && component != null && list.Contains(component.DestinationWP))
			{
				list.Remove(component.DestinationWP);
			}
		}
		List<string> list2 = new List<string>();
		List<string> list3 = new List<string>();
		for (int i = 0; i < list.Count; i++)
		{
			// Takes the text starting one character before the first underscore. For example,
			// "AL_3" yields "L_3", which counts as left. A name with no underscore makes the start
			// index -2, which throws.
			if (list[i].Substring(list[i].IndexOf("_") - 1).Contains("L"))
			{
				list2.Add(list[i]);
			}
			else
			{
				list3.Add(list[i]);
			}
		}
		// If every target is taken, the result is null.
		if (list.Count == 0)
		{
			return null;
		}
		if (list2.Count == list.Count / 2)
		{
			List<string> list4 = (Random.Range(0, 1) != 0 || list2.Count == 0) ? list3 : list2;
			return list4[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(list4))];
		}
		if (list2.Count > list3.Count)
		{
			return list2[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(list2))];
		}
		return list3[GetRandomPointNonAdjacentPreferred(ConvertWaypointsToPoints(list3))];
	}

	/// <summary>
	/// Parses the number starting at the first digit 1-9. For example, "WP_012" gives 12. A name
	/// with no such digit makes Substring(-1) throw. Unparseable text gives 0.
	/// </summary>
	private List<int> ConvertWaypointsToPoints(List<string> points)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < points.Count; i++)
		{
			int result = default(int);
			int.TryParse(points[i].Substring(points[i].IndexOfAny("123456789".ToCharArray())), out result);
			list.Add(result);
		}
		return list;
	}

	/// <summary>
	/// Makes up to Count random draws, returning the first index whose value has both value+1 and
	/// value-1 in the list. Otherwise it returns a plain random index. An empty list returns 0.
	/// </summary>
	private int GetRandomPointNonAdjacentPreferred(List<int> pointsAvaliable)
	{
		int num = 0;
		for (int i = 0; i < pointsAvaliable.Count; i++)
		{
			num = Random.Range(0, pointsAvaliable.Count);
			if (pointsAvaliable.Contains(pointsAvaliable[num] + 1) && pointsAvaliable.Contains(pointsAvaliable[num] - 1))
			{
				return num;
			}
		}
		return Random.Range(0, pointsAvaliable.Count);
	}

	/// <summary>
	/// Maps a spawn waypoint to a base name. Anything not found in the left or right forward lists
	/// counts as the main base.
	/// </summary>
	private string CheckCurrentBase(int team, string spawnWP)
	{
		string text;
		if (team == 0)
		{
			if (MultiplayerMissionData.Instance.BlueDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWP))
			{
				text = "Blue_L_Base";
			}
			else if (MultiplayerMissionData.Instance.BlueDefensiveNavInfo.RightSpawnPoints.Contains(spawnWP))
			{
				text = "Blue_R_Base";
			}
			else
			{
				text = "Blue_Main_Base";
			}
		}
		else if (MultiplayerMissionData.Instance.RedDefensiveNavInfo.LeftSpawnPoints.Contains(spawnWP))
		{
			text = "Red_L_Base";
		}
		else if (MultiplayerMissionData.Instance.RedDefensiveNavInfo.RightSpawnPoints.Contains(spawnWP))
		{
			text = "Red_R_Base";
		}
		else
		{
			text = "Red_Main_Base";
		}
		return text;
	}
}
