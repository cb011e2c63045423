namespace GameClient.Store
{
    /// <summary>
    /// Told what a store purchase awarded and what it cost.
    /// </summary>
    public interface IStorePurchaseResponder
    {
        void OnBundleAwarded(StoreBundle bundleAward, StoreBundle bundleCost);
    }
}
