/*
 * Runs the multiplayer front-end screen. On entry it fills the tier, medal progress and weapon
 * displays, then plays a reward, onboarding or normal entry animation through
 * MultiplayerScreenAnimations. It may then reveal one newly unlocked button and start connecting
 * to Photon. Victory crate slots redraw whenever a delayed crate changes state or a new one
 * arrives; those handlers are added on transition in and removed on transition out. Connection
 * state flows through AutoConnect, MultiplayerManager.PhotonError and ReconnectTimer, which Update
 * polls each frame to retry two seconds after a failure, while the Photon callbacks switch the
 * launch button between launch, connecting and offline.
 */
using System.Collections;

using GameClient.Analytics;
using GameClient.Localization.UI;
using SniperRemote.Client;

using AssetBundles;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using OnCompletedTasksDelegate = FrontEndManager.OnCompletedTasksDelegate;

public class MultiplayerScreen : FrontEndMenu
{
	#region Serialized
	public LocalizedText TierText;

	public LocalizedText CurrentTrophiesText;
	public LocalizedText NeededTrophiesText;
	public Slider ProgressBar;

	public LocalizedText CurrentWeaponText;
	public MultiplayerCrateInfoDisplay[] VictoryCrates;
	public CrateProviderButton BaseCrateButton;
	public CrateProviderButton ChallengeCrateButton;

	public GameObject GearButton;
	public GameObject LeaderboardButton;

	public AlertMarker UpgradeableUnitsCounter;
	public AlertMarker UpgradeablePerksCounter;
	public AlertMarker ArmoryCounter;

	public AlertMarker[] VictoryCrateGlimmers;

	public Color LockedCrateButtonColor;
	public Color UnlockingCrateButtonColor;
	public Color UnlockedCrateButtonColor;

	public HighlightableButton LaunchButton;
	public LocalizedText LaunchButtonText;
	public LocalizedText LaunchButtonHighlightText;

	public Button[] crateCheatButtons;

	public MultiplayerScreenAnimations animationSequences;

	[Header("Debug")]
	public bool debugPvPTallySequence;
	#endregion
	#region Dynamic
	/// <summary>
	/// Read by SkipChestTimerPopup to know which crate to price and pay for; being static, it is
	/// shared by every instance of this screen.
	/// </summary>
	public static CrateInstance lastSelectedCrate;

	bool showingTimer = false;
	bool cheatsOn = false;

	/// <summary>
	/// Set at the end of OnTransitionIn; while true, Update calls StartConnection every frame until
	/// the manager reports it is initialized for connections.
	/// </summary>
	bool AutoConnect = false;

	/// <summary>
	/// Seconds left before Update re-enables the multiplayer engine; zero or below means no retry
	/// is pending and lets SetOffline act again.
	/// </summary>
	float ReconnectTimer = 0f;

	Animator screenAnimator;
	#endregion

	#region Initialization Functions

