/*
 * Developer menu that edits save data, cheats and mission progress directly. Initialize fills
 * every dropdown and toggle from the current singletons each time the object is enabled. The
 * region, package and mission dropdowns cascade: choosing a region rebuilds the packages, which
 * rebuilds the missions, and the chosen fields then drive UnlockMission, CompleteMission and
 * PlayMission. Medal changes run inside a PVP session that is begun before the award and ended
 * afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using SniperRemote.Client;
using SniperRemote.Dtos;

public class DebugMenu : MonoBehaviour {
	public Dropdown regionDropdown;
	public Dropdown packageDropdown;
	public Dropdown missionDropdown;
	public Text currentMissionText;

	public Dropdown gunDropdown;
	public Text dmgTxt;
	public Text accTxt;
	public Text magTxt;
	public Text scpTxt;

	public InputField SCtext;
	public InputField HCtext;
	public InputField XPtext;
	public InputField MedalsText;
    public InputField onboardingProgressText;

	public Dropdown cardDropdown;
	public Dropdown crateDropdown;
	public Dropdown challengeDropdown;
	public List<Text> currentChallenges;

	public Toggle showAllGunsToggle;
	public Toggle IapToggle;

	public Toggle godModeToggle;
	public Toggle infiniteTimeToggle;

	public Toggle retriesToggle;
	public Toggle fpsDisplayToggle;
	public Toggle inputRendererToggle;
	public Toggle lodToggle;
	public Toggle cheatsToggle;
    public Toggle onboardingToggle;

    public Toggle hideUIToggle;

    public Slider qualitySlider;
    /// <summary>
    /// SetDeviceQuality writes nothing until this flag is set, and it is only set at the end of
    /// Initialize, after the slider has been placed.
    /// </summary>
    private bool qualitySliderInit = false;
    
    private RegionData region;
	private MissionPackage package;
	private MissionData mission;
	private List<Gun> guns = new List<Gun>();
	private Gun gun;
	private string selectedCard;
	private string selectedCrate;

	public UnityEvent OnLaunchMission;

	void OnEnable()
	{
		Initialize();
	}

	public void Initialize()
	{
		TriggerDebugMenuUsed();
		// Region 0 cascades through RefreshPackages and RefreshMission, so region, package and
		// mission are all set once this call returns.
		RefreshRegions(0);
		gunDropdown.ClearOptions();
		guns = WeaponDatabase.Database().AllGuns.ToList();
		gunDropdown.AddOptions(guns.Select(g => g.name).ToList());
		SelectGun(gunDropdown.value);
		RefreshCurrencies();

		// insert card dropdown
		cardDropdown.ClearOptions();
		// Null entries are dropped, and so are blueprints whose GetGun returns null, so the card
		// list can be shorter than the database list.
		cardDropdown.AddOptions((from c in MultiplayerDatabase.instance.cards where c != null && !(c is Blueprint && (c as Blueprint).GetGun()==null) select c.name).ToList());
		SelectCard(cardDropdown.value);

		showAllGunsToggle.isOn = SaveData.Instance.ShowAllGuns;
		IapToggle.isOn = SaveData.Instance.DevIapEnabled;

		godModeToggle.isOn = GameClient.PersistentData.PlayerProfile.Instance.cheat.godMode;
		infiniteTimeToggle.isOn = GameClient.PersistentData.PlayerProfile.Instance.cheat.unlimitedTime;

		retriesToggle.isOn = SaveData.Instance.RetryAlwaysAvailable;
		fpsDisplayToggle.isOn = SaveData.Instance.FPSDisplayEnabled;
		inputRendererToggle.isOn = SaveData.Instance.InputRendererEnabled;
		lodToggle.isOn = LODController.isEnabled;
		cheatsToggle.isOn = SaveData.Instance.QuickCheatsEnabled;
        onboardingToggle.isOn = SaveData.Instance.OnboardingDisabled;
        hideUIToggle.isOn = SaveData.Instance.HideUIOption;

        crateDropdown.ClearOptions();
		// Crates are listed unfiltered and in database order, so OpenCrateCoroutine can use the
		// dropdown value as a direct index into crates.
		crateDropdown.AddOptions((from c in MultiplayerDatabase.instance.crates select c.name).ToList());

		challengeDropdown.ClearOptions();
		// Only stats whose challenge data is enabled are listed, and AddChallenge applies the same
		// filter so that a dropdown index lands on the same stat.
		challengeDropdown.AddOptions(StatManager.Instance.statDataList.FindAll(x => x.challengeData.enabled).Select(c => c.statID).ToList());
		UpdateCurrentChallenges();

        onboardingProgressText.text = FrontEndOnboarding.Instance.DEBUG__GetOnboardingProgress().ToString();

        qualitySlider.maxValue = 2;
        qualitySlider.minValue = 0;
        // The slider runs opposite to the quality value: quality 0 shows as 2, quality 2 shows as
        // 0, and quality 1 stays at 1.
        qualitySlider.value = qualitySlider.maxValue - (int)DeviceLODManager.Quality;
        qualitySliderInit = true;
    }

    private void TriggerDebugMenuUsed()
    {
        SaveData.Instance.DebugMenuUsed = true;
    }

    public void EnableShowAllGuns(bool on)
    {
        SaveData.Instance.ShowAllGuns = on;
    }

    public void EnableFakeIAP(bool on)
    {
        SaveData.Instance.DevIapEnabled = on;
    }

    public void EnableGodMode(bool on)
    {
        GameClient.PersistentData.PlayerProfile.Instance.cheat.SetGodMode(on);
    }

    public void EnableInfiniteTime(bool on)
    {
        GameClient.PersistentData.PlayerProfile.Instance.cheat.SetUnlimitedTime(on);
    }

    public void EnableAlwaysRetry(bool on)
    {
        SaveData.Instance.RetryAlwaysAvailable = on;
    }

    public void EnableFpsDisplay(bool on)
    {
        // Applies the FPS display at once and also stores it in save data; EnableInputRenderer
        // does the same, while EnableLOD sets only the runtime flag.
        HfxCore.FpsDisplay.isEnabled = on;
        SaveData.Instance.FPSDisplayEnabled = on;
    }

    public void EnableLOD(bool on)
    {
        LODController.isEnabled = on;
    }

    public void EnableInputRenderer(bool on)
    {
        InputRenderer.isEnabled = on;
        SaveData.Instance.InputRendererEnabled = on;
    }

    public void EnableQuickCheats(bool on)
    {
        SaveData.Instance.QuickCheatsEnabled = on;
    }
    
    public void DisableOnboarding(bool on)
    {
        SaveData.Instance.OnboardingDisabled = on;
    }

    public void ShowHideUIOption(bool on)
    {
        SaveData.Instance.HideUIOption = on;
    }

    public void SetDeviceQuality()
    {
        if (qualitySliderInit)
        {
            // Turns the slider back into a quality value, so slider 2 gives quality 0, then
            // applies that number as the Unity quality level.
            DeviceLODManager.Quality = (DeviceQuality)(int)(qualitySlider.maxValue - qualitySlider.value);
            
            QualitySettings.SetQualityLevel((int)DeviceLODManager.Quality);
        }
    }

    public void ChangeDeviceQuality(int change)
    {
        int curVal = (int)qualitySlider.value;
        // The slider clamps the new value to its 0 to 2 range, so a change of +1 at 2 leaves it at
        // 2.
        qualitySlider.value = curVal + change;
    }
	
	public void RefreshRegions(int ri) {
		regionDropdown.ClearOptions();
		regionDropdown.AddOptions(MissionDatabase.Main.m_Regions.Select(r => r.name).ToList());
		region = MissionDatabase.Main.m_Regions[ri];
		regionDropdown.value = ri;
		regionDropdown.RefreshShownValue();
		// Keeps the previously chosen package type across region changes, passed as its dropdown
		// index (the non-null slots before it); falls back to 0 on first use.
		RefreshPackages(package==null?0:region.MissionPackages.Take((int)package.Type).Count(p => p != null));
	}

	public void RefreshPackages(int pi) {
		packageDropdown.ClearOptions();
		List<string> titles = new List<string>();
		// pi counts only the non-null package slots. id turns it into a slot index by stepping
		// over each null slot at or before it: slots [null, A, null, B] with pi 1 give id 3, which
		// is B.
		int id = pi;
		for (int i=0; i<region.MissionPackages.Count; i++) {
			if (region.MissionPackages[i] != null) {
				titles.Add(region.MissionPackages[i].Title);
			} else if (i<=id) {
				id++;
			}
		}
		packageDropdown.AddOptions(titles);
		package = region[(MissionPackage.MissionType)id];
		packageDropdown.value = pi;
		packageDropdown.RefreshShownValue();
		RefreshMission(0);
	}

	public void RefreshMission(int mi) {
		missionDropdown.ClearOptions();
		// Null missions still get an entry so that dropdown indexes match package.Missions
		// indexes; picking one of these leaves mission null.
		missionDropdown.AddOptions(package.Missions.Select(r => r!=null?r.name:"- MISSING -").ToList());
		mission = package.Missions[mi];
		missionDropdown.value = mi;
		missionDropdown.RefreshShownValue();
		// Shows the 1-based position, so mi 0 in a package of 5 missions reads [1/5].
		currentMissionText.text = string.Format("UNLOCK MISSION\n[{0}/{1}]", mi + 1, package.Missions.Count);
	}

	public void UnlockMission() {
		// Each locked prerequisite is met first by writing the progress named by the mission that
		// unlocks it. That means the region's unlocker, then the first mission's unlocker for a
		// locked package whose current mission ID is below 1, then the selected mission's
		// unlocker.
		if (region.IsLocked()) {
			MissionData.Mission parent = region.UnlockedByCompleting;
			SaveData.Instance.SetProgress(parent.Region, parent.Type, parent.Index);
		}
		if (package.IsLocked() && package.CurrentMission != null && package.CurrentMission.MissionID < 1) {
			MissionData.Mission parent = package.Missions[0].UnlockedByCompleting;
			SaveData.Instance.SetProgress(parent.Region, parent.Type, parent.Index);
		}
		if (mission.IsLocked()) {
			MissionData.Mission parent = mission.UnlockedByCompleting;
			SaveData.Instance.SetProgress(parent.Region, parent.Type, parent.Index);
		}
		// Only after that is this package's progress set to the selected mission ID, and then the
		// package updates its state.
		SaveData.Instance.SetProgress(region, package.Type, mission.MissionID);
		package.UpdateState();
	}

	public void CompleteMission() {
		UnlockMission();
		// Writes one more than UnlockMission did, so mission ID 3 gives progress 3 and then 4.
		SaveData.Instance.SetProgress(region, package.Type, mission.MissionID+1);
		package.UpdateState();
	}

	public void UnlockAll() {
		// Here region and package are loop locals that hide the selection fields, so the fields
		// stay unchanged.
		foreach (var region in MissionDatabase.Main.m_Regions) {
			foreach (var package in region.MissionPackages) {
				// PVP packages are skipped. Every other package gets progress equal to its mission
				// count, for example 10 for a package of 10 missions.
				if (package != null && package.Type != MissionPackage.MissionType.PVP) {
					SaveData.Instance.SetProgress(region, package.Type, package.Missions.Count);
					package.UpdateState();
				}
			}
		}
	}

	public void LockAll() {
		foreach (var region in MissionDatabase.Main.m_Regions) {
			foreach (var package in region.MissionPackages) {
				// Null package entries are skipped, as in UnlockAll; PVP packages are locked too.
				if (package != null) {
					SaveData.Instance.SetProgress(region, package.Type, 0);
					package.UpdateState();
				}
			}
		}
	}

	public void PlayMission() {
		MissionManager.Instance.SelectMissionPackage(mission.Package.Type);
		MissionManager.Instance.DebugMission = mission;
		MissionManager.Instance.CurrentMissionStatus.Mission = mission;
		if (OnLaunchMission != null) {
			OnLaunchMission.Invoke();
		}
	}

	public void RefreshGun() {
	}

	public void SelectGun(int gi) {
		gun = guns.ElementAt(gi);
	}

	public void EquipGun() {
		// Does nothing when no gun is selected or the gun is already equipped. A gun the player
		// does not own is first added to the inventory and updated, then equipped.
		if (gun != null && !WeaponManager.Instance.IsGunEquipped(gun)) {
			if(!WeaponManager.Instance.IsGunOwned(gun)) {
				GameClient.PersistentData.PlayerInventory.Instance.AddGun(gun.name);
				WeaponManager.Instance.UpdateGun(gun.name);
			}
			WeaponManager.Instance.EquipGun(gun);
		}
	}

	public void IncreaseStat(int i) {

	}

	public void DecreaseStat(int i) {
	}

	private void RefreshCurrencies() {
		SCtext.text = GameClient.PersistentData.PlayerInventory.Instance.cash.ToString();
		HCtext.text = GameClient.PersistentData.PlayerInventory.Instance.gold.ToString();
		XPtext.text = GameClient.PersistentData.PlayerProfile.Instance.xp.ToString();
		MedalsText.text = MultiplayerProfile.Instance.Medals.ToString();
		Header.Instance.RefreshValues();
	}

	public void SetSC(string amount) {
		// int.Parse throws on text that is not an integer, and the result replaces the cash amount
		// rather than adding to it.
		int newCash = int.Parse(amount);
		GameClient.PersistentData.PlayerInventory.Instance.cheat.SetCash(newCash);
		RefreshCurrencies();
	}

	public void SetHC(string amount) {
		int newGold = int.Parse(amount);
		GameClient.PersistentData.PlayerInventory.Instance.cheat.SetGold(newGold);
		RefreshCurrencies();
	}

	public void SetXP(string amount) {
		// AddXp takes a change rather than a total, so the typed target becomes a change: typing
		// 800 while holding 500 adds 300, and a lower target gives a negative change.
		int xpDelta = int.Parse(amount) - GameClient.PersistentData.PlayerProfile.Instance.xp;
		GameClient.PersistentData.PlayerProfile.Instance.AddXp(xpDelta);
		RefreshCurrencies();
	}

	public void SetMedals(string amount) {
		int medalsTarget = int.Parse(amount);
		// The change is taken from the medals held when the call is made, before the session
		// starts: a target of 120 with 100 held awards 20.
		int medalsDelta = medalsTarget - MultiplayerProfile.Instance.Medals;		

		// during debug must start/end online session
		WageredTrophiesDto pvpRank = new WageredTrophiesDto();
		pvpRank.wageredTrophies = 0;

		// Medals are awarded only after the PVP session has begun; the failure callback is empty,
		// so a failed start awards nothing and refreshes nothing.
		RemoteApi.BeginPVPSession(pvpRank, (success) => {
			MultiplayerProfile.Instance.AwardMedals(medalsDelta, (tier, hTier, trophies) => OnAwardingMedalsComplete(tier, hTier, trophies, () => {}));
		}, 
		(FailResponse failResponse) => {
		});
	}

	public void AddSC(int amount) {
		GameClient.PersistentData.PlayerInventory.Instance.cheat.SetCash(GameClient.PersistentData.PlayerInventory.Instance.cash + amount);
		RefreshCurrencies();
	}

	public void AddHC(int amount) {
		GameClient.PersistentData.PlayerInventory.Instance.cheat.SetGold(GameClient.PersistentData.PlayerInventory.Instance.gold + amount);
		RefreshCurrencies();
	}

	public void AddXP(int amount) {
		GameClient.PersistentData.PlayerProfile.Instance.AddXp(amount);
		RefreshCurrencies();
	}

	public void AddMedals(int amount) {

		WageredTrophiesDto pvpRank = new WageredTrophiesDto();
		pvpRank.wageredTrophies = 0;

		// during debug must start/end online session
		RemoteApi.BeginPVPSession(pvpRank, (success) => {
			MultiplayerProfile.Instance.AwardMedals(amount, (tier, hTier, trophies) => OnAwardingMedalsComplete(tier, hTier, trophies, () => {}));
		}, 
		(FailResponse failResponse) => {
		});

	}

	private void OnAwardingMedalsComplete(int newTierPlaceHolder, int newHighestTierPlaceHolder, int newtrophiesPlaceHolder, System.Action onComplete)
	{
		// Packs the tier, highest-tier and trophy results from AwardMedals together with the
		// player's name and nationality, to be sent when the session ends.
		PvPSubmitScoreRankDto pvpRankPlaceHolder = new PvPSubmitScoreRankDto
		{
			tier = newTierPlaceHolder,
			highestTier = newHighestTierPlaceHolder,
			trophies = newtrophiesPlaceHolder,
			userName = SocialManager.UserName,
			extraDataCountryEnum = (int)SocialManager.Nationality
		};

		RefreshCurrencies();
		// during debug must start/end online session
		RemoteApi.EndPVPSession(pvpRankPlaceHolder, 
			(success) => {},
			(FailResponse failResponse) => {
		});
	
		if(MultiplayerProfile.Instance.LastTierAdjustment != 0)
		{
			FrontEndEventManager.TierChanged();
		}
	}

	public void SelectCard(int i) {
		// Stores the option's text, and AcquireCard later looks the card up by that name.
		selectedCard = cardDropdown.options[i].text;
	}
	
	public void AcquireCard(int count) {
		Inventory.AddCard(MultiplayerDatabase.GetCard(selectedCard), count);
	}

	public void OpenCrate() {
		StartCoroutine(OpenCrateCoroutine());
	}

	IEnumerator OpenCrateCoroutine() {
		Crate crate = MultiplayerDatabase.instance.crates[crateDropdown.value];

		CrateInstance ci = MultiplayerProfile.Instance.GetCrateInstance(crate);
		ci.UnlockCrate();
		yield return CoroutineStarter.Launch(ci.GetContents());
		FrontEndEventManager.OpenedCrate();
	}	

	/// <summary>
	/// QueueRewardCoroutine unlocks the crate and fetches its contents the same way as
	/// OpenCrateCoroutine, but without the OpenedCrate event, which ShowQueue fires separately.
	/// </summary>
	public void QueueReward() {
		StartCoroutine(QueueRewardCoroutine());
	}
	
	IEnumerator QueueRewardCoroutine() {
		Crate crate = MultiplayerDatabase.instance.crates[crateDropdown.value];
		
		CrateInstance ci = MultiplayerProfile.Instance.GetCrateInstance(crate);
		ci.UnlockCrate();
		yield return CoroutineStarter.Launch(ci.GetContents());
	}

	public void ShowQueue() {
		FrontEndEventManager.OpenedCrate();
	}

	public void AddChallenge() {
		ChallengeManager.Instance.DebugAddChallenge(StatManager.Instance.statDataList.FindAll(x => x.challengeData.enabled)[challengeDropdown.value].statID);
		UpdateCurrentChallenges();
	}

	private void UpdateCurrentChallenges() {
		// Writes one text per active challenge, so currentChallenges needs at least that many
		// entries; slots past the active count keep their old text.
		for (int i=0; i < ChallengeManager.Instance.activeChallenges.Count; i++) {
			currentChallenges[i].text = ChallengeManager.Instance.activeChallenges[i].statName.ToString();
		}
	}

	public void ResetOnboarding()
	{
        FrontEndOnboarding.Instance.DEBUG__ResetOnboarding();
	}

    public void SetOnboarding(string value)
    {
        int index = int.Parse(value);
        // Typed values are clamped to 0 through 17, so 25 becomes 17 and -3 becomes 0; text that
        // is not an integer makes int.Parse throw.
        FrontEndOnboarding.Instance.DEBUG__SetProgress(Mathf.Clamp(index, 0, 17));
    }
}
