using System;
using System.Collections;

using HFXOnline.Core;

using SniperRemote;
using SniperRemote.Client;
using SniperRemote.Dtos;
using SniperRemote.Dtos.Store;

using GameClient.UI;

namespace GameClient.Online.Services.Development
{
	/// <summary>
	/// A fake implementation of the transaction validation service to use on dev builds.
	/// The implementation does not check against the ecommerce server at all, and always
	/// assumes that the transaction is valid, generating gains for the player accordingly.
	/// </summary>
	internal class DevelopmentTransactionValidationService : IServiceLifeCycle, ITransactionValidationService
	{
		public DevelopmentTransactionValidationService()
		{
		}

		public void Init(System.Collections.Generic.IDictionary<string,object> paramDict)
		{
			if(isInitialized)
			{
				throw new InvalidOperationException("Already initialized.");
			}
			
			Action callback = (Action)paramDict["callback"];
			ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict["coroutineStarter"];
			if(coroutineStarter == null)
			{
				throw new ArgumentNullException("coroutineStarter");
			}
			
			m_coroutineStarter = coroutineStarter;
			if(callback != null)
			{
				callback();
			}
		}
		
		public void Deinit()
		{
			m_coroutineStarter = null;
		}
		
		/// <summary>
		/// Asynchronously asks the server to give the purchased product to the player.
		/// Notifies the IPurchaseOperation instance of the result when it's known.
		/// </summary>
		public void ValidateTransaction(IPurchaseOperation op, string ubiTransactionId)
		{
			GiveProductRequest request = new GiveProductRequest() 
			{ 
				productId = op.productId,
				quantity = 1
			};
			
			// Each request gets its own context, so replies reach the operation that made them.
			ResponseContext context = new ResponseContext(op);
			RemoteApi.DevelopmentGiveProduct(request, context.OnValidationSucceeded, context.OnValidationFailed);
		}
		
		private bool isInitialized
		{
			get { return m_coroutineStarter != null; }
		}
		
		private ICoroutineStarter m_coroutineStarter;

		private class ResponseContext
		{
			public ResponseContext(IPurchaseOperation op)
			{
				m_op = op;
			}
			
			public void OnValidationSucceeded(ValidateTransactionIdResponse response)
			{
				// The cast throws if the gains are not a DictionaryDto<int>.
				m_op.OnReceiptValidationComplete(true, ((DictionaryDto<int>)response.gainsDict).ToDictionary());
			}
			
			public void OnValidationFailed(FailResponse response)
			{
				m_op.OnReceiptValidationComplete(false, null);
			}
			
			public IPurchaseOperation m_op;
		}
	}
}
