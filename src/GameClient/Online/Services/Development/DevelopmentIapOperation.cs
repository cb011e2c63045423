using System;
using System.Collections.Generic;

using SniperRemote;
using SniperRemote.Client;
using SniperRemote.Dtos;
using SniperRemote.Dtos.Store;

namespace GameClient.Online.Services.Development
{
	/// <summary>
	/// A very simple operation type.
	/// </summary>
	internal class DevelopmentIapOperation : IPurchaseOperation
	{
		//
		// IPurchaseOperation implementation.
		//
		public int purchaseQuantity
		{
			get { return m_purchaseQuantity; }
		}
		
		public EStoreKind storeKind
		{
			// The store kind is always mock, so the receipt validation service builds the mock
			// form for these operations.
			get { return EStoreKind.mock; }
		}

		public string productId
		{
			get { return m_productId; }
		}
		
		public EOperationState operationState
		{
			get { return m_operationState; }
		}
		
		public ETransactionState transactionState
		{
			get { return m_transactionState; }
		}
		
		// not supported
		public bool wasAuthorized
		{
			get { throw new NotSupportedException(); }
		}
		
		public bool wasCancelled
		{
			get { return m_wasCancelled; }
		}

		public string errorMessage
		{
			get { return m_errorMessage; }
		}

		public IEnumerable<KeyValuePair<string,int>> gains
		{
			get 
			{ 
				// Before a valid receipt this returns a shared empty dictionary, so callers never
				// see null.
				if(m_playerGains != null)
				{
					return m_playerGains;
				}
				return k_emptyGainsDict; 
			}
		}
		
		// not supported
		public void Decline()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The operation starts in created with an invalid transaction state; only Authorize moves
		/// it on.
		/// </summary>
		public DevelopmentIapOperation(string productId)
		{
			m_productId = productId;
			m_operationState = EOperationState.created;
			m_transactionState = ETransactionState.invalid;
			m_errorMessage = null;
			m_purchaseQuantity = 0;
			m_wasCancelled = false;
			m_playerGains = null;
		}
		
		//
		// Interface for the DevelopmentIapService to use in progressing through
		// the simulated IAP operation state machine.
		//

		private static readonly Dictionary<string,int> k_emptyGainsDict = new Dictionary<string, int>(0);
		
		/// <summary>
		/// An error occurred during the operation. This method trumps normal
		/// state processing.
		/// </summary>
		public void OnError(string message)
		{
			// Errors are only accepted while the operation is still in progress; a finished,
			// authorized or failed-validation operation throws instead.
			if(!IsErrorableState())
			{
				throw new InvalidOperationException();
			}
			
			m_errorMessage = message;
			m_operationState = EOperationState.finished;
		}
		
		/// <summary>
		/// Validation service calls to authorize the IAP request.
		/// </summary>
		public void Authorize(int gainsHash)
		{
			// Authorize may run only once per operation, from the created state.
			if(m_operationState != EOperationState.created)
			{
				throw new InvalidOperationException();
			}
			m_operationState = EOperationState.awaitingServerAuthorization;
			
			BeginPurchaseRequest request = new BeginPurchaseRequest()
			{
				productId = m_productId,
				gainsHash = gainsHash
			};
			
			// The operation moves to awaitingServerAuthorization before the call, so a callback
			// that fires synchronously still finds the state it expects.
			RemoteApi.BeginPurchase(request, OnAuthorizeSucceeded, OnAuthorizeFailed);
		}
		
		private void OnAuthorizeSucceeded(BeginPurchaseResponse response)
		{
			// A late reply is ignored if the operation has already moved on, for example after an
			// error.
			if(m_operationState == EOperationState.awaitingServerAuthorization)
			{
				m_operationState = EOperationState.authorized;
			}
		}
		
		private void OnAuthorizeFailed(FailResponse response)
		{
			// The failure is only recorded while authorization is pending, so OnError's state
			// check cannot throw here.
			if(m_operationState == EOperationState.awaitingServerAuthorization)
			{
				const string fmt = "Cannot initiate a purchase of this product. Server response code {0:D} {1}";
				OnError(string.Format(fmt, response.code, response.message));
			}
		}		
		
