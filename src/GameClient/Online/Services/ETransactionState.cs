namespace GameClient.Online.Services
{
    /// <summary>
    /// The vendor store's transaction state of a purchase operation.
    /// </summary>
    public enum ETransactionState
    {
        invalid,
        purchaseInProgress,
        restoreInProgress,
        Purchased,
        Restored,
        Failed
    }
}
