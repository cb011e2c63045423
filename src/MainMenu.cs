/*
 * Main menu screen. Start hooks its alert markers to call-to-action counters and shows the gear
 * button only once its medal gate is open and not just unlocked. Each transition in refreshes the
 * counters, the collected-card tallies, the medal rank and the current gun name, then lets the
 * medal gate play the gear-button reveal. A pending notification callback is checked on Start and
 * on resume, and it may switch to another menu.
 */
using System.Collections;
using GameClient;
using GameClient.Localization;
using GameClient.Localization.UI;
using HfxLocalization;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Linq;

public class MainMenu : FrontEndMenu 
{
	[SerializeField]
	private AlertMarker    m_pvpMissionsAlert;
	[SerializeField]
	private HighlightableButton m_pvpMissionButton;

	[SerializeField]
	private LocalizedText  m_currentRankText;

	[SerializeField]
	private AlertMarker m_upgradeableUnitsCounter;
	[SerializeField]
	private LocalizedText m_unitsTallyText;
	[SerializeField]
	private AlertMarker m_upgradeablePerksCounter;
	[SerializeField]
	private LocalizedText m_gearTallyText;
	[SerializeField]
	private GameObject m_perksButton;

	[SerializeField]
	private LocalizedText  m_currentGunName;

	[SerializeField]
	private AlertMarker m_armoryUpgradesAvailable;

	[SerializeField]
	private Animator m_screenAnimator;

	[SerializeField]
	private string m_collectedTextFormat = "{0:00}/{1:00} COLLECTED";

	void Start()
	{
		if(NotificationManager.Instance.CheckForNotificationCallbackBool())
		{
			NotificationCallback();
		}

		m_pvpMissionsAlert.SetCounterUpdate(CallToActionManager.GetAggregateCounter("PvPMissionAlerts"));
		m_upgradeableUnitsCounter.SetCounterUpdate(CallToActionManager.GetCounterUpdate("UnitsWithUpgrades"));
		m_upgradeablePerksCounter.SetCounterUpdate(CallToActionManager.GetCounterUpdate("PerksWithUpgrades"));
		m_armoryUpgradesAvailable.SetCounterUpdate(CallToActionManager.GetAggregateCounter("WeaponsWithUpgrades"));

		// A gate that has just unlocked leaves the button hidden here; the CheckGateUnlocked call
		// in OnTransitionIn then triggers the reveal animation and sets the button's active state.
		m_perksButton.SetActive(!MedalGates.IsLocked(TierDatabase.EMedalGate.Gear) && 
			!MedalGates.CheckJustUnlocked(TierDatabase.EMedalGate.Gear));
	}
	
	public override IEnumerator OnTransitionIn()
	{
		yield return base.OnTransitionIn();

		Gun currentGun = WeaponManager.Instance.CurrentMissionGun;
		// A drone gun or a missing mission gun falls back to the equipped sniper for the displayed
		// name.
		if(currentGun == null || currentGun.Type == Gun.GunType.Drone)
		{
			currentGun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
		}

        m_upgradeableUnitsCounter.UpdateValue();
		m_upgradeablePerksCounter.UpdateValue();
        var allTroopCards = MultiplayerDatabase.GetCollectibleCardsOfType<DeploymentCard>();
		// Each tally counts the owned cards among all collectible cards of that type.
		m_unitsTallyText.text = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(m_collectedTextFormat), allTroopCards.Where(c => Inventory.HasCard(c)).Count(), allTroopCards.Count());
		var allGearCards = MultiplayerDatabase.GetCollectibleCardsOfType<GearCard>();
		m_gearTallyText.text = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(m_collectedTextFormat), allGearCards.Where(c => Inventory.HasCard(c)).Count(), allGearCards.Count());
		
		m_currentRankText.SetTemplateText(MultiplayerProfile.Instance.Medals.ToString());
		m_currentGunName.SetTemplateText(currentGun.GetLocalizedName());

		MissionManager.Instance.RefreshTimers();

        MedalGates.CheckGateUnlocked(TierDatabase.EMedalGate.Gear, () => m_screenAnimator.SetTrigger("Show Gear Button"), (a) => m_perksButton.SetActive(a));
	}

	void OnApplicationPause(bool pauseState)
	{
		// A pending callback is handled only on resume, when pauseState is false.
		if(NotificationManager.Instance.CheckForNotificationCallbackBool() && !pauseState)
		{
			NotificationCallback();
		}
	}

	void NotificationCallback()
	{
		// Crate and free-crate notifications are only cleared. Gun upgrades and trained troops
		// open other menus by transition index. A drone notification is left pending, and any
		// other string is cleared.
		if(NotificationManager.Instance.CheckForNotificationCallbackString() == "Crate Unlock")
		{
			NotificationManager.Instance.ClearCallback();
			return;
		}
		if(NotificationManager.Instance.CheckForNotificationCallbackString() == "Free Crate")
		{
			NotificationManager.Instance.ClearCallback();
			return;
		}
		if(NotificationManager.Instance.CheckForNotificationCallbackString() == "Gun Upgrade")
		{
			StartTransition(0);
			NotificationManager.Instance.ClearCallback();
		}
		else if(NotificationManager.Instance.CheckForNotificationCallbackString() == "Troops Trained")
		{
			StartTransition(3);
			NotificationManager.Instance.ClearCallback();
		}
		else if(NotificationManager.Instance.CheckForNotificationCallbackString() == "Drone Avaliable")
		{
		}
		else
		{
			NotificationManager.Instance.ClearCallback();
		}
	}

    public void PressedDroneEventButton()
    {
		// A waiting drone reward crate is claimed before a drone mission is offered; with neither,
		// the button does nothing.
		if (MultiplayerProfile.Instance.droneRewardCrateAvailable)
        {
            MultiplayerProfile.Instance.GetDroneCrate();
        }
        else if (MissionManager.Instance.DroneMissionAvailable)
        {
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.Drone);
            FrontEndManager.Instance.TryLaunchMission();
        }
    }

	public void PressedSurveyButton()
	{
		// Both values are URL-escaped so characters such as spaces or ampersands cannot break the
		// query string.
		var name = WWW.EscapeURL(SocialManager.UserName);
		var uid = WWW.EscapeURL(LoginManager.Instance.userId);

		var url = "https://survey.studio.example/to/FORM_ID?name=" + name + "&uid=" + uid;
		Application.OpenURL(url);
	}

	public void EnableGearButton()
	{
		m_perksButton.SetActive(true);
	}
}