	protected override void Awake()
	{
		base.Awake();

		// All three unclaimable-press callbacks share this one context, so each calls Reset first
		// to drop the title, image and message left by the previous popup.
		GenericPopup.Context popupContext = new GenericPopup.Context();
		popupContext.enableBackgroundClose = true;

		BaseCrateButton.SetCratePovider(MultiplayerProfile.Instance.baseCrateProvider);
		BaseCrateButton.SetPressedWhileUnclaimableCallbacks(() =>
			{
				var crateProvider = MultiplayerProfile.Instance.baseCrateProvider;

				popupContext.Reset();
				popupContext.titleString = "DOMINATION CRATE";
                
                var crateData = MultiplayerDatabase.GetCrate(crateProvider.currentCrateGetter());
                // The crate shown is whatever the provider returns at press time, not at Awake,
                // and the image is assigned whenever LoadPreview calls back.
                crateData.LoadPreview(s=>popupContext.image= s);

	            // N0 rounds the delay to whole hours with group separators, so a 23.6-hour delay
	            // reads as 24.
	            popupContext.messageString = string.Format("DOMINATION CRATES ARE AVAILABLE ONCE EVERY {0:N0} HOURS", crateProvider.delayGenerator().TotalHours);
                popupContext.continueAction = () =>{};

				PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			},
			() =>
			{
				var crateProvider = MultiplayerProfile.Instance.baseCrateProvider;

				popupContext.Reset();
				popupContext.titleString = "DOMINATION CRATE";
                
                var crateData = MultiplayerDatabase.GetCrate(crateProvider.currentCrateGetter());
                crateData.LoadPreview(s=>popupContext.image= s);

				popupContext.messageString = string.Format("DESTROY {0} BASES IN PVP BATTLES TO EARN DOMINATION CRATES", crateProvider.threshold);
                popupContext.continueAction = () =>{};

                PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			});

		ChallengeCrateButton.SetCratePovider(MultiplayerProfile.Instance.challengeCrateProvider);
		ChallengeCrateButton.SetPressedWhileUnclaimableCallbacks(() =>
			{
				popupContext.Reset();
				popupContext.titleString = "CHALLENGE CRATE";
				
                var crateData = MultiplayerDatabase.GetCrate(MultiplayerProfile.Instance.challengeCrateProvider.currentCrateGetter());
                crateData.LoadPreview(s=>popupContext.image= s);

	            popupContext.messageString = string.Format("CHALLENGE CRATES ARE AVAILABLE ONCE EVERY {0:N0} HOURS", 
	                MultiplayerDatabase.instance.ServerData.ChallengeCrateDelayHours);
                popupContext.continueAction = () =>{};

				PopupManager.Instance.Show(PopupManager.EPopupType.Generic, popupContext, true);
			},
			()=>{StartTransition("Challenges");});

		MultiplayerProfile.Instance.OnReceivedDelayedCrate += OnReceievedDelayedCrate;

		UpgradeableUnitsCounter.SetCounterUpdate(CallToActionManager.GetCounterUpdate("UnitsWithUpgrades"));
		UpgradeablePerksCounter.SetCounterUpdate(CallToActionManager.GetCounterUpdate("PerksWithUpgrades"));
		ArmoryCounter.SetCounterUpdate(CallToActionManager.GetAggregateCounter("WeaponsWithUpgrades"));

		screenAnimator = gameObject.GetComponent<Animator>();

        for(int i=0; i<VictoryCrateGlimmers.Length; ++i)
        {
            var alertMarker = VictoryCrateGlimmers[i];
            
            if(alertMarker != null)
            {
                // alertKey is declared inside the loop, so each OnViewedAlert lambda captures its
                // own slot's key rather than the last one; null markers get no alert wiring.
                var crateIndex = i;
                string alertKey = CallToActionKeys.GetDelayedCrateAvailableKey(crateIndex);
		        alertMarker.SetAlertUpdate(CallToActionManager.GetAlertUpdate(alertKey));
				alertMarker.OnViewedAlert += () => CallToActionManager.SetAlertSeen(alertKey);

				// Only markers with an animator get graphic events; the claim event drives both
				// the marker and the screen's Claim Crate trigger.
				var animator = alertMarker.Animator;
				if (animator != null)
				{
					alertMarker.SetGraphicEvents(
						() => { animator.SetTrigger("Claim"); screenAnimator.SetTrigger("Claim Crate"); },
						() => {animator.SetTrigger("Normal");});
				}
            }
	    }

        // A gate that has only just unlocked stays hidden here, so OnTransitionIn can reveal its
        // button with an animation through MedalGates.CheckGateUnlocked.
        ChallengeCrateButton.gameObject.SetActive(!MedalGates.IsLocked(TierDatabase.EMedalGate.ChallengeCrates) && !MedalGates.CheckJustUnlocked(TierDatabase.EMedalGate.ChallengeCrates));
        GearButton.SetActive(!MedalGates.IsLocked(TierDatabase.EMedalGate.Gear) && !MedalGates.CheckJustUnlocked(TierDatabase.EMedalGate.Gear));
        LeaderboardButton.SetActive(!MedalGates.IsLocked(TierDatabase.EMedalGate.Leaderboards) && !MedalGates.CheckJustUnlocked(TierDatabase.EMedalGate.Leaderboards));
	}

	void OnDestroy()
	{
		if(!FlowManager.Rebooting)
		{
			MultiplayerProfile.Instance.OnReceivedDelayedCrate -= OnReceievedDelayedCrate;
		}
	}

