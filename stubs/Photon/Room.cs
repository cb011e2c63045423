// Stand-in for Photon PUN's room types: RoomInfo, Room, RoomOptions, TypedLobby and PhotonPlayer, holding what the in-process cloud of PhotonNetwork keeps.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>A room as a lobby lists it.</summary>
public class RoomInfo
{
    public bool IsOpen { get; set; }

    public bool IsVisible { get; set; }
}

/// <summary>The room this client is in.</summary>
public class Room : RoomInfo
{
    internal readonly RoomOptions m_Options;
    internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();

    internal Room(RoomOptions options)
    {
        m_Options = options ?? new RoomOptions();
        IsOpen = true;
        IsVisible = true;
    }

    /// <summary>The actor number of the room's master client.</summary>
    public int MasterClientId { get; internal set; }
}

/// <summary>The settings a room is created with.</summary>
public class RoomOptions
{
    public byte MaxPlayers;

    /// <summary>Milliseconds a player who lost the connection stays in the room, inactive; -1 is for ever.</summary>
    public int PlayerTtl;

    /// <summary>Milliseconds a room is kept after its last active player has gone.</summary>
    public int EmptyRoomTtl;

    public Hashtable CustomRoomProperties;

    public string[] CustomRoomPropertiesForLobby = new string[0];
}

/// <summary>A lobby: a name and a type (src/LobbyType's number).</summary>
public class TypedLobby
{
    public string Name;

    public PunEnumValue Type;

    public TypedLobby()
    {
        Name = string.Empty;
    }

    public TypedLobby(string name, PunEnumValue type)
    {
        Name = name;
        Type = type;
    }
}

/// <summary>A player in a room.</summary>
public class PhotonPlayer
{
    internal readonly int m_Id;

    internal PhotonPlayer(int id, bool isLocal)
    {
        m_Id = id;
        this.isLocal = isLocal;
    }

    public bool isLocal { get; private set; }

    /// <summary>True while the player has lost the connection and may still rejoin.</summary>
    public bool isInactive { get; internal set; }
}
