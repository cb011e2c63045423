/*
 * Suggests two hard-currency bundles when the player lacks enough gold for the price passed to
 * Show. It keeps only the store's primary trades in the hard-currency category and fills two
 * panels with a consecutive pair of them. It blocks input while a purchase attempt runs and closes
 * when the attempt ends. It refreshes the header when an awarded or paid bundle involves currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameClient.Analytics;
using GameClient.Store;
using HFXOnline.Houston.DataModel;
using UnityEngine;

public class NoGoldPopup
	: PopupWindow
	, IStorePurchaseResponder
	, IStorePurchaseAttemptResponder
{
	private const UInt32 k_HardCurrencyCtegoryId = 258;

	public StoreCurrencyPanel Panel1;
	public StoreCurrencyPanel Panel2;

	public override void Show(object context)
	{
		int price = (int) context;
		StoreData storeData = HfxOnlineManager.Instance.controller.GetStoreData();
		StoreDataContext storeDataContext = new StoreDataContext(storeData, TimeManager.Now, this);
		var primaryTrades = new List<StoreData.PrimaryTrade>(storeDataContext.storeData.primaryTrades)
				.Where(x => x.categoryIds.Contains(NoGoldPopup.k_HardCurrencyCtegoryId)).ToList();

		int currentIndex = 0;
		// Moves forward while the price exceeds the first item quantity of the current trade,
		// stopping at the second-to-last trade so index + 1 stays valid. Example: with quantities
		// 100, 500 and 1200 and a price of 300, it stops at index 1 and shows 500 and 1200.
		while (currentIndex < primaryTrades.Count - 2 &&
				price > primaryTrades.ElementAt(currentIndex).gettings[0].quantity)
		{
			currentIndex++;
		}

		StoreData.PrimaryTrade primaryTrade1 = primaryTrades.ElementAt(currentIndex);
		StoreData.PrimaryTrade primaryTrade2 = primaryTrades.ElementAt(currentIndex + 1);

		Panel1.BuildPanel(storeDataContext, primaryTrade1, this);
		Panel2.BuildPanel(storeDataContext, primaryTrade2, this);
	}

	public void GoToStore()
	{
		FrontEndEventManager.AcceptedStoreOffer(StoreScreen.EShopRow.HardCurrency);
		Hide();
	}

	public void OnStorePurchaseAttemptBegin()
	{
		// Turning off raycast blocking stops taps on the popup while a purchase is in progress.
		this.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnStorePurchaseAttemptEnd(bool succeeded)
	{
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		PopupManager.Instance.Hide();
	}

	public void OnBundleAwarded(StoreBundle bundleAward, StoreBundle bundleCost)
	{
		if (bundleAward.includesCurrency ||
			!StoreBundle.IsNullOrEmpty(bundleCost) && bundleCost.includesCurrency)
		{
			Header header = Header.Instance;
			if (header != null)
			{
				header.RefreshValues();
			}
		}
	}
}
