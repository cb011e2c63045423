/*
 * Drives the front-end header bar: it shows the player's cash and gold, switches between the back
 * and settings buttons, shows the next free crate and the shop-update alert, and handles the
 * Escape key. Setup follows flow events. Save-data initialization fills the currency texts and
 * subscribes to free-crate news, the end of initial bundle loading wires the shop alert, and each
 * menu transition clears BlockUpdates and refreshes everything. BlockUpdates is the shared switch
 * that makes RefreshValues, UpdateCrateDisplay, UpdateCash and UpdateGold return early.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.UI;
using GameClient;
using GameClient.Localization;
using GameClient.PersistentData;
using HfxLocalization;


public class Header:FrontEndMenu,ISingleton
{
	/// <summary>
	/// Key of the TimeManager timer that fires when the card store's sale expires; OnDestroy
	/// removes the timer by the same key.
	/// </summary>
	private const string k_shopUpdateTimerKey = "ShopCardSaleTimer";

	public Text Cash;
	public Text Gold;

	public GameObject BackButton;
	public GameObject SettingsButton;

	public SocialProfileDisplay ProfileDisplay;
	public MultiplayerCrateInfoDisplay CrateDisplay;
	public Button CrateDisplayButton;
	public Button CrateInfoButton;
	public string FreeCrateSpriteLink;
	public GameObject CrateDisplayAlert;
	public Image[] activeCrateImages;
	public StoreSpecialButton StoreButton;

	public AlertMarker shopUpdateAlert;

	public FrontEndMenuTransitionAnimation hidingTransition;

	/// <summary>
	/// Set in Awake and cleared in Destroy, so Instance is null before Awake runs and after the
	/// header is destroyed.
	/// </summary>
	private static Header _Instance;

	public static Header Instance
	{
		get { return _Instance;}
	}

	/// <summary>
	/// While true, the refresh and update methods do nothing; within this class only an
	/// OnMenuTransition flow event sets it back to false.
	/// </summary>
	public bool BlockUpdates{get;set;}

	public Animator CashAnimator;
	public Animator GoldAnimator;
	public Animator LevelAnimator;

	/// <summary>
	/// Last values written to the Cash and Gold texts; UpdateCash and UpdateGold compare against
	/// them to decide whether to animate.
	/// </summary>
	private int m_displayedCash;
	private int m_displayedGold;

	private GenericPopup.Context freeCrateContext = new GenericPopup.Context();

	private bool m_freeCratesUnlocked;
	
	public void RefreshValues()
	{
		if(BlockUpdates)
			return;

		// The main menu shows Settings in place of Back; every other menu shows Back.
		if(FrontEndManager.Instance.inMainMenu)
		{
			BackButton.SetActive(false);
			SettingsButton.SetActive(true);
		}
		else
		{
			BackButton.SetActive(true);
			SettingsButton.SetActive(false);
		}

		ProfileDisplay.Refresh();
		UpdateCrateDisplay();
		UpdateCash();
		UpdateGold();
		shopUpdateAlert.UpdateValue();


	}
	private void Awake()
	{
		base.Awake();
		_Instance = this;
		SingletonList.Add(_Instance);

		// Events that fired before this header woke up are replayed by hand here, because
		// registering afterwards does not deliver them.
		if(FlowManager.HasEventBeenTriggered(FlowEvent.OnSaveDataInitialized))
		{
			OnFlowEvent(FlowEvent.OnSaveDataInitialized);
		}
		if(FlowManager.HasEventBeenTriggered(FlowEvent.OnDoneLoadingInitialBundles))
		{
			OnFlowEvent(FlowEvent.OnDoneLoadingInitialBundles);
		}

		FlowManager.Register(OnFlowEvent, 0);
	}

	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}

	void OnDestroy()
	{
		Destroy();
		FlowManager.Unregister(OnFlowEvent);

		// Unhooks CrateUpdate from the crate and profile events so they stop calling into a
		// destroyed header.
		if(CrateDisplay.current != null)
			CrateDisplay.current.OnStateChange -= CrateUpdate;

		if(MultiplayerProfile.Instance != null)
			MultiplayerProfile.Instance.OnReceivedFreeCrate -= CrateUpdate;

		if(TimeManager.Instance != null)
		{
			TimeManager.Instance.RemoveTimer(k_shopUpdateTimerKey);
		}   
	}

	private void RefreshHeader()
	{
		if(SaveData.Instance != null)
		{
			// Sets the displayed values without triggering animations, so a later UpdateCash or
			// UpdateGold animates only on a real change.
			m_displayedCash = PlayerInventory.Instance.cash;
			m_displayedGold = PlayerInventory.Instance.gold;
			Cash.text = FormatCashOrGold(m_displayedCash);
			Gold.text = FormatCashOrGold(m_displayedGold);
		}
	}

	private void OnFlowEvent(FlowEvent onEvent)
	{
		if(onEvent == FlowEvent.OnSaveDataInitialized)
		{
			RefreshHeader();
			MultiplayerProfile.Instance.OnReceivedFreeCrate += CrateUpdate;
		}
		else if(onEvent == FlowEvent.OnMenuTransition)
		{
			// BlockUpdates is cleared first because RefreshValues returns at once while it is set.
			Instance.BlockUpdates = false;
			RefreshValues();
		}
		else if(onEvent == FlowEvent.OnDoneLoadingInitialBundles)
		{
			ConfigureShopAlert();
		}

	}

	private	void Start()
	{
		// Resets the texts before RefreshHeader, which leaves them blank if SaveData.Instance is
		// still null.
		m_displayedCash = 0;
		m_displayedGold = 0;
		Cash.text = string.Empty;
		Gold.text = string.Empty;
		RefreshHeader();
	}


	private void Update()
	{
		// Escape acts only while the back button is interactable; on a crate presentation it
		// counts as a screen tap, not a back step.
		if(Input.GetKeyDown(KeyCode.Escape) && GetBackButtonInteractible())
		{
			if(FrontEndManager.Instance.CurrentMenu is CratePresentation)
			{
				FrontEndManager.Instance.CurrentMenu.GetComponent<CratePresentation>().TappedScreen();
			}
			else
			{
				PressedBack();
			}
		}
	}

	void CrateUpdate(CrateInstance c)
	{
		UpdateCrateDisplay();
	}

	void ConfigureShopAlert()
	{
		StoreCardController tmpController = new StoreCardController();
		// Assigned null first so the lambda can refer to itself and pass itself on again when the
		// timer fires.
		Action refreshStore = null;
		refreshStore = () =>
		{
			DateTime expiry = tmpController.GetExpiry();
			// An expiry already in the past schedules nothing, which ends the refresh chain.
			if(expiry < TimeManager.Now)
			{
				return;
			}
			TimeManager.OnTimersLoaded(() =>
			{
				// When the sale ends, the alert is marked updated and the store data is fetched
				// again, which runs refreshStore with the new expiry and starts a fresh timer.
				TimeManager.Instance.StartTimer(k_shopUpdateTimerKey, expiry, true);
				TimeManager.Instance.SetTimeUpCallback(k_shopUpdateTimerKey, 
					(string timerKey) => 
						{
							CallToActionManager.SetAlertUpdated("ShopUpdated");
							tmpController.RefreshCardStoreData(refreshStore);
						}, false);
			});
		};
		tmpController.RefreshCardStoreData(refreshStore);
		FrontEndEventManager.onTierChange += () => CallToActionManager.SetAlertUpdated("ShopUpdated");
		AlertMarker.AlertUpdate alertUpdate =
			() => { return true;};
		CallToActionManager.RegisterAlert("ShopUpdated", alertUpdate, string.Empty);
		shopUpdateAlert.SetAlertUpdate(CallToActionManager.GetAlertUpdate("ShopUpdated"));
	}

	public void PressedBack()
	{
		// Back first closes an open popup; only when no popup is open does it leave the current
		// menu.
		if(PopupManager.Instance.IsDisplaying())
		{
			PopupManager.Instance.Hide();
		}
		else
		{
			FrontEndManager.Instance.BackTransition();
		}
	}

	public void UpdateCrateDisplay()
	{
		if(MultiplayerProfile.Instance == null || BlockUpdates)
			return;

		// display the next free crate, otherwise the placeholder
		var display = MultiplayerProfile.Instance.NextFreeCrate ?? MultiplayerProfile.Instance.nextFreeCratePlaceHolder;

		// A locked free-crates medal gate hides the crate display whatever the profile holds.
		if(MedalGates.IsLocked(TierDatabase.EMedalGate.FreeCrates))
		{
			display = null;
		}
		// A crate that differs from the one shown gets CrateUpdate attached, so its state changes
		// rerun this method.
		if(display != CrateDisplay.current && display != null)
		{
			display.OnStateChange += CrateUpdate;
		}
		CrateDisplay.RefreshDisplay(display);

		CrateDisplayAlert.SetActive(display != null && !display.Locked);

		// Example: with two free crates and three images, images 0 and 1 are enabled and image 2
		// is not.
		int count = MultiplayerProfile.Instance.freeCrates.Count;
		for(int i = 0; i < activeCrateImages.Length; i++)
		{
			activeCrateImages[i].enabled = i < count;
		}

		// With crates waiting, the display itself is tappable; with none, the info button appears
		// instead.
		CrateDisplayButton.enabled = count > 0 && display != null;
		CrateInfoButton.gameObject.SetActive(count == 0 && display != null);
	}

	public void PlayCashAnimation()
	{
		CashAnimator.SetTrigger("Update");
	}

	public void UpdateCash()
	{
		if(PlayerInventory.Instance == null || BlockUpdates)
			return;

		int playerCash = PlayerInventory.Instance.cash;
		if(m_displayedCash != playerCash)
		{
			CashAnimator.SetTrigger("Update");
			m_displayedCash = playerCash;
			Cash.text = FormatCashOrGold(playerCash);
		}
	}

	public void UpdateGold()
	{
		if(PlayerInventory.Instance == null || BlockUpdates)
			return;

		int playerGold = PlayerInventory.Instance.gold;
		if(m_displayedGold != playerGold)
		{
			GoldAnimator.SetTrigger("Update");
			m_displayedGold = playerGold;
			Gold.text = FormatCashOrGold(playerGold);
		}
	}

	public void SetBackButtonInteractible(bool to)
	{
		BackButton.GetComponentInChildren<Button>().interactable = to;
	}

	public bool GetBackButtonInteractible()
	{
		return BackButton.GetComponentInChildren<Button>().interactable;
	}

	public void SetShowing(bool showing)
	{
		hidingTransition.Showing = showing;
	}

	public bool GetShowing()
	{
		return hidingTransition.Showing;
	}

	private string FormatCashOrGold(int quantity)
	{
		// Invariant culture with the default format gives plain digits in every locale, e.g. 12500
		// becomes "12500" with no group separator.
		return quantity.ToString(CultureInfo.InvariantCulture);
	}

	public void ShowFreeCrateTimerInfo()
	{
		freeCrateContext.titleString = "RESUPPLY CRATE";

		SpriteDictionary.LoadSprite("Header_Free_Crate_Sprite","crate_pictures",FreeCrateSpriteLink,(Sprite s) => 
			{
				freeCrateContext.image = s;
			}, () =>
			{
				freeCrateContext.image = null;
			});
		freeCrateContext.messageString = string.Format("RESUPPLY CRATES CAN BE COLLECTED ONCE EVERY {0} HOURS", MultiplayerDatabase.instance.FreeCrateDelay.Hours);
		freeCrateContext.continueAction = ()=>{};
		freeCrateContext.enableBackgroundClose = true;
		PopupManager.Instance.Show(PopupManager.EPopupType.Generic, freeCrateContext, true);
	}

	public void ShowOwnProfile()
	{
		PlayerProfileController.Instance.LoadProfile(PlayerProfileContext.LocalPlayer);
	}
}
