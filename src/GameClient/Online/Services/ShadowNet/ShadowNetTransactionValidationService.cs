/*
 * Sends transaction validation requests to RemoteApi and reports each result to its
 * IPurchaseOperation. Init only stores the coroutine starter, whose presence is the initialization
 * flag, and runs the callback synchronously. Each ValidateTransaction wraps its operation in a
 * ResponseContext whose methods become the success and failure handlers, so each response reaches
 * its own operation without shared state. A result is applied only if the operation is still
 * awaiting validation.
 */
using System;
using System.Collections.Generic;
using SniperRemote.Client;
using SniperRemote.Dtos.Store;
using HFXOnline.Core;

namespace GameClient.Online.Services.ShadowNet
{
    class ShadowNetTransactionValidationService : IServiceLifeCycle, ITransactionValidationService
    {
        //----------------------------------------------------------------------
        // IServiceLifeCycle
        //----------------------------------------------------------------------
        public void Init(IDictionary<string, object> paramDict)
        {
            // isInitialized is derived from m_coroutineStarter being non-null, so Init can run
            // again only after Deinit clears it.
            if (isInitialized)
            {
                throw new InvalidOperationException(@"Already initialized.");
            }

            Action initCallback = (Action)paramDict[@"callback"];

            ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict[@"coroutineStarter"];
            if (coroutineStarter == null)
            {
                // Required non-null because storing it is what marks the service initialized.
                throw new ArgumentNullException(@"coroutineStarter");
            }

            m_coroutineStarter = coroutineStarter;

            if (initCallback != null)
            {
                // Runs before Init returns.
                initCallback();
            }
        }

        public void Deinit()
        {
            m_coroutineStarter = null;
        }

        //----------------------------------------------------------------------
        // ITransactionValidationService
        //----------------------------------------------------------------------
        public void ValidateTransaction(IPurchaseOperation op, string ubiTransactionId)
        {
            // Only the transaction id is sent; the operation stays local in the response context.
            ValidateTransactionIdRequest request = new ValidateTransactionIdRequest
            {
                ubiTransactionId = ubiTransactionId
            };

            // A new context per call binds the response to this operation, so overlapping
            // validations do not cross.
            ResponseContext rc = new ResponseContext(op);

            RemoteApi.ValidateTransactionId(request, rc.OnValidationSucceeded, rc.OnValidationFailed);
        }

        //----------------------------------------------------------------------
        // Private Impl.
        //----------------------------------------------------------------------
        private bool isInitialized { get { return m_coroutineStarter != null; } }

        private ICoroutineStarter m_coroutineStarter;

        //----------------------------------------------------------------------
        class ResponseContext
        {
            public IPurchaseOperation m_op;

            public ResponseContext(IPurchaseOperation op)
            {
                m_op = op;
            }

            public void OnValidationSucceeded(ValidateTransactionIdResponse response)
            {
                // Gains are converted to a plain dictionary; the failure path passes null gains.
                SetValidationComplete(true, response.gainsDict.ToDictionary());
            }

            public void OnValidationFailed(FailResponse response)
            {
                SetValidationComplete(false, null);
            }

            private void SetValidationComplete(bool isValid, IDictionary<string, int> gains)
            {
                // A response that arrives after the operation has left awaitingValidation is
                // dropped.
                if (m_op.operationState == EOperationState.awaitingValidation)
                {
                    m_op.OnReceiptValidationComplete(isValid, gains);
                }
            }
        }
    }
}
