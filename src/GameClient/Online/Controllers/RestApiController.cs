#define ENABLE_STUCKTASK

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GameClient.Analytics;
using GameClient.Online;
using GameClient.Online.DataModel;
using GameClient.Online.Services;
using GameClient.Online.Services.Development;
using GameClient.Online.Services.Houston;
using GameClient.Online.Services.Prime31InAppBilling;
using GameClient.Online.Services.ShadowNet;
using GameClient.Utils;
using HFXOnline.Core;
using HFXOnline.Houston.DataModel;
using HFXOnline.Houston.Services;
using UnityEngine;

namespace GameClient.Online.Controllers
{
	internal class RestApiController : IOnlineController
	{
		// Android keys
        private const string k_PublicKeyAndroidDevelopment = "YOUR_GOOGLE_PLAY_DEV_PUBLIC_KEY";
        private const string k_PublicKeyAndroidProduction = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        #region Fields

		// Set on ctor, and never changed thereafter.
		private readonly string k_PublicKey;

        // Services should launch coroutines using our coroutine host.
        private ICoroutineStarter m_coroutineStarter;

        // Configuration settings used by Houston servers.
        private HoustonConfig m_houstonConfig;

        // State machine to properly control initialization progression.
        private EServiceInitStage m_serviceInitStage;

        // The online services provided by RestApiController
        private IGameEnvironmentService m_GameEnvironmentService = null;
        private StoreService m_DynamicStoreService = null;
        private StoreData m_CachedStoreData = null;
        private IProductIdService m_ProductIdService = null;
        private IProductInfoService m_ProductInfoService = null;
        private IInAppPurchaseService m_IapService = null;
        private ITransactionValidationService m_TransactionValidationService = null;
        private IReceiptValidationService m_ReceiptValidationService = null;

        private object[] m_ExposedServices;

		#endregion // Fields

		#region Ctor

        public RestApiController(
            ICoroutineStarter coroutineStarter,
            int productId,
            string appVersion,
            string portal)
        {
			k_PublicKey = k_PublicKeyAndroidProduction;

            m_coroutineStarter = coroutineStarter;

            m_houstonConfig = new HoustonConfig(productId, appVersion, portal);

            // Create important services that need to be managed.
            m_GameEnvironmentService = new HoustonGameEnvironmentService();

            RequestManager requestManager = new RequestManager(coroutineStarter);
            // Caching of dynamic store responses requires us to pass it
            // something where it can create a file. We use this
            // because it'll work on editor, Android, and iOS.
            var caching_dynamicStore_dir = Application.persistentDataPath;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                caching_dynamicStore_dir = caching_dynamicStore_dir.Replace("game.app/Data", "Documents/");
            }
            m_DynamicStoreService = new StoreService(requestManager, caching_dynamicStore_dir);

            m_ProductIdService = new ShadowNetProductIdService();
            m_TransactionValidationService = new ShadowNetTransactionValidationService();
            m_ReceiptValidationService = new HoustonReceiptValidationService();
            m_ProductInfoService = new PrimeProductInfoService();
            m_IapService = new PrimeIabService();

            m_ExposedServices = new object[]
            {
                m_GameEnvironmentService,
                m_IapService,
                m_ProductInfoService,
                m_ReceiptValidationService,
            };
        }

        #endregion // Ctor

		#region Public Interface

        public void Init(Action callback, Action failCallback)
        {
            m_coroutineStarter.ExecuteCoroutine(InitServices(callback, failCallback));
        }

		private IEnumerator InitServices(Action callback, Action failCallback)
        {
            EServiceInitStage nextStage = EServiceInitStage.none;

            var paramDict = new Dictionary<string, object>
            {
                { "callback", new Action(delegate { SetInitStage(nextStage); }) },
                { "coroutineStarter", m_coroutineStarter },
            };

            SetInitStage(EServiceInitStage.gameEnvironment);
			nextStage = EServiceInitStage.dynamicStore;

            string responseCacheDirectory = null;
            if (Debug.isDebugBuild)
            {
                responseCacheDirectory = Application.persistentDataPath;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    responseCacheDirectory = responseCacheDirectory.Replace("game.app/Data", "Documents/");
                }
            }
				
            paramDict["responseCacheDir"] = responseCacheDirectory;
			paramDict["productConfig"] = m_houstonConfig;
            ((IServiceLifeCycle)m_GameEnvironmentService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.gameEnvironment);

            if ( !m_GameEnvironmentService.HaveGameEnvironment() )
            {
				if (failCallback != null)
				{
					failCallback();
				}
                yield break;
            }
            FlowManager.TriggerEventOnce(FlowEvent.OnGameEnvironmentInitialized);

            nextStage = EServiceInitStage.transactionValidation;

			string dynamicStoreUrl = m_GameEnvironmentService.GetGameEnvironmentValue("msdk_ingame_dynamic_store");
			dynamicStoreUrl += "?product=" + m_houstonConfig.product.ToString("D", CultureInfo.InvariantCulture) +
							   "&portal=" + m_houstonConfig.portal +
							   "&version=" + m_houstonConfig.version;
			
			m_DynamicStoreService.Init(dynamicStoreUrl, delegate { SetInitStage(nextStage); });
            yield return WaitForServiceInit(EServiceInitStage.dynamicStore);

            nextStage = EServiceInitStage.receiptValidation;
			
            ((IServiceLifeCycle)m_TransactionValidationService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.transactionValidation);

