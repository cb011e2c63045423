using System;
using HFXOnline.Houston.DataModel;

namespace GameClient.Online.Controllers
{
    /// <summary>
    /// The online services' front: starts and stops them and hands out the ones it exposes.
    /// </summary>
    public interface IOnlineController
    {
        void Init(Action callback, Action failCallback);
        void Deinit();
        T GetServiceInterface<T>() where T : class;
        StoreData GetStoreData();
        bool CreditStoreItem(UserItemQuantity itemQuantity, uint maxAmount = uint.MaxValue);
        DateTime GetNow();
    }
}
