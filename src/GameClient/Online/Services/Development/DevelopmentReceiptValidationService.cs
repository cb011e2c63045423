/*
 * Validates a purchase operation's receipt and then hands it on for server-side transaction
 * validation. Init reads its dependencies and key strings from paramDict, rejecting any null, and
 * chooses the platform parameter from the device idiom. ValidatePurchaseReceipt builds a form POST
 * for the operation's store kind, taking the URL from the game environment service, and starts a
 * coroutine. When m_isVacuous is set, that coroutine sends the request and judges the JSON code.
 * Otherwise it treats the receipt as good without sending. A good result goes to the transaction
 * validation service, and the coroutine waits until the operation leaves awaitingValidation. A bad
 * result is reported to the operation directly as invalid.
 */
#define ENABLE_STUCKTASK

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using HfxNative.iOS;
using HFXOnline.Core;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;

using GameClient.UI;
using GameClient.Online.DataModel;

namespace GameClient.Online.Services.Development
{
	public class DevelopmentReceiptValidationService : IReceiptValidationService, IServiceLifeCycle
	{
		public DevelopmentReceiptValidationService()
		{
		}

		public void Init(IDictionary<string,object> paramDict)
		{
			// isInitialized depends only on m_coroutineStarter, so after Deinit clears it, Init
			// can run again.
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
			IGameEnvironmentService gameEnvironmentService = (IGameEnvironmentService)paramDict["gameEnvironmentService"];
			if(gameEnvironmentService == null)
			{
				throw new ArgumentNullException("gameEnvironmentService");
			}
			ITransactionValidationService transactionValidationService = (ITransactionValidationService)paramDict["transactionValidationService"];
			if(transactionValidationService == null)
			{
				throw new ArgumentNullException("transactionValidationService");
			}
			string userNameHash = (string)paramDict["userNameHash"];
			if(userNameHash == null)
			{
				throw new ArgumentNullException("userNameHash");
			}
			string publicKey = (string)paramDict["publicKey"];
			if(publicKey == null)
			{
				throw new ArgumentNullException("publicKey");
			}
			// Unboxing cast, so the entry must hold a bool and cannot be null.
			bool isVacuous = (bool)paramDict["isVacuous"];
			
			m_coroutineStarter = coroutineStarter;
			m_gameEnvironmentService = gameEnvironmentService;
			m_transactionValidationService = transactionValidationService;
			m_userNameHash = userNameHash;
			m_publicKey = publicKey;
			// by default, m_applePlatformParameter = k_applePlatformParameterDefault = "2". However, iPads
			// expect "3".
			if(HfxNative.iOS.Utils.IsUserInterfaceIdiomPad() != 0)
			{
				m_applePlatformParameter = k_applePlatformParameterPad;
			}
			m_isVacuous = isVacuous;
			
			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// Clearing m_coroutineStarter makes ValidatePurchaseReceipt throw until Init runs again.
		/// The hash, key and platform strings are kept.
		/// </summary>
		public void Deinit()
		{
			m_coroutineStarter = null;
			m_gameEnvironmentService = null;
			m_transactionValidationService = null;
		}
		
		//
		// IReceiptValidationService implementation.
		//
		public void ValidatePurchaseReceipt(IPurchaseOperation op)
		{
			if(!isInitialized)
			{
				throw new InvalidOperationException("Not initialized.");
			}
			
			// The operation must already be awaitingValidation; DevelopmentIapOperation reaches
			// that state through OnAwaitingConfirmation.
			if(op.operationState != EOperationState.awaitingValidation)
			{
				throw new InvalidOperationException("Operation not valid in current state: " + op.ToString());
			}
			
			EStoreKind storeKind = op.storeKind;
			UnityWebRequest request = null;
			
			if(storeKind == EStoreKind.apple)
			{
				// When op does not implement the Apple interface, the cast gives null and
				// MakeAppleFormFieldDict throws ArgumentNullException.
				request = MakeAppleReceiptValidationRequest(op as IApplePurchaseOperation);
			}
			else if(storeKind == EStoreKind.google)
			{
				request = MakeGoogleReceiptValidationRequest(op as IGooglePurchaseOperation);
			}
			else if(storeKind == EStoreKind.mock)
			{
				// The mock kind posts to the Apple validation URL.
				request = MakeMockReceiptValidationRequest(op);
			}
			else
			{
				throw new NotSupportedException(storeKind.ToString());
			}
			
			// The coroutine takes ownership of the request and disposes of it on both outcomes.
			m_coroutineStarter.ExecuteCoroutine(ValidateReceiptAsync(request, op));
		}

		//
		// Private properties and utilities.
		//
		
		private bool isInitialized
		{
			get { return m_coroutineStarter != null; }
		}
		
		private UnityWebRequest MakeAppleReceiptValidationRequest(IApplePurchaseOperation op)
		{
			Dictionary<string,string> formFieldDict = MakeAppleFormFieldDict(op);
			return CreateValidationPostRequest(EGameEnvironmentAttribute.appleReceiptValidationUrl, formFieldDict);
		}
		
		/// <summary>
		/// Same five fields as the Apple form, except that platform is always the default
		/// parameter, whatever the device idiom.
		/// </summary>
		private UnityWebRequest MakeMockReceiptValidationRequest(IPurchaseOperation op)
		{
			Dictionary<string,string> formFieldDict = new Dictionary<string, string>();
			
			// this is a workaround to get appReceiptData on iOS
			string base64EncodedAppReceipt = HfxNative.iOS.Utils.GetBase64EncodedAppReceipt();

			formFieldDict.Add("action", "transaction");
			formFieldDict.Add("content", op.productId);
			formFieldDict.Add("platform", k_applePlatformParameterDefault);
			formFieldDict.Add("receipt", base64EncodedAppReceipt);
			formFieldDict.Add("deviceid", m_userNameHash);
			
			return CreateValidationPostRequest(EGameEnvironmentAttribute.appleReceiptValidationUrl, formFieldDict);
		}
		
		private Dictionary<string,string> MakeAppleFormFieldDict(IApplePurchaseOperation op)
		{
			// Capacity 5 matches the five fields added below.
			Dictionary<string,string> formFieldDict = new Dictionary<string, string>(5);
			
			// this is a workaround to get appReceiptData on iOS
			string base64EncodedAppReceipt = HfxNative.iOS.Utils.GetBase64EncodedAppReceipt();

			formFieldDict.Add("action", "transaction");
			
			// The check comes after "action" has been added, but the dictionary is discarded when
			// it throws.
			if(op == null)
			{
				throw new ArgumentNullException();
			}
			
			// The action identifier for transaction auto-validation -- should match the value in PHP.
			formFieldDict.Add("content", op.productId);
			
			// 2 "Represents that the platform is Apple"
			// 3 "Represents that the platform is Apple iPad"
			formFieldDict.Add("platform", m_applePlatformParameter);
			
			// Need to complete the receipt
			formFieldDict.Add("receipt", base64EncodedAppReceipt);
			
			// The identifier of the user to be identified to be validated.
			// This should secure the calls and be something the client can validate
			// without doing calculations. For example, we can make it the device ID
			// (or an HMAC thereof like UUID).
			formFieldDict.Add("deviceid", m_userNameHash);
			
			return formFieldDict;
		}
		
		private UnityWebRequest MakeGoogleReceiptValidationRequest(IGooglePurchaseOperation op)
		{
			Dictionary<string,string> formFieldDict = MakeGoogleFormFieldDict(op);
			return CreateValidationPostRequest(EGameEnvironmentAttribute.googleReceiptValidationUrl, formFieldDict);
		}
		
		private Dictionary<string,string> MakeGoogleFormFieldDict(IGooglePurchaseOperation op)
		{
			Dictionary<string,string> formFieldDict = new Dictionary<string, string>(5);

			if(op == null)
			{
				throw new ArgumentNullException();
			}

			formFieldDict.Add("action", "transaction");
			
			// This should secure the calls and be something the client can validate without doing
			// calculations. Our public key for the application.
			formFieldDict.Add("publickey", m_publicKey);
			
			// Signature validating the app is going through the proper process
			formFieldDict.Add("signature", op.signature);
			
			// Originally, the receipt used to be a receipt of the purchase.
			// Now that we are using T2, it is a prepared order.
			formFieldDict.Add("receipt", op.originalJson);
			
			// Necessary if we have to retry the validation because the server-to-server verification failed.
			formFieldDict.Add("deviceid", m_userNameHash);
			
			return formFieldDict;
		}
		
		private UnityWebRequest CreateValidationPostRequest(EGameEnvironmentAttribute validationUrlAttribute, Dictionary<string,string> formFieldDict)
		{
			string url = m_gameEnvironmentService.GetGameEnvironmentValue(validationUrlAttribute);
			
			// A missing URL becomes an empty string rather than null in the POST call.
			UnityWebRequest request = UnityWebRequest.Post((url ?? string.Empty), formFieldDict);
			return request;
		}

		/// <summary>
		/// For prefix "p" and one pair a→b, the result is p{ newline, then  "a" : "b", with a
		/// trailing comma and newline, then }.
		/// </summary>
		private static string MakeDictionaryDump(Dictionary<string,string> dict, string prefix)
		{
			StringBuilder sb = new StringBuilder(prefix ?? string.Empty);
			sb.Append("{\n");
			
			foreach(KeyValuePair<string,string> kvp in dict)
			{
				string s = string.Format("  \"{0}\" : \"{1}\",\n", kvp.Key, kvp.Value);
				sb.Append(s);
			}
			
			sb.Append("}");
			return sb.ToString();
		}
		
		/// <summary>
		/// Must be a coroutine because we must decompose the request into the tasks
		/// of validating the receipt against the vendor store, and, if the receipt is
		/// valid, against Houston. Once both validations are complete, we inform the
		/// purchase operation whether or not the purchase was valid, and if it was,
		/// what were the game ramifications.
		/// </summary>
		private IEnumerator ValidateReceiptAsync(UnityWebRequest request, IPurchaseOperation purchaseOperation)
		{
			bool isGoodResponse = false;
			string ubiTransactionId = null;
			
			// Only this branch contacts the validation server; the else branch accepts the receipt
			// with an empty transaction ID.
			if(m_isVacuous)
			{
				AsyncOperation asyncOperation = request.Send();
				
				while(!asyncOperation.isDone)
				{
					StuckTask.ReportKeyed(this, "Houston receipt validation.", 50, 30);
					yield return null;
				}
				
				// A transport error or a status outside 200–299 leaves isGoodResponse false. For
				// the mock store kind, a 2xx response matches neither branch below, so it also
				// stays false.
				if(!request.isError)
				{
					long responseCode = request.responseCode;
					
					if(200 <= responseCode && responseCode <= 299)
					{
						string responseText = request.downloadHandler.text;
						Dictionary<string,string> responseHeaders = request.GetResponseHeaders();
						JsonReader json = new JsonReader(responseText);
						
						if(purchaseOperation.storeKind == EStoreKind.apple)
						{
							isGoodResponse = HandleAppleValidationResponse(json, responseHeaders, out ubiTransactionId);
						}
						else if(purchaseOperation.storeKind == EStoreKind.google)
						{
							isGoodResponse = HandleGoogleValidationResponse(json, responseHeaders, out ubiTransactionId);
						}
					}
				}
			}
			else
			{
				isGoodResponse = true;
				ubiTransactionId = string.Empty;
			}
			
			// The request is disposed of before hand-off on both paths, since the response has
			// already been read into locals.
			request.Dispose();
			
			if(isGoodResponse)
			{
				// The transaction validation service is expected to move the operation out of
				// awaitingValidation through OnReceiptValidationComplete. This loop yields each
				// frame until that happens.
				m_transactionValidationService.ValidateTransaction(purchaseOperation, ubiTransactionId);
				
				while(purchaseOperation.operationState == EOperationState.awaitingValidation)
				{
					StuckTask.ReportKeyed(this, "Server-to-server receipt validation.", 50, 30);
					yield return null;
				}
			}
			else
			{
				// Null gains are passed here because DevelopmentIapOperation reads gains only when
				// isValid is true.
				purchaseOperation.OnReceiptValidationComplete(false, null);
			}
		}
		
		private bool HandleAppleValidationResponse(JsonReader jsonReader, Dictionary<string,string> responseHeaders, out string ubiTransactionId)
		{
			AppleReceiptValidationResponse arvResp = jsonReader.Deserialize<AppleReceiptValidationResponse>();
			// If the header is absent, TryGetValue leaves ubiTransactionId null, and that null is
			// passed on to ValidateTransaction.
			responseHeaders.TryGetValue("Valdemex-Transaction-ID", out ubiTransactionId);

			int code;
			bool codeValid = int.TryParse(arvResp.code, out code);
			// Code "0" or "-9" returns true, "-8" or "-3" returns false, and a non-numeric or
			// missing code fails TryParse and returns false.
			return codeValid && (code == 0 || code < -8);
		}

		private bool HandleGoogleValidationResponse(JsonReader jsonReader, Dictionary<string,string> responseHeaders, out string ubiTransactionId)
		{
			GoogleReceiptValidationResponse resp = jsonReader.Deserialize<GoogleReceiptValidationResponse>();
			responseHeaders.TryGetValue("Valdemex-Transaction-ID", out ubiTransactionId);
			
			int code;
			bool codeValid = int.TryParse(resp.code, out code);
			// Accepted only when the parsed code appears in k_goodGoogleValidationResponseCodes;
			// for example -9 passes and -8 does not.
			return codeValid && Array.IndexOf(k_goodGoogleValidationResponseCodes, code) >= 0;
		}

		private ICoroutineStarter m_coroutineStarter;
		private ITransactionValidationService m_transactionValidationService;
		private IGameEnvironmentService m_gameEnvironmentService;
		
		/// <summary>
		/// Starts at the default and is replaced by the iPad value in Init when the device idiom
		/// check is nonzero.
		/// </summary>
		private string m_applePlatformParameter = k_applePlatformParameterDefault;
		private string m_userNameHash;
		private string m_publicKey;
		/// <summary>
		/// The Google response codes that HandleGoogleValidationResponse treats as a valid receipt.
		/// </summary>
		private readonly int[] k_goodGoogleValidationResponseCodes = new int[] 
		{
			0,
			-9,
			-10,
			-16,
			-17
		};

		private bool m_isVacuous;
		
		/// <summary>
		/// Deserialized from the Apple validation response; only code feeds the result.
		/// </summary>
		private class AppleReceiptValidationResponse
		{
			public string id { get; set; }
			public string code { get; set; }
			public string code_str { get; set; }
			public string quantity { get; set; }
			public string transaction_id { get; set; }
			public string purchase_date { get; set; }

			/// <summary>
			/// Writes each field as a tab-indented label and value on its own line; null fields
			/// give an empty value.
			/// </summary>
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
		/// Deserialized from the Google validation response; only code feeds the result.
		/// </summary>
		private class GoogleReceiptValidationResponse
		{
			public string code { get; set; }
			public string code_str { get; set; }
			public string productId { get; set; }

			public string MakePrettyString()
			{
				StringBuilder sb = new StringBuilder(256);
				
				sb.Append("\tproductId = "); sb.AppendLine(productId);
				sb.Append("\tcode = "); sb.AppendLine(code);
				sb.Append("\tcode_str = "); sb.AppendLine(code_str);
				
				return sb.ToString();
			}
		}

		private const string k_applePlatformParameterDefault = "2";
		private const string k_applePlatformParameterPad = "3";
	}
}
