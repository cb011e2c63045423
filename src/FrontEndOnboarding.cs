/*
 * Drives a step-by-step front-end tutorial: a persisted OnboardingStep indexes a per-step UI
 * configuration, and screen triggers, button listeners and crate events move the step forward.
 * Init loads the saved step and mission count, builds the union of every step's UI objects so
 * ResetFrontend can undo any step, and subscribes to crate events. DoOnboarding applies the
 * current step; if it is called before Init, the call is stored and replayed at the end of Init.
 * SetTrigger reacts to screens being entered or left by focusing, presenting or locking buttons.
 * Each advance goes through IncreaseProgress, which saves the new step.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HfxLocalization;

public class FrontEndOnboarding : FlowSingleton
{
	/// <summary>
	/// Set by Awake to the first instance and cleared in OnDestroy only when it still refers to
	/// this object.
	/// </summary>
	public static FrontEndOnboarding Instance { get; private set; }

	/// <summary>
	/// True only when the step has reached End (18), one past FinishedOnboarding.
	/// </summary>
	public bool OnboardingComplete { get { return currentStep == OnboardingStep.End; } }
	public int OnboardingMissionProgress { get { return onboardingMissionProgress; } }
	/// <summary>
	/// Comes from the inspector and is independent of m_onboardingMissions.Count; it is only used
	/// as the maximum and label of the progress meter.
	/// </summary>
	public int OnboardingMissionCount { get { return m_onboardingMissionCount; } }

	/// <summary>
	/// Indexes m_onboardingMissions by the number of onboarding missions already counted, so
	/// progress 0 gives the first mission, 1 the second, and so on.
	/// </summary>
	public MissionData CurrentMission {
		get {
			Assert (m_onboardingMissions.Count > onboardingMissionProgress, "not enough onboarding missions! List contains " + m_onboardingMissions.Count + " missions, trying to launch mission " + onboardingMissionProgress);
			Assert (m_onboardingMissions [onboardingMissionProgress] != null, "m_onboardingMissions[onboardingMissionProgress] is null!");

			return m_onboardingMissions [onboardingMissionProgress];
		}
	}

	[Serializable]
	public class OnboardingState
	{
		public FrontEndMenu startingScreen;
		/// <summary>
		/// Set non-interactable by SetState and made interactable again by ResetFrontend.
		/// </summary>
		public List<Selectable> lockedObjects;
		/// <summary>
		/// Hidden (alpha 0) and non-interactable while the step is active; ResetFrontend shows them
		/// again.
		/// </summary>
		public List<CanvasGroup> disabledObjects;
		/// <summary>
		/// Shown and interactable only while the step is active; ResetFrontend hides them again.
		/// </summary>
		public List<CanvasGroup> enabledObjects;
	}
	/// <summary>
	/// Must contain an entry for every step from CharacterCreate (0) through FinishedOnboarding
	/// (17), because GetCurrentState and IncreaseProgress index it directly with the step value.
	/// </summary>
	[SerializeField]
	List<OnboardingState> m_states;

	[SerializeField]
	List<MissionData> m_onboardingMissions;

	[SerializeField]
	int m_onboardingMissionCount;

	[SerializeField]
	[Header("Onboarding UI")]
	GameObject m_skipOnboardingButton;

	[Serializable]
	public class NewButton
	{
		public RectTransform root;
		public HighlightableButton button;
		/// <summary>
		/// Written to the "Glint" integer of the animator while this button holds focus.
		/// </summary>
		public int glintIndex;
		public Animator animator;
		/// <summary>
		/// Sampled from t = 0 to 1 to give the interpolation factor between the offset position and
		/// the resting position.
		/// </summary>
		public AnimationCurve movementCurve;
		public Vector2 offset;
		/// <summary>
		/// Length of the slide in seconds; the loop advances t by deltaTime / animationTime each
		/// frame.
		/// </summary>
		public float animationTime;
	}

	[Serializable]
	public class NewButtonIpadOverride : iPadOverride<NewButton> {}

	[SerializeField]
	CountMeterIpadOverride m_onboardingMissionProgress;

	[SerializeField]
	LocalizedTextIpadOverride m_onboardingMissionProgressText;

	[Serializable]
	public class LaunchPVPBundleDownloadLockIpadOverride : iPadOverride<LaunchPVPBundleDownloadLock> {}

	[SerializeField]
	LaunchPVPBundleDownloadLockIpadOverride m_assetBundleProgress;

	[SerializeField]
	LocalizedTextIpadOverride m_launchButtonText;

	[SerializeField]
	LocalizedTextIpadOverride m_launchButtonHighlightText;

	[SerializeField]
	DeckBuildingScreen m_unitsWindow;

	[SerializeField]
	ScrollRect m_unitsWindowScrollRect;

	[SerializeField]
	AnimationCurve m_unitsWindowScrollCurve;

	[SerializeField]
	float m_unitsWindowScrollTime;

	[SerializeField]
	HighlightableButton m_scoutCardHighlight;

	[SerializeField]
	Button m_scoutCardButton;

	[SerializeField]
	HighlightableButton m_heavyCardHighlight;

	[SerializeField]
	Button m_heavyCardButton;

	[SerializeField]
	Button m_armoryRightNavAltTrigger;

	[SerializeField]
	List<Button> m_armoryLeftNavButtons;

	[SerializeField]
	CanvasGroup m_unitScreenListCanvasGroup;

	[SerializeField]
	FrontEndMenuIpadOverride m_multiplayerScreen;

	[SerializeField]
	WeaponScreen.WeaponScreen m_weaponScreen;

	[SerializeField]
	[Header("Buttons")]
	NewButton m_startOnboardingButton;

	[SerializeField]
	NewButton m_startCrateTimerButton;

	[SerializeField]
	NewButtonIpadOverride m_unitsButtonFocus;

	[SerializeField]
	NewButton m_headerBackButton;

	[SerializeField]
	NewButtonIpadOverride m_launchButton;

	[SerializeField]
	NewButtonIpadOverride m_armoryButton;

	[SerializeField]
	NewButton m_upgradeButton;

	[SerializeField]
	NewButton m_armoryRightNavButton;

	/// <summary>
	/// Slid in together once the tier-up popup closes at FinishedOnboarding, without advancing the
	/// step per button.
	/// </summary>
	[SerializeField]
	List<NewButtonIpadOverride> m_EndOnboardingButtons;

	[SerializeField]
	NewButton m_cardInfoUpgradeButton;

	[SerializeField]
	NewButton m_armoryPurchaseButton;

	[SerializeField]
	[Header("Debug")]
	MissionData m_debugMission;

	[SerializeField]
	List<Crate> m_debugCrates;

	[SerializeField]
	int m_debugMissionProgress;

	#region Constants
	/// <summary>
	/// SaveData key holding the current OnboardingStep as an int.
	/// </summary>
	const string k_onBoardingProgress 		= "OnboardingProgress";
	/// <summary>
	/// SaveData key holding how many onboarding missions have been counted; it selects
	/// CurrentMission.
	/// </summary>
	const string k_onBoardingMissionProgress 	= "OnboardingMissionProgress";
	#endregion

	#region Private Fields
	/// <summary>
	/// Set at the start of Init; DoOnboarding defers and SetTrigger ignores calls until it is true.
	/// </summary>
	bool initialized;

	[SerializeField]
	[Header("Strings")]
	string m_onboardingCompleteMessage 	= "You've completed onboarding! Now you can compete against other players in PvP!";

	[SerializeField]
	string m_gunUpgradeMessage 			= "Gun upgrades require cards and cash just like units. Try upgrading your gun now.";

	[SerializeField]
	string m_buyGunMessage 				= "New gun card? You can now equip a new weapon! Navigate to the M24, then equip it.";

	[SerializeField]
	string m_openCrateMessage 			= "There are advantages to reclaiming territory from those rogue Shadow Nations. Tap the crate and start the timer.";

	[SerializeField]
	string m_newUnitMessage 			= "You got a new Unit card! Deadlift has joined the fireteam! Collect more cards to upgrade and build up your squad. For now, you have enough cards and cash to upgrade Dust. Try upgrading now.";
 
	/// <summary>
	/// Defaults to 0 (CharacterCreate) until Init reads the saved value.
	/// </summary>
	OnboardingStep currentStep;
	int onboardingMissionProgress;

	/// <summary>
	/// The m_states entry for currentStep; SetState applies it and IncreaseProgress replaces it.
	/// </summary>
	OnboardingState currentState;
	/// <summary>
	/// Union of all states' lists with duplicates removed, so ResetFrontend can restore every
	/// object any step might have changed.
	/// </summary>
	OnboardingState collectedObjects;

	[SerializeField]
	OnboardingStep m_debugStep = OnboardingStep.None;
	#endregion

	#region Unity Functions
	/// <summary>
	/// A second instance destroys its own GameObject, so only the first survives as Instance.
	/// </summary>
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			UnityEngine.Object.Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	/// <summary>
	/// Only the registered instance unsubscribes its crate handlers, mirroring the subscriptions
	/// made in Init.
	/// </summary>
	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
			if (MultiplayerProfile.Instance != null)
			{
				MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseProgressCrateCallback;
				MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseMissionProgress;
				MultiplayerProfile.Instance.OnReceivedDelayedCrate -= ConfigureCrateCallback;

				foreach (CrateInstance crate in MultiplayerProfile.Instance.delayedCrates)
				{
					if (crate != null)
					{
						crate.OnOpenCrate -= IncreaseProgressCrateCallback;
					}
				}
			}
		}
		base.OnDestroy ();
	}

	/// <summary>
	/// Keeps the progress meter and its label hidden after completion; otherwise they are shown
	/// exactly when the asset-bundle lock is not locked.
	/// </summary>
	void Update()
	{
		if (OnboardingComplete)
		{
			m_onboardingMissionProgress.Value.gameObject.SetActive (false);
			m_onboardingMissionProgressText.Value.enabled = false;
		}
		else if (m_assetBundleProgress.Value.Locked == m_onboardingMissionProgress.Value.gameObject.activeInHierarchy)
		{
			m_onboardingMissionProgress.Value.gameObject.SetActive (!m_assetBundleProgress.Value.Locked);
			m_onboardingMissionProgressText.Value.enabled = !m_assetBundleProgress.Value.Locked;
		}
	}
	#endregion

	protected override void Init()
	{
		initialized = true;

		// On the first call currentStep still holds its default of CharacterCreate, so this only
		// stops early when onboarding is disabled or the step was already End in memory, as after
		// a skip.
		if (SaveData.Instance.OnboardingDisabled || OnboardingComplete)
		{
			gameObject.SetActive (false);
			return;
		}

		// Stored so ResetFrontend and SetBackButtonShowing can return the back button to this
		// position after sliding it.
		backButtonNormalPosition = Header.Instance.BackButton.GetComponent<RectTransform> ().anchoredPosition;
		backButtonShowing = true;

		// Clamping limits a corrupt or out-of-range saved value to 0 through End (18); mission
		// progress is read without a range check.
		currentStep = (OnboardingStep)Mathf.Clamp (SaveData.Instance.GetInt (k_onBoardingProgress), 0, (int)OnboardingStep.End);
		onboardingMissionProgress = SaveData.Instance.GetInt (k_onBoardingMissionProgress);

		collectedObjects = new OnboardingState ();
		// Built before the saved-End return below, so ResetFrontend still works after onboarding
		// has finished.
		collectedObjects.lockedObjects = m_states.SelectMany (s => s.lockedObjects).Distinct ().ToList ();
		collectedObjects.disabledObjects = m_states.SelectMany (s => s.disabledObjects).Distinct ().ToList ();
		collectedObjects.enabledObjects = m_states.SelectMany (s => s.enabledObjects).Distinct ().ToList ();

		if (OnboardingComplete)
			return;

		// Runs only when the step is below End, so the index into m_states stays within 0..17.
		GetCurrentState ();

		if (m_skipOnboardingButton != null)
		{
			m_skipOnboardingButton.SetActive (true);
		}

		// Receiving a crate fires all three handlers: the step advances (for example
		// PlayFirstMission 1 to FirstCrate 2), the mission count rises, and the crate gets an open
		// handler that advances again (FirstCrate 2 to PresentUnitsButton 3).
		MultiplayerProfile.Instance.OnReceivedDelayedCrate += IncreaseProgressCrateCallback;
		MultiplayerProfile.Instance.OnReceivedDelayedCrate += IncreaseMissionProgress;
		MultiplayerProfile.Instance.OnReceivedDelayedCrate += ConfigureCrateCallback;

		// Crates already waiting when Init runs get the open handler directly, since they were
		// received before these subscriptions existed.
		foreach (CrateInstance crate in MultiplayerProfile.Instance.delayedCrates)
		{
			if (crate != null)
			{
				crate.OnOpenCrate += IncreaseProgressCrateCallback;
			}
		}

		// Any end-of-onboarding button whose current Value has no root is switched to its iPhone
		// value, because PresentButton needs a root to animate.
		foreach (var b in m_EndOnboardingButtons)
		{
			if (b.Value.root == null)
			{
				b.ForceIphoneValue ();
			}
		}

		Log ("current progress is <color=#32F252>" + currentStep + "</color>\ncurrent mission progress is <color=#32F252>" + onboardingMissionProgress + "</color>");

		// Replays a DoOnboarding call that arrived before initialization.
		if (DelayedOnboarding != null)
		{
			DelayedOnboarding ();
		}
	}

	public override string ToString ()
	{
		return "[<color=#ED7590>FrontEndOnboarding</color>]";
	}

	#region Flow

	delegate void OnboardingCallback();

	/// <summary>
	/// Holds DoOnboarding when it was called before Init; Init invokes it once initialization
	/// finishes.
	/// </summary>
	OnboardingCallback DelayedOnboarding;

	/// <summary>
	/// Moves to the current step's starting screen, applies its UI state, and then performs the
	/// step's setup, which for the Play steps launches the next training mission.
	/// </summary>
	public void DoOnboarding ()
	{
		if (SaveData.Instance.OnboardingDisabled)
			return;

		if (!initialized)
		{
			DelayedOnboarding = DoOnboarding;
			return;
		}

		Assert (currentState != null, "currentState is null! " + "\nonboaringProgress: " + currentStep + "\nonboardingMissionProgress:" + onboardingMissionProgress + "\nmaxStates: " + m_states.Count);

		// A step without a starting screen keeps whichever menu is currently open.
		if (currentState.startingScreen != null)
		{
			currentState.startingScreen.TransitionInto ();
		}
		SetState ();

		// When the step is below End, the launch button is relabelled and the progress meter
		// filled in.
		if (currentStep != OnboardingStep.End)
		{
			ConfigurePvPScreen ();
		}

		switch (currentStep)
		{
		case OnboardingStep.CharacterCreate:
			{
				// Grants the tutorial scout card and places it in slot 0 of the first deck before
				// any mission is played.
				Inventory.AddCard (MultiplayerDatabase.GetCard ("OnboardingScout"), 1);
				MultiplayerProfile.Instance.troopDecks [0].SetCard (Inventory.GetCard ("OnboardingScout"), 0);
				break;
			}
		case OnboardingStep.PlayFirstMission:
			{
				LoadCurrentMission ();
				break;
			}
		case OnboardingStep.FirstCrate:
			{
				Assert (MultiplayerProfile.Instance.delayedCrateCount > 0, "mission did not reward a crate!");
				break;
			}
		case OnboardingStep.PresentUnitsButton:
			{
				Assert (Inventory.HasCard ("Scout"), "rewarded crate did not give an Scout card!");
				Assert (Inventory.HasCard ("AntiPersonnel"), "rewarded crate did not give an AntiPersonnel card!");

				// Rebuilds the decks from the crate's cards: Scout in slot 0 of the first three
				// decks and AntiPersonnel in slot 1 of the first deck; EnteredDeckBuildingScreen
				// repeats this at UpgradeScout.
				MultiplayerProfile.Instance.troopDecks [0].Clear ();
				MultiplayerProfile.Instance.troopDecks [0].SetCard (Inventory.GetCard ("Scout"), 0, true);
				MultiplayerProfile.Instance.troopDecks [1].SetCard (Inventory.GetCard ("Scout"), 0, true);
				MultiplayerProfile.Instance.troopDecks [2].SetCard (Inventory.GetCard ("Scout"), 0, true);
				MultiplayerProfile.Instance.troopDecks [0].SetCard (Inventory.GetCard ("AntiPersonnel"), 1, true);

				break;
			}
		case OnboardingStep.UpgradeScout:
			{
				// Loads the deployment pictures for the unit list that the UpgradeScout step
				// scrolls through.
				LoadCardImages ();
				break;
			}
		case OnboardingStep.LaunchSecondMission:
			{
				break;
			}
		case OnboardingStep.PlaySecondMission:
			{
				LoadCurrentMission ();
				break;
			}
		case OnboardingStep.SecondCrate:
			{
				Assert (MultiplayerProfile.Instance.delayedCrateCount > 0, "mission did not reward a crate!");
				break;
			}
		case OnboardingStep.PresentArmoryButton:
			{
				break;
			}
		case OnboardingStep.UpgradeGun:
			{
				break;
			}
		case OnboardingStep.LaunchThirdMission:
			{
				break;
			}
		case OnboardingStep.PlayThirdMission:
			{
				LoadCurrentMission ();
				break;
			}
		case OnboardingStep.ThirdCrate:
			{
				Assert (MultiplayerProfile.Instance.delayedCrateCount > 0, "mission did not reward a crate!");
				break;
			}
		case OnboardingStep.BuyM24:
			{
				break;
			}
		case OnboardingStep.LaunchFourthMission:
			{
				break;
			}
		case OnboardingStep.PlayFourthMission:
			{
				LoadCurrentMission ();
				break;
			}
		case OnboardingStep.FinishedOnboarding:
			{
				if (m_skipOnboardingButton != null)
				{
					m_skipOnboardingButton.SetActive (false);
				}
				break;
			}
		}

		Log ("doing onboarding for state <color=#32F252>" + currentStep + "</color>");
	}

	/// <summary>
	/// Ends onboarding immediately: saves End, undoes all step UI changes, shows the back button,
	/// and grants the skip crate so the player still receives the cards the tutorial would have
	/// given.
	/// </summary>
	public void CHEAT__SkipOnboarding ()
	{
		AvatarManager.Instance.TakeFirstSnapshot ();

		currentStep = OnboardingStep.End;
		ResetFrontend ();
		SaveProgress ();

		if (m_skipOnboardingButton != null)
		{
			m_skipOnboardingButton.SetActive (false);
		}

		CoroutineStarter.Launch (SetBackButtonShowing (true));
		Header.Instance.SetBackButtonInteractible (true);
		CoroutineStarter.Launch (OpenSkipOnboardingCrate ());
	}

	/// <summary>
	/// Does the same as CHEAT__SkipOnboarding, except that it calls ForceAvatarSnapshot instead of
	/// TakeFirstSnapshot.
	/// </summary>
	public void CHEAT__SkipOnboardingWithAvatar ()
	{
		AvatarManager.Instance.ForceAvatarSnapshot ();

		currentStep = OnboardingStep.End;
		ResetFrontend ();
		SaveProgress ();

		if (m_skipOnboardingButton != null)
		{
			m_skipOnboardingButton.SetActive (false);
		}

		CoroutineStarter.Launch (SetBackButtonShowing (true));
		Header.Instance.SetBackButtonInteractible (true);
		CoroutineStarter.Launch (OpenSkipOnboardingCrate ());
	}

	[SerializeField]
	Crate m_skipOnboardingCrate;

	/// <summary>
	/// Clears the first deck first, then waits for the skip crate to be granted silently.
	/// </summary>
	IEnumerator OpenSkipOnboardingCrate ()
	{
		MultiplayerProfile.Instance.troopDecks [0].Clear ();
		yield return MultiplayerProfile.Instance.GetCrateSilently (m_skipOnboardingCrate);
		Assert (Inventory.HasCard ("Scout"), "rewarded crate did not give an Scout card!");
		Assert (Inventory.HasCard ("AntiPersonnel"), "rewarded crate did not give an AntiPersonnel card!");
	}

	/// <summary>
	/// Restarts from CharacterCreate; the saved values are written before Init so that Init, which
	/// reloads them from SaveData, sees step 0 and mission 0.
	/// </summary>
	public void DEBUG__ResetOnboarding ()
	{
		OnboardingStep originalStep = currentStep;

		currentStep = OnboardingStep.CharacterCreate;
		onboardingMissionProgress = 0;
		SaveData.Instance.SetInt (k_onBoardingProgress, (int)currentStep);
		SaveData.Instance.SetInt (k_onBoardingMissionProgress, onboardingMissionProgress);

		ResetFrontend ();
		// At End the earlier Init returned before subscribing to crate events, so Init is run
		// again to subscribe and rebuild currentState.
		if (originalStep == OnboardingStep.End)
		{
			Init ();
		}
		DoOnboarding ();
	}

	/// <summary>
	/// Jumps to step i and recreates the crates and mission count that earlier steps would have
	/// produced; for example i = 8 grants two crates and sets mission progress to 2.
	/// </summary>
	public void DEBUG__SetProgress (int i)
	{
		OnboardingStep originalStep = currentStep;

		currentStep = (OnboardingStep)i;
		onboardingMissionProgress = 0;

		// Clears the first four delayed-crate slots, so that list must hold at least four entries.
		for (int x = 0; x < 4; ++x)
		{
			MultiplayerProfile.Instance.delayedCrates [x] = null;
		}

		SaveData.Instance.SetInt (k_onBoardingProgress, (int)currentStep);

		// Unsubscribed first so the crates granted below don't advance the step or mission count
		// again.
		MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseProgressCrateCallback;
		MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseMissionProgress;
		MultiplayerProfile.Instance.OnReceivedDelayedCrate -= ConfigureCrateCallback;

		// One crate per finished mission: past PlayFirstMission (1), past PlaySecondMission (6)
		// and past PlayThirdMission (11).
		if (i > 1)
		{
			MultiplayerProfile.Instance.GetDelayedCrate ();
			onboardingMissionProgress = 1;
		}
		if (i > 6)
		{
			MultiplayerProfile.Instance.GetDelayedCrate ();
			onboardingMissionProgress = 2;
		}
		if (i > 11)
		{
			MultiplayerProfile.Instance.GetDelayedCrate ();
			onboardingMissionProgress = 3;
		}

		SaveData.Instance.SetInt (k_onBoardingMissionProgress, onboardingMissionProgress);

		ResetFrontend ();
		// Coming from End, Init subscribes the handlers itself; otherwise they are subscribed here
		// so they are not attached twice.
		if (originalStep == OnboardingStep.End)
		{
			Init ();
		}
		else
		{
			MultiplayerProfile.Instance.OnReceivedDelayedCrate += IncreaseProgressCrateCallback;
			MultiplayerProfile.Instance.OnReceivedDelayedCrate += IncreaseMissionProgress;
			MultiplayerProfile.Instance.OnReceivedDelayedCrate += ConfigureCrateCallback;
		}
		DoOnboarding ();
	}

	public int DEBUG__GetOnboardingProgress ()
	{
		return (int)currentStep;
	}

	/// <summary>
	/// Advances from a Launch step to its Play step (for example LaunchSecondMission 5 to
	/// PlaySecondMission 6) and then starts that mission in training mode.
	/// </summary>
	public void LaunchMission ()
	{
		IncreaseProgress ();
		LoadCurrentMission ();
	}

	/// <summary>
	/// Returns the first crate reward listed for the current mission, or an empty string when it
	/// lists none.
	/// </summary>
	public string GetRewardCrateName ()
	{
		var crates = CurrentMission.CrateRewardType;

		if (crates.Count > 0)
		{
			return crates [0];
		}

		return string.Empty;
	}

	/// <summary>
	/// Dispatches on the trigger and the current step; any trigger first hides the onboarding
	/// message, and None or UpgradedUnit do nothing else.
	/// </summary>
	public void SetTrigger (TriggerType trigger)
	{
		if (!initialized)
			return;

		OnboardingController.Hide ();
		Log ("SetTrigger: " + trigger);

		switch (trigger)
		{
		case TriggerType.EnteredCharacterCreationScreen:
			{
				if (currentStep == OnboardingStep.CharacterCreate)
				{
					FocusButton (m_startOnboardingButton, true);
				}
				break;
			}
		case TriggerType.EnteredPvpScreen:
			{
				switch (currentStep)
				{
				case OnboardingStep.PresentUnitsButton:
					{
						// PresentButton slides the units button in and then advances
						// PresentUnitsButton (3) to UpgradeScout (4).
						CoroutineStarter.Launch (PresentButton (m_unitsButtonFocus.Value));
						break;
					}
				case OnboardingStep.UpgradeScout:
					{
						FocusButton (m_unitsButtonFocus.Value, true);
						break;
					}
				case OnboardingStep.PresentArmoryButton:
					{
						CoroutineStarter.Launch (PresentButton (m_armoryButton.Value));
						break;
					}
				case OnboardingStep.LaunchSecondMission:
					{
						FocusButton (m_unitsButtonFocus.Value, false);
						FocusButton (m_launchButton.Value, true);
						break;
					}
				case OnboardingStep.LaunchThirdMission:
					{
						FocusButton (m_armoryButton.Value, false);
						FocusButton (m_launchButton.Value, true);
						break;
					}
				case OnboardingStep.BuyM24:
				case OnboardingStep.UpgradeM24:
					{
						FocusButton (m_armoryButton.Value, true);
						break;
					}
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_armoryButton.Value, false);
						FocusButton (m_launchButton.Value, true);
						break;
					}
				case OnboardingStep.FinishedOnboarding:
					{
						//show the tier up screen!
						GenericPopup.Context context =
							new GenericPopup.Context
						{
							titleString = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders ("$[1596:ONBOARDING COMPLETE]"),
							messageString = m_onboardingCompleteMessage,
							continueAction = () =>
							{
								SetTrigger (TriggerType.ExitedTierUpScreen);
							},
							enableBackgroundClose = true
						};

						PopupManager.Instance.Show (PopupManager.EPopupType.Generic, context);
						break;
					}
				}

				// Until completion, every visit to the PvP screen refreshes the meter and slides
				// the back button out of view.
				if (!OnboardingComplete)
				{
					ConfigurePvPScreen ();
					CoroutineStarter.Launch (SetBackButtonShowing (false));
				}
				break;
			}
		case TriggerType.EnteredCrateInfoPopup:
			{
				switch (currentStep)
				{
				case OnboardingStep.FirstCrate:
				case OnboardingStep.SecondCrate:
				case OnboardingStep.ThirdCrate:
					{
						FocusButton (m_startCrateTimerButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.EnteredDeckBuildingScreen:
			{
				switch (currentStep)
				{
				case OnboardingStep.UpgradeScout:
					{
						Assert (Inventory.HasCard ("Scout"), "rewarded crate did not give a Scout card!");
						Assert (Inventory.HasCard ("AntiPersonnel"), "rewarded crate did not give an AntiPersonnel card!");

						MultiplayerProfile.Instance.troopDecks [0].Clear ();
						MultiplayerProfile.Instance.troopDecks [0].SetCard (Inventory.GetCard ("Scout"), 0, true);
						MultiplayerProfile.Instance.troopDecks [1].SetCard (Inventory.GetCard ("Scout"), 0, true);
						MultiplayerProfile.Instance.troopDecks [2].SetCard (Inventory.GetCard ("Scout"), 0, true);
						MultiplayerProfile.Instance.troopDecks [0].SetCard (Inventory.GetCard ("AntiPersonnel"), 1, true);

						// The scout and heavy cards, the back button and raycasts on the unit list
						// stay locked while the list scrolls; ScrollUnitsWindow re-enables the
						// scout card when it finishes.
						CoroutineStarter.Launch (ScrollUnitsWindow ());
						m_scoutCardButton.interactable = false;
						m_heavyCardButton.interactable = false;
						Header.Instance.SetBackButtonInteractible (false);
						FocusButton (m_headerBackButton, false);
						m_unitScreenListCanvasGroup.blocksRaycasts = false;
						break;
					}
				case OnboardingStep.LaunchSecondMission:
					{
						m_scoutCardHighlight.Highlight (false);
						m_scoutCardButton.interactable = true;
						m_heavyCardButton.interactable = true;
						FocusButton (m_headerBackButton, true);
						m_unitScreenListCanvasGroup.blocksRaycasts = false;
						break;
					}
				case OnboardingStep.LaunchThirdMission:
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_headerBackButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.EnteredCardInfoPopup:
			{
				switch (currentStep)
				{
				case OnboardingStep.UpgradeScout:
					{
						// OnUpgradedUnit removes itself after one click, and ResetFrontend also
						// removes it, so the listener doesn't stay attached.
						m_cardInfoUpgradeButton.button.onClick.AddListener (OnUpgradedUnit);
						FocusButton (m_cardInfoUpgradeButton, true);
						OnboardingController.Hide ();
						Header.Instance.SetBackButtonInteractible (false);
						break;
					}
				case OnboardingStep.LaunchSecondMission:
				case OnboardingStep.LaunchThirdMission:
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_headerBackButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.ExitedCardInfoPopup:
			{
				switch (currentStep)
				{
				case OnboardingStep.LaunchSecondMission:
					{
						m_scoutCardHighlight.Highlight (false);
						m_heavyCardButton.interactable = true;
						Header.Instance.SetBackButtonInteractible (true);
						FocusButton (m_headerBackButton, true);
						m_unitScreenListCanvasGroup.blocksRaycasts = false;
						break;
					}
				case OnboardingStep.LaunchThirdMission:
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_headerBackButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.ExitedPvpScreen:
			{
				// On leaving the PvP screen, completion undoes all step UI; otherwise the back
				// button is slid back into view.
				if (OnboardingComplete)
				{
					ResetFrontend ();
				}
				else
				{
					CoroutineStarter.Launch (SetBackButtonShowing (true));
				}
				switch (currentStep)
				{
				case OnboardingStep.LaunchSecondMission:
				case OnboardingStep.LaunchThirdMission:
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_headerBackButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.EnteredArmory:
			{
				switch (currentStep)
				{
				case OnboardingStep.UpgradeGun:
					{
						// The armory steps reapply the state here because the armory's controls
						// are set up on entry to that screen.
						SetState ();
						FocusButton (m_upgradeButton, true);
						m_upgradeButton.button.onClick.AddListener (OnUpgradedGun);
						OnboardingController.ShowOnboarding (m_gunUpgradeMessage, "GunUpgrade");
						m_weaponScreen.ZoomEnabled = false;
						break;
					}
				case OnboardingStep.BuyM24:
					{
						SetState ();
						FocusButton (m_armoryRightNavButton, true);
						OnboardingController.ShowOnboarding (m_buyGunMessage, "GunUpgrade");
						m_weaponScreen.ZoomEnabled = false;

						// Tapping the alternate right-nav trigger starts the M24 purchase step and
						// hides the message; OnScrollToM24 removes both listeners.
						m_armoryRightNavAltTrigger.onClick.AddListener (OnScrollToM24);
						m_armoryRightNavAltTrigger.onClick.AddListener (OnboardingController.Hide);
						break;
					}
				case OnboardingStep.UpgradeM24:
					{
						SetState ();
						FocusButton (m_upgradeButton, true);
						m_upgradeButton.button.onClick.AddListener (OnUpgradedGun);
						m_weaponScreen.ZoomEnabled = false;
						break;
					}
				case OnboardingStep.LaunchSecondMission:
				case OnboardingStep.LaunchThirdMission:
				case OnboardingStep.LaunchFourthMission:
					{
						FocusButton (m_headerBackButton, true);
						break;
					}
				}
				break;
			}
		case TriggerType.ExitedTierUpScreen:
			{
				if (currentStep == OnboardingStep.FinishedOnboarding)
				{
					foreach (var b in m_EndOnboardingButtons)
					{
						// Passing false keeps each PresentButton coroutine from advancing the
						// step; the single advance below moves FinishedOnboarding (17) to End
						// (18).
						CoroutineStarter.Launch (PresentButton (b.Value, false));
					}

					IncreaseProgress ();
					ResetFrontend ();
					CoroutineStarter.Launch (SetBackButtonShowing (true));
				}

				break;
			}
		case TriggerType.ShowedRewardSequence:
			{
				switch (currentStep)
				{
				case OnboardingStep.FirstCrate:
					{
						OnboardingController.ShowOnboarding (m_openCrateMessage, "Crate");
						break;
					}
				}
				break;
			}
		}
	}

	public void Test ()
	{
		Log ("TEST");
		SetTrigger (TriggerType.ExitedTierUpScreen);
	}

	void Log (string message)
	{
	}

	void Assert (bool test, string error)
	{
	}

	#endregion

	#region FrontEnd
	/// <summary>
	/// Uses the step's integer value as the m_states index; None (-1) or End (18) would fall
	/// outside the list.
	/// </summary>
	void GetCurrentState ()
	{
		int index = (int)currentStep;
		Assert (index >= 0 && index < m_states.Count, "onboarding step <color=#32F252>" + currentStep + "</color> does not have a corresponding state!");
		currentState = m_states [index];
	}

	/// <summary>
	/// Only applies the current state's settings and undoes nothing from an earlier step, which is
	/// why most advances call ResetFrontend before it. Null entries are skipped.
	/// </summary>
	void SetState ()
	{
		Assert (currentState != null, "currentState is null!");

		foreach (var s in currentState.lockedObjects)
		{
			if (s != null)
			{
				s.interactable = false;
			}
		}

		foreach (var c in currentState.disabledObjects)
		{
			if (c != null)
			{
				c.alpha = 0f;
				c.interactable = false;
			}
		}

		foreach (var c in currentState.enabledObjects)
		{
			if (c != null)
			{
				c.alpha = 1f;
				c.interactable = true;
			}
		}
	}

	/// <summary>
	/// Reverses what any state could have set, using the union in collectedObjects, and does
	/// nothing while FlowManager is rebooting.
	/// </summary>
	void ResetFrontend ()
	{
		if (FlowManager.Rebooting)
			return;
		Assert (collectedObjects != null, "collectedObjects has not been initialized!");

		foreach (var s in collectedObjects.lockedObjects)
		{
			if (s != null)
			{
				s.interactable = true;
			}
		}
		foreach (var c in collectedObjects.disabledObjects)
		{
			if (c != null)
			{
				c.alpha = 1f;
				c.interactable = true;
			}
		}
		foreach (var c in collectedObjects.enabledObjects)
		{
			if (c != null)
			{
				c.alpha = 0f;
				c.interactable = false;
			}
		}

		m_onboardingMissionProgress.Value.gameObject.SetActive (false);
		m_onboardingMissionProgressText.Value.enabled = false;

		// Also unsubscribes the crate handlers, so after this call received or opened crates no
		// longer advance onboarding through them.
		if (MultiplayerProfile.Instance != null)
		{
			MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseProgressCrateCallback;
			MultiplayerProfile.Instance.OnReceivedDelayedCrate -= IncreaseMissionProgress;
			MultiplayerProfile.Instance.OnReceivedDelayedCrate -= ConfigureCrateCallback;

			foreach (CrateInstance crate in MultiplayerProfile.Instance.delayedCrates)
			{
				if (crate != null)
				{
					crate.OnOpenCrate -= IncreaseProgressCrateCallback;
				}
			}
		}

		OnboardingController.Hide ();

		// Starts the multiplayer connection when the configured screen is a MultiplayerScreen.
		MultiplayerScreen multiplayerScreen = m_multiplayerScreen.Value as MultiplayerScreen;
		if (multiplayerScreen != null)
		{
			multiplayerScreen.StartConnection ();
		}

		m_cardInfoUpgradeButton.button.onClick.RemoveListener (OnUpgradedUnit);
		m_upgradeButton.button.onClick.RemoveListener (OnUpgradedGun);
		m_armoryRightNavAltTrigger.onClick.RemoveListener (OnScrollToM24);
		m_armoryPurchaseButton.button.onClick.RemoveListener (OnPurchaseM24);

		// Only after completion is the back button returned to its stored position.
		if (OnboardingComplete)
		{
			m_headerBackButton.button.interactable = true;
			m_headerBackButton.root.anchoredPosition = backButtonNormalPosition;
		}

		m_unitScreenListCanvasGroup.blocksRaycasts = true;
	}

	/// <summary>
	/// Adds one step, capped at End, and saves it; currentState is updated only below End, so
	/// m_states is never indexed with 18.
	/// </summary>
	void IncreaseProgress ()
	{
		Assert (currentStep != OnboardingStep.End, "Can not increase onboarding progress, already at end!");

		int step = (int)currentStep;
		step++;

		step = Mathf.Min (step, (int)OnboardingStep.End);
		currentStep = (OnboardingStep)step;

		SaveProgress ();

		if (!OnboardingComplete)
		{
			currentState = m_states [step];
		}

		Log ("increasing progress to <color=#32F252>" + currentStep + "</color>");
	}

	void SaveProgress ()
	{
		SaveData.Instance.SetInt (k_onBoardingProgress, (int)currentStep);
	}

	/// <summary>
	/// Adapter matching the crate-event signature; the crate argument is ignored.
	/// </summary>
	void IncreaseMissionProgress (CrateInstance a)
	{
		IncreaseMissionProgress ();
	}

	/// <summary>
	/// Not capped: each call adds one, and CurrentMission indexes the mission list with the result.
	/// </summary>
	void IncreaseMissionProgress ()
	{
		onboardingMissionProgress++;
		SaveData.Instance.SetInt (k_onBoardingMissionProgress, onboardingMissionProgress);

		Log ("increasing mission progress to <color=#32F252>" + onboardingMissionProgress + "</color>");
	}

	void IncreaseProgressCrateCallback (CrateInstance crate)
	{
		IncreaseProgress ();
	}

	/// <summary>
	/// Attached to each newly received crate: opening it advances the step, and starting its timer
	/// hides the onboarding message.
	/// </summary>
	void ConfigureCrateCallback (CrateInstance crate)
	{
		crate.OnOpenCrate += IncreaseProgressCrateCallback;

		crate.OnStartTimer += delegate (CrateInstance i) 
			{
				OnboardingController.Hide ();
			};
	}

	/// <summary>
	/// Selects the mission at the current mission progress and launches it as training with
	/// multiplayer play turned off.
	/// </summary>
	void LoadCurrentMission ()
	{
		MissionManager.Instance.SelectMission (CurrentMission);
		MultiplayerManager.MultiplayerPlay = false;
		MultiplayerManager.TrainingMode = true;

		FrontEndManager.Instance.LaunchMission ();
	}

	void ConfigurePvPScreen ()
	{
		m_onboardingMissionProgress.Value.gameObject.SetActive (true);
		m_onboardingMissionProgress.Value.MaxValue = OnboardingMissionCount;
		m_onboardingMissionProgress.Value.Value = OnboardingMissionProgress;
		// With three missions counted and m_onboardingMissionCount set to n, the label reads
		// "PROGRESS: 3 of n".
		m_onboardingMissionProgressText.Value.text = string.Format ("PROGRESS: {0} of {1}", OnboardingMissionProgress, OnboardingMissionCount);

		m_launchButtonText.Value.SetTemplateText ("TRAINING");
		m_launchButtonHighlightText.Value.SetTemplateText ("TRAINING");
	}

	/// <summary>
	/// Tracks a single focused button in currentFocus and moves the highlight hook and the
	/// animator's Glint value along with it.
	/// </summary>
	void FocusButton (NewButton button, bool focus, bool highlight = true)
	{
		// Highlights only when focusing with highlight true; the |= means focusing can make a
		// button interactable but unfocusing never disables it.
		button.button.Highlight (focus ? highlight : false);
		button.button.interactable |= focus;

		Log ("Focus: " + button.button + "\nfocus: " + focus + "\nhighlight: " + highlight + "\ncurrentFocus: " + currentFocus);

		// Captured before currentFocus changes, so the previous button's animator can have its
		// Glint reset to 0.
		var animator = currentFocus != null ? currentFocus.animator : null;

		if (focus)
		{
			if (currentFocus != null)
			{
				currentFocus.button.highlightTest -= FixButtonHighlight;
			}
			if (highlight)
			{
				button.button.highlightTest += FixButtonHighlight;
			}
			if (animator != null)
			{
				animator.SetInteger ("Glint", 0);
			}
			currentFocus = button;
		}
		else if (currentFocus != null)
		{
			currentFocus.button.highlightTest -= FixButtonHighlight;
			if (animator != null)
			{
				animator.SetInteger ("Glint", 0);
			}
			currentFocus = null;
		}

		// Falls back to the current menu's transition animator when the focused button has none;
		// with no focus, Glint is set to 0.
		animator = (currentFocus != null ? currentFocus.animator : null);
		if (animator == null)
		{
			var transition = FrontEndManager.Instance.CurrentMenu.TransitionAnimation;
			if (transition != null)
			{
				animator = transition.animator;
			}
		}
		if (animator != null)
		{
			var glintIndex = (currentFocus != null ? currentFocus.glintIndex : 0);
			animator.SetInteger ("Glint", glintIndex);
		}
	}

	/// <summary>
	/// Loads deployment pictures for every non-null deployment card that isn't hidden from users.
	/// </summary>
	void LoadCardImages ()
	{
		var allCards = MultiplayerDatabase.GetCardOfType<DeploymentCard> ().Where (card => card != null && !card.HideFromUsers);

		foreach (var card in allCards)
		{
			card.LoadDeploymentPicture ();
		}
	}

	/// <summary>
	/// Finishes UpgradeScout (4) by advancing to LaunchSecondMission (5), then unlocks the back
	/// button and unit list and focuses the back button.
	/// </summary>
	void OnUpgradedUnit ()
	{
		ResetFrontend ();
		IncreaseProgress ();
		SetState ();
		m_cardInfoUpgradeButton.button.onClick.RemoveListener (OnUpgradedUnit);
		Header.Instance.SetBackButtonInteractible (true);
		m_unitScreenListCanvasGroup.blocksRaycasts = true;

		FocusButton (m_headerBackButton, true);
	}

	/// <summary>
	/// Advances UpgradeGun (9) to LaunchThirdMission (10) or UpgradeM24 (14) to LaunchFourthMission
	/// (15), and unlocks armory navigation.
	/// </summary>
	void OnUpgradedGun ()
	{
		ResetFrontend ();
		IncreaseProgress ();
		SetState ();
		m_weaponScreen.ZoomEnabled = true;
		m_upgradeButton.button.onClick.RemoveListener (OnUpgradedGun);
		OnboardingController.Hide ();

		FocusButton (m_upgradeButton, false);
		FocusButton (m_headerBackButton, true);
		m_armoryRightNavButton.button.interactable = true;
		m_armoryRightNavAltTrigger.interactable = true;

		foreach (Button b in m_armoryLeftNavButtons)
		{
			b.interactable = true;
		}

		m_weaponScreen.ZoomEnabled = true;
	}

	/// <summary>
	/// Does not advance the step: it locks navigation and the back button and moves focus to the
	/// purchase button.
	/// </summary>
	void OnScrollToM24 ()
	{
		m_armoryRightNavButton.button.interactable = false;
		m_armoryRightNavButton.button.Highlight (false);
		m_armoryRightNavAltTrigger.onClick.RemoveListener (OnScrollToM24);
		m_armoryRightNavAltTrigger.onClick.RemoveListener (OnboardingController.Hide);
		m_armoryRightNavAltTrigger.interactable = false;
		Header.Instance.SetBackButtonInteractible (false);

		FocusButton (m_headerBackButton, false);
		FocusButton (m_armoryPurchaseButton, true);

		m_armoryPurchaseButton.button.onClick.AddListener (OnPurchaseM24);
		m_weaponScreen.ZoomEnabled = false;
	}

	/// <summary>
	/// Advances BuyM24 (13) to UpgradeM24 (14) without ResetFrontend, so the BuyM24 state's
	/// settings stay in place alongside the new ones.
	/// </summary>
	void OnPurchaseM24 ()
	{
		IncreaseProgress ();
		SetState ();
		m_armoryPurchaseButton.button.onClick.RemoveListener (OnPurchaseM24);
		m_upgradeButton.button.onClick.AddListener (OnUpgradedGun);
		m_weaponScreen.ZoomEnabled = false;

		FocusButton (m_armoryPurchaseButton, false);
		FocusButton (m_upgradeButton, true);
	}

	/// <summary>
	/// Waits half a second, shows the button, slides it from its position plus offset back to its
	/// position, and optionally advances the step once the slide ends.
	/// </summary>
	IEnumerator PresentButton (NewButton button, bool increaseProgress = true)
	{
		yield return new WaitForSeconds (0.5f);

		// The root must carry a CanvasGroup; it is made visible at once and interactable only
		// after the slide.
		CanvasGroup cg = button.root.GetComponent<CanvasGroup> ();

		cg.alpha = 1f;

		Vector2 basepos = button.root.anchoredPosition;
		Vector2 offset = button.root.anchoredPosition + button.offset;

		if (button.button != null)
		{
			button.button.Highlight (true);
		}

		button.root.anchoredPosition = offset;

		float t = 0f;
		while (t < 1f)
		{
			float param = button.movementCurve.Evaluate (t);

			button.root.anchoredPosition = Vector2.Lerp (offset, basepos, param);


			yield return null;
			// A zero animationTime makes the increment infinite (or NaN when deltaTime is also
			// zero), so the loop ends after one frame.
			t += Time.deltaTime / button.animationTime;
		}

		// Snaps to the exact resting position because the last curve sample can stop short of 1.
		button.root.anchoredPosition = basepos;

		if (increaseProgress)
		{
			ResetFrontend ();
			IncreaseProgress ();
			SetState ();
			ConfigurePvPScreen ();
		}

		cg.interactable = true;

		if (button.button != null)
		{
			FocusButton (button, true);
		}
	}
	#endregion

	/// <summary>
	/// Starts true to match the back button's initial placement; SetBackButtonShowing uses it to
	/// skip calls that change nothing.
	/// </summary>
	bool backButtonShowing = true;
	Vector2 backButtonNormalPosition;

	/// <summary>
	/// Animates the unit list's vertical scroll along the curve over m_unitsWindowScrollTime
	/// seconds, then shows the unit message and enables the scout card that
	/// EnteredDeckBuildingScreen locked.
	/// </summary>
	IEnumerator ScrollUnitsWindow ()
	{
		float t = 0f;
		while (t < 1f)
		{
			m_unitsWindowScrollRect.verticalNormalizedPosition = m_unitsWindowScrollCurve.Evaluate (t);
			yield return null;
			t += Time.deltaTime / m_unitsWindowScrollTime;
		}
		yield return null;
		OnboardingController.ShowOnboarding (m_newUnitMessage, "UnitUpgrade");
		m_scoutCardHighlight.Highlight (true);
		m_scoutCardButton.interactable = true;
	}

	/// <summary>
	/// Hiding slides from the stored normal position to normal plus offset; showing slides from
	/// normal plus offset back to normal, with alpha set at the start.
	/// </summary>
	IEnumerator SetBackButtonShowing (bool showing)
	{
		if (showing == backButtonShowing)
			yield break;

		backButtonShowing = showing;

		// For example, with an offset of (0, 100), hiding moves the button from normal up by 100
		// units and showing moves it back down.
		Vector2 basepos = backButtonNormalPosition + (showing ? m_headerBackButton.offset : Vector2.zero);
		Vector2 offset = backButtonNormalPosition + (showing ? Vector2.zero : m_headerBackButton.offset);

		CanvasGroup cg = m_headerBackButton.root.GetComponent<CanvasGroup> ();
		cg.alpha = showing ? 1 : 0;
		cg.interactable = true;
		m_headerBackButton.button.interactable = true;
		m_headerBackButton.root.anchoredPosition = basepos;

		float t = 0f;
		while (t < 1f)
		{
			float param = m_headerBackButton.movementCurve.Evaluate (t);

			m_headerBackButton.root.anchoredPosition = Vector2.Lerp (basepos, offset, param);


			yield return null;
			t += Time.deltaTime / m_headerBackButton.animationTime;
		}

		m_headerBackButton.root.anchoredPosition = offset;
	}

	/// <summary>
	/// Attached to the focused button's highlightTest by FocusButton and removed when focus moves.
	/// </summary>
	bool FixButtonHighlight ()
	{
		return true;
	}

	/// <summary>
	/// SetTrigger has no case for None or UpgradedUnit.
	/// </summary>
	public enum TriggerType
	{
		None = 0,
		EnteredPvpScreen, // 1
		EnteredDeckBuildingScreen, // 2
		EnteredCardInfoPopup, //3
		UpgradedUnit, //4
		ExitedPvpScreen, //5
		EnteredArmory, //6
		ExitedTierUpScreen, //7
		ExitedCardInfoPopup, //8
		ShowedRewardSequence, //9
		EnteredCharacterCreationScreen, //10
		EnteredCrateInfoPopup,
	}

	/// <summary>
	/// Values are indices into m_states and are saved as ints, so the order must match that list
	/// and the saved data.
	/// </summary>
	public enum OnboardingStep
	{
		/// <summary>
		/// Lies outside the 0..End range that Init clamps saved values into.
		/// </summary>
		None = -1,
		CharacterCreate = 0,
		PlayFirstMission = 1,
		FirstCrate = 2,
		PresentUnitsButton = 3,
		UpgradeScout = 4,
		LaunchSecondMission = 5,
		PlaySecondMission = 6,
		SecondCrate = 7,
		PresentArmoryButton = 8,
		UpgradeGun = 9,
		LaunchThirdMission = 10,
		PlayThirdMission = 11,
		ThirdCrate = 12,
		BuyM24 = 13,
		UpgradeM24 = 14,
		LaunchFourthMission = 15,
		PlayFourthMission = 16,
		FinishedOnboarding = 17,
		/// <summary>
		/// One past the last state; OnboardingComplete compares against it and IncreaseProgress
		/// caps at it.
		/// </summary>
		End = 18,
	}

	/// <summary>
	/// The button FocusButton last focused, or null; it holds the highlight hook and decides which
	/// animator receives Glint.
	/// </summary>
	NewButton currentFocus;
}
