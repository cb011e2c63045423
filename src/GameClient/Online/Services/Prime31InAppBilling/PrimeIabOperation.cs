using System;
using System.Collections.Generic;
using System.Text;
using Prime31;
using SniperRemote.Client;
using SniperRemote.Dtos.Store;


namespace GameClient.Online.Services.Prime31InAppBilling
{
    /// <summary>
    /// Drives one Google Play purchase through the states created, awaitingServerAuthorization,
    /// authorized, awaitingPaymentRequest, awaitingValidation, awaitingFinish and finished. Failure
    /// branches lead to finished, or to failedValidation.
    /// </summary>
    internal class PrimeIabOperation : IPurchaseOperation, IGooglePurchaseOperation
    {
        public PrimeIabOperation(string productId)
        {
            m_productId = productId;
            m_operationState = EOperationState.created;
            m_transactionState = ETransactionState.invalid;
            m_purchase = null;
            m_errorMessage = null;
            m_wasAuthorized = false;
            m_wasCancelled = false;
        }


        /// <summary>
        /// Used for purchases reported by the store without a preceding Authorize call, for example
        /// on restore. The operation is marked authorized, so a failed purchase also triggers
        /// server cancellation.
        /// </summary>
        public PrimeIabOperation(GooglePurchase googlePurchase)
        {
            m_productId = googlePurchase.productId;
            m_operationState = EOperationState.awaitingPaymentRequest;
            AdoptPurchaseState(googlePurchase.purchaseState);
            m_purchase = googlePurchase;
            m_errorMessage = null;
            m_wasCancelled = false;
            m_wasAuthorized = true;

            // Restored is never produced by AdoptPurchaseState, so in practice only Purchased
            // enters validation here. Any other state stays in awaitingPaymentRequest.
            if ((m_transactionState == ETransactionState.Purchased) || (m_transactionState == ETransactionState.Restored)) {
                OnAwaitingVerification(googlePurchase);
            }
            else if (m_transactionState == ETransactionState.Failed) {
                // The state is awaitingPaymentRequest here, so the errorable check in
                // OnTransactionError passes.
                OnTransactionError("Purchase was not completed.", 0);
            }
        }


        /// <summary>
        /// Shared empty result returned before any gains are known. It must never be modified.
        /// </summary>
        private static readonly Dictionary<string, int> k_emptyGainsDict = new Dictionary<string, int>(0);


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("<PrimeIabOperation: productId=", 512);
            sb.Append(productId);
            sb.Append(", operationState=");
            sb.Append(operationState);
            sb.Append(", transactionState=");
            sb.Append(transactionState);
            sb.Append(", wasCancelled=");
            sb.Append(m_wasCancelled);
            if (errorMessage != null) {
                sb.Append(", errorMessage=\"");
                sb.Append(errorMessage);
                sb.Append('"');
            }
            if (m_purchase != null) {
                sb.Append(", orderId=\"");
                sb.Append(m_purchase.orderId);
                sb.Append("\", purchaseToken=\"");
                sb.Append(m_purchase.purchaseToken);
                sb.Append('"');
            }
            sb.Append('>');
            return sb.ToString();
        }


        #region IPurchaseOperation_implementation


        /// <summary>
        /// Gets the store kind.
        /// </summary>
        public EStoreKind storeKind  { get { return EStoreKind.google; } }


        /// <summary>
        /// Gets the product identifier.
        /// </summary>
        public string productId { get { return m_productId; } }


        /// <summary>
        /// Gets the state of the purchase operation.
        /// </summary>
        public EOperationState operationState { get { return m_operationState; } }


        /// <summary>
        /// Gets the state of the transaction.
        /// </summary>
        public ETransactionState transactionState { get { return m_transactionState; } }


        /// <summary>
        /// Gets a value indicating whether the purchase was authorized.
        /// </summary>
        public bool wasAuthorized { get { return m_wasAuthorized; } }


        /// <summary>
        /// Gets a value indicating whether the purchase was cancelled.
        /// </summary>
        public bool wasCancelled { get { return m_wasCancelled; } }