	public override IEnumerator OnTransitionIn()
	{
		yield return StartCoroutine(base.OnTransitionIn());

		int tier = RemoteApi.cache.tier;
		TierText.SetTemplateText(TierDatabase.GetTierTitleString(tier));

		int medals = RemoteApi.cache.medals;

		CurrentTrophiesText.text = medals.ToString();

		var currentTier = TierDatabase.Main.GetTierData(tier);
		var nextTier = TierDatabase.Main.GetTierData(tier + 1);

		// The 000 format pads to three digits, so a threshold of 50 shows as /050.
		NeededTrophiesText.text = "/" + nextTier.ServerData.MedalThreshold.ToString("000");

		CurrentWeaponText.SetTemplateText(WeaponManager.Instance.equippedGun(Gun.GunType.Sniper).GetLocalizedName());

		// The bar spans the current tier's threshold to the next tier's; with thresholds 100 and
		// 200 and 150 medals it sits halfway.
		ProgressBar.minValue = currentTier.ServerData.MedalThreshold;
		ProgressBar.maxValue = nextTier.ServerData.MedalThreshold;
		ProgressBar.value = RemoteApi.cache.medals;

        var crateInstances = MultiplayerProfile.Instance.delayedCrates;
        // A state change on any delayed crate redraws every slot; OnTransitionOut removes these
        // handlers with the same loop.
        for (int i = 0; i < crateInstances.Length; ++i)
        {
            var c = crateInstances[i];
            if (c != null)
            {
                c.OnStateChange += UpdateVictoryCrate;
            }
        }

		UpdateVictoryCrates();
		UpgradeableUnitsCounter.UpdateValue();
		UpgradeablePerksCounter.UpdateValue();
		BaseCrateButton.UpdateButton();
		ChallengeCrateButton.UpdateButton();

		cheatsOn = SaveData.Instance.QuickCheatsEnabled;
		for(int i = 0; i < crateCheatButtons.Length; ++i)
		{
			crateCheatButtons[i].interactable = cheatsOn;
		}

		// The as cast gives null when the last mission status is not a multiplayer one, which
		// sends control to the normal entry branch.
		var status = (debugPvPTallySequence ? MultiplayerMissionStatus.DebugWinner() : MissionManager.Instance.LastPlayedMissionStatus) as MultiplayerMissionStatus;

		bool animationDone = false;

		// An unfinished onboarding plays the onboarding reward animation, and a started mission
		// with rewards plays the tally. Anything else plays the normal entry at once. The first
		// two paths set animationDone from their completion callbacks.
		if(status != null && status.StartedMission && !FrontEndOnboarding.Instance.OnboardingComplete)
		{
			animationSequences.ShowOnboardingAnimation(status, () =>{animationDone = true;FrontEndOnboarding.Instance.SetTrigger(FrontEndOnboarding.TriggerType.ShowedRewardSequence);});
		}
		else if(status != null && status.StartedMission && !status.noRewards)
		{
			if(debugPvPTallySequence)
			{
				// In debug mode the fake winning status grants its rewards here, before the tally
				// runs.
				status.GiveRewards();
			}

			// Header updates stay blocked until MultiplayerScreenAnimations.AddCurrency unblocks
			// them and plays the cash animation.
			Header.Instance.BlockUpdates = true;
			animationSequences.ShowMissionCompletionAnimation(
				status,
				() =>
				{
					animationDone = true;
				});
		}
		else
		{
			animationDone = true;
			animationSequences.NormalEntryAnimations();
			FrontEndOnboarding.Instance.SetTrigger(FrontEndOnboarding.TriggerType.ShowedRewardSequence);
		}

		// Both animation methods call their callback at once if a tally already played, so a
		// repeated entry does not stall here.
		yield return new WaitUntil(()=>animationDone);

		yield return null;
        
		// The || chain short-circuits, so gates are checked in the order Leaderboards,
		// ChallengeCrates, Gear, and at most one button is revealed per entry. Each reveal
		// callback fires its Show trigger and clears the animator's Wait flag.
		bool endOnboarding = MedalGates.CheckGateUnlocked(
				TierDatabase.EMedalGate.Leaderboards, 
				()=>{screenAnimator.SetTrigger("Show Leaderboard Button"); screenAnimator.SetBool("Wait", false);}, 
				a=>LeaderboardButton.gameObject.SetActive(a))
			 || MedalGates.CheckGateUnlocked(
				TierDatabase.EMedalGate.ChallengeCrates, 
				()=>{screenAnimator.SetTrigger("Show Challenge Button"); screenAnimator.SetBool("Wait", false);},
				a=>ChallengeCrateButton.gameObject.SetActive(a))
			 || MedalGates.CheckGateUnlocked(
				TierDatabase.EMedalGate.Gear, 
				()=>{screenAnimator.SetTrigger("Show Gear Button"); screenAnimator.SetBool("Wait", false);},
				a=>GearButton.gameObject.SetActive(a));

		if(endOnboarding)
			screenAnimator.SetBool("Wait", true);

		// Clearing PhotonError and ReconnectTimer before setting AutoConnect makes Update begin a
		// fresh connection attempt rather than a pending retry.
		MultiplayerManager.PhotonError = false;
		AutoConnect = true;
		ReconnectTimer = 0f;

		yield return null;
	}

