namespace GameClient.Online.Services
{
    /// <summary>
    /// Validates the receipt of an operation awaiting validation.
    /// </summary>
    public interface IReceiptValidationService
    {
        void ValidatePurchaseReceipt(IPurchaseOperation op);
    }
}
