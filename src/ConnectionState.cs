/// <summary>
/// Simplified connection state values for more simplicity to check player's connection state.
/// Initially, the master server connection gets established. After finishing the AuthStep, the client can switch
/// to the game server.
/// </summary>
/// <remarks>This doesn't wrap up the very detailed public PhotonNetworking.connectionStateDetailed, which changes more vague.
/// Instead, this ENUM adds a simple overview over the players connection status.</remarks>
public enum ConnectionState
{
    /// <summary>
    /// Values are explicit, so new states can be added without renumbering. Disconnected, 0, is the
    /// default.
    /// </summary>
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4
}
