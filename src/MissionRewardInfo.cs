/*
 * Shows the rewards a mission grants, one UI row per reward type, hiding each row whose value is
 * zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using MissionPackageType = MissionPackage.MissionType;
using HfxLocalization;

public class MissionRewardInfo : MonoBehaviour
{
	[System.Serializable]
	public struct RewardInfo
	{
		public GameObject root;
		public Text amount;
		public MissionReward type;

		public void UpdateValues(System.Func<MissionReward, int> valueGetter)
		{
			int value = valueGetter(type);
			if (value > 0)
			{
				root.SetActive(true);
				amount.text = string.Format(TextLocalizationHelper.ExpandLocPlaceholders("$[715:+{0}]", 0, int.MaxValue), value);
			}
			else
			{
				root.SetActive(false);
			}
		}
	}

	public RewardInfo[] rewards;

	public void UpdateMissionInfo(MissionData mission)
	{
		if (mission == null)
		{
			// With no mission, every row gets zero and is hidden.
			foreach (RewardInfo info in rewards)
			{
				info.UpdateValues(_ => 0);
			}
		}
		else
		{
			int missionIndex = SaveData.Instance.GetProgress(mission.Package.Region, mission.Package.Type);
			// A mission counts as a first play until saved progress passes it. With progress 3,
			// mission 3 is a first play and mission 1 is not.
			bool firstPlay = mission.MissionID >= missionIndex;

			foreach (RewardInfo info in rewards)
			{
				info.UpdateValues(t => mission.GetReward(t, true, firstPlay));
			}
		}
	}
}
