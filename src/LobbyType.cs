/// <summary>Wraps up public lobby types as ENUM.</summary>
/// <remarks>Only public for Photon-internal uses.</remarks>
public enum LobbyType : byte
{
    /// <summary>
    /// Byte values are 0, 2 and 3. 1 is unused, and closing the gap would renumber them.
    /// </summary>
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}
