/*
 * Tracks three consumable power-ups: thermal optics, slow time and armor-piercing rounds.
 * Unlocking grants starting charges, triggering spends a charge and switches the effect on, and
 * triggering with an empty stock opens a purchase popup. Unlock flags live in SaveData and
 * quantities in PlayerInventory, and UpdateUI re-reads both after each change to show either a
 * count or an add icon. Each unlock sets an onboarding kind that makes the other two triggers
 * return early until the matching one fires. The popup path runs TryShowConsumablePopup, then
 * FindBestPrimaryTrade, then ShowConsumablePopup, and keeps the chosen trade for Purchase to buy.
 */
using System.Collections.Generic;
using System.Globalization;
using GameClient.Analytics;
using GameClient.Localization.UI;
using GameClient.Online.DataModel;
using GameClient.Online.Services;
using GameClient.PersistentData;
using GameClient.Store;
using HFXOnline.Houston.DataModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores this object as the static Instance, so Instance is null before Awake runs and again
/// after OnDestroy.
/// </summary>
public class ConsumableManager : MonoBehaviour, IStorePurchaseResponder, ISingleton
{
	// ------------------------------------------------------------------------
	// Editable in inspector:
	//
	public SlowMotionData SlowMo;
	public ThermalVisionData Thermal;
	/// <summary>
	/// Armor-piercing active flag; TriggerAP sets it to true, and it only spends a charge while the
	/// flag is still false.
	/// </summary>
	public bool AP = false;

	public LocalizedText ThermalCount;
	public LocalizedText SlowMoCount;
	public LocalizedText APCount;

	public Image ThermalAdd;
	public Image SlowMoAdd;
	public Image APAdd;

	public GameObject ConsumablePurchasePopup;

	/// <summary>
	/// ShowConsumablePopup enables only the icon that matches the consumable being offered and
	/// disables the other two.
	/// </summary>
	public Image ThermalPuchaseIcon;
	public Image SlowMoPuchaseIcon;
	public Image APPuchaseIcon;

	public Text PriceText;
	public Text ConsumableNameText;
	public Text ItemAmountText;
	public Text ItemDescriptionText;
	public float APDamageMultiplier = 2;
	// ------------------------------------------------------------------------

	public enum EConsumableType
	{
		SlowTime = 0,
		Optics,
		TacRounds
	}

	/// <summary>
	/// Maps each consumable to the store item "class" parameter that FindBestPrimaryTrade compares
	/// case-insensitively; a type missing from this map gets a null class, so no popup is shown for
	/// it.
	/// </summary>
	public static readonly Dictionary<EConsumableType, string> k_consumableItemClassDict = new Dictionary<EConsumableType, string>()
	{
		{ EConsumableType.SlowTime, "slowTime" },
		{ EConsumableType.Optics, "optics" },
		{ EConsumableType.TacRounds, "tacRounds" },
	};

	/// <summary>
	/// Holds the consumable that was unlocked most recently; while it is not none, the other kinds'
	/// triggers do nothing, and the matching trigger runs even when Time.timeScale is 0.
	/// </summary>
	private enum EConsumableOnboarding
	{
		none = 0,
		slowTime,
		optics,
		tacRounds
	}

	private static ConsumableManager _Instance;

	// box unlocked thermal
	private bool isUnlockedThermal
	{
		// Saved as an int; only the value 1 reads as unlocked, and any other stored value reads as
		// locked.
		get { return SaveData.Instance.UnlockedThermal == 1; }
		set { SaveData.Instance.UnlockedThermal = value ? 1 : 0; }
	}

	// box unlocked AP
	private bool isUnlockedArmorPiercing
	{
		get { return SaveData.Instance.UnlockedArmorPiercing == 1; }
		set { SaveData.Instance.UnlockedArmorPiercing = value ? 1 : 0; }
	}

	// box unlocked Slow mo
	private bool isUnlockedSlowMo
	{
		get { return SaveData.Instance.UnlockedSlowMo == 1; }
		set { SaveData.Instance.UnlockedSlowMo = value ? 1 : 0; }
	}

