// Stand-in for Photon PUN's NetworkingPeer: keeps the connection settings set on it; StopThread drops the connection.
public class NetworkingPeer
{
    /// <summary>Milliseconds without an answer before the connection counts as lost.</summary>
    public int DisconnectTimeout { get; set; }

    /// <summary>Resends of a command before the connection counts as lost.</summary>
    public int SentCountAllowance { get; set; }

    /// <summary>Time of the last acknowledgement sent; nothing comes from a server here, so none is sent.</summary>
    public int LastSendAckTime { get; }

    /// <summary>Ends the connection at once, as losing it would.</summary>
    public void StopThread()
    {
        PhotonNetwork.CloseConnection();
    }
}
