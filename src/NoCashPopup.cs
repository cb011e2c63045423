/*
 * Offers to cover a soft-currency shortfall with gold. Show converts the gap between the price and
 * the player's cash into a gold cost. PressPay spends that gold, then all current cash, before
 * hiding the popup and running the caller's success callback. Show must run before PressPay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Analytics;
using GameClient.PersistentData;

public class NoCashPopup : PopupWindow
{
	public Text goldPriceText;
	private Context currentContext;
	private int hardCurrencyCost;

	public class Context
	{
		public int price;
		public Action onSuccessCallback;
	}

	public void PressPay()
	{
		PlayerInventory.Instance.UseGold(hardCurrencyCost, () => SpendCash(), null);
	}

	private void SpendCash()
	{
		// All remaining cash is spent, because the gold only paid for the shortfall.
		PlayerInventory.Instance.UseCash(PlayerInventory.Instance.cash);
		AnalyticsManager.eventProcessor.OnNotEnoughCreditPopup("PayGold");

		PopupManager.Instance.Hide();

		if(currentContext.onSuccessCallback != null)
		{
			currentContext.onSuccessCallback();
		}
	}

	public void PressNo()
	{
		PopupManager.Instance.Hide();
		AnalyticsManager.eventProcessor.OnNotEnoughCreditPopup("Cancel");
	}

	public override void Show(object context)
	{
		currentContext = (Context) context;

		// Example: a price of 500 with 320 cash leaves 180 to convert to gold.
		var remainingCash = currentContext.price - PlayerInventory.Instance.cash;
		hardCurrencyCost = EconomyDatabase.Main.ConvertSoftCurrencyPrice(remainingCash);

		goldPriceText.text = hardCurrencyCost.ToString("0");
	}
}
