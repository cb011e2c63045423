// Stand-in for Photon PUN's PhotonNetwork: a plain Photon cloud in this process. Connecting, lobbies and rooms happen here, the local player is alone in its room and its master, and the callbacks reach the scripts on later frames, as PUN sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
    // The numbers of src/ConnectionState.cs.
    private const int k_Disconnected = 0;
    private const int k_Connecting = 1;
    private const int k_Connected = 2;
    private const int k_Disconnecting = 3;

    /// <summary>The actor number of the first player in a room.</summary>
    private const int k_LocalActorId = 1;

    // Photon's error codes and messages.
    private const short k_ErrorNoRandomMatchFound = 32760;
    private const short k_ErrorGameDoesNotExist = 32758;

    private static int s_State = k_Disconnected;

    /// <summary>Connected to the master server and ready for lobby and room operations.</summary>
    private static bool s_OnMaster;

    private static bool s_InsideLobby;

    private static Room s_Room;

    /// <summary>The room left by losing the connection, in which the player waits inactive.</summary>
    private static Room s_RejoinRoom;

    private static float s_RejoinRoomLeftAt;

    private static readonly NetworkingPeer s_NetworkingPeer = new NetworkingPeer();

    private static PhotonHandler s_Handler;

    static PhotonNetwork()
    {
        autoJoinLobby = true;
        lobby = new TypedLobby();
    }

    /// <summary>Join the current lobby on reaching the master server, instead of calling OnConnectedToMaster.</summary>
    public static bool autoJoinLobby { get; set; }

    public static TypedLobby lobby { get; private set; }

    public static NetworkingPeer networkingPeer
    {
        get { return s_NetworkingPeer; }
    }

    /// <summary>A ConnectionState number.</summary>
    public static PunEnumValue connectionState
    {
        get { return new PunEnumValue(s_State); }
    }

    public static bool connected
    {
        get { return s_State == k_Connected; }
    }

    public static Room room
    {
        get { return s_Room; }
    }

    public static bool isMasterClient
    {
        get { return s_Room != null && s_Room.MasterClientId == k_LocalActorId; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return s_Room != null ? s_Room.m_Players.ToArray() : new PhotonPlayer[0]; }
    }

    /// <summary>The cloud's clock in seconds; the cloud runs in this process.</summary>
    public static double time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (s_State != k_Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + s_State);
            return false;
        }
        s_State = k_Connecting;
        Later(() =>
        {
            if (s_State != k_Connecting)
            {
                return;
            }
            s_State = k_Connected;
            SendMonoMessage("OnConnectedToPhoton");
            Later(ReachMaster);
        });
        return true;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!connected || !s_OnMaster)
        {
            return false;
        }
        lobby = typedLobby ?? new TypedLobby();
        Later(() =>
        {
            if (s_OnMaster)
            {
                s_InsideLobby = true;
                SendMonoMessage("OnJoinedLobby");
            }
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!connected || !s_OnMaster)
        {
            return false;
        }
        Later(() =>
        {
            if (s_InsideLobby)
            {
                s_InsideLobby = false;
                SendMonoMessage("OnLeftLobby");
            }
        });
        return true;
    }

    /// <summary>The rooms the lobby lists: those of other players, and nobody else is in this cloud.</summary>
    public static RoomInfo[] GetRoomList()
    {
        return new RoomInfo[0];
    }

    /// <summary>
    /// Joining at random only finds rooms of other players, and nobody else is in this cloud, so
    /// it always ends in OnPhotonRandomJoinFailed.
    /// </summary>
    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, PunEnumValue matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!connected || !s_OnMaster)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        Later(() => SendMonoMessage("OnPhotonRandomJoinFailed", k_ErrorNoRandomMatchFound, "No match found"));
        return true;
    }

    /// <summary>Creates a room holding the local player alone, as its master.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!connected || !s_OnMaster)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        Later(() =>
        {
            if (!s_OnMaster)
            {
                return;
            }
            Room created = new Room(roomOptions);
            created.m_Players.Add(new PhotonPlayer(k_LocalActorId, true));
            created.MasterClientId = k_LocalActorId;
            s_OnMaster = false;
            s_InsideLobby = false;
            s_Room = created;
            SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (s_Room == null)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + s_State);
            return false;
        }
        Later(ExitRoom);
        return true;
    }

    /// <summary>Leaves the room for good: the player does not wait in it to rejoin.</summary>
    public static void PurgeMeFromRoom()
    {
        s_RejoinRoom = null;
        if (s_Room != null)
        {
            Later(ExitRoom);
        }
    }

    public static void Disconnect()
    {
        if (s_State == k_Disconnected)
        {
            Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed.");
            return;
        }
        CloseConnection();
    }

    /// <summary>
    /// Reconnects after a lost connection and rejoins the room the player waits in, if the room's
    /// player and empty-room TTLs have not run out.
    /// </summary>
    public static bool ReconnectAndRejoin()
    {
        if (s_State != k_Disconnected)
        {
            Debug.LogWarning("ReconnectAndRejoin() failed. Can only connect while in state 'Disconnected'. Current state: " + s_State);
            return false;
        }
        if (s_RejoinRoom == null)
        {
            Debug.LogWarning("ReconnectAndRejoin() failed. It seems the client doesn't have any previous room to re-join.");
            return false;
        }
        s_State = k_Connecting;
        Later(() =>
        {
            if (s_State != k_Connecting)
            {
                return;
            }
            s_State = k_Connected;
            SendMonoMessage("OnConnectedToPhoton");
            Room rejoined = s_RejoinRoom;
            s_RejoinRoom = null;
            float awayMilliseconds = (Time.realtimeSinceStartup - s_RejoinRoomLeftAt) * 1000f;
            RoomOptions options = rejoined.m_Options;
            if ((options.PlayerTtl < 0 || awayMilliseconds <= options.PlayerTtl) && awayMilliseconds <= options.EmptyRoomTtl)
            {
                rejoined.m_Players.ForEach(player => player.isInactive = false);
                s_Room = rejoined;
                SendMonoMessage("OnJoinedRoom");
            }
            else
            {
                SendMonoMessage("OnPhotonJoinRoomFailed", k_ErrorGameDoesNotExist, "Game does not exist");
                Later(ReachMaster);
            }
        });
        return true;
    }

    /// <summary>Drops the connection (Disconnect, NetworkingPeer.StopThread); the callbacks follow on the next frame.</summary>
    internal static void CloseConnection()
    {
        if (s_State == k_Disconnected || s_State == k_Disconnecting)
        {
            return;
        }
        s_State = k_Disconnecting;
        Later(() =>
        {
            s_State = k_Disconnected;
            s_OnMaster = false;
            if (s_Room != null)
            {
                // With a player TTL the player stays in the room, inactive, and may rejoin.
                if (s_Room.m_Options.PlayerTtl != 0)
                {
                    s_Room.m_Players.ForEach(player => player.isInactive = true);
                    s_RejoinRoom = s_Room;
                    s_RejoinRoomLeftAt = Time.realtimeSinceStartup;
                }
                s_Room = null;
                SendMonoMessage("OnLeftRoom");
            }
            if (s_InsideLobby)
            {
                s_InsideLobby = false;
                SendMonoMessage("OnLeftLobby");
            }
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>On the master server: joins the lobby when autoJoinLobby is set, else OnConnectedToMaster.</summary>
    private static void ReachMaster()
    {
        if (s_State != k_Connected)
        {
            return;
        }
        s_OnMaster = true;
        if (autoJoinLobby)
        {
            s_InsideLobby = true;
            SendMonoMessage("OnJoinedLobby");
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    /// <summary>Leaves the room, then goes back to the master server on the next frame.</summary>
    private static void ExitRoom()
    {
        if (s_Room == null)
        {
            return;
        }
        s_Room = null;
        SendMonoMessage("OnLeftRoom");
        Later(ReachMaster);
    }

    /// <summary>As PUN: the message goes to every GameObject that has a MonoBehaviour.</summary>
    private static void SendMonoMessage(string methodName, params object[] parameters)
    {
        List<GameObject> receivers = new List<GameObject>();
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (!receivers.Contains(behaviour.gameObject))
            {
                receivers.Add(behaviour.gameObject);
            }
        }
        foreach (GameObject receiver in receivers)
        {
            if (receiver == null)
            {
                continue;
            }
            if (parameters.Length == 1)
            {
                receiver.SendMessage(methodName, parameters[0], SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                receiver.SendMessage(methodName, parameters.Length == 0 ? null : parameters, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>Runs the action on the next frame, from the PhotonMono object that stands for the network thread.</summary>
    private static void Later(Action action)
    {
        if (s_Handler == null)
        {
            GameObject handlerObject = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(handlerObject);
            s_Handler = handlerObject.AddComponent<PhotonHandler>();
        }
        s_Handler.StartCoroutine(RunNextFrame(action));
    }

    private static IEnumerator RunNextFrame(Action action)
    {
        yield return null;
        action();
    }
}

/// <summary>PUN's hidden object that dispatches network events each frame.</summary>
internal class PhotonHandler : MonoBehaviour
{
}