	private void OnReceievedDelayedCrate(CrateInstance c)
	{
		UpdateVictoryCrates();

		c.OnStateChange += UpdateVictoryCrate;

		var crateInstances = MultiplayerProfile.Instance.delayedCrates;
        // The reference match finds the slot index of the new crate, and only that slot's
        // delayed-crate alert is marked updated.
        for (int i = 0; i < crateInstances.Length; ++i)
        {
            var c2 = crateInstances[i];
            if (c2 == c)
            {
            	CallToActionManager.SetAlertUpdated(CallToActionKeys.GetDelayedCrateAvailableKey(i));
            }
        }
	}

	public void EnableChallengeButton()
	{
		ChallengeCrateButton.gameObject.SetActive(true);
	}

	public void EnableGearButton()
	{
		GearButton.SetActive(true);
	}

	public void EnableLeaderboardButton()
	{
		LeaderboardButton.SetActive(true);
	}
	#endregion
	#region Connection Functions

	/// <summary>
	/// Initiate a server connection via the server manager
	/// </summary>
	public void StartConnection()
	{
		// Before onboarding completes nothing connects; Update keeps calling this each frame while
		// AutoConnect is set.
		if(!FrontEndOnboarding.Instance.OnboardingComplete) 
		{
			return;
		}

		if(MultiplayerManager.Instance != null && MultiplayerManager.Instance.Engine != null && MultiplayerManager.Instance.IsConnected(true))
		{
			LaunchButtonHighlightText.text = "LAUNCH";
			LaunchButtonText.rectTransform.localScale = Vector3.one;
			LaunchButton.enabled = true;
			LaunchButton.Highlight(true);
		}
		else
		{
			//launch mode
			MissionData mission = MissionManager.Instance.GetCurrentMission(MissionPackage.MissionType.PVP);
			if (mission != null)
			{
				string bundle = mission.Bundle;
				// An empty bundle name or a downloaded bundle allows connecting; a bundle not yet
				// downloaded leaves the label as it was and only drops the highlight.
				if (string.IsNullOrEmpty(bundle) || AssetBundleManager.IsAssetBundleDownloaded(bundle))
				{
					EnableMPEngine();
				    LaunchButtonText.text = "Connecting to servers...";
				    // The label shrinks to two thirds while connecting; OnConnectedToPhoton and
				    // SetOffline restore full size.
				    LaunchButtonText.rectTransform.localScale = Vector3.one * .667f;
					LaunchButton.enabled = false;
				}
			}
			else
			{
				LaunchButtonText.text = "ERR";
				LaunchButton.enabled = false;
			}
            

			LaunchButton.Highlight(false);
		}
	}

	private void DisableMPEngine()
	{
		if (MultiplayerManager.Instance != null)
		{
			MultiplayerManager.Instance.gameObject.SetActive(false);
			MultiplayerManager.Instance.Deinstanciate();
		}
	}

	private void EnableMPEngine()
	{
		// The true argument includes inactive children, so an engine disabled by DisableMPEngine
		// is still found.
		MultiplayerManager multiplayerManager = SingletonHost.Instance.GetComponentInChildren<MultiplayerManager>(true);
		if (multiplayerManager != null)
		{
			// SetActive(true) on an already active object does not call OnEnable again, so
			// PhotonEngine.OnEnable is invoked directly to restart it.
			if (multiplayerManager.gameObject.activeInHierarchy)
			{
                //DO A BOUNCE!!!
				PhotonEngine photonEngine = multiplayerManager.GetComponent<PhotonEngine>();
				photonEngine.OnEnable();
			}
			else
			{
				multiplayerManager.gameObject.SetActive(true);
			}
			// These peer settings are applied before every ConnectToNetwork call, on the first
			// connect and on each retry from Update.
			PhotonNetwork.networkingPeer.DisconnectTimeout = 0x1388;
			PhotonNetwork.networkingPeer.SentCountAllowance = 9;

			multiplayerManager.ConnectToNetwork(true);
		}
	}
	#endregion
	#region Menu Option Callbacks

	public override void OnTransitionOut(bool deactivate)
	{
		base.OnTransitionOut(deactivate);

		var crateInstances = MultiplayerProfile.Instance.delayedCrates;
        for (int i = 0; i < crateInstances.Length; ++i)
        {
            if (crateInstances[i] != null)
            {
                crateInstances[i].OnStateChange -= UpdateVictoryCrate;
            }
        }
		
		// LaunchPvP raises MultiplayerPlay through SetMultiplay before the Matchmaking transition,
		// so the engine survives that exit.
		if(!MultiplayerManager.TrainingMode && 
			!MultiplayerManager.MultiplayerPlay)
		{
			DisableMPEngine();
		}
	}

