namespace GameClient.Store
{
    /// <summary>
    /// The game's items that the store's logical names map to.
    /// </summary>
    public enum ELogicalItem
    {
        none,
        money,
        gold,
        blueprints,
        optics,
        slowTime,
        tacRounds
    }
}
