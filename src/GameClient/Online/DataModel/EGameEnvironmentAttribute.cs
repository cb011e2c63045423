namespace GameClient.Online.DataModel
{
    /// <summary>
    /// The values of the game environment table that the game looks up by name.
    /// </summary>
    public enum EGameEnvironmentAttribute
    {
        gameServerStatus,
        gameServerUrl,
        cdnUrl,
        appleReceiptValidationUrl,
        googleReceiptValidationUrl,
        cstsUrl,
        cstsId
    }
}
