/*
 * Fetches the store's product id list from RemoteApi and holds it for IProductIdService callers.
 * Init stores the callback, issues GetProductList and moves to fetchingProductList; whichever
 * response handler runs while that state holds stores the ids, an empty array on failure, and
 * OnInitComplete sets ready and fires the callback. Deinit clears everything and returns to
 * uninitialized, so a response arriving afterward is ignored.
 */
using System;
using System.Collections.Generic;
using HFXOnline.Core;
using GameClient.Online.Services;
using SniperRemote.Dtos.Store;
using SniperRemote.Client;

namespace GameClient.Online.Services.ShadowNet
{
    public class ShadowNetProductIdService : IProductIdService, IServiceLifeCycle
    {
        public ShadowNetProductIdService()
        {
            m_state = EState.uninitialized;
        }

        //----------------------------------------------------------------------
        // IServiceLifeCycle
        //----------------------------------------------------------------------
        public void Init(IDictionary<string, object> paramDict)
        {
            Action callback = (Action)paramDict[@"callback"];
            m_initCallback = callback;

            // The state is set after the request is issued; if RemoteApi ran a handler
            // synchronously inside GetProductList, the state would still be uninitialized and the
            // response would be dropped.
            RemoteApi.GetProductList(OnGetProductListSucceeded, OnGetProductListFailed);
            m_state = EState.fetchingProductList;
        }

        public void Deinit()
        {
            m_initCallback = null;
            m_productIds = null;
            m_state = EState.uninitialized;
        }

        //----------------------------------------------------------------------
        // IProductIdService
        //----------------------------------------------------------------------
        public bool HaveProductIds()
        {
            // A failed fetch stores an empty array, so this is true after any response, not only a
            // successful one.
            return m_productIds != null;
        }

        public ICollection<string> GetProductIdCollection()
        {
            if (!HaveProductIds())
            {
                throw new InvalidOperationException(@"Product ids have not been retrieved.");
            }

            // Returns the array itself as an ICollection; adding or removing through it throws
            // NotSupportedException, but elements can still be overwritten.
            return m_productIds;
        }

        //----------------------------------------------------------------------
        // Private Impl.
        //----------------------------------------------------------------------
        EState state { get { return m_state; } }

        private enum EState
        {
            uninitialized,
            fetchingProductList,
            ready
        }

        private EState m_state;
        private Action m_initCallback;
        private string[] m_productIds;

        private void OnGetProductListSucceeded(GetProductListResponse response)
        {
            // Guards against responses that arrive after Deinit or after another response already
            // completed initialization.
            if (m_state == EState.fetchingProductList)
            {
                m_productIds = response.productIds;
                OnInitComplete();
            }
        }

        private void OnGetProductListFailed(FailResponse response)
        {
            if (m_state == EState.fetchingProductList)
            {
                // An empty array instead of null lets initialization finish, with callers seeing
                // zero ids.
                m_productIds = new string[0];
                OnInitComplete();
            }
        }

        private void OnInitComplete()
        {
            m_state = EState.ready;

            if (m_initCallback != null)
            {
                m_initCallback();
                // Cleared after running so the callback fires at most once per Init.
                m_initCallback = null;
            }
        }
    }
}
