// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo: plain records of a Google Play purchase and product listing.
namespace Prime31
{
    public class GooglePurchase
    {
        /// <summary>Google's purchase states.</summary>
        public enum GooglePurchaseState
        {
            Purchased = 0,
            Canceled = 1,
            Refunded = 2
        }

        public string orderId { get; set; }

        public string productId { get; set; }

        public GooglePurchaseState purchaseState { get; set; }

        public string purchaseToken { get; set; }

        public string signature { get; set; }

        public string originalJson { get; set; }

        public override string ToString()
        {
            return string.Format("<GooglePurchase> orderId: {0}, productId: {1}, purchaseState: {2}, purchaseToken: {3}", orderId, productId, purchaseState, purchaseToken);
        }
    }

    /// <summary>A product as the store lists it; this store knows only the product's id.</summary>
    public class GoogleSkuInfo
    {
        public string title { get; set; } = string.Empty;

        public string price { get; set; } = string.Empty;

        public string description { get; set; } = string.Empty;

        public string productId { get; set; }

        public string priceCurrencyCode { get; set; } = string.Empty;

        /// <summary>The price in millionths of the currency unit.</summary>
        public long priceAmountMicros { get; set; }

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, price: {2}, priceCurrencyCode: {3}, priceAmountMicros: {4}", productId, title, price, priceCurrencyCode, priceAmountMicros);
        }
    }
}
