/*
 * Defines mission assets: a serializable menu transition, and MissionData, a ScriptableObject
 * holding a mission's text, images, cutscenes, scenes, props and lose conditions. Getters fill
 * gaps with fallbacks, such as the region's handler image, the plain briefing or a default success
 * message. Rewards come from a server entry matched on JsonName and JsonRegion, cached until
 * OnEnable or RefreshServerData clears it. Lock and completion compare saved package progress with
 * mission indices. InitLoseConditions must run before TestLoseConditions, since it builds the
 * ConditionStates list that the test indexes in step with LoseConditions.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Transition
{
	public FrontEndMenu NextMenu;
	public bool Overlay;
}

[System.Serializable]
public class MissionData : ScriptableObject
{
	[System.Serializable]
	public class Prop
	{
		public string Resource;
		public int Count;
	}
	/// <summary>
	/// One flag per LoseConditions entry, rebuilt by InitLoseConditions; false marks a null
	/// condition that TestLoseConditions skips.
	/// </summary>
	[HideInInspector()]
	public List<bool> ConditionStates;
	
	[Tooltip("Referenced name in the JSON file, what will be displayed in the excel sheet")]
	public string JsonName;
	[Tooltip("Referenced name in the JSON file, what will be displayed in the excel sheet")]
	public string JsonRegion;
	
	[TextArea()]
	public string Title;

	[Tooltip("- OBSOLETE -")]
	public int HeadShotMultiplier = 100;
	[Tooltip("- OBSOLETE -")]
	public int MultiShotMultiplier = 100;
	[Tooltip("- OBSOLETE -")]
	public float HitPointsMultiplier = 1f;
	[Tooltip("- OBSOLETE -")]
	public float DamageMultiplier = 1f;

	[TextArea()]
	[SerializeField]
	string m_MapBriefing;
	[TextArea()]
	[FormerlySerializedAs("Objectives")]
	public string Briefing;
	
	public string m_HandlerImageLink;
	[SerializeField]
	public string PreviewImageLink;
	public string Location;

	[Tooltip("- OBSOLETE - Delay before being able to play this mission, once it has been unlocked")]
	public SkippableDelay unlockDelay = null;

	[Tooltip("- OBSOLETE - Delay to replay this mission after failing it")]
	public List<SkippableDelay> failureDelays = new List<SkippableDelay>();

	public Color upRimColor = Color.white;
	public Color downRimColor = Color.black;

	public List<string> DialogueSpriteLinks;
	public PremissionDialogue.Script MissionBriefingCutscene;

	[SerializeField]
	[TextArea()]
	[FormerlySerializedAs("SuccessMessage")]
	private string m_SuccessMessage;

	public PremissionDialogue.Script MissionSuccessCutscene;

	[Tooltip("- OBSOLETE -")]
	public List<MissionReward> InitialRewardTypes;
	[Tooltip("- OBSOLETE -")]
	public List<int> InitialRewardValues;

	[Tooltip("- OBSOLETE -")]
	public List<MissionReward> FailureRewardTypes;
	[Tooltip("- OBSOLETE -")]
	public List<int> FailureRewardValues;

	public List<string> CrateRewardType;
	[Tooltip("Don't give any kind of crate for this mission, not even tier crates")]
	public bool DontGiveNoCrateReward = false;

	public Gun.GunType RequiredGun;
	public Mission UnlockedByCompleting;

	public List<LoseCondition> LoseConditions;

	/// <summary>
	/// MissionID is used as this mission's index in Package.Missions by FullTitle and IsComplete;
	/// the fallback image getter also needs Package and its Region set.
	/// </summary>
	[HideInInspector()]
	public int MissionID;
	[HideInInspector()]
	public MissionPackage Package;
	
	[Tooltip("Loading screen will stay without the START button as long as this asset isn't loaded (if specified)")]
	public string MandatoryProp;
	[Tooltip("Start mission script even if loading screen is showing")]
	public bool EarlyMissionStart;
	public List<Prop> MissionProps;

	[Space]
	[Tooltip("Name of the scene hosting the mission")]
	public string Scene;
	[Tooltip("Name of the lighting scene for the mission - this serves as base scene")]
	public string LightingScene;
	[Tooltip("Name of the asset  containing the scenes")]
	public string Bundle;

	[Tooltip("- OBSOLETE - Name of the asset  containing the mission resources")]
	public string ResourceBundle;

	[Tooltip("Vantage point scriptable object for lighting and immediate surroundings.")]
	public string[] perMissionGraphicsScenes;

	[Tooltip("Scriptable object holding the mission script (DEBUG MODE)")]
	public GameScript MissionScript;

	public bool IsOnboarding;
	public bool UseBuiltVersion = false;
	public string introDataPath;

	public string HandlerImageLink 
	{ 
		get
		{
			// A null or empty link falls back to the region image.
			if (!string.IsNullOrEmpty(m_HandlerImageLink))
				return m_HandlerImageLink;
			else
				return Package.Region.HandlerImageLink;
		}
	}

	public string MapBriefing
	{
		get
		{
			// An empty map briefing returns Briefing as is, without the placeholder expansion
			// applied to m_MapBriefing.
			if (string.IsNullOrEmpty(m_MapBriefing))
				return Briefing;
			
			return HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(m_MapBriefing, 0, int.MaxValue);
		}
	}

	public string SuccessMessage
	{
		get
		{
			if (string.IsNullOrEmpty(m_SuccessMessage))
				return "SUCCESS!";
			
			return m_SuccessMessage;
		}
	}

	public string FullTitle
	{
		// The title comes from Package.Missions[MissionID], not this asset's Title field.
		get { return Package.Region.Name + " " + Package.Missions[MissionID].Title; }
	}

	public string DebugTitle
	{
		get { return string.Format("<size=16>[<color=#A5D255ff>{0}</color>] [<color=#DF2530ff>{1}</color>][<color=#145999ff>{2}</color>][<color=#1F0751ff>{3}</color>]</size>",
										Title, 
										Package,
										Package.Region,
										Package.GetProgressString()); }
	}
	
	MissionServerData ServerDataEntry;

	void OnEnable()
	{
		RefreshServerData();
	}

	public void RefreshServerData()
	{
		ServerDataEntry = null;
	}
	
	public MissionServerData ServerData
	{
		get
		{
			if (ServerDataEntry == null) 
			{
				// Find returns null when no entry matches, so the cache stays null and the search
				// repeats on each read.
				ServerDataEntry = MissionServerDataList.Instance.Data.Find(delegate(MissionServerData item)
				{
					return item.Title == JsonName && item.Region == JsonRegion;
				});
			}
			
			return ServerDataEntry;
		}
	}

	/// <summary>
	/// Types and values are parallel lists. Example: types [A, B] with values [50, 10] give 10 for
	/// B; a missing type, an empty list or unequal lengths give 0. ServerData is dereferenced
	/// directly, so a matching server entry must exist.
	/// </summary>
	public int GetReward(MissionReward type, bool success, bool isInitial = true)
	{
		int value = 0;

		if (success == true)
		{
			if (ServerData.SuccessRewardTypes.Count == 0 || ServerData.SuccessRewardValues.Count == 0)
				return value;
			if (ServerData.SuccessRewardTypes.Count != ServerData.SuccessRewardValues.Count)
				return value;

			if (ServerData.SuccessRewardTypes.Contains(type))
			{
				value = ServerData.SuccessRewardValues[ServerData.SuccessRewardTypes.IndexOf(type)];
			}
		}
		else
		{
			if (ServerData.FailureRewardTypes.Count == 0 || ServerData.FailureRewardValues.Count == 0)
				return value;
			if (ServerData.FailureRewardTypes.Count != ServerData.FailureRewardValues.Count)
				return value;

			if (ServerData.FailureRewardTypes.Contains(type))
			{
				value = ServerData.FailureRewardValues[ServerData.FailureRewardTypes.IndexOf(type)];
			}
		}
		
		return value;
	}

	public bool IsLocked()
	{		
		// Locked while saved progress for the unlocking mission's region and type is below its
		// Index: with Index 3, progress 2 is locked and 3 is not.
		int progress = SaveData.Instance.GetProgress(UnlockedByCompleting.Region, UnlockedByCompleting.Type);
		return progress < UnlockedByCompleting.Index ? true : false;
	}

	public bool IsComplete()
	{		
		int progress = SaveData.Instance.GetProgress(Package.Region, Package.Type);
		// Complete once progress exceeds MissionID: mission 2 counts as complete at progress 3 but
		// not at 2.
		return progress > MissionID ? true : false;
	}
	
	public string TestLoseConditions()
	{
		// While the golden bullet object is active or god mode is on, no lose condition is tested.
		if (GoldenBullet.Instance.gameObject.activeInHierarchy || Sniper.GodModeOn)
		{
			return null;
		}

		// Checked in list order; the first condition that evaluates true supplies the failure
		// text, and null means no loss.
		for (int i = 0; i < LoseConditions.Count; i++)
		{
			if (ConditionStates[i])
			{
				LoseCondition condition = LoseConditions[i];

				if (condition.Evaluate())
				{
					return condition.GetFailureString();
				}
			}
		}
		return null;
	}

	//Setup the condition states when initialized at the config phase of the mission
	public void InitLoseConditions(GameScript owner)
	{
		ConditionStates = new List<bool>();

		// Each condition gets its owner before Init; a null slot still adds a false flag so
		// indices stay aligned with LoseConditions.
		foreach (LoseCondition item in LoseConditions)
		{
			if (item != null)
			{
				item.SetOwner(owner);
				item.Init();
				ConditionStates.Add(true);
			}
			else
			{
				ConditionStates.Add(false);
			}
		}
	}
	
	/// <summary>
	/// Identifies a mission by region, package type and index; GetData resolves it through the
	/// region's indexer and that package's Missions list.
	/// </summary>
	[System.Serializable]
	public struct Mission
	{
		public Mission(RegionData region, MissionPackage.MissionType type, int index, float d)
		{	
			this.Type = type;
			this.Index = index;
			this.Region = region;
		}

		public MissionData GetData()
		{			
			return Region[Type].Missions[Index];
		}
		
		public RegionData Region;
		public MissionPackage.MissionType Type;
		public int Index;
	}

	protected string GetScriptText()
	{
		string script = string.Empty;

		return script;
	}

	/// <summary>
	/// Empty here; being virtual, it can be overridden by a derived asset.
	/// </summary>
	public virtual void Build()
	{
	}
}
