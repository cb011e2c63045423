/*
 * Keeps the card-store offers from RemoteApi, keyed by card deployment name, together with their
 * expiry time. RefreshCardStoreData replaces both on success. On failure it shows a ShadowNet
 * error and calls onFailure. BuyCard first spends cash through PlayerInventory and then asks the
 * server for the cards. On the server's reply it adds the cards to Inventory and rebuilds the
 * offers from that reply. StoreCardData holds one offer and prices the purchase of all remaining
 * copies.
 */
using System;
using System.Collections.Generic;
using GameClient.PersistentData;
using SniperRemote.Dtos;
using SniperRemote.Client;
using GameClient.Online.Services;
using HFXOnline.Houston.DataModel;
using GameClient.Online;
using GameClient.Analytics;
using System.Collections;

public class StoreCardController : IStoreCardController
{
    Dictionary<string, StoreCardData> m_data = new Dictionary<string, StoreCardData>() ;

    /// <summary>
    /// Stays DateTime.MinValue until the first successful refresh.
    /// </summary>
    DateTime m_Expiry = DateTime.MinValue;

    public void RefreshCardStoreData(Action onSuccess, Action onFailure = null)
    {
        RemoteApi.GetCardStoreData(
            x => OnGetStoreCardDataSuccess(x, onSuccess), 
            x =>
            {
                ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message);
                if (onFailure != null)
                {
                    onFailure();
                }
            });
    }

    public DateTime GetExpiry()
    {
        return m_Expiry;
    }

    public IDictionary<string, StoreCardData> GetStoreCardData()
    {
        return m_data;
    }

    void OnGetStoreCardDataSuccess(CardStoreDto dto, Action onSuccess)
    {
        // The DateTime(long) constructor reads expiry as ticks.
        m_Expiry = new DateTime(dto.expiry);
        // The dictionary is replaced, not updated. A caller that kept the old dictionary still
        // sees the old offers.
        m_data = GetCardData(dto);
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    public void BuyCard(string cardName, bool buyAll, Action<string> onCardReceived)
    {
        // Throws KeyNotFoundException for a name that is not in the current offers. The price is
        // read before the sold-out check.
        StoreCardData cardData = m_data[cardName];
        int price = buyAll ? cardData.GetBuyAllPrice() : cardData.Price;

        // A sold-out offer returns without spending cash or calling back.
        if (cardData.NumRemaining == 0)
        {
            return;
        }

        PlayerInventory.Instance.UseCash(price, () =>
        {
            // Buy-all requests every remaining copy. The count is read from the offer when the
            // cash callback runs.
            OnBuyCardSuccess(cardName, buyAll ? cardData.NumRemaining : 1, onCardReceived);
        });
    }

    void OnBuyCardSuccess(string cardName, int amount, Action<string> onCardReceived)
    {
        RemoteApi.BuyCard(m_data[cardName].Card.JsonName, amount,
            x =>
            {
                // The card comes from the entry that existed before the purchase, because m_data
                // is replaced only on the next line.
                Inventory.AddCard(m_data[cardName].Card, amount);
 
                m_data = GetCardData(x);
            
                if (onCardReceived != null)
                {
                    onCardReceived(cardName);
                }
            },
            x =>
            {
                // On a server error only the error popup shows, and onCardReceived is not called.
                ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message);
            }
            );
    }
        
    Dictionary<string, StoreCardData> GetCardData(CardStoreDto dto)
    {
        Dictionary<string, StoreCardData> cardData = new Dictionary<string, StoreCardData>();
           foreach (var cardDto in dto.cards)
        {
            var card = MultiplayerDatabase.GetCardFromJsonName(cardDto.Name);
            var item = Inventory.GetCardOrNullItem(card);
            var requirements = MultiplayerDatabase.GetRequirements(item);
            // Dictionary.Add throws if two offers share a deployment name.
            cardData.Add(card.DeploymentName, new StoreCardData
                {
                Card = card,
                Price = cardDto.CurrentPrice,
                NumRemaining = cardDto.AmountLeft,
                CardsOwned = item.count,
                CardsNeeded = requirements==null?0: requirements.cardsNeeded,
                PriceIncrease = cardDto.CostIncrease});
        }

        return cardData;
    }
}

public class StoreCardData
{
    public Card Card;
    public int Price;
    public int NumRemaining;
    public int CardsNeeded;
    public int CardsOwned;
    public int PriceIncrease;

    public int GetBuyAllPrice()
    {
        // Each copy costs PriceIncrease more than the one before, so this sums that series. With
        // Price 100, increase 10 and 3 remaining: 3 * (100 + 10*2/2) = 330, which is 100 + 110 +
        // 120.
        return NumRemaining * (Price + (PriceIncrease * (NumRemaining - 1) / 2));
    }
}
