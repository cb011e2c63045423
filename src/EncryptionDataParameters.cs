/// <summary>
/// In Photon 4.0.0, what was "secret" in Photon 3 is now part of a new
/// "EncryptionData" class. Instances of EncryptionData will, at this stage,
/// be used in Messages like the AuthReqeuest or the auth response.
/// </summary>
public static class EncryptionDataParameters
{
    /// <summary>
    /// Key for encryption mode on authentication. This is the negotiation enum value from client to server.
    /// </summary>
    public const byte Mode = 0;
    /// <summary>
    /// Key for encryption data (diffie-hellman key). This is the key from client to server.
    /// </summary>
    public const byte Secret1 = 1;
    /// <summary>
    /// Key for encryption data (diffie-hellman key). This is the key from server to client.
    /// </summary>
    public const byte Secret2 = 2;
}
