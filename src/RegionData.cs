/*
 * A region asset that holds mission packages, visuals, an unlock requirement and reward crate
 * timing, with queries over its packages. OnEnable stamps each package with its list position and
 * a reference back to this region. Lock state and counts are worked out from saved progress and
 * the packages' own data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Xml.Serialization;

[System.Serializable]
public class RegionData : ScriptableObject 
{
    public List<MissionPackage> MissionPackages;
	public Sprite BackgroundVisual;
	public string HandlerImageLink;
	public Sprite LoadingScreenImage;

	public string	Name,
					Location;

	public MissionData.Mission UnlockedByCompleting;

	public CrateList RewardCrates;

	public int crateDelayHours, crateDelayMinutes;

	void OnEnable()
	{
		// Null slots are skipped but still take up an index, so PackageID always equals the list
		// position.
		for(int  i = 0 ; i < MissionPackages.Count; i++)
		{
			if(MissionPackages[ i ] == null)
				continue;

			MissionPackages[ i ].PackageID = i;
			MissionPackages[i].Region = this;
		}
	}
	
	public MissionPackage this[MissionPackage.MissionType t]
	{
		get
		{
			// Returns the first non-null package of that type, or null if none matches.
			foreach(MissionPackage package in MissionPackages)
			{
				if(package != null && package.Type == t)
					return package;
			}
			
			return null;
		}
	}

	public TimeSpan CrateDelay
	{
		get {return new TimeSpan(crateDelayHours, crateDelayMinutes, 0);}
	}

	public bool IsLocked(MissionPackage.MissionType type)
	{
		foreach(MissionPackage package in MissionPackages)
		{
			if(package != null && package.Type == type)
				return package.IsLocked();
		}

		// A region with no package of that type treats it as unlocked.
		return false;
	}

	public bool IsLocked()
	{
		int progress = SaveData.Instance.GetProgress (UnlockedByCompleting.Region, UnlockedByCompleting.Type);
		// Locked until saved progress in the prerequisite mission's region and type reaches its
		// index. For example, index 3 needs progress 3 or more.
		return (progress < UnlockedByCompleting.Index);
	}

	public int GetTotalCampaignMissions()
	{
		int count = 0;
		
		foreach(MissionPackage package in MissionPackages)
		{
			if(package != null && package.IsNormalMission)
				count += package.Missions.Count;
		}
		
		return count;
	}

	public int GetTotalCompletedCampaignMissions()
	{
		int count = 0;

		foreach(MissionPackage package in MissionPackages)
		{
			if(package != null && package.IsNormalMission)
				count += package.CompletedMissions();
		}

		return count;
	}

	public string GetFullMissionTitle(MissionPackage.MissionType type, int index)
	{
		// Indexes the list by the enum's number, so this needs each type's package at that list
		// position, unlike the type search above.
		MissionPackage package = MissionPackages[(int) type];
		MissionData mission = package.Missions[index];
		return string.Format("{0} {1}", package.Title, mission.Title);
	}
}
