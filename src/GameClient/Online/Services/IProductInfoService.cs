using System.Collections.Generic;
using GameClient.Online.DataModel;

namespace GameClient.Online.Services
{
    /// <summary>
    /// The vendor store's information on the game's products.
    /// </summary>
    public interface IProductInfoService
    {
        bool HaveProducts();
        ICollection<string> GetProductIdCollection();
        ProductInfo GetProductInfo(string productId);
    }
}
