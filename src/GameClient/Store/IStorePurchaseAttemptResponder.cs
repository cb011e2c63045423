namespace GameClient.Store
{
    /// <summary>
    /// Told when a store purchase attempt begins and how it ends.
    /// </summary>
    public interface IStorePurchaseAttemptResponder
    {
        void OnStorePurchaseAttemptBegin();
        void OnStorePurchaseAttemptEnd(bool succeeded);
    }
}
