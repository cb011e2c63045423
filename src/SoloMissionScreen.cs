/*
 * Runs the solo campaign screen for the current region. Awake wires the crate buttons' popups, the
 * alert markers and a title callback for each mission button. OnEnable and ScrollRegion call
 * Refresh, which redraws every mission button, the black-ops panel, both crate buttons and the
 * region header. IsBlackOpsCrateAvailable for the current region decides whether the black-ops
 * panel shows mission progress or a claimable crate. Region state lives in MissionManager, so
 * ScrollRegion only changes it there and calls Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using HfxLocalization;

public class SoloMissionScreen : FrontEndMenu
{
	public SoloMissionButton[]		missionButtons;

	public MissionRewardInfo		BlackOpsRewardInfo;
	public Text						BlackOPsMissionDescription;
	public SoloMissionButton		BlackOpsButton;
	public CountMeter				BlackOPsMissionProgressBar;
	public GameObject				BlackOpsCompleteGraphics;
	public GameObject				BlackOpsClaimCrateRoot;
	public Image					BlackOpsCrateImage;

	public CrateProviderButton		MissionCrateButton;
	public AlertMarker				MissionCrateGlimmer;
	public CrateProviderButton 		ChallengeCrateButton;
	public AlertMarker				ChallengeCrateGlimmer;
	public Text						CurrentSniperGunName;

	public Text						RegionTitleText;
	public Text						RegionNumberText;
	public Text						RegionCompletionPercentText;
	public Slider					RegionProgressSlider;
	public HighlightableButton		RegionScrollLeft;
	public HighlightableButton		RegionScrollRight;
	public AlertMarker				NextRegionAlert;
	public AlertMarker				ArmoryUpgradesAlert;

	public GameObject[]				cheatObjects;

	void Awake()
	{
		base.Awake();

		// All the crate popups below share this one context; each callback calls Reset first so
		// fields from an earlier popup do not carry over.
		GenericPopup.Context popupContext = new GenericPopup.Context()
		{
			enableBackgroundClose = true
		};

		ChallengeCrateButton.SetCratePovider(MultiplayerProfile.Instance.challengeCrateProvider);
		ChallengeCrateButton.SetPressedWhileUnclaimableCallbacks(
			() =>
			{
				popupContext.Reset();
				popupContext.titleString = "CHALLENGE CRATE";

				Crate crate = MultiplayerDatabase.GetCrate(MultiplayerProfile.Instance.challengeCrateProvider.currentCrateGetter());
				// The preview callback writes the sprite into the shared context; the null second
				// argument passes no failure handler.
				crate.LoadPreview(s => popupContext.image = s, null);
				popupContext.messageString = string.Format("CHALLENGE CRATES ARE AVAILABLE ONCE EVERY {0} HOURS",
					MultiplayerDatabase.instance.ServerData.ChallengeCrateDelayHours);
				
				popupContext.continueAction = 
					() =>
					{
					};

				PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			},
			() =>
			{
				StartTransition("Challenges");
			}
		);

		MissionCrateButton.SetPressedWhileUnclaimableCallbacks(
			() =>
			{
				// The provider is read inside the callback, so the popup reflects the region
				// current at press time, not at Awake.
				MultiplayerProfile.CrateProvider campaignCrateProvider = MissionManager.Instance.CurrentMissionCrateProvider;
				popupContext.Reset();
				popupContext.titleString = "CAMPAIGN CRATE";

				Crate crate = MultiplayerDatabase.GetCrate(campaignCrateProvider.currentCrateGetter());
				crate.LoadPreview(s => popupContext.image = s, null);
				// {0:N0} drops the fraction of the hours, e.g. a 12.0-hour delay prints as 12.
				popupContext.messageString = string.Format("CAMPAIGN CRATES ARE AVAILABLE ONCE EVERY {0:N0} HOURS", campaignCrateProvider.delayGenerator().TotalHours);
				
				popupContext.continueAction = 
					() =>
					{
					};

				PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			},
			() =>
			{
				MultiplayerProfile.CrateProvider campaignCrateProvider = MissionManager.Instance.CurrentMissionCrateProvider;
				popupContext.Reset();
				popupContext.titleString = "CAMPAIGN CRATE";

				Crate crate = MultiplayerDatabase.GetCrate(campaignCrateProvider.currentCrateGetter());
				crate.LoadPreview(s => popupContext.image = s, null);
				popupContext.messageString = string.Format("COMPLETE {0} MISSIONS TO GET THE NEXT CAMPAIGN CRATE", campaignCrateProvider.threshold);
				
				popupContext.continueAction = 
					() =>
					{
					};

				PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			}
		);

		// The key is rebuilt from the current region on every update, unlike the fixed keys used
		// by the markers below.
		MissionCrateGlimmer.SetAlertUpdate(
			() => CallToActionManager.GetAlertUpdate(CallToActionKeys.GetMissionCrateKey(MissionManager.Instance.CurrentRegion))()
		);

		ChallengeCrateGlimmer.SetAlertUpdate(CallToActionManager.GetAlertUpdate("ClaimChallengeCrate"));
		NextRegionAlert.SetAlertUpdate(CallToActionManager.GetAlertUpdate("NewRegionAvailable"));
		ArmoryUpgradesAlert.SetCounterUpdate(CallToActionManager.GetAggregateCounter("WeaponsWithUpgrades"));

		for ( int i = 0; i < missionButtons.Length; i++ )
		{
			SoloMissionButton button = missionButtons[i];

			// button is declared inside the loop body, so each lambda captures its own button
			// rather than the last one.
			button.GetTitle += 
				() =>
				{
					MissionPackage package = MissionManager.Instance.GetMissionPackage(button.missionType);

					if (package.IsCompleted ())
					{
						return string.Format("{0} ∞", button.missionTypeTitle.ExpandLocPlaceholders());
					}
					else
					{
						// The number shown is the next mission: with 3 of 10 completed, the title
						// reads "<title> 4 OF 10"; a completed package shows ∞ instead.
						return string.Format("{0} {1} OF {2}", button.missionTypeTitle.ExpandLocPlaceholders(), (package.CompletedMissions() + 1), package.Missions.Count);
					}
				};
		}

		BlackOpsButton.GetTitle +=
			() =>
			{
				// The title is empty while the black-ops crate is claimable, or when the package
				// has no current mission.
				bool blackOpsAvailable = MissionManager.Instance.IsBlackOpsCrateAvailable(MissionManager.Instance.CurrentRegion);
				MissionPackage package = MissionManager.Instance.GetMissionPackage(MissionPackage.MissionType.BlackOps);
				MissionData data = package.CurrentMission;
				if (!blackOpsAvailable && data != null)
				{
					return data.Title;
				}
				else
				{
					return string.Empty;
				}
			};
	}

	void OnEnable()
	{
		Refresh();

		bool cheatsEnabled = SaveData.Instance.QuickCheatsEnabled;
		for(int i = 0; i < cheatObjects.Length; ++i)
				cheatObjects[i].SetActive(cheatsEnabled);
	}

	public void Refresh()
	{
		for ( int i = 0; i < missionButtons.Length; i++ )
		{
			// HideStatus sets Hidden and the button never clears it itself, so it is reset here
			// before each Refresh.
			missionButtons[i].Hidden = false;
			missionButtons[i].Refresh();
		}

		BlackOpsButton.Hidden = false;
		BlackOpsButton.Refresh();

		bool blackOpsAvailable = MissionManager.Instance.IsBlackOpsCrateAvailable(MissionManager.Instance.CurrentRegion);
		
		if (!blackOpsAvailable)
		{
			BlackOpsClaimCrateRoot.SetActive(false);
			
			MissionPackage package = MissionManager.Instance.GetMissionPackage(MissionPackage.MissionType.BlackOps);
			
			MissionData mission = package.CurrentMission;
			
			// A missing current mission counts as complete; the briefing text is only replaced
			// when a mission exists.
			if (package.IsCompleted() || mission == null)
			{
				BlackOpsCompleteGraphics.SetActive(true);
			}
			else
			{
				BlackOpsCompleteGraphics.SetActive(false);
				BlackOPsMissionDescription.text = mission.MapBriefing;
			}

			BlackOpsRewardInfo.UpdateMissionInfo (mission);

			// E.g. 10 missions with 4 completed fill the bar to 4 of 10.
			BlackOPsMissionProgressBar.MaxValue = package.Missions.Count;
			BlackOPsMissionProgressBar.Value = package.CompletedMissions ();
		}
		else
		{
			// This runs after BlackOpsButton.Refresh above, so it hides the status roots that
			// Refresh may have shown.
			BlackOpsButton.HideStatus();
			BlackOpsClaimCrateRoot.SetActive(true);
			Crate blackOpsRewardCrate = MultiplayerDatabase.GetCrate(MultiplayerProfile.Instance.GetNextBlackOpsRewardCrateName(MissionManager.Instance.CurrentRegion));
			if (blackOpsRewardCrate != null)
			{
				blackOpsRewardCrate.LoadPreview(s => { BlackOpsCrateImage.sprite = s; }, null);
			}
		}

		HighlightableButton button = BlackOpsButton.GetComponent<HighlightableButton>();
		// OR-ing keeps whatever Refresh decided and also makes the button clickable whenever the
		// crate is available; the highlight likewise stays on if it was already on.
		button.interactable |= blackOpsAvailable;
		button.Highlight(button.IsHighlighted ? true : blackOpsAvailable);

		ChallengeCrateButton.UpdateButton();

		// The mission crate provider depends on the current region, so it is set again on every
		// Refresh, e.g. after ScrollRegion.
		MissionCrateButton.SetCratePovider(MissionManager.Instance.CurrentMissionCrateProvider);
		MissionCrateGlimmer.UpdateValue();

		CurrentSniperGunName.text = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper).GetLocalizedName();

		RegionTitleText.text = MissionManager.Instance.CurrentRegion.Name;
		// The zero-based index is shown one-based and padded, so index 0 prints "REGION 01".
		RegionNumberText.text = string.Format("REGION {0:00}", MissionManager.Instance.CurrentRegionIndex + 1);
		float complete = (float) MissionManager.Instance.CurrentRegion.GetTotalCompletedCampaignMissions();
		float total = (float) MissionManager.Instance.CurrentRegion.GetTotalCampaignMissions();
		// E.g. 3 of 8 missions gives 37.5 and prints "37.5%"; 5 percent prints "05.0%".
		RegionCompletionPercentText.text = string.Format("{0:00.0}%", 100.0f * complete / total);
		RegionProgressSlider.maxValue = total;
		RegionProgressSlider.value = complete;
		RegionScrollLeft.SetLocked(MissionManager.Instance.CurrentRegionIndex == 0);
		// The || short-circuits, so on the last region the [index + 1] lookup is never evaluated.
		RegionScrollRight.SetLocked(MissionManager.Instance.CurrentRegionIndex >= MissionManager.Instance.NumberOfRegions() - 1 || MissionDatabase.Main.m_Regions[MissionManager.Instance.CurrentRegionIndex + 1].IsLocked());

		if (MissionManager.Instance.CurrentRegion == MissionManager.Instance.LatestUnlockedRegion)
		{
			CallToActionManager.SetAlertSeen("NewRegionAvailable");
		}
	}

	public void ScrollRegion(int dir)
	{
		// dir is added to the current index, e.g. -1 or +1, and the black-ops package is then
		// selected in the new region.
		MissionManager.Instance.SelectRegion(MissionManager.Instance.CurrentRegionIndex + dir);
		MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.BlackOps);
		Refresh();
	}

	public void ClaimBlackOpsCrate()
	{
		MultiplayerProfile.Instance.GetBlackOpsCrate(MissionManager.Instance.CurrentRegion);
	}
}
