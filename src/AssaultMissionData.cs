/*
 * Holds inspector-authored settings for an assault mission. These cover the spawn script asset,
 * duration, per-resource kill targets, the camera, the first-person dummy's placement and wave
 * timing. It is marked serializable so Unity stores it as data, and its Build override performs no
 * work for this type.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AssaultMissionData : MissionData
{
	public enum DummyState
	{
		Standing,
		Crouched
	}

	public TextAsset SpawnScript;

	[Tooltip("Mission duration, in seconds.")]
	[Space]
	public float MissionDuration;

	[Tooltip("Required amount of kills for each resource for mission success.")]
	public List<int> MissionTarget;

	[Tooltip("Camera vantage point used for this mission.")]
	public string CameraName;

	[Tooltip("Model to spawn for 1st person perspective. He won't be seen by the camera.")]
	public string DummyModel;

	[Tooltip("Spawn Waypoint for dummy model")]
	public string DummyWaypoint;

	[Tooltip("Spawn Angle for dummy model")]
	public float DummyInitialAngle;

	[Tooltip("Pops golden bullet & mission reward screen as soon as the required amount of kills is met.")]
	public bool SuccessOnTargetMet = true;

	[Tooltip("Trigger the additional spawns once that many resources have been loaded. For multiple resources, only put the last one.")]
	public int EarlySpawnMask = 1;

	[Tooltip("Maximum waiting time for next wave after clearing a wave early")]
	public float FastForwardDelay = 2.0f;

	public override void Build()
	{
	}
}
