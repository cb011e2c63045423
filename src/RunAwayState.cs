/*
 * Sends an AI running to the escape waypoint that points most away from visible enemies. The
 * constructor scores the escape points. If one is reachable, it switches to running movement, sets
 * that point as the path target and takes the character off cover. Tick then reports true only
 * while the path controller is in transit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

internal class RunAwayState : AIState
{
	private AIController Owner;
	private PathController m_PathController;
	public RunAwayState(AIController _Owner)
	{
		Owner = _Owner;
		m_PathController = Owner.Owner.PathController;
		// An empty string means no escape point scored above zero, and the character then stays
		// put.
		string escapeWaypoint = (m_PathController != null) ? SelectEscapePoint() : string.Empty;
		if (m_PathController != null && escapeWaypoint != string.Empty)
		{
			m_PathController.SetMovementData("Run", true);
			m_PathController.SetTargetWaypoint(escapeWaypoint, false);
			(Owner.Owner as Character).SetOffCover();
		}
		IsAlertState = true;
	}

	public override bool Tick()
	{
		if (m_PathController != null)
		{
			return m_PathController.InTransit();
		}
		return false;
	}

	private string SelectEscapePoint()
	{
		string result = string.Empty;
		float bestScore = 0f;
		List<float> enemyAngles = new List<float>();
		AlertnessController alertnessController = Owner.Owner.AlertnessController;
		if (alertnessController != null)
		{
			foreach (KeyValuePair<string, AlertnessController.AwarenessEntry> entry in alertnessController.Awareness)
			{
				// Only awareness entries that are not fully covered and belong to the other side
				// add an enemy bearing.
				if (entry.Value.cover != Cover2.Value.Full)
				{
					InteractiveObject spotted = ScriptManager.Instance.SpawnedInstances[entry.Key];
					if (spotted.Hostile != Owner.Owner.Hostile)
					{
						enemyAngles.Add(Utils.GetAngleToPosition(Owner.transform.position, spotted.transform.position));
					}
				}
			}
		}
		foreach (string escapeWaypoint in ScriptManager.Instance.EscapeWaypoints)
		{
			List<Waypoint> path = WaypointManager.Instance.GetPath(Owner.Owner.PathController.CurrentWaypoint.Name, escapeWaypoint, (PathController.Segment)null);
			// Escape points with no path from the current waypoint are skipped.
			if (path == null || path.Count <= 0)
			{
				continue;
			}
			Vector3 waypointPosition = WaypointManager.Instance.GetWaypointPosition(escapeWaypoint);
			Vector3 offset = waypointPosition - Owner.transform.position;
			float escapeAngle = Utils.GetAngleToPosition(Owner.transform.position, waypointPosition);
			// Distance costs a little: a point 100 units away starts at 1 - 10000 * 0.00001 = 0.9.
			// A point about 317 units away drops below zero and, with no enemies seen, can never
			// beat the initial 0.
			float score = 1f - offset.sqrMagnitude * 1E-05f;
			foreach (float enemyAngle in enemyAngles)
			{
				// The bearing difference is wrapped into -180..180 so its absolute value is the
				// separation. For example, enemy 350 and escape 10 give 340, which wraps to -20
				// and adds 20 to the score.
				float angleDelta = enemyAngle - escapeAngle;
				if (angleDelta > 180f)
				{
					angleDelta -= 360f;
				}
				if (angleDelta < -180f)
				{
					angleDelta += 360f;
				}
				score += Math.Abs(angleDelta);
			}
			if (score > bestScore)
			{
				bestScore = score;
				result = escapeWaypoint;
			}
		}
		return result;
	}
}
