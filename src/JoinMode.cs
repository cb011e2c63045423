/// <summary>
/// Byte-backed with explicit values 0 to 3; keep them as listed.
/// </summary>
public enum JoinMode : byte
{
    Default = 0,
    CreateIfNotExists = 1,
    JoinOrRejoin = 2,
    RejoinOnly = 3
}

/// <summary>Internal class to support different Join-methods and Join-mode parameters.</summary>
/// <remarks>Only public for Photon-internal uses.</remarks>
internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}
