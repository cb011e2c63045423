using System.Collections.Generic;

namespace GameClient.Online.Services
{
    /// <summary>
    /// Buys products from the vendor store.
    /// </summary>
    public interface IInAppPurchaseService
    {
        bool CanMakePurchaseRequest();
        IPurchaseOperation BuyProduct(string productId);
        List<IPurchaseOperation> GetIncompleteTransactions();
    }
}