        /// <summary>
        /// Gets the error message in the event of failure.
        /// </summary>
        public string errorMessage { get { return m_errorMessage; } }


        /// <summary>
        /// Gets the signature.
        /// </summary>
        public string signature { get { return m_purchase.signature; } }


        /// <summary>
        /// Gets the original json.
        /// </summary>
        public string originalJson { get { return m_purchase.originalJson; } }


        /// <summary>
        /// Notifies the purchase that the server-side verification is complete.
        /// </summary>
        /// <param name="isValid">
        /// Valid flag indicates whether the receipt was valid.
        ///   * If true, gains holds the player's gains (overriding any client-provided details)
        ///   * If false, the other args is not used.
        /// </param>
        /// <param name="gains">Player gains for the purchased product.</param>
        public void OnReceiptValidationComplete(bool isValid, IDictionary<string, int> gains)
        {
            // Each operation accepts exactly one validation result. Later calls throw.
            if (m_operationState != EOperationState.awaitingValidation) {
                throw new InvalidOperationException();
            }
            if (isValid) {
                // The gains are copied, so later changes to the caller's dictionary do not affect
                // this operation. A null gains argument with isValid true throws.
                m_playerGains = new Dictionary<string, int>(gains);
                m_operationState = EOperationState.awaitingFinish;
            }
            else {
                m_operationState = EOperationState.failedValidation;
            }
        }


        public void Decline()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Only a validated purchase is consumed. From any other state, Finish just marks the
        /// operation finished without consuming.
        /// </summary>
        public void Finish()
        {
            if (m_operationState == EOperationState.awaitingFinish) {
                if (m_purchase != null) {
                    GoogleIAB.consumeProduct(m_productId);
                }
            }

            m_operationState = EOperationState.finished;
        }


        /// <summary>
        /// Gets the player gains.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> gains
        {
            get
            {
                return (m_playerGains ?? k_emptyGainsDict);
            }
        }


        #endregion // IPurchaseOperation_implementation


        #region IGooglePurchaseOperation_implementation


        /// <summary>
        /// Requests server authorization for the purchase.
        /// </summary>
        /// <param name="gainsHash">Hash of the expected player gains.</param>
        public void Authorize(int gainsHash)
        {
            // Authorize is only allowed once, from created.
            if (m_operationState != EOperationState.created) {
                throw new InvalidOperationException();
            }
            m_operationState = EOperationState.awaitingServerAuthorization;
            BeginPurchaseRequest request = new BeginPurchaseRequest {
                productId = m_productId,
                gainsHash = gainsHash
            };
            RemoteApi.BeginPurchase(request,
                OnAuthorizeSucceeded,
                OnAuthorizeFailed
            );
        }


        /// <summary>
        /// Notifies the IPurchaseOperation object that authorization was successful.
        /// </summary>
        /// <param name="response">The BeginPurchaseResponse received from the server.</param>
        private void OnAuthorizeSucceeded(BeginPurchaseResponse response)
        {
            // Late callbacks are ignored after the state has moved on, for example after an error.
            if (m_operationState == EOperationState.awaitingServerAuthorization) {
                m_operationState = EOperationState  .authorized;
                m_wasAuthorized = true;
            }
        }


        /// <summary>
        /// Notifies the IPurchaseOperation object the authorization has failed.
        /// </summary>
        /// <param name="response">The FailResponse received from the server.</param>
        private void OnAuthorizeFailed(FailResponse response)
        {
            if (m_operationState == EOperationState.awaitingServerAuthorization) {
                OnError(String.Format("Cannot initiate a purchase of this product. Server response code {0:D} {1}",
                        response.code, response.message));
            }
        }


        /// <summary>
        /// Attempts to buy the IAP named in the constructor.
        /// </summary>
        /// <param name="quantity">Ignored.</param>
        public void Purchase(int quantity)
        {
            // Payment may only start after the server has authorized the purchase.
            if (m_operationState != EOperationState.authorized) {
                throw new InvalidOperationException();
            }
            m_operationState = EOperationState.awaitingPaymentRequest;
            GoogleIAB.purchaseProduct(m_productId);
        }


