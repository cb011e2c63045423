/*
 * Loads product details from Google Play through Prime31's GoogleIAB and serves them by product
 * id. Init checks its parameters, resets the request queue and purchase list, and hands off to the
 * ContinueInitialization coroutine, which steps m_initializationState through its enum: on Android
 * it waits for a billing supported or not supported event, then queues one ProductInfoRequest and
 * waits until its callback marks the service ready. Inventory results arrive through static
 * GoogleIABManager events and go to queued requests oldest first. OnFetchProductsComplete turns
 * the sku list into a ProductInfo dictionary and keeps the owned purchases for
 * GetFetchedPurchaseList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using HFXOnline.Core;
using GameClient.Online.DataModel;
using GameClient.UI;

namespace GameClient.Online.Services.Prime31InAppBilling
{
    public class PrimeProductInfoService : IProductInfoService, IServiceLifeCycle
    {
        //----------------------------------------------------------------------
        // IServiceLifeCycle
        //----------------------------------------------------------------------
        private enum EInitializationState
        {
            /// <summary>
            /// ContinueInitialization advances through these states in declaration order; only
            /// Deinit sets the state back to uninitialized.
            /// </summary>
            uninitialized,
            initializingGoogleIab,
            googleIabInitialized,
            fetchingProducts,
            ready
        }

        private EInitializationState m_initializationState = EInitializationState.uninitialized;

        public bool IsBillingSupported()
        {
            // Throws until the product fetch has finished, even though the billing flag is already
            // known after the billing event.
            if (m_initializationState != EInitializationState.ready)
            {
                throw new InvalidOperationException(@"Not initialized.");
            }

            // False when the billing-not-supported event fired or the platform is not Android.
            return m_isBillingSupported;
        }

        public void Init(IDictionary<string, object> paramDict)
        {
            ICollection<string> productIdCollection = (ICollection<string>)paramDict[@"productIdCollection"];
            if (productIdCollection == null)
            {
                throw new ArgumentNullException(@"productIdCollection");
            }

            ICoroutineStarter coroutineStarter = (ICoroutineStarter)paramDict[@"coroutineStarter"];
            if (coroutineStarter == null)
            {
                throw new ArgumentNullException(@"coroutineStarter");
            }

            string publicKey = (string)paramDict[@"publicKey"];
            if (publicKey == null)
            {
                throw new ArgumentNullException(@"publicKey");
            }

            // The optional callback is not run here but at the end of the coroutine, so Init
            // returns before any products are available.
            Action callback = (Action)paramDict[@"callback"];

            // The queue must exist before the coroutine adds a request to it and before inventory
            // events dequeue from it.
            m_productInfoRequestQueue = new List<ProductInfoRequest>();
            m_fetchedPurchaseList = null;

            coroutineStarter.ExecuteCoroutine(ContinueInitialization(productIdCollection, publicKey, callback));
        }

        private IEnumerator ContinueInitialization(ICollection<string> productIdCollection, string publicKey, Action callback)
        {
            m_initializationState = EInitializationState.initializingGoogleIab;

            // Listeners are attached before GoogleIAB.init so the billing event that ends the wait
            // below cannot be missed.
            AddGoogleIabListeners();

            // Turns off Unity's JNI helper debug logging.
            AndroidJNIHelper.debug = false;
            // On other platforms GoogleIAB is never initialized, m_isBillingSupported stays false
            // and the state goes straight to fetchingProducts.
            if (IsSupportedRuntimePlatform())
            {
                GoogleIAB.init(publicKey);

                // Either billing event moves the state to googleIabInitialized; until one arrives
                // the loop spins each frame and reports itself through StuckTask.
                while (m_initializationState == EInitializationState.initializingGoogleIab)
                {
                    StuckTask.ReportKeyed(this, "Initializing Google Iab.", 50, 30);
                    yield return null;
                }
            }

            m_initializationState = EInitializationState.fetchingProducts;

            // The request copies the billing flag now and uses it to decide whether to query at
            // all.
            ProductInfoRequest pir = new ProductInfoRequest(m_isBillingSupported);
            m_productInfoRequestQueue.Add(pir);

            // When no query is made, MakeProductRequest calls back synchronously through
            // ProductInfoRequestCallback, so the state may already be ready and the loop below
            // does not spin.
            pir.MakeProductRequest(productIdCollection, ProductInfoRequestCallback);

            // Ends when ProductInfoRequestCallback's completion action sets the state to ready.
            while (m_initializationState == EInitializationState.fetchingProducts)
            {
                StuckTask.ReportKeyed(this, "Querying Google inventory.", 50, 30);
                yield return null;
            }

            // m_productDict is always set by this point, since the fetch passes ignoreEmptyFetch
            // as false.
            DebugCheckProducts(productIdCollection);
            
            if (callback != null)
            {
                callback();
            }
        }

        public void Deinit()
        {
            // Does nothing when uninitialized, so repeated calls have no further effect.
            if (m_initializationState != EInitializationState.uninitialized)
            {
                RemoveGoogleIabListeners();
                m_productDict = null;
                m_productInfoRequestQueue = null;
                m_fetchedPurchaseList = null;
                m_isBillingSupported = false;

                m_initializationState = EInitializationState.uninitialized;

                GoogleIAB.unbindService();
            }
        }

        public bool HaveProducts()
        {
            // True once a fetch has completed, until Deinit clears the dictionary.
            return m_productDict != null;
        }

        public ICollection<string> GetProductIdCollection()
        {
            if (m_productDict == null)
            {
                throw new InvalidOperationException(@"Products have not been fetched.");
            }

            // Returns the dictionary's live Keys view, not a copy; later fetches replace the
            // dictionary rather than change it, so a held view keeps the old ids.
            return m_productDict.Keys;
        }

        public ProductInfo GetProductInfo(string productId)
        {
            if (m_productDict == null)
            {
                throw new InvalidOperationException(@"Products have not been fetched.");
            }

            ProductInfo productInfo;
            // An unknown id yields the default ProductInfo from TryGetValue rather than throwing.
            m_productDict.TryGetValue(productId, out productInfo);

            return productInfo;
        }

        //----------------------------------------------------------------------
        // Private Impl.
        //----------------------------------------------------------------------
        private static bool IsSupportedRuntimePlatform()
        {
            // Only Android counts; everywhere else GoogleIAB is neither initialized nor queried.
            return Application.platform == RuntimePlatform.Android;
        }

        private Dictionary<string, ProductInfo> m_productDict;

        //----------------------------------------------------------------------
        //
        // GoogleIAB Event Listener Handlers
        //
        private void AddGoogleIabListeners()
        {
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        }

        private void RemoveGoogleIabListeners()
        {
            GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void billingSupportedEvent()
        {
            // Both billing events end the wait in ContinueInitialization; only this one sets the
            // supported flag.
            m_isBillingSupported = true;
            m_initializationState = EInitializationState.googleIabInitialized;
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void billingNotSupportedEvent(string error)
        {
            // The error text is discarded and m_isBillingSupported stays false.
            m_initializationState = EInitializationState.googleIabInitialized;
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log(string.Format(@"queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", 
                purchases.Count, skus.Count));
            
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);
            
            // Results go to the oldest pending request.
            DequeueProductInfoRequest(purchases, skus);
        }

        // Called from the "Prime31Kit" from their NuGet package: GoogleIABManager.cs
        private void queryInventoryFailedEvent(string error)
        {
            // A failed query is passed on as null lists, which the request turns into empty ones,
            // so initialization still reaches ready with an empty product dictionary.
            DequeueProductInfoRequest(null, null);
        }

        private void DequeueProductInfoRequest(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            // With no queue, as after Deinit, or no pending request, the event is ignored.
            if (m_productInfoRequestQueue != null && m_productInfoRequestQueue.Count > 0)
            {
                // First in, first out: the oldest request takes this result, so results must
                // arrive in the order the queries were made.
                ProductInfoRequest pir = m_productInfoRequestQueue[0];
                m_productInfoRequestQueue.RemoveAt(0);

                pir.OnQueryInventoryComplete(purchases, skus);
            }
        }

        private void ProductInfoRequestCallback(ProductInfoRequest productInfoRequest)
        {
            // ignoreEmptyFetch is false, so even an empty result replaces the dictionary; the
            // action marks the service ready, ending the wait loop in ContinueInitialization.
            OnFetchProductsComplete(productInfoRequest, false, () =>
            {
                m_initializationState = EInitializationState.ready;
            });
        }

        private IList<GooglePurchase> m_fetchedPurchaseList;

        public List<GooglePurchase> GetFetchedPurchaseList()
        {
            List<GooglePurchase> list;

            // Returns a fresh copy that callers may change, or an empty list when no fetch has
            // completed.
            if (m_fetchedPurchaseList != null)
            {
                list = new List<GooglePurchase>(m_fetchedPurchaseList);
            }
            else
            {
                list = new List<GooglePurchase>(0);
            }

            return list;
        }

        class ProductInfoRequest
        {
            /// <summary>
            /// Set by MakeProductRequest; OnQueryInventoryComplete calls it unconditionally, so
            /// MakeProductRequest must come first.
            /// </summary>
            private Action<ProductInfoRequest> m_callback;
            
            private List<GooglePurchase> m_purchaseList;
            private List<GoogleSkuInfo> m_skuList;
            private bool m_isBillingSupported;

            public ProductInfoRequest(bool isBillingSupported)
            {
                m_isBillingSupported = isBillingSupported;
            }

            public void MakeProductRequest(ICollection<string> productIdCollection, Action<ProductInfoRequest> callback)
            {
                m_callback = callback;

                // Without billing support or off Android, the request completes with empty lists
                // inside this call.
                if (m_isBillingSupported && IsSupportedRuntimePlatform())
                {
                    // The id collection is copied into an array because queryInventory takes a
                    // string array.
                    string[] productIdArray = new string[productIdCollection.Count];
                    productIdCollection.CopyTo(productIdArray, 0);

                    AndroidJNIHelper.debug = false;
                    GoogleIAB.queryInventory(productIdArray);
                }
                else
                {
                    OnQueryInventoryComplete(null, null);
                }
            }

            /// <summary>
            /// A request counts as complete once its sku list is set, which
            /// OnQueryInventoryComplete always does.
            /// </summary>
            public bool isRequestComplete { get { return m_skuList != null; } }

            /// <summary>
            /// Read-only wrappers over the received lists; callers cannot change them through
            /// these, and before completion both return null.
            /// </summary>
            public IList<GoogleSkuInfo> skuInfoList { get { return isRequestComplete ? m_skuList.AsReadOnly() : null; } }
            public IList<GooglePurchase> purchaseList { get { return m_purchaseList != null ? m_purchaseList.AsReadOnly() : null; } }
           
            public void OnQueryInventoryComplete(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
            {
                // Null lists become empty ones, so a failed query and a skipped one look like a
                // successful empty fetch.
                m_purchaseList = purchases != null ? purchases : new List<GooglePurchase>(0);
                m_skuList = skus != null ? skus : new List<GoogleSkuInfo>(0);

                m_callback(this);
            }
        }

        private List<ProductInfoRequest> m_productInfoRequestQueue;
        private bool m_isBillingSupported = false;
        
        private void OnFetchProductsComplete(ProductInfoRequest request, bool ignoreEmptyFetch, Action callback)
        {
            // Keeps the read-only purchase view; GetFetchedPurchaseList copies it for callers.
            m_fetchedPurchaseList = request.purchaseList;

            IList<GoogleSkuInfo> skuList = request.skuInfoList;
            // With ignoreEmptyFetch true an empty sku list would keep the previous dictionary;
            // with false, the only value passed here, the dictionary is always replaced.
            if (!ignoreEmptyFetch || skuList.Count > 0)
            {
                Dictionary<string, ProductInfo> productDict = new Dictionary<string, ProductInfo>(skuList.Count);

                foreach (GoogleSkuInfo skuInfo in skuList)
                {
                    // The micro-unit amount goes through unscaled as a double, so a price of 0.99
                    // appears as 990000.
                    double price = skuInfo.priceAmountMicros;
                    // Every product gets the undefined type; nothing in the sku sets it.
                    EProductType productType = EProductType.undefined;

                    ProductInfo productInfo = new ProductInfo(skuInfo.productId, productType, skuInfo.title,
                        skuInfo.description, skuInfo.priceCurrencyCode, skuInfo.price, price);

                    // The indexer is used, so a duplicate sku id keeps the last entry instead of
                    // throwing.
                    productDict[skuInfo.productId] = productInfo;
                }

                // The new dictionary is published only when complete, so readers never see it half
                // filled; HaveProducts becomes true from here.
                m_productDict = productDict;
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void DebugCheckProducts(ICollection<string> productIds)
        {
            foreach (string productId in productIds)
            {
                if (!m_productDict.ContainsKey(productId))
                {

                }
            }
        }
    }
}