	public void SetMultiplay(bool to)
	{
		MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.PVP);

		MultiplayerManager.MultiplayerPlay = to;
	}

	public void UpdateVictoryCrates()
	{
		for (int i = 0; i < VictoryCrates.Length; ++i)
		{
			UpdateVictoryCrate(i);
		}
	}

    /// <summary>
    /// Signature matches OnStateChange; whichever crate changed, every slot is redrawn.
    /// </summary>
    private void UpdateVictoryCrate(CrateInstance c)
    {
        UpdateVictoryCrates();
    }

	private void UpdateVictoryCrate(int i)
	{
		// delayedCrates and VictoryCrateGlimmers are indexed with the same i, so both need at
		// least as many entries as VictoryCrates; the crate is null for an empty slot.
		CrateInstance crate = MultiplayerProfile.Instance.delayedCrates[i];

		if (VictoryCrates[i] == null)
		{
			return;
		}

		VictoryCrates[i].RefreshDisplay(crate);

		var animator = VictoryCrateGlimmers[i].Animator;
		// The glimmer pulses for an existing crate that is ready to claim, or for any crate while
		// no delayed crate is being opened; an empty slot never pulses.
		animator.SetBool("Pulse", crate != null && 
			(crate.ReadyToClaim || MultiplayerProfile.Instance.currentDelayedCrateBeingOpened == null)
		);

		VictoryCrateGlimmers[i].UpdateValue();
	}

	public void LaunchPvP()
	{
		// The loading start is recorded on both paths, before either the matchmaking transition or
		// the onboarding mission launch.
		AnalyticsManager.valueStore.OnStartLoading();
		if(FrontEndOnboarding.Instance.OnboardingComplete) //Otherwise Game Data isn't set up to launch the mission
		{
			SetMultiplay(true);
			StartTransition("Matchmaking");
		}
		else
		{
			FrontEndOnboarding.Instance.LaunchMission();
		}
	}
#endregion

	public void CHEAT_GiveChest()
	{
		MultiplayerProfile.Instance.GetDelayedCrate();
		UpdateVictoryCrates();
	}

	public void OnConnectedToPhoton()
	{
        // The Button is looked up from the label's parents, and the label is restored from its
        // shrunken connecting size.
        var launchButtonComp = LaunchButtonText.GetComponentInParent<Button>();
		launchButtonComp.enabled = true;
        LaunchButtonText.rectTransform.localScale = Vector3.one;
        LaunchButtonHighlightText.text = "LAUNCH";
        LaunchButton.Highlight(true);
	}

	public void OnDisconnectedFromPhoton()
	{
	    SetOffline();
	}

	public void OnConnectionFail()
	{
	    SetOffline();
	}

	public void OnFailedToConnectToPhoton()
	{
	    SetOffline();
	}

    public void SetOffline()
    {
		// Several failure callbacks and Update's PhotonError check can arrive together; this guard
		// lets only the first act until the two-second retry has run.
		if (ReconnectTimer <= 0f)
        {
			ReconnectTimer = 2f;
			var launchButtonComp = LaunchButtonText.GetComponentInParent<Button>();
			launchButtonComp.enabled = false;
			LaunchButtonText.rectTransform.localScale = Vector3.one;
			LaunchButtonText.text = "OFFLINE";
			LaunchButton.Highlight(false);
			// Update clears this flag on its next check, calling SetOffline again, which does
			// nothing while the timer runs.
			MultiplayerManager.PhotonError = true;
			PhotonNetwork.networkingPeer.StopThread();
		}
	}

	void Update()
	{
		// Retries are not counted down while AutoConnect is set. After it clears, a pending timer
		// drops by frame time, so at 60 frames per second a 2-second timer calls EnableMPEngine
		// after about 120 frames.
		if (AutoConnect)
		{
			StartConnection();
			if (MultiplayerManager.IsInitializedForConnections)
			{
				AutoConnect = false;
			}
		}
		else
		{
			if (MultiplayerManager.PhotonError)
			{ 
				SetOffline();
				MultiplayerManager.PhotonError = false;
			}
            
			if (ReconnectTimer > 0f)
			{
				ReconnectTimer -= Time.deltaTime;

				if (ReconnectTimer <= 0f)
				{
					EnableMPEngine();
				}
			}
		}
	}
}
