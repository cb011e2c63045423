/*
 * Tracks which region, mission package and mission the player has selected, and owns the
 * MissionStatus for the mission being played. Selection goes from SelectMission or
 * SelectMissionPackage through the CurrentRegion setter, which saves the region index to SaveData
 * and raises OnSelectRegion, and then into _SelectMission, which raises OnSelectMission. The
 * region index and the per-region crate table are filled only after SaveData finishes loading,
 * through the task queued in the constructor. Each region gets a RegionInfo that owns a crate
 * provider and call-to-action alerts. Drone availability follows a TimeManager timer that runs to
 * local midnight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using HfxLocalization;
using UnityEngine.Events;

/// <summary>
/// This is a singleton that tracks the player's mission selection and progress, like the current region, package and mission
/// </summary>
public class MissionManager : ISingleton
{
	private const string k_DroneMissionTimerKey = "Drone Mission Timer";
	private const string k_DroneMissionAvailableKey = "Drone Mission Played";

	/// <summary>
	/// These suffixes are joined to a region name as "{name} {suffix}" in RegionInfo, so each
	/// region keeps its own crate index, count, timer and progress entries in save data.
	/// </summary>
	private const string k_MissionCrateIndex = "Mission Crate Index";
	private const string k_MissionCrateCount = "Mission Crate Count";
	private const string k_MissionCrateTimer = "Mission Crate Timer";
	private const string k_MissionCrateProgress = "Mission Crate Progress";
	
	/// <summary>
	/// Uses the same per-region key pattern. SetBlackOpsCrateAvailable writes this flag and the
	/// RegionInfo constructor reads it back.
	/// </summary>
	private const string k_blackOpsCrateAvailable = "Black Ops Crate";

	private int m_RegionIndex;
	private MissionStatus m_currentMissionStatus;
	private MissionStatus m_lastMissionStatus;
	public MissionData m_currentMission;
	private MissionDatabase m_missionDatabase;
	private MissionPackage m_MultiplayerMissionPackage;
	public MissionData DebugMission;
	private bool? _DroneMissionAvailable;
	/// <summary>
	/// Holds the package that sniper selection uses. SwapSniperMissionPackages toggles it, and
	/// _SelectMission sets it when a sniper mission outside PVP is chosen.
	/// </summary>
	private MissionPackage.MissionType m_currentSniperMission = MissionPackage.MissionType.BlackOps;
	/// <summary>
	/// Stays None until a package is selected. CurrentMissionPackage looks this type up in the
	/// current region.
	/// </summary>
	private MissionPackage.MissionType m_MissionType = MissionPackage.MissionType.None;

	/// <summary>
	/// Singleton Implementation (below).
	/// The private constructor is here so that no one else creates a Singleton instance for you 
	/// </summary>
	private MissionManager()
	{
		m_missionDatabase = MissionDatabase.Main;
		m_currentSniperMission = MissionPackage.MissionType.BlackOps;
		// Region selection needs saved progress, so CacheSaveData and SelectRegion wait until
		// SaveData has initialized. Until then m_RegionIndex is zero and the crate table is empty.
		SaveData.AddOnInitializedSaveDataTask(new SaveData.InitializeOnLoadTask(() =>
		{
			this.CacheSaveData();
			int regionIndex = SaveData.Instance.Region;
			this.SelectRegion(regionIndex);
		}));
		// PVP is not tied to the selected region. The PVP package of region 0 serves every region.
		m_MultiplayerMissionPackage = m_missionDatabase.m_Regions[0][MissionPackage.MissionType.PVP];
		// Both this hook and the RefreshTimers hook end in OnMissionAvailableAgain, which marks
		// the drone mission available only when its timer is not running.
		TimeManager.CallLateTimeUpCallbackIfNeeded(k_DroneMissionTimerKey, (timerKey, time) => OnMissionAvailableAgain(null), false);
		TimeManager.OnTimersLoaded(RefreshTimers);
		// The alert is active when a region after the current one exists and is unlocked. With 3
		// regions and the current index at 2, the first test fails and it is false.
		CallToActionManager.RegisterAlert("NewRegionAvailable", () => m_RegionIndex < NumberOfRegions() - 1 && !m_missionDatabase.GetRegion(m_RegionIndex + 1).IsLocked(), "SoloMissionAlerts");
	}

	/// <summary>
	/// A Private Singleton instance or class. This is the Singleton instance
	/// Use the word static to ensure this is the only instance ever instantiated
	/// by the manager
	/// </summary>
	private static MissionManager s_instance = null;

	/// <summary>
	/// A way to reference the Singleton during read-time. Notice the usage of property accessors and only a Get method
	/// </summary>
	public static MissionManager Instance
	{
		get
		{ // Note, you can always do "return Singleton.Instance" inside, or other here too. Just if you have some class field for the manager, use it
			if (s_instance == null)
			{
				// Created on first access and registered in SingletonList.
				s_instance = new MissionManager();
				SingletonList.Add(s_instance);
			}
			return s_instance;
		}
	}

	/// <summary>
	/// This Destroy method acts like an "Unregister" for once we're done using the singleton instance.
	/// Override it to do any housecleaning you may need
	/// </summary>
	public void Destroy()
	{
		SingletonList.Remove(s_instance);
		// After this, the next Instance access builds a new manager, which queues its save-data
		// task and registers its alerts again.
		s_instance = null;
	}

	/// <summary>
	/// This is an Existence check for garbage collection. It could be valuable.
	/// </summary>
	/// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
	public static bool Exists { get { return s_instance != null; } }
	/// <summary>
	/// End Singleton Implementation
	/// /// </summary>
	/// 
	
	public bool DroneMissionAvailable { get; private set; }
	/// <summary>
	/// This is also true when only a debug mission is set and nothing was selected normally.
	/// </summary>
	public bool MissionSelected { get { return m_currentMission != null || DebugMission != null; } }
	public RegionData CurrentRegion
	{
		get
		{
			return m_missionDatabase.GetRegion(m_RegionIndex);
		}
		// Regions are matched by name, not by reference. A name missing from the database leaves
		// the selection unchanged, and the save and OnSelectRegion happen only when the index
		// actually changes.
		private set
		{
			for (int i = 0; i < m_missionDatabase.RegionCount; i++)
			{
				if (m_missionDatabase.GetRegion(i).name == value.name)
				{
					// only change the database if we need to
					if (i != m_RegionIndex)
					{
						SaveData.Instance.Region = i;
						m_RegionIndex = i;
						if (this.OnSelectRegion != null)
							this.OnSelectRegion();
					}
					break;
				}
			}
		}
	}

	public RegionData LatestUnlockedRegion
	{
		get
		{
			// Returns the region just before the first locked one, or the last region when none
			// are locked.
			for (int i = 0; i < m_missionDatabase.RegionCount; i++)
			{
				// If we've hit a locked region, return the one before it
				if (m_missionDatabase.GetRegion(i).IsLocked())
				{
					return m_missionDatabase.GetRegion(i - 1);
				}
			}
			// In case somehow nothing was locked, return the last region, since it has to be the latest one
			return m_missionDatabase.GetRegion(m_missionDatabase.RegionCount - 1);
		}
	}

	public int CurrentRegionIndex { get { return m_RegionIndex; } }

	/// <summary>
	/// Returns null until CacheSaveData or ResetCrateProviders has added the region to the crate
	/// table.
	/// </summary>
	public MultiplayerProfile.CrateProvider CurrentMissionCrateProvider { get { return GetCrateProvider(CurrentRegion); } }

	public MissionPackage CurrentMissionPackage
	{
		get
		{
			// PVP comes from the shared region-0 package. Every other type, including None, is
			// looked up on the current region.
			if (m_MissionType == MissionPackage.MissionType.PVP)
				return m_MultiplayerMissionPackage;
			
			return CurrentRegion[m_MissionType];
		}
	}

	public MissionPackage.MissionType CurrentMissionType
	{
		get { return CurrentMissionPackage != null? CurrentMissionPackage.Type : MissionPackage.MissionType.None; }
	}

	public MissionData CurrentMission
	{
		get
		{
			// The order of precedence is a debug mission, then an explicitly selected mission,
			// then the current package's own current mission.
			if (DebugMission != null)
				return DebugMission;
		
			if (m_currentMission != null)
				return m_currentMission;
			
			if (CurrentMissionPackage != null)
				return CurrentMissionPackage.CurrentMission;
			
			return null;
		}
	}

	/// <summary>
	/// A debug sniper mission forces its own package type. Otherwise the stored sniper package
	/// choice is used.
	/// </summary>
	public MissionPackage.MissionType CurrentSniperMode { get { return DebugMission != null && DebugMission.RequiredGun == Gun.GunType.Sniper ? DebugMission.Package.Type : m_currentSniperMission; } }

	public MissionStatus CurrentMissionStatus
	{
		get
		{
			// The status is built from the current mission on first read, so this getter does not
			// return null.
			if (m_currentMissionStatus == null) ResetMissionStatus();
			return m_currentMissionStatus;
		}
	}

	public MissionStatus LastPlayedMissionStatus { get { return m_lastMissionStatus; } }

	public float CurrentPackageProgress
	{
		get
		{
			return CurrentMissionPackage.GetProgress();
		}
	}

	public bool PlayingDroneMission { get { return CurrentMissionType == MissionPackage.MissionType.Drone; } }
	public bool PlayingMultiplayerMission { get { return (DebugMission != null && DebugMission.Package.Type == MissionPackage.MissionType.PVP) || CurrentMissionType == MissionPackage.MissionType.PVP; } }

	public void SaveMissionStatus()
	{
		// Keeps the just-played status for LastPlayedMissionStatus and for numbering, since
		// ResetMissionStatus gives the next status this one's statusID plus one.
		m_lastMissionStatus = m_currentMissionStatus;
	}

	public RegionData GetRegion(int i)
	{
		return m_missionDatabase.GetRegion(i);
	}

	public RegionData GetNextRegion(RegionData region)
	{
		// Returns the region after the given one, or the last region when the given one is last or
		// not found. With regions A, B, C and region B, the loop breaks with current C. With
		// region C, the loop ends on C.
		RegionData current = m_missionDatabase.GetRegion(0);
		RegionData previous = current;
		for (int i = 1; i < NumberOfRegions(); i++)
		{
			previous = current;
			current = m_missionDatabase.GetRegion(i);
			if (previous == region) break;
		}
		return current;
	}
    
	public RegionData GetLatestRegion()
	{
		// Walks up from region 0 and stops at the first locked region, so region 0 is returned
		// even if it is locked. With A and B unlocked and C locked, it returns B.
		RegionData current = m_missionDatabase.GetRegion(0);
		for (int i = 1; i < NumberOfRegions(); i++)
		{
			RegionData next = m_missionDatabase.GetRegion(i);
			if (next.IsLocked())
				break;
			current = next;
		}
		return current;
	}

	public MissionPackage GetMissionPackageForGun(Gun g)
	{
		// Sniper guns follow the stored sniper package rather than a fixed mapping.
		if (g.Type == Gun.GunType.Sniper)
		{
			return CurrentRegion[m_currentSniperMission];
		}
		// Other guns map to a package type through the database. None means the gun has no
		// package, and null is returned.
		MissionPackage.MissionType type = m_missionDatabase.GetMissionTypeForGun(g.Type);
		if (type != MissionPackage.MissionType.None)
		{
			return CurrentRegion[type];
		}
		return null;
	}

	public MissionPackage GetMissionPackage(MissionPackage.MissionType type)
	{
		if (type == MissionPackage.MissionType.PVP)
			return m_MultiplayerMissionPackage;
		
		return CurrentRegion[type];
	}

	/// <summary>
	/// The callbacks take no arguments, so subscribers read the new state back from the manager.
	/// </summary>
	public MissionManagerCallback OnSelectMission;
	public MissionManagerCallback OnSelectPackage;
	public MissionManagerCallback OnSelectRegion;

	public void SelectMission(MissionData mission)
	{
		if (mission != null && mission.Package != null)
		{
			// SelectMissionPackage already selects the package's current mission. The call below
			// then replaces it with the requested mission, so OnSelectMission can be raised twice.
			CurrentRegion = mission.Package.Region;
			SelectMissionPackage(mission.Package.Type);
		}
		_SelectMission(mission);
	}

	void _SelectMission(MissionData mission)
	{
		DebugMission = null;
		
		// Rebuilds the status when exactly one side is multiplayer. A MultiplayerMissionData
		// paired with a plain MissionStatus gives true ^ false, so it resets. A null mission
		// paired with a multiplayer status also resets.
		if (mission is MultiplayerMissionData ^ m_currentMissionStatus is MultiplayerMissionStatus)
			ResetMissionStatus();
		
		m_currentMission = mission;
		// Goes through the property so that a status exists even if none was built yet.
		CurrentMissionStatus.Mission = mission;
		// Remembers the last sniper package played so that CurrentSniperMode and
		// GetMissionPackageForGun follow it. PVP sniper missions leave the choice unchanged.
		if (mission != null && mission.RequiredGun == Gun.GunType.Sniper && mission.Package.Type != MissionPackage.MissionType.PVP)
		{
			m_currentSniperMission = mission.Package.Type;
		}
		if (OnSelectMission != null) OnSelectMission();
	}

	public MissionData GetCurrentMission(MissionPackage.MissionType package)
	{
		MissionPackage p = CurrentRegion[package];

		// PVP ignores the region's package and takes the mission for the player's cached tier.
		if (package == MissionPackage.MissionType.PVP)
			return TierDatabase.Main.GetTierData(SniperRemote.Client.RemoteApi.cache.tier).MissionData;
		
		if (p == null) return null;
		return p.CurrentMission;
	}

	//This way we don't need to rename the missions in every region to all be named the same.
	public MissionData GetCurrentCampaignMission()
	{
		int regionCount = m_missionDatabase.RegionCount;
		// Each region is searched in the fixed order BlackOps, Primary, SupportAssault,
		// SupportShotgun. This first pass accepts only an unfinished package whose current mission
		// is unlocked.
		for (int i = 0; i < regionCount; i++)
		{
			RegionData region = m_missionDatabase.GetRegion(i);

			MissionPackage package = region[MissionPackage.MissionType.BlackOps];
			if (!package.IsCompleted() && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.Primary];
			if (!package.IsCompleted() && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.SupportAssault];
			if (!package.IsCompleted() && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.SupportShotgun];
			if (!package.IsCompleted() && !package.CurrentMission.IsLocked()) return package.CurrentMission;
		}

		// If all missions in all packages are complete, just look for one that's not locked
		for (int i = 0; i < regionCount; i++)
		{
			RegionData region = m_missionDatabase.GetRegion(i);

			MissionPackage package = region[MissionPackage.MissionType.BlackOps];
			if (package.CurrentMission != null && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.Primary];
			if (package.CurrentMission != null && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.SupportAssault];
			if (package.CurrentMission != null && !package.CurrentMission.IsLocked()) return package.CurrentMission;

			package = region[MissionPackage.MissionType.SupportShotgun];
			if (package.CurrentMission != null && !package.CurrentMission.IsLocked()) return package.CurrentMission;
		}
		return null;
	}

	public MultiplayerProfile.CrateProvider GetCrateProvider(RegionData region)
	{
		MultiplayerProfile.CrateProvider crateProvider = null;
		RegionInfo info;
		// A region not yet in the table yields null.
		if (missionCrateProviders != null && missionCrateProviders.TryGetValue(region, out info))
		{
			crateProvider = info.crateProvider;
		}
		return crateProvider;
	}

	public bool IsBlackOpsCrateAvailable(RegionData region)
	{
		bool value = false;
		RegionInfo info;
		if (missionCrateProviders != null && missionCrateProviders.TryGetValue(region, out info))
		{
			value = info.blackOpsCrateAvailable;
		}
		return value;
	}

	public void SetBlackOpsCrateAvailable(RegionData region, bool value)
	{
		RegionInfo info;
		if (missionCrateProviders != null && missionCrateProviders.TryGetValue(region, out info))
		{
			// Writes to save data only when the flag changes, under a key prefixed with the region
			// name.
			if (info.blackOpsCrateAvailable != value)
			{
				info.blackOpsCrateAvailable = value;
				SaveData.Instance.SetBool(string.Format("{0} {1}", region.Name, k_blackOpsCrateAvailable), value);
			}
		}
	}

	public void SwapSniperMissionPackages()
	{
		// Any value other than BlackOps becomes BlackOps.
		if (m_currentSniperMission == MissionPackage.MissionType.BlackOps)
		{
			m_currentSniperMission = MissionPackage.MissionType.Primary;
		}
		else
		{
			m_currentSniperMission = MissionPackage.MissionType.BlackOps;
		}
	}

	/// <summary>
	/// Selects the given mission package and the region it belongs to.
	/// </summary>
	public void SelectMissionPackage(MissionPackage missionPackage)
	{
		CurrentRegion = missionPackage.Region;
		SelectMissionPackage(missionPackage.Type);
	}

	public void SelectMissionPackage(MissionPackage.MissionType missionPackage)
	{
		// OnSelectPackage fires only on a real change. The package's current mission is reselected
		// every time, so OnSelectMission always fires.
		if (m_MissionType != missionPackage)
		{
			m_MissionType = missionPackage;

			if (this.OnSelectPackage != null)
				this.OnSelectPackage();
		}

		MissionPackage package = CurrentMissionPackage;
		MissionData current = package.CurrentMission;

		// For PVP, the package's own mission is replaced by the mission for the cached player
		// tier.
		if (missionPackage == MissionPackage.MissionType.PVP)
			current = TierDatabase.Main.GetTierData(SniperRemote.Client.RemoteApi.cache.tier).MissionData;
		

		_SelectMission(current);
	}
	
	public void SelectRegion(int index)
	{
		int lastRegion = m_missionDatabase.RegionCount;
		// dir records which way the request moved, and the index is wrapped into range. With 4
		// regions, current 0 and a request for -1, dir is -1 and the index becomes (-1 % 4 + 4) %
		// 4 = 3. If region 3 is locked, it steps to (3 - 1 + 4) % 4 = 2.
		int dir = (int)Mathf.Sign(index - m_RegionIndex);
		index = (index % lastRegion + lastRegion) % lastRegion;
		// Stepping stops at the first unlocked region, or when it comes back to the current index.
		while (m_RegionIndex != index && m_missionDatabase.GetRegion(index).IsLocked())
		{
			index = (index + dir % lastRegion + lastRegion) % lastRegion;

		}

		// The index is saved even when it is unchanged, but the callback runs only on a change.
		SaveData.Instance.Region = index;
		if (m_RegionIndex != index)
		{
			m_RegionIndex = index;
			if (this.OnSelectRegion != null)
				this.OnSelectRegion();
		}
	}

	public void ResetProgress()
	{
		// Every enum value is visited, None and Count included. Types for which the region gives
		// no package are skipped.
		MissionPackage.MissionType[] types = (MissionPackage.MissionType[])Enum.GetValues(typeof(MissionPackage.MissionType));

		for (int i = 0; i < m_missionDatabase.RegionCount; i++)
		{
			RegionData region = m_missionDatabase.GetRegion(i);

			for (int j = 0; j < types.Length; j++)
			{
				MissionPackage package = region[types[j]];

				if (package != null)
				{
					SaveData.Instance.SetProgress(region, types[j], 0);
					package.UpdateState();
				}
			}

			// Clears the region's unlocked mission types with an all-false bit array sized to the
			// number of enum values.
			SaveData.Instance.SetUnlockedMissionTypes(region, new BitArray(types.Length));
		}

		ResetCrateProviders();
	}

	public void ResetCrateProviders()
	{
		for (int i = 0; i < m_missionDatabase.RegionCount; i++)
		{
			RegionData region = m_missionDatabase.GetRegion(i);

			RegionInfo info;
			// Missing entries are created here, so this also works before CacheSaveData has run.
			if (!missionCrateProviders.TryGetValue(region, out info))
			{
				info = new RegionInfo(region);
				missionCrateProviders.Add(region, info);
			}

			if(info != null)
				info.crateProvider.Reset(2);
		}
	}

	public void LoadEditorSettings(MissionData mission)
	{
		if (this.CurrentMissionStatus == null)
		{
			ResetMissionStatus();
		}
	}

	private void CacheSaveData()
	{
		m_RegionIndex = SaveData.Instance.Region;
		// InitDatabase runs before the loop reads m_Regions. Existing entries are kept, and only
		// regions missing from the table are added.
		m_missionDatabase.InitDatabase();
		foreach (RegionData region in m_missionDatabase.m_Regions)
		{
			if (!missionCrateProviders.ContainsKey(region))
			{
				RegionInfo info = new RegionInfo(region);
				missionCrateProviders.Add(region, info);
			}
		}
	}

	public void ResetMissionStatus()
	{
		// Multiplayer play gets a MultiplayerMissionStatus. The "as" cast gives null when the
		// current mission is not MultiplayerMissionData.
		if (PlayingMultiplayerMission)
			m_currentMissionStatus = new MultiplayerMissionStatus(CurrentMission as MultiplayerMissionData);
		else
			m_currentMissionStatus = new MissionStatus(CurrentMission);

		// IDs count up from the saved status: with no saved status the ID is 0, and if the last
		// one was 4 the new one is 5.
		int statusID = 0;
		if (m_lastMissionStatus != null)
			statusID = m_lastMissionStatus.statusID + 1;

		m_currentMissionStatus.statusID = statusID;
		// Marks the run as a repeat when the current package is already completed.
		m_currentMissionStatus.RepeatMission = CurrentMissionPackage != null && CurrentMissionPackage.IsCompleted();
	}

	public int NumberOfRegions()
	{
		return m_missionDatabase.RegionCount;
	}

	public void OnReturnFromDroneMission()
	{
		// Reads the status stored by SaveMissionStatus, so that method must have run after the
		// drone mission.
		if (LastPlayedMissionStatus.Success)
		{
			DroneMissionAvailable = false;
			// On success, the drone mission stays unavailable until local midnight, and the drone
			// reward crate is flagged and saved. The sniper package is reselected whether or not
			// the mission succeeded.
			TimeManager.Instance.StartTimer(k_DroneMissionTimerKey, NextDroneMissionTime(), false);
			TimeManager.Instance.SetTimeUpCallback(k_DroneMissionTimerKey, OnMissionAvailableAgain, false);
			RefreshTimers();
			MultiplayerProfile.Instance.droneRewardCrateAvailable = true;
			MultiplayerProfile.Instance.SaveDroneCrate();
		}
		Instance.SelectMissionPackage(Instance.CurrentSniperMode);
	}

	public void RefreshTimers()
	{
		// A running timer gets the callback hooked again. Otherwise the drone mission is marked
		// available right away.
		bool running = TimeManager.Instance.IsRunning(k_DroneMissionTimerKey);
		if (running)
			TimeManager.Instance.SetTimeUpCallback(k_DroneMissionTimerKey, OnMissionAvailableAgain, false);
		else
			OnMissionAvailableAgain(null);
	}

	private void OnMissionAvailableAgain(string timerKey = null)
	{
		// Both startup hooks call this without checking, so this guard keeps the flag false while
		// the timer still runs.
		if (TimeManager.Instance.IsRunning(k_DroneMissionTimerKey))
			return;

		DroneMissionAvailable = true;
	}

	private DateTime NextDroneMissionTime()
	{
		return TimeManager.LocalMidnight;
	}

	public int PVEThreshold = 8;
	public int PVPThreshold = 5;
	public DateTime endOfBeta = new DateTime(2016, 1, 16);
	/// <summary>
	/// Keyed by RegionData reference. CacheSaveData and ResetCrateProviders fill it.
	/// </summary>
	private Dictionary<RegionData, RegionInfo> missionCrateProviders = new Dictionary<RegionData, RegionInfo>();

	/// <summary>
	/// Holds one region's mission crate provider, its black ops crate flag, and the alerts tied to
	/// them. The RegionInfo constructor builds all of these and registers them.
	/// </summary>
	private class RegionInfo
	{
		public RegionData region;
		public MultiplayerProfile.CrateProvider crateProvider;
		public bool blackOpsCrateAvailable;

		public RegionInfo(RegionData r)
		{
			this.region = r;

			string indexKey = string.Format("{0} {1}", region.Name, k_MissionCrateIndex);

			// The saved index is captured by the closures below, which share it. Only
			// crateGenerator advances it and saves it back.
			int index = SaveData.Instance.GetInt(indexKey);

			this.crateProvider = new MultiplayerProfile.CrateProvider()
			{
				counterString = string.Format("{0} {1}", region.Name, k_MissionCrateCount),
				progressString = string.Format("{0} {1}", region.Name, k_MissionCrateProgress),
				timerString = string.Format("{0} {1}", region.Name, k_MissionCrateTimer),
				maxCount = 1,
				crateGenerator = () =>
				{
					List<CrateList.CrateReward> rewards = region.RewardCrates.crates;

					// Make sure we have rewards, it should never happen, but hey.
					if (rewards == null || rewards.Count == 0)
						return null;

					// The index is clamped to the last reward, so with 3 rewards and an index of 5
					// the reward at position 2 is used from then on.
					CrateList.CrateReward reward = rewards[Mathf.Min(index, rewards.Count - 1)];
					index++;
					SaveData.Instance.SetInt(indexKey, index);

					//Get the reward crate based on the player's tier level
					int crateType = Mathf.Clamp(SniperRemote.Client.RemoteApi.cache.tier, 1, reward.crateNames.Count) - 1;
					return reward.crateNames[crateType];
				},
				currentCrateGetter = () =>
				{
					List<CrateList.CrateReward> rewards = region.RewardCrates.crates;

					// Make sure we have rewards, it should never happen, but hey.
					if (rewards == null || rewards.Count == 0)
						return null;

					CrateList.CrateReward reward = rewards[Mathf.Min(index, rewards.Count - 1)];
					//Get the reward crate based on the player's tier level
					int crateType = Mathf.Clamp(SniperRemote.Client.RemoteApi.cache.tier, 1, reward.crateNames.Count) - 1;
					return reward.crateNames[crateType];
				},
				delayGenerator = () => this.region.CrateDelay,
				thresholdGenerator = () =>
				{
					List<CrateList.CrateReward> rewards = region.RewardCrates.crates;

					// Make sure we have rewards, it should never happen, but hey.
					if (rewards == null || rewards.Count == 0)
						return 0;

					// The threshold looks ahead by the number of crates already counted, clamped
					// the same way, so it belongs to the next crate to be earned.
					return rewards[Mathf.Min(index + crateProvider.count, rewards.Count - 1)].progressNeeded;
				}
			};

			this.crateProvider.Load();
		
			// The crate alert is active while the provider can claim. Getting a crate marks the
			// alert seen, and a new crate marks it updated.
			CallToActionManager.RegisterAlert(CallToActionKeys.GetMissionCrateKey(r), () => crateProvider.canClaim, "SoloMissionAlerts");
			this.crateProvider.OnGetCrate += () => CallToActionManager.SetAlertSeen(CallToActionKeys.GetMissionCrateKey(r));
			this.crateProvider.OnCrateAvailable += () => CallToActionManager.SetAlertUpdated(CallToActionKeys.GetMissionCrateKey(r));

			ConfigureMissionCallToAction(MissionPackage.MissionType.BlackOps);
			ConfigureMissionCallToAction(MissionPackage.MissionType.Primary);
			ConfigureMissionCallToAction(MissionPackage.MissionType.SupportAssault);
			ConfigureMissionCallToAction(MissionPackage.MissionType.SupportShotgun);

			this.blackOpsCrateAvailable = SaveData.Instance.GetBool(string.Format("{0} {1}", region.Name, k_blackOpsCrateAvailable));
		}

		private void ConfigureMissionCallToAction(MissionPackage.MissionType missionType)
		{
			// The alert is active while the region's package of that type has a current mission
			// that is not locked.
			CallToActionManager.RegisterAlert(CallToActionKeys.GetSoloMissionAvailableKey(this.region, missionType), () =>
			{
				MissionData currMission = this.region[missionType].CurrentMission;
				return currMission != null && !currMission.IsLocked();
			}, "SoloMissionAlerts");
		}
	}
	
	public delegate void MissionManagerCallback();
}
