/// <summary>
/// Available values for encryption modes in authentication messages from client to server
/// </summary>
public enum EncryptionMode
{
    /// <summary>
    /// PayloadEncryption is 0, and DatagramEncryption is fixed at 10, not 1.
    /// </summary>
    PayloadEncryption,
    DatagramEncryption = 10,
}
