
/*
 * Immutable description of one purchasable product: its ID, product type, localized title and
 * description, currency code, price string and numeric price.
 */
namespace GameClient.Online.DataModel 
{
    public sealed class ProductInfo
    {
        /// <summary>
        /// Every value is stored as given, with no null or range checks; the setters are private,
        /// so nothing changes after construction.
        /// </summary>
        public ProductInfo(string productId,
                            EProductType productType,
                            string localizedTitle,
                            string localizedDescription,
                            string currencyCode,
                            string formattedPrice,
                            double price)
        {
            this.productId = productId;
            this.productType = productType;
            this.localizedTitle = localizedTitle;
            this.localizedDescription = localizedDescription;
            this.currencyCode = currencyCode;
            this.formattedPrice = formattedPrice;
            this.price = price;
        }

        public string productId { get; private set; }
        public EProductType productType { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string currencyCode { get; private set; }
        public string formattedPrice { get; private set; }
        public double price { get; private set; }

        public override string ToString()
        {
            // Prints the price with six decimals, so 0.99 appears as price=0.990000; the localized
            // description is left out of this text.
            return string.Format("<ProductInfo: {0}, productType={1}, title=\"{2}\", currencyCode={3}, formattedPrice=\"{4}\", price={5:F6}>",
                productId, productType, localizedTitle, currencyCode, formattedPrice, price);
        }
	}
}