            // We need to make sure ShadowNet is logged in before starting
            // the IAP initialization because store items use UserID to trials.
            while (!FlowManager.HasEventBeenTriggered(FlowEvent.OnShadowNetLoginComplete))
            {
#if ENABLE_STUCKTASK
                GameClient.UI.StuckTask.ReportKeyed(this, "RestApiController waiting for ShadowNet login.", 50, 30);
#endif
                yield return null;
            }

            nextStage = EServiceInitStage.productIds;

            paramDict["gameEnvironmentService"] = m_GameEnvironmentService;
            paramDict["transactionValidationService"] = m_TransactionValidationService;
            paramDict["userNameHash"] = Hash.HashFnv1a64(LoginManager.Instance.userId).ToString("X16", CultureInfo.InvariantCulture);
            paramDict["packageName"] = Application.bundleIdentifier;
            paramDict["publicKey"] = k_PublicKey;
            paramDict["isVacuous"] = false;
            ((IServiceLifeCycle)m_ReceiptValidationService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.receiptValidation);

            nextStage = EServiceInitStage.productInfo;

            ((IServiceLifeCycle)m_ProductIdService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.productIds);

            nextStage = EServiceInitStage.inAppPurchase;
            
            // ProductInfo needs to know what products it should request
            // from the platforms.
            paramDict["productIdCollection"] = m_ProductIdService.GetProductIdCollection();

            ((IServiceLifeCycle)m_ProductInfoService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.productInfo);

            nextStage = EServiceInitStage.ready;

            // ProductInfo service has some added info that needs to be passed
            // to the InAppPurchase service.
            PrimeProductInfoService googleProductInfoService = m_ProductInfoService as PrimeProductInfoService;
            if (googleProductInfoService != null)
            {
                paramDict["isBillingSupported"] = googleProductInfoService.IsBillingSupported();
                paramDict["purchaseList"] = googleProductInfoService.GetFetchedPurchaseList();
            }
            else
            {
                paramDict["isBillingSupported"] = false;
                paramDict["purchaseList"] = new List<Prime31.GooglePurchase>(0);
            }

            ((IServiceLifeCycle)m_IapService).Init(paramDict);
            yield return WaitForServiceInit(EServiceInitStage.inAppPurchase);

            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator WaitForServiceInit(EServiceInitStage stageInProgress)
        {
            while (m_serviceInitStage == stageInProgress)
            {
#if ENABLE_STUCKTASK
                GameClient.UI.StuckTask.ReportKeyed(this, "Service init: " + stageInProgress, 50, 30);
#endif  // ENABLE_STUCKTASK
                yield return null;
            }
        }

        public void Deinit()
        {
			if (m_serviceInitStage >= EServiceInitStage.inAppPurchase)
			{
				((IServiceLifeCycle)m_IapService).Deinit();
			}

			if (m_serviceInitStage >= EServiceInitStage.productInfo)
			{
				((IServiceLifeCycle)m_ProductInfoService).Deinit();
			}

			if (m_serviceInitStage >= EServiceInitStage.productIds)
			{
				((IServiceLifeCycle)m_ProductIdService).Deinit();
			}

			if (m_serviceInitStage >= EServiceInitStage.receiptValidation)
			{
				((IServiceLifeCycle)m_ReceiptValidationService).Deinit();
			}

			if (m_serviceInitStage >= EServiceInitStage.transactionValidation)
			{
				((IServiceLifeCycle)m_TransactionValidationService).Deinit();
			}

			if (m_serviceInitStage >= EServiceInitStage.gameEnvironment)
			{
				((IServiceLifeCycle)m_GameEnvironmentService).Deinit();
			}

            SetInitStage(EServiceInitStage.none);
        }

		#endregion // Public Interface

		#region Private Interface

		private void SetInitStage(EServiceInitStage initStage)
		{
			m_serviceInitStage = initStage;
		}

		#endregion // Private Interface

		#region IOnlineController Implementation

        public T GetServiceInterface<T>() where T : class
        {
            System.Type tType = typeof(T);

            // We should never allow outside based on the lifecycle
            // aspect of the service.
            if (typeof(IServiceLifeCycle).IsAssignableFrom(tType))
            {
                return null;
            }
            
            foreach (var service in m_ExposedServices)
            {
                if (tType.IsAssignableFrom(service.GetType()))
                {
                    return service as T;
                }
            }

            return null;
        }

		public StoreData GetStoreData()
		{
			if (m_CachedStoreData == null)
			{
				 var jsonStoreData = m_DynamicStoreService.GetJsonStoreData();
				 m_CachedStoreData = StoreServiceHelper.MakeStoreData(jsonStoreData);
			}

			return m_CachedStoreData;
		}

		public bool CreditStoreItem(UserItemQuantity itemQuantity, uint maxAmount = uint.MaxValue)
		{
			// API is stubbed; shouldn't be relied upon.
            return true;
		}

		public System.DateTime GetNow()
		{
			return TimeManager.Now;
		}

        #endregion // IOnlineController Implementation

        private enum EServiceInitStage
        {
            none = 0,
            gameEnvironment = 1,
            dynamicStore = 2,
            transactionValidation = 3,
            receiptValidation = 4,
            productIds = 5,
            productInfo = 6,
            inAppPurchase = 7,
            ready = 8,
        }
    }

    public struct UserItemQuantity
    {
        public uint itemId;
        public uint quantity;

        public UserItemQuantity(uint itemId, uint quantity)
        {
            this.itemId = itemId;
            this.quantity = quantity;
        }
    }
}
