/*
 * Validates in-app purchase receipts by posting them to a validation URL taken from the game
 * environment service. It then hands a good result to the transaction validation service or
 * reports failure to the purchase operation. Init pulls its dependencies from a parameter
 * dictionary and picks the Apple platform value from the device idiom. ValidatePurchaseReceipt
 * checks preconditions, builds an Apple or Google form POST and starts ValidateReceiptAsync. That
 * coroutine waits for the response, parses the store-specific JSON and reads the transaction ID
 * header. When the code is 0 it calls ValidateTransaction and waits until the operation leaves
 * awaitingValidation; otherwise it marks the receipt invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameClient.Online.DataModel;
using GameClient.UI;
using HFXOnline.Core;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;


namespace GameClient.Online.Services.Houston
{
    public class HoustonReceiptValidationService : IReceiptValidationService, IServiceLifeCycle
    {
        private const string k_applePlatformParameterDefault = "2";
        private const string k_applePlatformParameterPad = "3";

        private ICoroutineStarter m_coroutineStarter;
        private IGameEnvironmentService m_gameEnvironmentService;
        private ITransactionValidationService m_transactionValidationService;
        private string m_userNameHash;
        private string m_publicKey;
        /// <summary>
        /// Sent as the Apple "platform" form field; Init switches it to the pad value, and Deinit
        /// does not reset it, the user hash or the key.
        /// </summary>
        private string m_applePlatformParameter = k_applePlatformParameterDefault;


        /// <summary>
        /// Initializes a new instance of the <see cref="HoustonReceiptValidationService"/> class.
        /// </summary>
        public HoustonReceiptValidationService()
        {
        }


        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="paramDict">
        /// Parameters: callback, coroutineStarter, gameEnvironmentService, transactionValidationService,
        /// userNameHash, packageName and publicKey (the Google public key used to validate purchase receipts).
        /// </param>
        public void Init(IDictionary<string, object> paramDict)
        {
            // Initialization is tracked only by the coroutine starter, which Deinit clears, so
            // Init may run again after Deinit.
            if (isInitialized) {
                throw new InvalidOperationException("Already initialized.");
            }

            // Every key is read with the indexer and so must exist; only the callback value may be
            // null, and packageName is checked but not stored.
            Action modulecallback = (Action) paramDict["callback"];
            ICoroutineStarter coroutineStarter = (ICoroutineStarter) paramDict["coroutineStarter"];
            if (coroutineStarter == null) {
                throw new ArgumentNullException("coroutineStarter");
            }
            IGameEnvironmentService gameEnvironmentService = (IGameEnvironmentService) paramDict["gameEnvironmentService"];
            if (gameEnvironmentService == null) {
                throw new ArgumentNullException("gameEnvironmentService");
            }
            ITransactionValidationService transactionValidationService = (ITransactionValidationService) paramDict["transactionValidationService"];
            if (transactionValidationService == null) {
                throw new ArgumentNullException("transactionValidationService");
            }
            string userNameHash = (string) paramDict["userNameHash"];
            if (userNameHash == null) {
                throw new ArgumentNullException("userNameHash");
            }
            string unusedPackageName = (string) paramDict["packageName"];
            if (unusedPackageName == null) {
                throw new ArgumentNullException("packageName");
            }
            string publicKey = (string) paramDict["publicKey"];
            if (publicKey == null) {
                throw new ArgumentNullException("publicKey");
            }

            m_coroutineStarter = coroutineStarter;
            m_gameEnvironmentService = gameEnvironmentService;
            m_transactionValidationService = transactionValidationService;
            m_userNameHash = userNameHash;
            m_publicKey = publicKey;

            // Any non-zero result from the native idiom check selects the pad parameter.
            if (HfxNative.iOS.Utils.IsUserInterfaceIdiomPad() != 0) {
                m_applePlatformParameter = k_applePlatformParameterPad;
            }
            // The callback fires synchronously before Init returns, since no asynchronous setup is
            // needed.
            if (modulecallback != null) {
                modulecallback();
            }
        }


        /// <summary>
        /// Deinitializes the module.
        /// </summary>
        public void Deinit()
        {
            m_coroutineStarter = null;
            m_gameEnvironmentService = null;
            m_transactionValidationService = null;
        }


        /// <summary>
        /// Validates the purchase receipt.
        /// </summary>
        /// <param name="op">The purchase operation for the IAP that was transacted.</param>
        public void ValidatePurchaseReceipt(IPurchaseOperation op)
        {
            if (!isInitialized) {
                throw new InvalidOperationException("Not initialized.");
            }
            // Checks run in order: initialized, operation awaiting validation, then store kind
            // Apple or Google, otherwise NotSupportedException.
            if (op.operationState != EOperationState.awaitingValidation) {
                throw new InvalidOperationException("Operation not valid in current state: " + op.ToString());
            }
            if ((op.storeKind != EStoreKind.apple) && (op.storeKind != EStoreKind.google)) {
                throw new NotSupportedException(op.storeKind.ToString());
            }

            UnityWebRequest request = null;
            if (op.storeKind == EStoreKind.apple) {
                // The as-cast gives null when the operation lacks the store-specific interface,
                // and the builder then throws ArgumentNullException.
                request = MakeAppleReceiptValidationRequest(op as IApplePurchaseOperation);
            }
            else if (op.storeKind == EStoreKind.google) {
                request = MakeGoogleReceiptValidationRequest(op as IGooglePurchaseOperation);
            }

            // Returns at once; the outcome reaches the caller only through the operation's state.
            m_coroutineStarter.ExecuteCoroutine(ValidateReceiptAsync(request, op));
        }


#pragma warning disable 0649  // CS0649: Variable not assigned to a value

        /// <summary>
        /// Shape of the Apple validation reply as deserialized by JsonFx; only code drives the
        /// decision, and MakePrettyString is a diagnostic dump.
        /// </summary>
        private class AppleReceiptValidationResponse
        {
            public string id { get; set; }
            public string code { get; set; }
            public string code_str { get; set; }
            public string quantity { get; set; }
            public string transaction_id { get; set; }
            public string purchase_date { get; set; }

            public string MakePrettyString()
            {
                StringBuilder sb = new StringBuilder(384);
                sb.Append("\tid: "); sb.AppendLine(id);
                sb.Append("\tcode: "); sb.AppendLine(code);
                sb.Append("\tcode_str: "); sb.AppendLine(code_str);
                sb.Append("\tquantity: "); sb.AppendLine(quantity);
                sb.Append("\ttransaction_id: "); sb.AppendLine(transaction_id);
                sb.Append("\tpurchase_date: "); sb.AppendLine(purchase_date);
                return sb.ToString();
            }
        }


        /// <summary>
        /// Shape of the Google validation reply; as with Apple, only code is read when deciding the
        /// result.
        /// </summary>
        private class GoogleReceiptValidationResponse
        {
            public string code       { get; set; }
            public string code_str   { get; set; }
            public string productId  { get; set; }

            public string MakePrettyString()
            {
                StringBuilder sb = new StringBuilder(96);
                sb.Append("\tproductId = "); sb.AppendLine(productId);
                sb.Append("\tcode = "); sb.AppendLine(code);
                sb.Append("\tcode_str = "); sb.AppendLine(code_str);
                return sb.ToString();
            }
        }
#pragma warning restore 0649


        #region Private_Methods

        private bool isInitialized { get { return (m_coroutineStarter != null); } }


        private UnityWebRequest MakeAppleReceiptValidationRequest(IApplePurchaseOperation op)
        {
            if (op == null) {
                throw new ArgumentNullException();
            }
            var bodyDict = MakeAppleFormFieldDict(op);
            return CreateValidationPostRequest(EGameEnvironmentAttribute.appleReceiptValidationUrl, bodyDict);
        }


        private Dictionary<string, string> MakeAppleFormFieldDict(IApplePurchaseOperation op)
        {
            // The receipt is the app-wide base64 receipt read natively, not one tied to this
            // operation; the product ID goes in "content" and the user hash in "deviceid".
            string base64EncodedReceipt = HfxNative.iOS.Utils.GetBase64EncodedAppReceipt();
            var bodyDict = new Dictionary<string, string>(5);
            bodyDict.Add("action", "transaction");
            bodyDict.Add("content", op.productId);
            bodyDict.Add("platform", m_applePlatformParameter);
            bodyDict.Add("receipt", base64EncodedReceipt);
            bodyDict.Add("deviceid", m_userNameHash);
            return bodyDict;
        }


        private UnityWebRequest MakeGoogleReceiptValidationRequest(IGooglePurchaseOperation op)
        {
            if (op == null) {
                throw new ArgumentNullException();
            }
            var bodyDict = MakeGoogleFormFieldDict(op);
            return CreateValidationPostRequest(EGameEnvironmentAttribute.googleReceiptValidationUrl, bodyDict);
        }


        private Dictionary<string, string> MakeGoogleFormFieldDict(IGooglePurchaseOperation op)
        {
            // Google needs the signed purchase JSON and its signature from the operation, plus the
            // public key supplied at Init.
            var bodyDict = new Dictionary<string, string>(5);
            bodyDict.Add("action", "transaction");
            bodyDict.Add("publickey", m_publicKey);
            bodyDict.Add("signature", op.signature);
            bodyDict.Add("receipt", op.originalJson);
            bodyDict.Add("deviceid", m_userNameHash);
            return bodyDict;
        }


        private UnityWebRequest CreateValidationPostRequest(EGameEnvironmentAttribute validationUrlAttribute, Dictionary<string, string> formFieldDict)
        {
            // This throws if the environment is not yet fetched; a missing URL key gives null,
            // which becomes an empty string so a request object is still created.
            string url = m_gameEnvironmentService.GetGameEnvironmentValue(validationUrlAttribute);
            var request = UnityWebRequest.Post(url ?? String.Empty, formFieldDict);
            return request;
        }


        /// <summary>
        /// Formats entries one per line with trailing commas; with prefix "P" and {"a":"1"} it
        /// yields P{\n  "a" : "1",\n}.
        /// </summary>
        private static string MakeDictionaryDump(Dictionary<string, string> dict, string prefix)
        {
            var sb = new StringBuilder(prefix ?? String.Empty);
            sb.Append("{\n");
            foreach (KeyValuePair<string, string> pair in dict) {
                string line = String.Format("  \"{0}\" : \"{1}\",\n", pair.Key, pair.Value);
                sb.Append(line);
            }
            sb.Append("}");
            return sb.ToString(); 
        }


        /// <summary>
        /// Coroutine to send the validation request via HTTP POST and handle the response from Houston.
        /// </summary>
        /// <param name="request">The HTTP POST request.</param>
        /// <returns>IEnumerator</returns>
        private IEnumerator ValidateReceiptAsync(UnityWebRequest request, IPurchaseOperation purchaseOperation)
        {
            var asyncOp = request.Send();
            // Polls once per frame, reporting progress to StuckTask under this instance's key
            // until the send finishes.
            while (!asyncOp.isDone) {
                StuckTask.ReportKeyed(this, "Houston receipt validation.", 50, 30);
                yield return null;
            }

            bool isGoodResponse = false;
            string vallaraTransactionId = null;

            // A good response needs no transport error, any 2xx status (not just 200) and a
            // store-specific code that parses as 0.
            if (!request.isError) {
                if ((200 <= request.responseCode) && (request.responseCode < 300)) {
                    string responseText = request.downloadHandler.text;
                    Dictionary<string, string> responseHeaders = request.GetResponseHeaders();
                    var jsonReader = new JsonReader(responseText);
                    if (purchaseOperation.storeKind == EStoreKind.apple) {
                        isGoodResponse = HandleAppleValidationResponse(jsonReader, responseHeaders, out vallaraTransactionId);
                    }
                    else if (purchaseOperation.storeKind == EStoreKind.google) {
                        isGoodResponse = HandleGoogleValidationResponse(jsonReader, responseHeaders, out vallaraTransactionId);
                    }
                }
            }
            // The request is created outside a using block, so it is disposed here before the
            // result is dispatched.
            request.Dispose();

            // On success, completion is left to the transaction validation service, and the
            // coroutine keeps reporting until the operation's state changes. On failure the
            // operation is marked invalid here with no gains.
            if (isGoodResponse) {
                m_transactionValidationService.ValidateTransaction(purchaseOperation, vallaraTransactionId);
                while (purchaseOperation.operationState == EOperationState.awaitingValidation) {
                    StuckTask.ReportKeyed(this, "Server-to-server receipt validation.", 50, 30);
                    yield return null;
                }
            }
            else {
                purchaseOperation.OnReceiptValidationComplete(false, null);
            }
        }


        /// <summary>
        /// The code must parse as an integer equal to 0: "0" gives true, while "12", "abc" and null
        /// give false. The header value is null if absent and is passed out even on failure, where
        /// it goes unused.
        /// </summary>
        private bool HandleAppleValidationResponse(JsonReader jsonReader, Dictionary<string, string> responseHeaders, out string vallaraTransactionId)
        {
            var response = jsonReader.Deserialize<AppleReceiptValidationResponse>();
            responseHeaders.TryGetValue("Valdemex-Transaction-ID", out vallaraTransactionId);

            int code = 0;
            bool parsedAsInt = int.TryParse(response.code, out code);
            bool result = parsedAsInt && (code == 0);
            return result;
        }


        /// <summary>
        /// Applies the same rule as the Apple handler; only the deserialized reply type differs.
        /// </summary>
        private bool HandleGoogleValidationResponse(JsonReader jsonReader, Dictionary<string, string> responseHeaders, out string vallaraTransactionId)
        {
            var response = jsonReader.Deserialize<GoogleReceiptValidationResponse>();
            responseHeaders.TryGetValue("Valdemex-Transaction-ID", out vallaraTransactionId);

            int code = 0;
            bool parsedAsInt = int.TryParse(response.code, out code);
            bool result = parsedAsInt && (code == 0);
            return result;
        }

        #endregion // Private_Methods
    }
}
