/*
 * Fills a store panel for one card offer: its name, price, remaining stock, and owned over needed
 * counts with a progress slider. The buy button passes the card's deployment name to the callback.
 * The button is disabled and a sold-out marker is shown when no copies remain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Store;

public class StoreCardPanel : StorePanel
{
    public Text CardCount;
    public Text CardMax;
    public Slider Slider;
    public CardImage cardImage;
    public GameObject SoldOut;
    
    public void BuildPanel(StoreCardData data, Action<string> onPressCard)
    {
        m_Title.text = data.Card.DeploymentName;
        m_PriceText.text = data.Price + "";
        m_QuantityText.text = data.NumRemaining+"";

        CardCount.text = data.CardsOwned + "";
        CardMax.text = data.CardsNeeded + "";
        // With 3 owned and 4 needed the slider shows 0.75. When CardsNeeded is 0 it shows full,
        // which also avoids dividing by zero.
        Slider.value = data.CardsNeeded == 0 ? 1.0f : (float)data.CardsOwned / (float)data.CardsNeeded;

        m_BuyButton.onClick.AddListener(()=>
            {
                onPressCard(data.Card.DeploymentName);
            });

        SoldOut.SetActive(data.NumRemaining <= 0);
            m_BuyButton.interactable = data.NumRemaining > 0;
        cardImage.SetCard(data.Card);
    }
}
