namespace GameClient.Online.Services
{
    /// <summary>
    /// The vendor store a purchase operation goes through.
    /// </summary>
    public enum EStoreKind
    {
        mock,
        apple,
        google
    }
}
