/*
 * Popup that shows a store card's details and prices and forwards buy-one or buy-all presses to a
 * handler supplied by the caller. Show copies the handler and the completion callback from the
 * context, and RefreshData fills in the texts and rewires the buttons.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameClient.Localization;

public class CardPurchasePopup : PopupWindow 
{
	public class CardPurchasePopupContext
	{
		public StoreCardData cardData;
		public Action<string, bool, Action<string>> onPressBuy;
		public Action<string> onBuyComplete;
	}

	public Text titleText;
	public Text amountLeft;

	public Button buyOneButton;
	public Button buyAllButton;

	public Text BuyOnePrice;
	public Text BuyAllPrice;
	public MultiplayerRosterCard cardInfoDisplay;
	public CurrencyDisplay currencyDisplay;

	StoreCardData m_CardData;
	Action<string, bool, Action<string>> m_OnPressBuy;
	Action<string> m_OnBuyComplete;

	public override void Show ( object context )
	{
		if(context is CardPurchasePopupContext)
		{
			CardPurchasePopupContext cardData = ( CardPurchasePopupContext )context;

			m_CardData = cardData.cardData;
			m_OnBuyComplete = cardData.onBuyComplete;
			m_OnPressBuy = cardData.onPressBuy;

			RefreshData ();
		}
		else
		{
			// Any other context fails here, including null.
			throw new ArgumentException("invalid CardPurchasePopup context");
		}
	}

	public override void Refresh ( object context )
	{
		// Runs the currency display's OnEnable again, then rebuilds the popup from the new
		// context.
		currencyDisplay.OnEnable();

		Show ( context );
	}

	public void RefreshData()
	{
		if(m_CardData != null)
		{
			cardInfoDisplay.DisplayCard(m_CardData.Card);

			titleText.text = m_CardData.Card.DeploymentName;

			//apply amount without comparing
			amountLeft.text = "" + m_CardData.NumRemaining;

			//only let the user press buy if we have a callback to send the buy request
			buyOneButton.interactable = m_OnPressBuy != null;

			// Update card prices
			BuyOnePrice.text = "" + m_CardData.Price;
			BuyAllPrice.text = "" + m_CardData.GetBuyAllPrice();

			if(m_OnPressBuy != null)
			{
				//set up the button presses
				buyOneButton.onClick.RemoveAllListeners();
				buyOneButton.onClick.AddListener(delegate
				{
					PressBuy(false);
				});

				buyAllButton.onClick.RemoveAllListeners();
				buyAllButton.onClick.AddListener(delegate
				{
					PressBuy(true);
				});
			}
		}
	}

	void PressBuy ( bool buyAll )
	{
		AudioManager.Instance.PlaySound("ui_button_click_strong");
		// The handler receives the card name, the buy-all flag and the completion callback taken
		// from the context.
		m_OnPressBuy(m_CardData.Card.DeploymentName, buyAll, m_OnBuyComplete);
	}
}
