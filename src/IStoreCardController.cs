/*
 * Card store contract: callback-driven refresh and purchase, plus an expiry time and card data
 * keyed by name.
 */
using System;
using System.Collections.Generic;

public interface IStoreCardController
{
    void RefreshCardStoreData(Action onSuccess, Action onFailure = null);
    DateTime GetExpiry();
    IDictionary<string, StoreCardData> GetStoreCardData();
    void BuyCard(string cardName, bool buyAll, Action<string> onCardReceived);
}
