#define ENABLE_STUCKTASK

using System;
using System.Collections;
using System.Collections.Generic;
using GameClient.Online.DataModel;
using HFXOnline.Core;
using JsonFx.Json;
using UnityEngine.Networking;
using GameClient.UI;

namespace GameClient.Online.Services.Development
{
    [Obsolete("Obsolete. Please use DevelopmentReceiptValidationService.")]
    public class DevelopmentAppleReceiptValidationService : IReceiptValidationService, IServiceLifeCycle
    {
        private HFXOnline.Core.ICoroutineStarter m_coroutineStarter;
        private ITransactionValidationService m_transactionValidationService;
        private IGameEnvironmentService m_gameEnvironmentService;
        private bool m_IsInitialized;

        public class ReceiptValidationResponse
        {
            public string id { get; set; }
            public string code { get; set; }
            public string code_str { get; set; }
            public string quantity { get; set; }
            public string transaction_id { get; set; }
            public string purchase_date { get; set; }
        }

        public void Init(IDictionary<string, object> paramDict)
        {
            if (m_IsInitialized)
                throw new InvalidOperationException("Already initialized.");

            var callback = (Action)paramDict["callback"];

            var coroutineStarter = (ICoroutineStarter)paramDict["coroutineStarter"];
            if (coroutineStarter == null)
            {
                throw new ArgumentNullException("coroutineStarter");
            }

            var gameEnvironmentService = (IGameEnvironmentService)paramDict["gameEnvironmentService"];
            if (gameEnvironmentService == null)
            {
                throw new ArgumentNullException("gameEnvironmentService");
            }

            var transactionValidationService = (ITransactionValidationService)paramDict["transactionValidationService"];
            if (transactionValidationService == null)
            {
                throw new ArgumentNullException("transactionValidationService");
            }

            m_coroutineStarter = coroutineStarter;
            m_gameEnvironmentService = gameEnvironmentService;
            m_transactionValidationService = transactionValidationService;
            m_IsInitialized = true;

            if (callback != null) callback();
        }

        public void Deinit()
        {
            m_IsInitialized = false;
            m_coroutineStarter = null;
            m_transactionValidationService = null;
            m_gameEnvironmentService = null;
        }

        public void ValidatePurchaseReceipt(IPurchaseOperation op)
        {
            string url = m_gameEnvironmentService.GetGameEnvironmentValue(EGameEnvironmentAttribute.appleReceiptValidationUrl);

            // Base64-encoded transaction receipt
            string encodedReceipt = HfxNative.iOS.Utils.GetBase64EncodedAppReceipt();

            var paramDict = new Dictionary<string, string>(4)
                {
                    { "action", "transaction" },
                    { "content", op.productId },
                    { "platform", "2" },
                    { "receipt", encodedReceipt }
                };

            UnityWebRequest req = UnityWebRequest.Post(url ?? String.Empty, paramDict);
            m_coroutineStarter.ExecuteCoroutine(ValidateReceiptAsync(req, op));
        }

        private IEnumerator ValidateReceiptAsync(UnityWebRequest request, IPurchaseOperation purchaseOperation)
        {
            var asyncOperation = request.Send();
            while (!asyncOperation.isDone)
            {
#if ENABLE_STUCKTASK
                GameClient.UI.StuckTask.ReportKeyed(purchaseOperation, "Waiting for receipt validation.", 50, 30);
#endif
                yield return null;
            }

            if (request.isDone && !request.isError)
            {
                if (200 <= request.responseCode && request.responseCode < 300)
                {
                    var responseText = request.downloadHandler.text;
                    var reader = new JsonReader(responseText);
                    var rvr = reader.Deserialize<ReceiptValidationResponse>();
                    int code;
                    bool success = int.TryParse(rvr.code, out code);

                    // A purchase should be processed if the service returns
                    // success. If it fails due to the transaction being a
                    // duplicate or an expired trial period, process anyway.
                    if (success && (code == 0 || code < -8))
                    {
                        // All the information we need is here. No need to go through
                        // verifying transactions using Apple's services.
                        m_transactionValidationService.ValidateTransaction(purchaseOperation, string.Empty);
                        while (purchaseOperation.operationState == EOperationState.awaitingValidation)
                        {
#if ENABLE_STUCKTASK
                            GameClient.UI.StuckTask.ReportKeyed(purchaseOperation, "Awaiting dev receipt validation.", 50, 30);
#endif
                            yield return null;
                        }
                    }
                }
            }

            request.Dispose();
            if (purchaseOperation.operationState == EOperationState.awaitingValidation)
            {
                // Server caught a problem. Mark failed.
                purchaseOperation.OnReceiptValidationComplete(false, null);
            }
        }
    }
}
