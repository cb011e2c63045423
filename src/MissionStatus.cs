/*
 * Records the outcome of one mission run and turns it into cash and experience. During play,
 * headshots and multi-kills are appended as Bonus entries, and their counters rise, but only while
 * the static TrackBonuses flag is on. CompleteMission sums the mission's success or failure reward
 * lists, plus every recorded bonus, then pays cash and XP. GetBonusIterator walks the recorded
 * bonuses one at a time, giving each one's award. Reinitialize clears the run's state so the
 * instance can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionStatus
{
	private struct Bonus
	{
		public BonusType Type;

		public readonly string Title;

		public readonly int Count;

		public readonly bool FromPerk;

		public int SCbonus;

		public int XPbonus;

		public Sprite image;

		/// <summary>
		/// A multi-kill title carries its count, so count 3 gives "x3 MultiKill"; other types use
		/// the enum name alone.
		/// </summary>
		public Bonus(BonusType t, int count = 0)
		{
			Type = t;
			Count = count;
			if (t == BonusType.MultiKill)
			{
				Title = string.Format("x{0} {1}", count, t);
			}
			else
			{
				Title = t.ToString();
			}
			FromPerk = false;
			SCbonus = 0;
			XPbonus = 0;
			image = null;
		}

		/// <summary>
		/// Type bonuses come from MissionManager's current mission, not from this status's Mission.
		/// SCbonus and XPbonus stay 0 from the constructor, and intel is never changed.
		/// </summary>
		public void AddAward(ref int sc, ref int xp, ref int intel)
		{
			switch (Type)
			{
			case BonusType.None:
				break;
			case BonusType.MultiKill:
				sc += MissionManager.Instance.CurrentMission.ServerData.MultishotBonus;
				break;
			case BonusType.Headshot:
				sc += MissionManager.Instance.CurrentMission.ServerData.HeadshotBonus;
				break;
			}
			sc += SCbonus;
			xp += XPbonus;
		}
	}

	public enum BonusType
	{
		None,
		MultiKill,
		Headshot
	}

	public delegate bool BonusIterator(out BonusType type, out string title, out Sprite image, out int sc, out int xp, out int intel);

	public MissionData Mission;

	private List<Bonus> Bonuses = new List<Bonus>();

	public bool Success;

	public bool StartedMission;

	public bool ReceivedRewardCrate;

	public int statusID;

	public bool RepeatMission;

	public int Headshots { get; private set; }

	public int Multishots { get; private set; }

	/// <summary>
	/// Static, so it is shared by every instance; each constructor call and each Reinitialize turns
	/// it back on.
	/// </summary>
	public static bool TrackBonuses { get; set; }

	public MissionStatus(MissionData mission)
	{
		Mission = mission;
		Success = false;
		Headshots = 0;
		Multishots = 0;
		TrackBonuses = true;
		StartedMission = false;
	}

	public virtual void Reinitialize()
	{
		Success = false;
		Headshots = 0;
		Multishots = 0;
		TrackBonuses = true;
		StartedMission = false;
		ReceivedRewardCrate = false;
		Bonuses.Clear();
	}

	/// <summary>
	/// Only BlackOps missions do anything here: they mark their region's crate as available.
	/// </summary>
	public virtual void GiveRewards()
	{
		if (Mission.Package.Type == MissionPackage.MissionType.BlackOps)
		{
			MissionManager.Instance.SetBlackOpsCrateAvailable(Mission.Package.Region, true);
		}
	}

	public void AddHeadShotBonus()
	{
		if (TrackBonuses)
		{
			Bonuses.Add(new Bonus(BonusType.Headshot, 1));
			Headshots++;
		}
	}

	public void AddMultiKillBonus(int count)
	{
		if (TrackBonuses)
		{
			Bonuses.Add(new Bonus(BonusType.MultiKill, count));
			Multishots++;
		}
	}

	/// <summary>
	/// Type and value lists are read by the same index, bounded by the value list's count, so the
	/// type list must be at least as long.
	/// </summary>
	public void CompleteMission()
	{
		int sc = 0;
		int xp = 0;
		int crates = 0;
		if (Success)
		{
			Mission.Package.OnSuccess();
			for (int i = 0; i < Mission.ServerData.SuccessRewardValues.Count; i++)
			{
				AddAward(Mission.ServerData.SuccessRewardTypes[i], Mission.ServerData.SuccessRewardValues[i], ref sc, ref xp, ref crates);
			}
		}
		else
		{
			Mission.Package.OnFailure();
			for (int j = 0; j < Mission.ServerData.FailureRewardValues.Count; j++)
			{
				AddAward(Mission.ServerData.FailureRewardTypes[j], Mission.ServerData.FailureRewardValues[j], ref sc, ref xp, ref crates);
			}
		}
		foreach (Bonus bonus in Bonuses)
		{
			bonus.AddAward(ref sc, ref xp, ref crates);
		}
		// Only cash and experience are paid from here; the crate total gathered above goes no
		// further.
		AwardReward(MissionReward.Cash, sc);
		AwardReward(MissionReward.Experience, xp);
	}

	private void AwardReward(MissionReward type, int value)
	{
		switch (type)
		{
		case MissionReward.Cash:
			GameClient.PersistentData.PlayerInventory.Instance.AddCash(value);
			break;
		case MissionReward.Experience:
        {
            GameClient.PersistentData.IPlayerProfile instance = GameClient.PersistentData.PlayerProfile.Instance;
            instance.AddXp(value);
            // Analytics are sent only for positive XP, and the mission title comes from
            // MissionManager's last played status.
            if (value > 0) {
                string mapDetails = "Mission: " + MissionManager.Instance
                    .LastPlayedMissionStatus.Mission.FullTitle + ", Attempt number: " +
                                    GameClient.Analytics.AnalyticsManager.valueStore.numMissionsFailed;
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnXpAcquired(value.ToString(), "MAP COMPLETED:" + mapDetails);
            }
        }
			break;
		case MissionReward.Crate:
			break;
		}
	}

	/// <summary>
	/// Adds count to the running total for its reward type; any type not listed is ignored.
	/// </summary>
	private void AddAward(MissionReward type, int count, ref int sc, ref int xp, ref int crates)
	{
		switch (type)
		{
		case MissionReward.Cash:
			sc += count;
			break;
		case MissionReward.Experience:
			xp += count;
			break;
		case MissionReward.Crate:
			crates += count;
			break;
		}
	}

	public BonusIterator GetBonusIterator()
	{
		// Each returned delegate has its own cursor starting at 0 and reads Bonuses live; with two
		// bonuses, calls return true, true, then false with type None.
		int i = 0;
		return delegate(out BonusType type, out string title, out Sprite image, out int sc, out int xp, out int intel)
		{
			sc = 0;
			xp = 0;
			intel = 0;
			if (i >= Bonuses.Count)
			{
				type = BonusType.None;
				title = string.Empty;
				image = null;
				return false;
			}
			Bonus bonus = Bonuses[i];
			type = bonus.Type;
			title = bonus.Title;
			image = bonus.image;
			bonus.AddAward(ref sc, ref xp, ref intel);
			i++;
			return true;
		};
	}
}
