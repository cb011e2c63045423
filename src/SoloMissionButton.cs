/*
 * Drives one solo-mission button from the current mission of its missionType in the current
 * region. Refresh gets the title through the GetTitle event and syncs the download panel. It then
 * picks one of four states (medal-locked, mission-locked, delayed or available), and each sets the
 * button's interactable, highlight and locked flags and which info root shows. Launch is added
 * once as the click listener; it selects the package and then either opens the skip-timer popup
 * for a delayed package or launches the mission. HideStatus sets Hidden, which makes later Refresh
 * calls stop after the download step until a caller clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using HfxLocalization;

public class SoloMissionButton : MonoBehaviour
{
	/// <summary>
	/// {0} receives the unlocking mission's title; placeholders in the format string are expanded
	/// before formatting.
	/// </summary>
	public string lockedMissionFormatString = "TO UNLOCK, COMPLETE {0}";
	/// <summary>
	/// {0} receives the medal count TierDatabase reports for medalsGate.
	/// </summary>
	public string lockedPackageFormatString = "TO UNLOCK, REACH {0} MEDALS IN PVP";

	public string missionTypeTitle;
	public LocalizedText titleText;
	public LocalizedText titleHlText;
	public MissionPackage.MissionType missionType;
	public TierDatabase.EMedalGate medalsGate;
	public GameObject missionInfoRoot;
	public Text lockedMissionMessage;
	public GameObject delayedRoot;
	public TimerDisplay delayedTime;
	public SoloMissionBundleDownload downloadInfo;
	public AlertMarker newMissionAlert;
	
	private bool launchListenerSet = false;
	private SkipMissionTimerPopup.Context popupContext;

	/// <summary>
	/// Invoking a multicast delegate returns only the last subscriber's title.
	/// </summary>
	public event GetTitleCallback GetTitle;

	private HighlightableButton _button;

	private HighlightableButton button
	{
		get
		{
			if (_button == null)
			{
				_button = GetComponent<HighlightableButton>();
			}

			return _button;
		}
	}

	public bool Hidden = false;

	void Awake()
	{
		if (newMissionAlert != null)
		{
			newMissionAlert.SetAlertUpdate(
				() =>
				{
					return CallToActionManager.GetAlertUpdate(CallToActionKeys.GetSoloMissionAvailableKey(
						MissionManager.Instance.CurrentRegion, missionType))();
				}
			);

			newMissionAlert.OnViewedAlert += 
				() =>
				{
					CallToActionManager.SetAlertSeen(
						CallToActionKeys.GetSoloMissionAvailableKey(MissionManager.Instance.CurrentRegion, missionType));
				};
		}

		// Passing Refresh lets the button redraw itself when the popup reports the timer skipped.
		popupContext = new SkipMissionTimerPopup.Context
		{
			onSkippedTimer = Refresh
		};
	}

	public void Refresh()
	{
		if (GetTitle != null)
		{
			string title = GetTitle();

			if (titleText != null)
			{
				titleText.SetTemplateText(title);
			}
			
			if (titleHlText != null)
			{
				titleHlText.SetTemplateText(title);
			}
		}

		MissionData mission = MissionManager.Instance.GetCurrentMission(missionType);
		if (mission != null)
		{
			bool missionIsDownloaded = false;
			if (downloadInfo != null)
			{
				downloadInfo.Refresh();

				// The flag holds the negation of IsMissionDownloaded(). When that returns false,
				// the download panel is shown and the button below only becomes interactable,
				// skipping the lock and launch branches.
				missionIsDownloaded = !downloadInfo.IsMissionDownloaded();

				if (missionIsDownloaded && !downloadInfo.gameObject.activeInHierarchy)
				{
					downloadInfo.gameObject.SetActive(true);
				}

				if (!missionIsDownloaded && downloadInfo.gameObject.activeInHierarchy)
				{
					downloadInfo.gameObject.SetActive(false);
				}
			}

			// Hidden skips only the state display; the download panel above is still updated.
			if (Hidden)
			{
				return;
			}

			if (newMissionAlert != null)
			{
				newMissionAlert.UpdateValue();
			}

			// Everything is reset first, so each branch below only turns on what its state needs.
			missionInfoRoot.SetActive(false);
			delayedRoot.SetActive(false);

			button.interactable = false;
			button.Highlight(false);
			button.SetLocked (false);
			
			if (missionIsDownloaded)
			{
				button.interactable = true;
			}
			else
			{
				// Refresh runs repeatedly, so this flag keeps Launch from being added again and
				// firing several times per click.
				if (!launchListenerSet)
				{
					launchListenerSet = true;
					button.onClick.AddListener(Launch);
				}

				// The medal gate is checked before the package lock, so a package locked both ways
				// shows the medal message.
				if (MultiplayerProfile.Instance.IsLockedByMedalCount (medalsGate)) {
					
					this.button.SetLocked(true);
					
					this.lockedMissionMessage.text = string.Format(lockedPackageFormatString.ExpandLocPlaceholders(), TierDatabase.Main.GetMedalsNeededForGate(medalsGate));

				} else if (mission.Package.IsLocked())
				{
					if (mission.Package.IsDelayed())
					{
						delayedRoot.SetActive(true);
						delayedTime.Key = mission.Package.MissionTimerString;

						// The button stays interactable so a click reaches Launch, which offers
						// the skip-timer popup.
						button.interactable = true;
					}
					else
					{
						this.button.SetLocked(true);
						this.lockedMissionMessage.text = string.Format(lockedMissionFormatString.ExpandLocPlaceholders(), mission.UnlockedByCompleting.GetData().Title);
					}
				}
				else
				{
					missionInfoRoot.SetActive(true);

					button.interactable = true;
					button.Highlight(true);
				}
			}
		}
		else
		{
			button.interactable = false;
			delayedRoot.SetActive(false);
			missionInfoRoot.SetActive(false);
		}
	}

	public void HideStatus()
	{
		delayedRoot.SetActive(false);
		missionInfoRoot.SetActive(false);
		Hidden = true;
	}

	public void Launch()
	{
		// The package is selected before the current mission is read, so the delayed check and
		// TryLaunchMission act on this button's package.
		MissionManager.Instance.SelectMissionPackage(missionType);

		MissionData mission = MissionManager.Instance.GetCurrentMission(missionType);
		if (mission != null && mission.Package.IsDelayed())
		{
			popupContext.package = mission.Package;
			PopupManager.Instance.Show(PopupManager.EPopupType.SkipMissionTimer, popupContext, true);
		}
		else
		{
			FrontEndManager.Instance.TryLaunchMission();
		}
	}

	public delegate string GetTitleCallback();
}
