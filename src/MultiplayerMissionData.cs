#define USE_DEBUG_VANTAGE

using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiplayerMissionData : MissionData, ISingleton
{
	[System.Serializable]
	public class OutpostSpawnWaypoints
	{
		public List<string> Left;
		public List<string> Right;
		public List<string> Main_Left;
		public List<string> Main_Right;
	}

	[System.Serializable]
	public class WaypointsOfInterest
	{
		public List<string> Left;
		public List<string> Right;
		public List<string> High;
	}

	[System.Serializable]
	public class FunnelPointsPair
	{
		// 0 is closest to Blue, 1 is closest to Red
		public string[] Waypoints;

		public string GetFunnelPoint(string runner, int team, int lane, ref int previousFunnel, int nodesDistance, int seed)
		{
			Random.InitState(seed);

			int blueCount = 0;
			int redCount = 0;

			// adjust funnel point based on runner
			float laneZ = lane == 1 ? 
				ScriptManager.Instance.SpawnedInstances["Blue_L_Base"].transform.position.z 
				: ScriptManager.Instance.SpawnedInstances["Blue_R_Base"].transform.position.z;
			

			// find if we have more blue or red player units on either side of the runner
			List<InteractiveObject> spawnedUnits = MultiplayerMission.SingletonInstance.GetSpawnedUnits(team, false);
			for (int i = 0; i < spawnedUnits.Count; i++)
			{
				UnitCard unitCard = spawnedUnits[i].GetDeploymentCard() as UnitCard;
				if (unitCard != null)
				{
					if (spawnedUnits[i].Name != runner)
					{
						MPBaseAIController controller = spawnedUnits[i].AIController as MPBaseAIController;
						if (controller != null && controller.Lane == lane)
						{
							if (spawnedUnits[i].transform.position.z < laneZ)
							{
								++blueCount;
							}
							else
							{
								++redCount;
							}
						}
					}
				}
			}

			int result = 0;
			if (blueCount == redCount)
			{
				// even number, default to last chosen value if it exist, or randomize
				if (previousFunnel >= 0)
				{
					result = previousFunnel;
				}
				else
				{
					result = Random.Range(0, 2);
				}
			} 
			else if (blueCount > redCount)
			{
				// pick closest to red
				result = 1;
			}
			// result defaults to 0, which is closest to blue
			
			// update previous funnel
			previousFunnel = result;

			string waypoint = Waypoints[result];

			// move the given number of nodes away from the funnel point
			Waypoint baseWaypoint = WaypointManager.Instance.Graph[Waypoint.CalculateCRC(waypoint)];
			for (int i = 0; i < nodesDistance; ++i)
				baseWaypoint = WaypointManager.Instance.Graph[baseWaypoint.Connections[Random.Range(0, baseWaypoint.Connections.Count)].NextWP];
			return baseWaypoint.Name;
		}
	}

	[System.Serializable]
	public class MineGroup
	{
		public List<string> Waypoints;
	}

	[System.Serializable]
	public class MinePointsData
	{
		public List<MineGroup> Left;
		public List<MineGroup> Right;
	}

	[System.Serializable]
	public class FlyingNavPointInfo
	{
		[Tooltip("Which waypoint to spawn at before navigating to the idle waypoint")]
		public string SpawnPoint;
		[Tooltip("Which waypoint to navigate to when no target is found")]
		public string IdleWaypoint;
		[Tooltip("List of available vantage points to navigate through")]
		public List<string> VantageAssaultPoints;
	}

	[System.Serializable]
	public class DefensiveNavInfo
	{
		[Tooltip("List of waypoints to spawn at before navigating to the a base-close waypoints")]
		public List<string> LeftSpawnPoints;
		[Tooltip("List of waypoints to spawn at before navigating to the a base-close waypoints")]
		public List<string> RightSpawnPoints;
		[Tooltip("If the left outpost destroyed,spawn from a left main base spawn point ")]
		public List<string> LeftMainBaseSpawnPoints;
		[Tooltip("If the right outpost destroyed,spawn from a right main base spawn point ")]
		public List<string> RightMainBaseSpawnPoints;
		[Tooltip("List of waypoints to navigate to Main base waypoints.logistics Expert or engineer can start to work")]
		public List<string> MainBaseWaypoints;
		[Tooltip("List of waypoints to navigate to Middle base waypoint.logistics Expert or engineer can start to work")]
		public List<string> MiddleBaseWaypoints;
		[Tooltip("List of waypoints to navigate to Front base waypoint.logistics Expert or engineer can start to work")]
		public List<string> FrontBaseWaypoints;
	}

	[System.Serializable]
	public class TierSpawn
	{
		public List<string> Names;
	}

	[System.Serializable]
	public class VantageData
	{
		public string waypoint;
		public string camera;
	}

	public static MultiplayerMissionData Instance;

	// Gameplay
	[Tooltip("How many units can be deployed by one side")]
	public int MaxDeployment = 10;
	[Tooltip("How many deployment points a player starts with")]
	public float InitialDP = 5f;
	[Space]
	public OutpostSpawnWaypoints[] OutpostSpawnPoints;

	[Tooltip("This is not used, but it would be nice to replace the 12 lists below by using this. TODO in the next map waypoints iteration")]
	public WaypointsOfInterest[] SpawnPoints;
	[Tooltip("This is not used, but it would be nice to replace the 12 lists below by using this. TODO in the next map waypoints iteration")]
	public WaypointsOfInterest[] AssaultPoints;

	[Tooltip("Allowed distance-to-enemy for acquiring a fighting waypoint")]
	public float MimimumFightDistance = 2.0f;

	[Tooltip("From Blue to Red")]
	public FunnelPointsPair[] LeftFunnelPoints;
	[Tooltip("From Blue to Red")]
	public FunnelPointsPair[] RightFunnelPoints;
	[Tooltip("Transit waypoint is how many waypoints away from the funnel point")]
	public int FunnelPointRange;

	[Tooltip("Waypoint references to lay mines")]
	public MinePointsData[] MinePoints;
	[Tooltip("Mine waypoint is how many waypoints away from the mine point")]
	public int MinePointRange;

	[Tooltip("Trigger end of game on time out")]
	public bool TimedGame = true;

	public FlyingNavPointInfo BlueFlyingNavInfo;
	public FlyingNavPointInfo RedFlyingNavInfo;

	public DefensiveNavInfo BlueDefensiveNavInfo;
	public DefensiveNavInfo RedDefensiveNavInfo;

	public Color AlliedMessages;
	public Color EnemyMessages;

	public LaserConfig RedLaser;
	public LaserConfig BlueLaser;

	public List<Vector3> SpawnTierCapacity;
	[Tooltip("List of available spawns for each tier for each player")]
	public List<TierSpawn> TierUnits_Blue;
	[Tooltip("List of available spawns for each tier for each player")]
	public List<TierSpawn> TierUnits_Red;

#if USE_DEBUG_VANTAGE
	[Tooltip("0=middle, 1=left, 2=right")]
	public List<VantageData> BlueVantageData;
	[Tooltip("0=middle, 1=left, 2=right")]
	public List<VantageData> RedVantageData;
#endif

	//Game Settings
	[Tooltip("True if you want to spawn base objects (should always be true unless debugging.)")]
	public bool SpawnBases;
	[Tooltip("Base armor. Same as 1/SubBaseArmor hitpoints multiplier (ie, 0.1 = 10x the hitpoitns)")]
	public float MainBaseArmor;
	[Tooltip("Base armor. Same as 1/SubBaseArmor hitpoints multiplier (ie, 0.1 = 10x the hitpoitns)")]
	public float SubBaseArmor;
	[Tooltip("Number of seconds the game last")]
	public float GameDuration;
	[Tooltip("Number of seconds remaining before the clock starts blinking red")]
	public float SeizureClockWarning = 30.0f;
	[Tooltip("Number of seconds left in the game before triggering the DP Multiplier")]
	public float FinalRushTrigger = 0f;
	[Tooltip("Speed Multiplier applied on DP Gain in the final rush")]
	public float FinalRushDPMultiplier = 0;
	[Tooltip("Speed Multiplier applied on DP Gain in overtime")]
	public float OvertimeDPMultiplier;
	[Tooltip("Fade-in/fade-out controls. Length of the curve determines duration of fade.")]
	public AnimationCurve FadeOutCurve;
	[Tooltip("Fade-in/fade-out controls. Length of the curve determines duration of fade.")]
	public AnimationCurve FadeOutCurveOnRespawn;
	[Tooltip("Score granted for destroying a base")]
	public List<int> BaseScore;
	[Tooltip("Score granted for killing a grunt with a headshot")]
	public int HeadshotScore;
	[Tooltip("Score granted for killing a grunt with a body shot")]
	public int BodyshotScore;
	[Tooltip("Score granted for assisting in killing a grunt")]
	public int AssistScore;
	[Tooltip("Score granted for killing the other player")]
	public int PlayerScore;
	[Tooltip("Score granted for a multi-kill")]
	public int MultiKillScore;
	[Tooltip("Mana granted for a base destruction")]
	public float OutpostManaReward;
	[Tooltip("Mana granted for killing an enemy unit")]
	public float KillManaReward = 1.0f;
	[Tooltip("Mana granted for getting a multikill")]
	public float MultiKillManaReward = 1.0f;
	[Tooltip("Mana granted for killing another player")]
	public float PlayerKillManaReward = 1.0f;
	[Tooltip("Mana granted for headshots")]
	public float HeadshotManaReward = 1.0f;
	[Tooltip("Score needed to win the game")]
	public int TargetScore;
	[Tooltip("Time needed for a player to respawn after playing the death animation")]
	public float RespawnPenalty;

	// Icons
	[Tooltip("Feed Icon")]
	public Sprite BaseDestroyedIcon;
	[Tooltip("Feed Icon")]
	public Sprite EnemySniperKillIcon;
	[Tooltip("Feed Icon")]
	public Sprite KillIcon;
	[Tooltip("Feed Icon")]
	public Sprite MultikillIcon;
	[Tooltip("Feed Icon")]
	public Sprite TimeLeftIcon;
	[Tooltip("Feed Icon")]
	public Sprite SwitchLaneIcon;
	public Sprite LaneIcon;
	public int LaneIconSize;

	[Tooltip("Mana per second")]
	public float ManaFillRate;
	[Tooltip("Mana FillRate Multiplier based on a 100 score difference - linear")]
	public float ManaFillMultiplier;
	[Tooltip("Maximum amount of mana you can hold")]
	public int MaximumMana;
	[Tooltip("How many seconds from the end for which we will display a message")]
	public int InYourFaceCountdown;
	[Tooltip("AI override set for the other AI player. If set to null, will pick a random bot within tier")]
	public string TrainingAI;
	[Tooltip("AI override set for the player. Only cards and gears will be used if set.")]
	public string LoadoutOverride;
	[Tooltip("Strings to display on the vantage switch tooltip box")]
	public List<string> VantageTooltips;

	public MultiplayerMissionData()
	{
	}

	/// <param name="Tier">Int that represents a player "Tier"</param>
	/// <param name="Team">0 = Blue, 1 = Red</param>
	public string GetSpawnName(int Tier, int Team)
	{
		List<TierSpawn> Tiers = TierUnits_Blue;
		if (Team == 1)
			Tiers = TierUnits_Red;

		return Tiers[Tier - 1].Names[Random.Range(0, Tiers[Tier - 1].Names.Count)];
	}

	public void Destroy()
	{
		SingletonList.Remove(Instance);
		Instance = null;
	}
}