        /// <summary>
        /// Called when an error occurs while setting up or validating an IAP.
        /// </summary>
        /// <param name="message">The error message.</param>
        public void OnError(string message)
        {
            // Only setup-phase errors are accepted here. Transaction-phase errors go through
            // OnTransactionError.
            if (!IsErrorableState()) {
                throw new InvalidOperationException();
            }
            m_errorMessage = message;
            m_operationState = EOperationState.finished;
        }


        /// <summary>
        /// Called when an error occurs during a transaction.
        /// </summary>
        /// <param name="error">The error message.</param>
        /// <param name="responseCode">The billing response code.</param>
        public void OnTransactionError(string error, int responseCode)
        {
            if (!IsErrorableStateForTransaction()) {
                throw new InvalidOperationException();
            }
            m_errorMessage = error;
            // An authorized purchase must be cancelled on the server before it finishes. An
            // unauthorized one finishes immediately.
            if (wasAuthorized) {
                m_operationState = EOperationState.awaitingServerCancellation;
                var request = new CancelPurchaseRequest {
                    productId = m_productId
                };
                RemoteApi.CancelPurchase(request,
                    response => { FinishCancelling(); },
                    OnCancelPurchaseFailed);
            }
            else {
                m_operationState = EOperationState.finished;
            }
        }


        /// <summary>
        /// Called by the IGooglePurchaseOperation object when a successful purchase has beeen made.
        /// </summary>
        /// <param name="purchase">The GooglePurchase object that IGooglePurchaseOperation references.</param>
        public void OnAwaitingVerification(GooglePurchase purchase)
        {
            // A purchase arriving outside the payment wait resets the earlier error and cancel
            // flags. The state is overwritten unconditionally.
            if (m_operationState != EOperationState.awaitingPaymentRequest) {
                m_errorMessage = null;
                m_wasCancelled = false;
            }
            m_purchase = purchase;
            m_operationState = EOperationState.awaitingValidation;
        }


        /// <summary>
        /// A failed cancellation still finishes the operation, so the flow never stalls in
        /// awaitingServerCancellation.
        /// </summary>
        private void OnCancelPurchaseFailed(FailResponse response)
        {
            // Yep, its best-effort
            FinishCancelling();
        }


        private void FinishCancelling()
        {
            if (m_operationState == EOperationState.awaitingServerCancellation) {
                m_operationState = EOperationState.finished;
            }
        }


        private bool IsErrorableState()
        {
            bool result = (m_operationState == EOperationState.created)
                        || (m_operationState == EOperationState.awaitingServerAuthorization);
            return result;
        }



        private bool IsErrorableStateForTransaction()
        {
            bool result = (m_operationState == EOperationState.awaitingPaymentRequest);
            return result;
        }


        /// <summary>
        /// Any store state not listed here maps to invalid.
        /// </summary>
        private void AdoptPurchaseState(GooglePurchase.GooglePurchaseState purchaseState)
        {
            ETransactionState adoptedValue = ETransactionState.invalid;

            switch (purchaseState)
            {
            case GooglePurchase.GooglePurchaseState.Canceled:
                adoptedValue = ETransactionState.Failed;
                break;

            case GooglePurchase.GooglePurchaseState.Purchased:
                adoptedValue = ETransactionState.Purchased;
                break;

            case GooglePurchase.GooglePurchaseState.Refunded:
                adoptedValue = ETransactionState.Failed;
                break;
            }
            m_transactionState = adoptedValue;
        }


        #endregion // IGooglePurchaseOperation_implementation


        #region Private_Data


        private string m_productId;
        private EOperationState m_operationState;
        private ETransactionState m_transactionState;
        private GooglePurchase m_purchase;
        private string m_errorMessage;
        private bool m_wasAuthorized;
        private bool m_wasCancelled;
        private Dictionary<string, int> m_playerGains;


        #endregion // Private_Data
    }
}
