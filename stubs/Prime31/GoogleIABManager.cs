// Stand-in for Prime31's GoogleIABManager: the billing events, raised on the next frame from a hidden object, as the plug-in relays Java's callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// Raises each billing event from a coroutine on a single hidden "prime[31]" object, created on
    /// first use and kept across scene loads, so handlers run a frame after the GoogleIAB call.
    /// SimulatePurchaseSucceeded also adds the purchase to GoogleIAB's owned list, so later
    /// inventory queries and consumes find it.
    /// </summary>
    public class GoogleIABManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;

        public static event Action<string> billingNotSupportedEvent;

        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        public static event Action<string> queryInventoryFailedEvent;

        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

        public static event Action<GooglePurchase> purchaseSucceededEvent;

        public static event Action<string, int> purchaseFailedEvent;

        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

        public static event Action<string> consumePurchaseFailedEvent;

        private static GoogleIABManager s_Instance;

        /// <summary>
        /// For tests only: the store reports the purchase as paid, as Google Play would after a real
        /// payment, and the purchase is owned until consumed. Nothing in the program calls this.
        /// </summary>
        public static void SimulatePurchaseSucceeded(GooglePurchase purchase)
        {
            GoogleIAB.s_Owned.Add(purchase);
            RaiseLater(() =>
            {
                purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
                purchaseSucceededEvent?.Invoke(purchase);
            });
        }

        internal static void RaiseBillingSupported()
        {
            RaiseLater(() => billingSupportedEvent?.Invoke());
        }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            RaiseLater(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
        }

        internal static void RaisePurchaseFailed(string error, int response)
        {
            RaiseLater(() => purchaseFailedEvent?.Invoke(error, response));
        }

        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            RaiseLater(() => consumePurchaseSucceededEvent?.Invoke(purchase));
        }

        internal static void RaiseConsumePurchaseFailed(string error)
        {
            RaiseLater(() => consumePurchaseFailedEvent?.Invoke(error));
        }

        private static void RaiseLater(Action raise)
        {
            if (s_Instance == null)
            {
                GameObject managerObject = new GameObject("prime[31]");
                DontDestroyOnLoad(managerObject);
                s_Instance = managerObject.AddComponent<GoogleIABManager>();
            }
            s_Instance.StartCoroutine(RunNextFrame(raise));
        }

        private static IEnumerator RunNextFrame(Action raise)
        {
            yield return null;
            raise();
        }
    }
}
