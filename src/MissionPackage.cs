/*
 * Holds an ordered list of missions of one type within a region and derives the current and
 * previous mission from the progress count kept in SaveData. OnSuccess and OnFailure update saved
 * progress and attempt counts, feed the region's mission crate, and start a named TimeManager
 * timer whose length comes from GetCurrentDelay. IsLocked and IsDelayed read that timer back.
 * UpdateState must run after progress changes so that CurrentMission follows it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
/// <summary>
/// A class representing a series of missions. Ex: Training Missions
/// </summary>
public class MissionPackage : ScriptableObject 
{
	[Tooltip("Delay before being able to play this mission, once it has been unlocked")]
	public SkippableDelay unlockDelay;
	public List<MissionData> Missions;
	/// <summary>
	/// Once progress passes the main list, one of these missions is picked at random as the current
	/// mission.
	/// </summary>
	public List<MissionData> RepeatingMissions;
	[Tooltip("Delay to replay this mission after failing it")]
	public List<SkippableDelay> failureDelays = new List<SkippableDelay>();

	public MissionType Type;
	public int PackageID = 0;

	private MissionData m_currentMission;
	private MissionData m_lastMission;
   
	/// <summary>
	/// Caches only a true result, so after completion, progress is not read again for this object.
	/// </summary>
	[NonSerialized] bool _completed = false;
    
	public RegionData Region;

	private string missionTimerString = string.Empty;

    public enum MissionType : int
    {
        None = -1,
        Primary = 0,
		SpecialOps = 1,
		BlackOps = 2,
		DailyChallenge = 3,
		GloabalOps = 4,
        SupportAssault = 5,
        SupportShotgun = 6,
        Drone = 7,
        PVP = 8,
        Count = 9,
    }

    /// <summary>
    /// The progress fraction is completed missions over the list size, so 3 of 4 gives 0.75.
    /// </summary>
    public float GetProgress()
	{
        return (float)CompletedMissions() / (float)this.Missions.Count;
    }

	public virtual bool IsNormalMission { get { return Type != MissionType.PVP && Type != MissionType.Drone; } }

    public string Title
    {
        get
        {
            switch (this.Type)
            {
                case MissionType.None:
                    return "None";
                case MissionType.Primary:
                    return "Sniper";
				case MissionType.SpecialOps:
					return "Special Ops";
				case MissionType.BlackOps:
					return "Black Ops";
				case MissionType.DailyChallenge:
					return "Daily Challenge";
				case MissionType.GloabalOps:
					return "Region Control";
                case MissionType.SupportAssault:
                    return "Assault";
                case MissionType.SupportShotgun:
                    return "Shotgun";
                case MissionType.Drone:
                    return "Drone";
                case MissionType.PVP:
                    return "PVP";
                default:
                    return string.Empty;
            }
        }
    }

    public MissionData CurrentMission { get { return m_currentMission; } }
	public MissionData LastMission { get { return m_lastMission; } }
	
	public string MissionTimerString
	{
		get
		{
			if (string.IsNullOrEmpty(missionTimerString))
			{
				// Built once from region name and title, then reused as the delay timer key.
				missionTimerString = string.Format("Delay {0}.{1}", Region.Name, Title);
			}
			return missionTimerString;
		}
	}

    public string GetProgressString()
    {
        return string.Format("{0}/{1}", this.CompletedMissions(), this.Missions.Count);
    }

    void OnEnable()
    {
        for (int i = 0; i < this.Missions.Count; i++)
        {
            if (this.Missions[i] == null)
                continue;

            // Each mission learns its position and its package. Repeating missions get only the
            // package.
            this.Missions[i].MissionID = i;
            this.Missions[i].Package = this;
        }

        for (int i = 0; i < this.RepeatingMissions.Count; i++)
        {
            if (this.RepeatingMissions[i] != null)
                this.RepeatingMissions[i].Package = this;
        }
    }

	public void OnSuccess()
	{
		RegionData nextRegion = MissionManager.Instance.GetNextRegion(Region);
		// Checks the lock before saving progress, so the alert fires only when this success
		// unlocks the next region.
		bool wasNextRegionLocked = nextRegion.IsLocked();
		int progress = SaveData.Instance.GetProgress(Region, Type) + 1;
		SaveData.Instance.SetProgress(Region, Type, progress);
		// Resetting attempts makes GetCurrentDelay take the unlock-delay branch.
		SaveData.Instance.SetAttempts(Region, Type, 0);

		if (wasNextRegionLocked && !nextRegion.IsLocked())
		{
			CallToActionManager.SetAlertUpdated("NewRegionAvailable");
		}

		// Only normal, non-BlackOps packages add progress to the region's mission crate.
		if (IsNormalMission && Type != MissionType.BlackOps)
		{
			MultiplayerProfile.CrateProvider crateProvider = MissionManager.Instance.GetCrateProvider(Region);
			if (crateProvider != null)
				crateProvider.AddProgress(1);
		}

		// Advances to the next mission before the delay is read, so the delay comes from that
		// mission's server data.
		UpdateState();

		SkippableDelay delay = GetCurrentDelay();
		if (delay != null)
		{
			TimeManager.Instance.StartTimer(MissionTimerString, delay.GetTime(), true, false);
		}
	}

	public void OnFailure()
	{
		int attempt = SaveData.Instance.GetAttempts(Region, Type);
		SaveData.Instance.SetAttempts(Region, Type, attempt + 1);

		SkippableDelay delay = GetCurrentDelay();
		if (delay != null)
		{
			TimeManager.Instance.StartTimer(MissionTimerString, delay.GetTime(), true, false);
		}
	}

	public SkippableDelay GetCurrentDelay()
	{
		SkippableDelay result = null;
		int attempts = SaveData.Instance.GetAttempts(Region, Type);

		// After a failure, the attempt count picks a failure delay and is clamped to the list.
		// With 3 delays and 5 attempts, index 2 is used. Because attempts start at 1 here, index 0
		// is used only when the list has one entry.
		if (attempts > 0)
		{
			// First, check if we have a failure delay set by the server via the CurrentMission
			if (m_currentMission.ServerData.FailureDelays.Count > 0)
			{
				attempts = Mathf.Clamp(attempts, 0, m_currentMission.ServerData.FailureDelays.Count - 1);
				result = m_currentMission.ServerData.FailureDelays[attempts];
			}
			// Otherwise, check for the one we've setup on the MissionDatabase
			else if (failureDelays.Count > 0)
			{
				attempts = Mathf.Clamp(attempts, 0, failureDelays.Count - 1);
				result = failureDelays[attempts];
			}
		}
		else
		{
			// First, check if we have an unlock delay set by the server via the CurrentMission
			if (m_currentMission != null && !m_currentMission.ServerData.UnlockDelay.IsZero())
			{
				result = m_currentMission.ServerData.UnlockDelay;
			}
			// Otherwise, check for the one we've setup on the MissionDatabase
			else if (!unlockDelay.IsZero())
			{
				result = unlockDelay;
			}
		}

		return result;
	}

    public void UpdateState()
    {
        int progress = SaveData.Instance.GetProgress(this.Region, this.Type);

        // A finished package gives a random repeating mission, or null when there is none, and its
        // last main mission becomes the previous one.
        if (progress >= this.Missions.Count)
        {
            if (RepeatingMissions == null || RepeatingMissions.Count == 0)
                m_currentMission = null;
            else
                m_currentMission = RepeatingMissions[UnityEngine.Random.Range(0, RepeatingMissions.Count)];
            m_lastMission = this.Missions.Count > 0 ? this.Missions[this.Missions.Count - 1] : null;
        }
        else if (Missions == null || Missions.Count == 0)
        {
            this.m_currentMission = null;
            this.m_lastMission = null;
        }
        else
        {
            // With progress 2, the current mission is Missions[2] and the last mission is
            // Missions[1].
            this.m_currentMission = Missions[progress];
            this.m_lastMission = progress > 0 ? Missions[progress - 1] : null;
        }
    }

    public virtual bool IsLocked()
    {
        // A package is locked only when it has a current mission that is itself locked or waiting
        // on its delay timer.
        return this.Missions != null && this.m_currentMission != null && (m_currentMission.IsLocked() || IsDelayed());
    }

	public bool IsDelayed ()
	{
		return TimeManager.Instance.IsRunning(MissionTimerString);
	}

    public bool IsCompleted()
    {
        if (!this._completed)
        {
            this._completed = this.Missions != null && SaveData.Instance.GetProgress(this.Region, this.Type) >= this.Missions.Count;
        }

        return this._completed;
    }

    public int CompletedMissions()
    {
        // Progress is capped at the list size once the package is completed.
        return this.IsCompleted() ? this.Missions.Count : SaveData.Instance.GetProgress(this.Region, this.Type);
    }
}
