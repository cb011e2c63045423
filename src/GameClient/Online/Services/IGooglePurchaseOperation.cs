namespace GameClient.Online.Services
{
    /// <summary>
    /// A purchase made through Google Play, with the receipt data its validation sends.
    /// </summary>
    public interface IGooglePurchaseOperation : IPurchaseOperation
    {
        string signature { get; }
        string originalJson { get; }
    }
}
