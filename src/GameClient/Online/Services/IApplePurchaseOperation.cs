namespace GameClient.Online.Services
{
    /// <summary>
    /// A purchase made through the App Store.
    /// </summary>
    public interface IApplePurchaseOperation : IPurchaseOperation
    {
    }
}
