using System;
using System.Collections;
using System.Collections.Generic;

using HFXOnline.Core;
using UnityEngine;

using SniperRemote;

namespace GameClient.Online.Services.Development
{
	/// <summary>
	/// Fake implementation of IInAppPurchaseService to use on dev builds.
	/// </summary>
	public class DevelopmentIapService : IInAppPurchaseService, IServiceLifeCycle
	{
		public DevelopmentIapService()
		{
			m_opInProgress = null;
		}

		public void Init(IDictionary<string,object> paramDict)
		{
			// Init is refused while the deferred half is still pending as well as after it has
			// finished.
			if(m_isSyncInitComplete || m_isInitialized)
			{
				throw new InvalidOperationException("Already initialized or initializing.");
			}
			
			ICollection<string> productIdCollection = (ICollection<string>)paramDict["productIdCollection"];
			Action callback = (Action)paramDict["callback"];
			ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict["coroutineStarter"];
			// Only the coroutine starter is null-checked; a missing dictionary key throws
			// KeyNotFoundException before this point.
			if(coroutineStarter == null)
			{
				throw new ArgumentNullException("coroutineStarter");
			}

			// Duplicate product IDs collapse into one entry in the set.
			m_productDict = new HashSet<string>(productIdCollection);
			m_coroutineStarter = coroutineStarter;
			
			m_isSyncInitComplete = true;
			
			m_coroutineStarter.ExecuteCoroutine(FinishInit(callback));
		}
		
		private IEnumerator FinishInit(Action callback)
		{
			// Readiness and the callback come one frame later, so CanMakePayments stays false
			// during the Init call itself.
			yield return null;
			
			m_isInitialized = true;
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void Deinit()
		{
			m_productDict = null;
			m_isInitialized = false;
			m_isSyncInitComplete = false;
		}

		/// <summary>
		/// Call to determine if the service is initialized and ready to authorize a transaction.
		/// </summary>
		/// <returns>True to indicate the service is ready.</returns>
		public bool CanMakePayments()
		{
			return m_isInitialized;
		}

		/// <summary>
		/// Call to determine if the service is initialized and ready to take a new request.
		/// </summary>
		/// <returns>True to indicate the service is ready.</returns>
		public bool CanMakePurchaseRequest()
		{
			return m_isInitialized && !IsPrimaryStorePurchaseInProgress();
		}

		/// <summary>
		/// Tells the service to try to buy the product with the indicated ID.
		/// </summary>
		/// <returns>An operation object to use in tracking the service's progress.</returns>
		public IPurchaseOperation BuyProduct(string productId)
		{
			DevelopmentIapOperation op = new DevelopmentIapOperation(productId);
			// Only one operation runs at a time. A rejected operation is returned already finished
			// with an error, and the current operation is kept.
			if(!IsPrimaryStorePurchaseInProgress())
			{
				m_opInProgress = op;
				
				// A gains hash of 0 is sent to the server.
				op.Authorize(0);
				
				m_coroutineStarter.ExecuteCoroutine(WaitForAuthorization(op));
			}
			else
			{
				op.OnError(k_errOperationInProgress);
			}
			
			return op;
		}

		IEnumerator WaitForAuthorization(DevelopmentIapOperation op)
		{
			while(op.operationState == EOperationState.awaitingServerAuthorization)
			{
				yield return null;
			}
			
			// If authorization failed, the operation is already finished with an error and nothing
			// more happens here.
			if(op.operationState == EOperationState.authorized)
			{
				// Pretend the user selected "buy" on the vendor store.
				op.Purchase(1);
				
				// The first wait uses scaled time, so it stretches while the game's time scale is
				// low; the second wait uses real time.
				yield return new WaitForSeconds(1.0f);

				// The product is only checked after the purchase step, so an unknown product fails
				// after about a second of waiting.
				if(m_productDict.Contains(op.productId))
				{
					// pretend we've talked to the vendor store
					yield return new WaitForSecondsRealtime(1.0f);

					// The operation now waits for receipt validation; nothing here starts it, so
					// the caller must do that.
					op.OnAwaitingConfirmation(false);
				}
				else
				{
					op.OnError(k_errProductNotAvailable);
				}
			}
		}
		
		/// <summary>
		/// Retrieves a collection of transactions that are partially completed
		/// and need your attention. 
		/// </summary>
		/// <returns>A collection of IPurchaseOperation objects.</returns>
		/// <remarks>Applications should call this method when they first start
		/// up, and call BuyProduct to complete the transactions only after 
		/// they have carefully verified that they really want to make the 
		/// purchases.</remarks>
		public List<IPurchaseOperation> GetIncompleteTransactions()
		{
			// There are never pending transactions, so the list is always empty.
			List<IPurchaseOperation> incompleteTransactions = new List<IPurchaseOperation>();
			return incompleteTransactions;
		}
		
		//
		// Private properties and utilities.
		//
		
		private bool IsPrimaryStorePurchaseInProgress()
		{
			// Operations in failedValidation or awaitingFinish still count as in progress until
			// Finish is called.
			return m_opInProgress != null && m_opInProgress.operationState != EOperationState.finished;
		}
		
		
		private ICoroutineStarter m_coroutineStarter;
		private HashSet<string> m_productDict;
		private bool m_isInitialized;
		private bool m_isSyncInitComplete;

		private DevelopmentIapOperation m_opInProgress;
		
		private const string k_errProductNotAvailable = "The requested product is not available in the store.";
		private const string k_errOperationInProgress = "The service does not support concurrent purchase operations.";
	}
}