		/// <summary>
		/// Validation service calls to initiate the purchase process.
		/// </summary>
		public void Purchase(int quantity)
		{
			// A purchase only follows a successful server authorization.
			if(m_operationState != EOperationState.authorized)
			{
				throw new InvalidOperationException();
			}
			
			m_purchaseQuantity = quantity;
			m_operationState = EOperationState.awaitingPaymentRequest;
		}
		
		/// <summary>
		/// Validation service should call in response to a confirmation callback from the
		/// primary store. The "wasRestored" parameter is used to distinguish between a
		/// transaction that is part of a "restoration of previous purchases" operation or
		/// a "regular purchase."
		/// </summary>
		public void OnAwaitingConfirmation(bool wasRestored)
		{
			// No state check here: this can be called from any state and always moves the
			// operation to awaitingValidation.
			m_transactionState = wasRestored ? ETransactionState.restoreInProgress : ETransactionState.purchaseInProgress;
			m_operationState = EOperationState.awaitingValidation;
		}
		
		/// <summary>
		/// Validation service should call when receipt validation has been completed.
		/// If unsuccessful, the operation cannot be finished until an AllowRevalidation call
		/// has been made.
		/// isValid indicates whether the transaction was valid.
		/// gains contains the resources awarded for the transaction.
		/// </summary>
		public void OnReceiptValidationComplete(bool isValid, IDictionary<string, int> gains)
		{
			if(m_operationState != EOperationState.awaitingValidation)
			{
				throw new InvalidOperationException();
			}
			
			if(isValid)
			{
				// The gains are copied, so later changes to the caller's dictionary do not reach
				// the player's gains.
				m_playerGains = new Dictionary<string, int>(gains);
				m_operationState = EOperationState.awaitingFinish;
			}
			else
			{
				m_operationState = EOperationState.failedValidation;
			}
		}
		
		/// <summary>
		/// Called by validation service to give operation a chance to go through the
		/// authorize/purchase/validate steps again. This gives the player a chance
		/// to resolve validation issues (e.g., a reauthentication in the vendor app).
		/// </summary>
		public void AllowRevalidation()
		{
			// A failed validation is reopened to awaitingValidation; calling this while validation
			// is already pending does nothing.
			if(m_operationState == EOperationState.failedValidation)
			{
				m_operationState = EOperationState.awaitingValidation;
			}
			else if(m_operationState != EOperationState.awaitingValidation)
			{
				throw new InvalidOperationException();
			}
		}
		
		public void Finish()
		{
			// A failed validation may be finished directly, leaving gains empty and no error
			// message.
			if(m_operationState != EOperationState.awaitingFinish && m_operationState != EOperationState.failedValidation)
			{
				throw new InvalidOperationException();
			}
			
			m_operationState = EOperationState.finished;
		}
		
		public override string ToString()
		{
			// The opening '<' is never closed; the text ends with a period.
			string s = "<DevelopmentIapOperation: productId={0}, operationState={1}, transactionState={2}, errorMessage=\"{3}\", wasCancelled={4}.";
			
			return string.Format(s, productId, operationState, transactionState, errorMessage ?? "no error", wasCancelled);
		}
		
		private bool IsErrorableState()
		{
			// Authorized, awaitingFinish, failedValidation and finished are not listed, so OnError
			// throws in those states.
			return m_operationState == EOperationState.created ||
				m_operationState == EOperationState.awaitingServerAuthorization ||
				m_operationState == EOperationState.awaitingPaymentRequest ||
				m_operationState == EOperationState.awaitingValidation;
		}
		
		private string m_productId;
		
		private EOperationState m_operationState;
		private ETransactionState m_transactionState;
		private string m_errorMessage;
		
		private int m_purchaseQuantity;
		
		private bool m_wasCancelled;
		
		private Dictionary<string,int> m_playerGains;
	}
}
