namespace GameClient.Online.Services
{
    /// <summary>
    /// The game server's status as the game environment reports it.
    /// </summary>
    public enum ServerStatus
    {
        Ok,
        Down,
        ClientUpdate
    }
}
