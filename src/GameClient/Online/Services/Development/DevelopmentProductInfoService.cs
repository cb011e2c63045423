/*
 * Fetches store pack info for a set of product IDs from the remote API and caches it as
 * ProductInfo keyed by product ID. Init starts a coroutine that fires one request per ID and then
 * yields each frame until every request has either succeeded or failed. Only then does the state
 * move from fetchingProductInfo to ready and the callback run. The response callbacks change data
 * only while fetching, so responses that arrive after Deinit are ignored. The query methods throw
 * until the ready state is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using HFXOnline.Core;

using SniperRemote;
using SniperRemote.Client;
using SniperRemote.Dtos;
using SniperRemote.Dtos.Store;

using GameClient.Online.DataModel;

namespace GameClient.Online.Services.Development
{
	/// <summary>
	/// Development implementation of the ProductInfoService service.
	/// </summary>
	internal class DevelopmentProductInfoService : IProductInfoService, IServiceLifeCycle
	{
		public DevelopmentProductInfoService()
		{
			m_state = EState.uninitialized;
			m_productDict = null;
		}
		
		//
		// Interface IProductInfoService implementation.
		//
		public void Init(IDictionary<string,object> paramDict)
		{
			ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict["coroutineStarter"];
			ICollection<string> productIdCollection = (ICollection<string>)paramDict["productIdCollection"];
			// All three keys are read by cast with no null checks, so coroutineStarter and
			// productIdCollection must be supplied.
			Action callback = (Action)paramDict["callback"];
			
			// The state is set before the coroutine starts because both response callbacks discard
			// anything that arrives outside fetchingProductInfo.
			m_state = EState.fetchingProductInfo;
			coroutineStarter.ExecuteCoroutine(FetchProductInfo(productIdCollection, callback));
		}
		
		public void Deinit()
		{
			m_productDict = null;
			m_state = EState.uninitialized;
		}
		
		public bool HaveProducts()
		{
			return isInitialized;
		}

		/// <summary>
		/// Retrieves the collection of all product IDs known to the service.
		/// </summary>
		public ICollection<string> GetProductIdCollection()
		{
			if(!isInitialized)
			{
				throw new InvalidOperationException("Products have not been fetched.");
			}
			
			// Holds only products whose fetch succeeded, so this can be smaller than the
			// collection passed to Init.
			return m_productDict.Keys;
		}

		/// <summary>
		/// Retrieves the product info for the product with the specified product ID.
		/// Returns null if no such product is known to the service.
		/// </summary>
		public ProductInfo GetProductInfo(string productId)
		{
			if(!isInitialized)
			{
				throw new InvalidOperationException("Products have not been fetched.");
			}
			
			ProductInfo productInfo;
			// TryGetValue leaves productInfo null for an unknown ID, which gives the documented
			// null return.
			m_productDict.TryGetValue(productId, out productInfo);
			return productInfo;
		}

		//
		// Private properties and utilities.
		//
		private bool isInitialized
		{
			get { return m_state == EState.ready; }
		}
	
		private IEnumerator FetchProductInfo(ICollection<string> productIdCollection, Action callback)
		{
			// With an empty collection the count is 0, the wait loop below is skipped, and the
			// state becomes ready without any request.
			m_outstandingRequestCount = productIdCollection.Count;
			m_productDict = new Dictionary<string, ProductInfo>(m_outstandingRequestCount);

			foreach(string productId in productIdCollection)
			{
				GetPackRequest request = new GetPackRequest() { productId = productId };
				RemoteApi.GetStorePackInfo(request, OnGetStorePackInfoSucceeded, OnGetStorePackInfoFailed);
			}
			
			// Both callbacks count down. For example, with 3 IDs where 2 succeed and 1 fails, the
			// count reaches 0 and the state becomes ready with 2 entries.
			while(m_outstandingRequestCount > 0)
			{
				yield return null;
			}
			
			m_state = EState.ready;
			if(callback != null)
			{
				callback();
			}
		}
		
		private void OnGetStorePackInfoSucceeded(GetPackResponse response)
		{
			if(m_state == EState.fetchingProductInfo)
			{
				EProductType productType = DataModelHelper.ProductTypeFromRemotePackType(response.type);
				ProductInfo productInfo = new ProductInfo(response.productId, productType, response.lt, response.ld, response.lc, response.fp, response.price);
				m_productDict.Add(response.productId, productInfo);
				m_outstandingRequestCount -= 1;
			}
		}
		
		private void OnGetStorePackInfoFailed(FailResponse response)
		{
			if(m_state == EState.fetchingProductInfo)
			{
				// A failed fetch still decrements so the wait can end, but it adds no entry for
				// that product.
				m_outstandingRequestCount -= 1;
			}
		}

		private enum EState
		{
			uninitialized,
			fetchingProductInfo,
			ready
		}
		
		private EState m_state;
		private int m_outstandingRequestCount;
		private Dictionary<string,ProductInfo> m_productDict;
	}
}
