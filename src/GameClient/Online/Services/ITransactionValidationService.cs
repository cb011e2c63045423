namespace GameClient.Online.Services
{
    /// <summary>
    /// Asks the game server to grant a validated transaction; the answer reaches the operation
    /// through OnReceiptValidationComplete.
    /// </summary>
    public interface ITransactionValidationService
    {
        void ValidateTransaction(IPurchaseOperation op, string ubiTransactionId);
    }
}
