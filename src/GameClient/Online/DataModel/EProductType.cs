namespace GameClient.Online.DataModel
{
    /// <summary>
    /// Whether a store product is used up or kept.
    /// </summary>
    public enum EProductType
    {
        undefined,
        consumable,
        durable
    }
}