	/// <summary>
	/// Each access asks PlayerInventory for the current quantity, so the value is never stale but
	/// is not cached between reads.
	/// </summary>
	private int thermalCount { get { return PlayerInventory.Instance.GetConsumableQuantity(EConsumableType.Optics); } }
	private int slowMoCount { get { return PlayerInventory.Instance.GetConsumableQuantity(EConsumableType.SlowTime); } }
	private int armorPiercingCount { get { return PlayerInventory.Instance.GetConsumableQuantity(EConsumableType.TacRounds); } }

	// signals if it should chow how much character you have for each consumable
	private bool m_UIEnabled;
	private EConsumableOnboarding m_onboardingKind;
	/// <summary>
	/// Set together with m_offeredTrade, and only when a trade was found; both are cleared when the
	/// popup hides or this object is destroyed, and Purchase does nothing unless both are set.
	/// </summary>
	private StoreDataContext m_dataContext;
	private StoreData.PrimaryTrade m_offeredTrade;

    /// <summary>
    /// The count panels start hidden and appear only once UpdateUI runs, through Initialize or any
    /// later state change.
    /// </summary>
    private void Awake()
	{
		_Instance = this;
		SingletonList.Add(_Instance);
		m_UIEnabled = true;

		// assume no consumables
		ThermalCount.transform.parent.gameObject.SetActive(false);
		APCount.transform.parent.gameObject.SetActive(false);
		SlowMoCount.transform.parent.gameObject.SetActive(false);

		m_onboardingKind = EConsumableOnboarding.none;
	}

	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}

	private void OnDestroy()
	{
		Destroy();

		m_offeredTrade = null;
		m_dataContext = null;
	}

	public static ConsumableManager Instance
	{
		get
		{
			return _Instance;
		}
	}

	public void Initialize()
	{
		UpdateUI();
	}

	/// <summary>
	/// Clears both the unlock flag and the stored quantity, so the next Unlock call for this type
	/// passes its check and grants the starting charges again.
	/// </summary>
	public void ResetConsumable( EConsumableType consumable )
	{
		switch (consumable)
		{
			case EConsumableType.Optics:	isUnlockedThermal = false; break;
			case EConsumableType.SlowTime:	isUnlockedSlowMo = false; break;
			case EConsumableType.TacRounds:	isUnlockedArmorPiercing = false; break;
		}

		PlayerInventory.Instance.ClearConsumable(consumable);
		UpdateUI();
	}

	public bool UnlockThermal()
	{
		// Grants only when the stock is empty or the flag is unset. Unlocked with 2 charges
		// returns false; unlocked with 0 charges adds 1 and returns true.
		if ( thermalCount == 0 || isUnlockedThermal == false )
		{
			isUnlockedThermal = true;
			PlayerInventory.Instance.AddConsumable(EConsumableType.Optics, 1);
			AnalyticsManager.eventProcessor.OnItemAcquired(EConsumableType.Optics.ToString(), "Unlocked");
            UpdateUI();
			m_onboardingKind = EConsumableOnboarding.optics;
			return true;
		}
		return false;
	}

	public bool UnlockSlowMo()
	{
		if ( slowMoCount == 0 || isUnlockedSlowMo == false )
		{
			isUnlockedSlowMo = true;
			// Slow time starts with 3 charges, while optics and tac rounds start with 1.
			PlayerInventory.Instance.AddConsumable(EConsumableType.SlowTime, 3);
			AnalyticsManager.eventProcessor.OnItemAcquired(EConsumableType.SlowTime.ToString(), "Unlocked");
			UpdateUI();
			m_onboardingKind = EConsumableOnboarding.slowTime;
			return true;
		}
		return false;
	}

	public bool UnlockArmorPiercing()
	{
		if ( armorPiercingCount == 0 || isUnlockedArmorPiercing == false )
		{
			isUnlockedArmorPiercing = true;
			PlayerInventory.Instance.AddConsumable(EConsumableType.TacRounds, 1);
			AnalyticsManager.eventProcessor.OnItemAcquired(EConsumableType.TacRounds.ToString(), "Unlocked");
            UpdateUI();
			m_onboardingKind = EConsumableOnboarding.tacRounds;
			return true;
		}
		return false;
	}

	public void TriggerThermal(bool spendCharge = true)
	{
		// Ignored during onboarding for another consumable, so the player can only use the item
		// that was just introduced.
		if (IsOnboardingOtherThan(EConsumableOnboarding.optics))
		{
			return;
		}

		// Acts only while the game is unpaused, or during onboarding; in the onboarding case
		// StopOnboarding first sets the time scale back to 1.
		if ( Time.timeScale > 0 || IsOnboarding() )
		{
			StopOnboarding();

			int charges = thermalCount;

			// if it's not spending charges, or we're not active yet and have charges, just go for it
			if ( spendCharge == false || (Thermal.isEnabled == false && charges > 0) )
			{
				StatManager.Instance["TotalPowerupsUsed"].count += 1;
				StatManager.Instance["OpticsUsed"].count += 1;

				// if we're not zoomed in when using this, make it zoom in slightly (feels more natural to the player, makes more sense!)
				if ( Sniper.Instance.IsZoomed() == false )
				{
					// Nudging the zoom slider to a small non-zero value puts the sniper into a
					// slight zoom before the optics take effect.
					UIManager.Instance.ChangedZoomSlider( 0.01f );
				}

				Thermal.isEnabled = true;
				if ( spendCharge )
				{
					PlayerInventory.Instance.UseConsumable(EConsumableType.Optics, 1);
					AnalyticsManager.eventProcessor.OnConsumableItemUsed(EConsumableType.Optics);
					AnalyticsManager.valueStore.OnComsumableUsed(EConsumableType.Optics);
					UpdateUI();
				}
			}
			else if (charges == 0)
			{
				TryShowConsumablePopup(EConsumableType.Optics);
			}
		}
	}

	public void TriggerSlowMo(bool spendCharge = true)
	{
		if (IsOnboardingOtherThan(EConsumableOnboarding.slowTime))
		{
			return;
		}

		if ( Time.timeScale > 0 || IsOnboarding() )
		{
			StopOnboarding();

			int charges = slowMoCount;

			// if it's not spending charges, or we're not active yet and have charges, just go for it
			if ( spendCharge == false || (SlowMo.Enabled == false && charges > 0) )
			{
                StatManager.Instance["TotalPowerupsUsed"].count += 1;
                StatManager.Instance["SlowTimeUsed"].count += 1;

				// Same activation rule as TriggerThermal, applied to SlowMo.Enabled, with no zoom
				// nudge.
				SlowMo.Enabled = true;
				if ( spendCharge )
				{
					PlayerInventory.Instance.UseConsumable(EConsumableType.SlowTime, 1);
					AnalyticsManager.eventProcessor.OnConsumableItemUsed(EConsumableType.SlowTime);
					AnalyticsManager.valueStore.OnComsumableUsed(EConsumableType.SlowTime);
					UpdateUI();
				}
			}
			else if (charges == 0)
			{
				TryShowConsumablePopup(EConsumableType.SlowTime);
			}
		}
	}

	public void TriggerAP(bool spendCharge = true)
	{
		if (IsOnboardingOtherThan(EConsumableOnboarding.tacRounds))
		{
			return;
		}

		if ( Time.timeScale > 0 || IsOnboarding() )
		{
			StopOnboarding();

			int charges = armorPiercingCount;

			// if it's not spending charges, or we're not active yet and have charges, just go for it
			if ( spendCharge == false || (AP == false && charges > 0) )
			{
				StatManager.Instance["TotalPowerupsUsed"].count += 1;
				StatManager.Instance["TacRoundsUsed"].count += 1;

				AP = true;
				if ( spendCharge )
				{
					PlayerInventory.Instance.UseConsumable(EConsumableType.TacRounds, 1);
					AnalyticsManager.eventProcessor.OnConsumableItemUsed(EConsumableType.TacRounds);
					AnalyticsManager.valueStore.OnComsumableUsed(EConsumableType.TacRounds);
					UpdateUI();
				}
			}
			else if (charges == 0)
			{
				TryShowConsumablePopup(EConsumableType.TacRounds);
			}
		}
	}
	
	/// <summary>
	/// Hiding forces every count panel, add icon and count text off, whatever the unlock state;
	/// showing restores them from the current state.
	/// </summary>
	public void SetUIVisibility( bool visibility )
	{
		m_UIEnabled = visibility;
		UpdateUI();
	}

	public void Purchase()
	{
		if (m_offeredTrade != null && m_dataContext != null)
		{
			// Blocks input on the popup while the store purchase runs;
			// OnConsumablePurchaseComplete turns raycasts back on whether the purchase succeeded
			// or failed.
			ConsumablePurchasePopup.GetComponent<CanvasGroup>().blocksRaycasts = false;

			HfxOnlineManager mgr = HfxOnlineManager.Instance;

			IPurchaseOperation purchaseOperation = mgr.controller.GetServiceInterface<IInAppPurchaseService>().BuyProduct(m_offeredTrade.productId);

			// The wait coroutine runs on the online manager rather than on this component, and it
			// reports back through OnConsumablePurchaseComplete.
			mgr.ExecuteCoroutine(m_dataContext.WaitForPurchase(purchaseOperation, m_offeredTrade, OnConsumablePurchaseComplete));
		}
	}

	public void Cancel()
	{
		HideConsumablePopup();
	}

	/// <summary>
	/// Both bundle arguments are ignored; the handler only refreshes the counts after the inventory
	/// changes.
	/// </summary>
	public void OnBundleAwarded(StoreBundle bundleAward, StoreBundle dummyCost)
	{
		UpdateUI();
	}

	/// PRIVATE METHODS:
	///
	private void UpdateUI()
	{
		// unlocked = on and m_UIEnabled = true
		ThermalCount.transform.parent.gameObject.SetActive(isUnlockedThermal && m_UIEnabled);
		APCount.transform.parent.gameObject.SetActive(isUnlockedArmorPiercing && m_UIEnabled);
		SlowMoCount.transform.parent.gameObject.SetActive(isUnlockedSlowMo && m_UIEnabled);

		// Each quantity is read once so the count text and the icon visibility below use the same
		// value.
		int thermal = thermalCount;
		int ap = armorPiercingCount;
		int slowmo = slowMoCount;

		// Pads counts to three digits, so 7 shows as "007"; values of 1000 or more print with more
		// digits.
		ThermalCount.SetTemplateText( thermal.ToString("000") );
		APCount.SetTemplateText( ap.ToString("000") );
		SlowMoCount.SetTemplateText( slowmo.ToString("000") );

		// With the UI enabled, exactly one of the add icon and the count text is visible per
		// consumable: the icon at zero, the count otherwise.
		ThermalAdd.gameObject.SetActive(thermal == 0 && m_UIEnabled);
		APAdd.gameObject.SetActive(ap == 0 && m_UIEnabled);
		SlowMoAdd.gameObject.SetActive(slowmo == 0 && m_UIEnabled);

		ThermalCount.gameObject.SetActive(thermal != 0 && m_UIEnabled);
		APCount.gameObject.SetActive(ap != 0 && m_UIEnabled);
		SlowMoCount.gameObject.SetActive(slowmo != 0 && m_UIEnabled);
	}

	/// <summary>
	/// On failure the popup stays open so the player can retry or cancel.
	/// </summary>
	private void OnConsumablePurchaseComplete(bool wasPurchaseSuccessful)
	{
		if (wasPurchaseSuccessful)
		{
			HideConsumablePopup();
		}

		ConsumablePurchasePopup.GetComponent<CanvasGroup>().blocksRaycasts = true;
	}

	/// PRIVATE METHODS:
	///
	private void StopOnboarding()
	{
		// Clearing the onboarding kind also sets timeScale back to 1; the kind is cleared before
		// the trigger checks its charges.
		if (IsOnboarding())
		{
			m_onboardingKind = EConsumableOnboarding.none;
			Time.timeScale = 1;
		}
	}

	private bool IsOnboardingOtherThan(EConsumableOnboarding onboardingKind)
	{
		return IsOnboarding() && m_onboardingKind != onboardingKind;
	}

	private bool IsOnboarding()
	{
		return m_onboardingKind != EConsumableOnboarding.none;
	}

	/// <summary>
	/// Unpauses by forcing timeScale to 1 regardless of its earlier value, and allows the pause
	/// screen again.
	/// </summary>
	private void HideConsumablePopup()
	{
		UIManager.Instance.suppressPauseScreen = false;

		Time.timeScale = 1;
		ConsumablePurchasePopup.SetActive(false);

		m_offeredTrade = null;
		m_dataContext = null;
	}

	private void TryShowConsumablePopup(EConsumableType type)
	{
		// Clears the previous offer first, so any early return below leaves Purchase inert and the
		// game unpaused.
		m_dataContext = null;
		m_offeredTrade = null;

		if (HfxOnlineManager.IsInitialized)
		{
			StoreData storeData = HfxOnlineManager.Instance.controller.GetStoreData();
			if (storeData == null)
			{
				return;
			}

			StoreDataContext storeDataContext = new StoreDataContext(storeData, TimeManager.Now, this);

			StoreData.PrimaryTrade trade = FindBestPrimaryTrade(storeDataContext, type);
			if (trade != null)
			{
				m_dataContext = storeDataContext;
				m_offeredTrade = trade;
				ShowConsumablePopup(storeDataContext, trade, type);
			}
		}
	}

	/// <summary>
	/// Pausing with timeScale 0 makes later triggers return early until the popup hides, unless
	/// onboarding is active.
	/// </summary>
	private void ShowConsumablePopup(StoreDataContext dataContext, StoreData.PrimaryTrade trade, EConsumableType consumableType)
	{
		UIManager.Instance.suppressPauseScreen = true;
		Time.timeScale = 0;
		ConsumablePurchasePopup.SetActive(true);
		ThermalPuchaseIcon.enabled = consumableType == EConsumableType.Optics;
		SlowMoPuchaseIcon.enabled = consumableType == EConsumableType.SlowTime;
		APPuchaseIcon.enabled = consumableType == EConsumableType.TacRounds;

		IProductInfoService productInfoService = HfxOnlineManager.Instance.controller.GetServiceInterface<IProductInfoService>();

		ProductInfo productInfo = productInfoService.GetProductInfo(trade.productId);
		PriceText.text = productInfo.formattedPrice;

		// Relies on the trade having at least one getting whose item id is in the item dictionary;
		// the dictionary indexer throws otherwise.
		StoreData.ItemQuantity singleItemQuantity = trade.gettings[0];
		StoreData.Item singleItem = dataContext.storeData.database.m_itemDict[singleItemQuantity.itemId];

		ConsumableNameText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(singleItem.title, 0, int.MaxValue);
		ItemDescriptionText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(singleItem.description, 0, int.MaxValue);

		ItemAmountText.text = FormatItemAmount(dataContext.storeData.GetSingleQuantity(trade));
	}

	/// <summary>
	/// Scans the "consumableItem" category's trades in order and returns the first one whose first
	/// item's class matches. It returns null when the category, the class or any match is missing.
	/// </summary>
	private StoreData.PrimaryTrade FindBestPrimaryTrade(StoreDataContext storeDataContext, EConsumableType consumableType)
	{
		StoreData.PrimaryTrade result = null;

		StoreData.Category category = storeDataContext.storeData.FindCategory("consumableItem", System.StringComparison.Ordinal);
		string itemClass = GetConsumableItemClass(consumableType);

		if (category != null && !string.IsNullOrEmpty(itemClass))
		{
			foreach (uint tradeId in category.tradeIds)
			{
				StoreData.PrimaryTrade primaryTrade = storeDataContext.storeData.FindPrimaryTrade(tradeId);
                if (primaryTrade != null)
				{
					StoreData.Item item = storeDataContext.storeData.database.m_itemDict[primaryTrade.gettings[0].itemId];
					// Items without a "class" parameter give null here, and Compare treats null as
					// unequal to a non-null class, so those trades are skipped.
					string indexClass = item.GetParamValue("class", null);

					if (string.Compare(indexClass, itemClass, System.StringComparison.OrdinalIgnoreCase) == 0)
					{
						// for now we just choose the first one that matches!
						result = primaryTrade;
						break;
					}
				}
			}
		}

		return result;
	}

	private string GetConsumableItemClass(EConsumableType consumableType)
	{
		string result;
		// On a miss TryGetValue leaves result null, and the caller treats null as no match.
		if (k_consumableItemClassDict.TryGetValue(consumableType, out result) == false)
		{

		}

		return result;
	}

	private string FormatItemAmount(uint quantity)
	{
		// Pads to at least two digits with invariant digits, so 3 gives "x 03" and 120 gives "x
		// 120".
		return "x " + quantity.ToString("D2", CultureInfo.InvariantCulture);
	}
}
