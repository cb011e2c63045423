/*
 * Drives Google Play purchases through the Prime31 GoogleIABManager events and tracks them as
 * PrimeIabOperation objects keyed by product id. Init takes the billing flag, the earlier fetched
 * purchase list and a coroutine starter from paramDict, creates the operation dictionary, whose
 * non-null value marks the service initialized, subscribes to the static billing events and starts
 * a coroutine that culls finished operations. BuyProduct registers and authorizes an operation,
 * and a second coroutine starts the purchase once authorization resolves; store events then
 * advance the matching operation. Deinit unsubscribes and drops the dictionary, which also ends
 * the culling loop.
 */
using GameClient.Online.DataModel;
using HFXOnline.Core;
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Online.Services.Prime31InAppBilling
{
    //--------------------------------------------------------------------------
    // This class implements the 3rd party IAB library wrapper using Prime31
    //--------------------------------------------------------------------------
    class PrimeIabService : IInAppPurchaseService, IServiceLifeCycle
    {
        //----------------------------------------------------------------------
        // IServiceLifeCycle
        //----------------------------------------------------------------------
        public void Init(IDictionary<string, object> paramDict)
        {
            // isInitialized is derived from m_operationDict being non-null, so Init can run again
            // only after Deinit has cleared it.
            if (isInitialized)
            {
                throw new InvalidOperationException(@"Already initialized.");
            }

            // The callback is optional; when present it runs synchronously before Init returns.
            Action initCallback = (Action)paramDict[@"callback"];

            string userNameHash = (string)paramDict[@"userNameHash"];
            if (userNameHash == null)
            {
                throw new ArgumentNullException(@"userNameHash");
            }

            ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict[@"coroutineStarter"];
            if (coroutineStarter == null)
            {
                throw new ArgumentNullException(@"coroutineStarter");
            }

            // Unlike the other entries this one has no null check; unboxing a null value to bool
            // throws NullReferenceException.
            bool isBillingSupported = (bool)paramDict[@"isBillingSupported"];
            List<GooglePurchase> purchaseList = (List<GooglePurchase>)paramDict[@"purchaseList"];
            if (purchaseList == null)
            {
                throw new ArgumentNullException(@"purchaseList");
            }

            // Creating the dictionary is what makes isInitialized true, which the Update loop
            // started below depends on.
            m_operationDict = new Dictionary<string, PrimeIabOperation>();
            m_coroutineStarter = coroutineStarter;
            m_isBillingSupported = isBillingSupported;
            m_purchaseList = purchaseList;

            AddGoogleIabListeners();

            // Update keeps running until m_operationDict becomes null.
            coroutineStarter.ExecuteCoroutine(Update());

            if (initCallback != null)
            {
                initCallback();
            }
        }

        public void Deinit()
        {
            if (isInitialized)
            {
                RemoveGoogleIabListeners();
                // Nulling the dictionary marks the service uninitialized; the Update coroutine
                // exits the next time it wakes, up to 60 seconds later. The purchase list and
                // coroutine starter are kept.
                m_operationDict = null;
            }
        }

        //----------------------------------------------------------------------
        // IInAppPurchaseService
        //----------------------------------------------------------------------
        private const string k_errOperationInProgress = @"The service does not support concurrent purchase operations.";

        public bool CanMakePayments()
        {
            // Returns the flag passed to Init, or false before any Init.
            return m_isBillingSupported;
        }

        public bool CanMakePurchaseRequest()
        {
            // True only after Init and while no tracked operation is unfinished; finished
            // operations waiting to be culled do not block.
            return isInitialized && !IsPrimaryStorePurchaseInProgress();
        }

        private bool IsPrimaryStorePurchaseInProgress()
        {
            bool isPrimaryStorePurchaseInProgress = false;
            // An unfinished operation for any product blocks all new purchases, not only those for
            // the same product id.
            foreach (var pair in m_operationDict)
            {
                if (pair.Value.operationState != EOperationState.finished)
                {
                    isPrimaryStorePurchaseInProgress = true;
                    break;
                }
            }

            return isPrimaryStorePurchaseInProgress;
        }

        public IPurchaseOperation BuyProduct(string productId)
        {
            // An operation is created even when the request is rejected, so the caller always gets
            // an object to observe.
            PrimeIabOperation op = new PrimeIabOperation(productId);

            if (CanMakePurchaseRequest())
            {
                // Keyed by product id; a later buy of the same id overwrites the old entry, which
                // by then must be finished.
                m_operationDict[productId] = op;

                op.Authorize(0);
                m_coroutineStarter.ExecuteCoroutine(WaitForAuthorization(op));
            }
            else
            {
                // Rejected operations get the error at once and are not added to m_operationDict
                // here, so Update and the purchase events never see them.
                op.OnError(k_errOperationInProgress);
            }

            return op;
        }

        private IEnumerator WaitForAuthorization(PrimeIabOperation op)
        {
            // Polls once per frame; any state other than awaitingServerAuthorization ends the
            // wait.
            while (op.operationState == EOperationState.awaitingServerAuthorization)
            {
                yield return null;
            }

            // Only an authorized operation moves on to the purchase step; any other outcome ends
            // the coroutine without further action.
            if (op.operationState == EOperationState.authorized)
            {
                op.Purchase(1);
            }
        }

        public List<IPurchaseOperation> GetIncompleteTransactions()
        {
            // Each call wraps the list given at Init in new operations; the list is not refreshed
            // by purchase events, and the returned operations are not added to m_operationDict.
            // Before Init the list is null and the foreach throws.
            List<GooglePurchase> purchaseList = m_purchaseList;
            List<IPurchaseOperation> opList = new List<IPurchaseOperation>();

            foreach (GooglePurchase purchase in purchaseList)
            {
                PrimeIabOperation op = new PrimeIabOperation(purchase);
                opList.Add(op);
            }

            return opList;
        }

        //----------------------------------------------------------------------
        // Private Impl.
        //----------------------------------------------------------------------
        private Dictionary<string, PrimeIabOperation> m_operationDict;
        private ICoroutineStarter m_coroutineStarter;

        private List<GooglePurchase> m_purchaseList;
        private bool m_isBillingSupported;

        private bool isInitialized { get { return m_operationDict != null; } }

        //
        // GoogleIAB Event Listener setup
        //
        private void AddGoogleIabListeners()
        {
            // GoogleIABManager events are static, so these handlers keep this instance referenced
            // until RemoveGoogleIabListeners runs.
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        }

        private void RemoveGoogleIabListeners()
        {
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        }

        private IEnumerator Update()
        {
            while (isInitialized)
            {
                // Cull finished ops
                List<string> removeKeys = null;
                // Keys are collected first and removed after the loop because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                foreach (KeyValuePair<string, PrimeIabOperation> pair in m_operationDict)
                {
                    if (pair.Value.operationState == EOperationState.finished)
                    {
                        if (removeKeys == null)
                        {
                            removeKeys = new List<string>();
                        }

                        removeKeys.Add(pair.Value.productId);
                    }
                }

                if (removeKeys != null)
                {
                    foreach (string key in removeKeys)
                    {
                        m_operationDict.Remove(key);
                    }
                }

                // Culls once per 60 seconds of real time, unaffected by time scale, so a finished
                // operation can stay in the dictionary up to a minute.
                yield return new WaitForSecondsRealtime(60.0f);
            }
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void purchaseSucceededEvent(GooglePurchase purchase)
        {
            PrimeIabOperation op;
            // TryGetValue leaves op null when no operation is tracked for this product id.
            m_operationDict.TryGetValue(purchase.productId, out op);

            if (op != null)
            {
                op.OnAwaitingVerification(purchase);
            }
            else
            {
                // A success for an untracked product is wrapped in a new operation and tracked
                // until Update culls it; while its state is not finished it counts as in progress
                // and makes BuyProduct reject new requests.
                m_operationDict[purchase.productId] = new PrimeIabOperation(purchase);
            }
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void purchaseFailedEvent(string error, int response)
        {
            // The failure event carries no product id, so the error is fanned out to every tracked
            // operation; DelayedTransactionError keeps only those awaiting a payment request.
            // Starting coroutines does not modify the dictionary, so enumerating it here does not
            // throw.
            foreach (KeyValuePair<string, PrimeIabOperation> pair in m_operationDict)
            {
                m_coroutineStarter.ExecuteCoroutine(DelayedTransactionError(pair.Value, error, response));
            }
        }

        // Reports the transaction error, after a short delay when there is no pending transaction.
        private static IEnumerator DelayedTransactionError(PrimeIabOperation op, string error, int response)
        {
            const int k_resultErrorNoPendingTransaction = -1002;

            // Only the no-pending-transaction code waits half a second of real time; any other
            // code is checked without a delay. The state is tested after the wait, so an operation
            // that moved on meanwhile is not failed.
            bool delay = (response == k_resultErrorNoPendingTransaction);
            if (delay)
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            // Operations in any other state, including finished ones not yet culled, ignore the
            // error.
            if (op.operationState == EOperationState.awaitingPaymentRequest)
            {
                op.OnTransactionError(error, response);
            }
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void consumePurchaseFailedEvent(string error)
        {
        }
    }
}
