using System.Collections.Generic;

namespace GameClient.Online.Services
{
    /// <summary>
    /// The ids of the products the game sells.
    /// </summary>
    public interface IProductIdService
    {
        ICollection<string> GetProductIdCollection();
    }
}
