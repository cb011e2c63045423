// Stand-in for Prime31's GoogleIAB (Google Play billing): answers unpaid. Setup and queries succeed with nothing owned, every purchase fails; the results come through GoogleIABManager's events on the next frame.
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIAB
    {
        /// <summary>Google's BILLING_RESPONSE_RESULT_USER_CANCELED: the buyer did not pay.</summary>
        private const int k_ResponseUserCanceled = 1;

        /// <summary>Purchases owned and not consumed; only a test's GoogleIABManager.SimulatePurchaseSucceeded adds one.</summary>
        internal static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

        public static void init(string publicKey)
        {
            GoogleIABManager.RaiseBillingSupported();
        }

        public static void unbindService()
        {
        }

        /// <summary>Lists each SKU asked for, and the owned purchases among them.</summary>
        public static void queryInventory(string[] skus)
        {
            List<GooglePurchase> purchases = new List<GooglePurchase>();
            List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                skuInfos.Add(new GoogleSkuInfo { productId = sku });
                purchases.AddRange(s_Owned.FindAll(purchase => purchase.productId == sku));
            }
            GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos);
        }

        /// <summary>Nobody pays here: every purchase fails.</summary>
        public static void purchaseProduct(string sku)
        {
            GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid. (response: 1:User Canceled)", k_ResponseUserCanceled);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase owned = s_Owned.Find(purchase => purchase.productId == sku);
            if (owned != null)
            {
                s_Owned.Remove(owned);
                GoogleIABManager.RaiseConsumePurchaseSucceeded(owned);
            }
            else
            {
                GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
            }
        }
    }
}
