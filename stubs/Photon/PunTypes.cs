// Stand-in for Photon PUN's small types: PunRPC, PhotonTargets, DisconnectCause, PhotonStream, PhotonMessageInfo, SceneManagerHelper, and the carrier of src/'s own PUN enums.
using System;
using UnityEngine.SceneManagement;

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>Who receives an RPC (PUN's values).</summary>
public enum PhotonTargets
{
    All = 0,
    Others = 1
}

/// <summary>Why a connection failed; this cloud never fails to connect, so no cause is raised.</summary>
public enum DisconnectCause
{
}

/// <summary>The stream of an observed view's synchronization; nothing is synchronized here.</summary>
public class PhotonStream
{
}

/// <summary>Sender and time of a synchronization message.</summary>
public struct PhotonMessageInfo
{
}

public class SceneManagerHelper
{
    public static int ActiveSceneBuildIndex
    {
        get { return SceneManager.GetActiveScene().buildIndex; }
    }
}

/// <summary>
/// Not part of PUN. The PUN enums that src/ declares itself (LobbyType, MatchmakingMode,
/// ConnectionState) live in the game's assembly, which the stand-ins cannot name, so members of
/// those types carry the enum's number: any enum converts to it, and it compares equal to an enum
/// member of the same number.
/// </summary>
public struct PunEnumValue : IEquatable<PunEnumValue>
{
    private readonly long m_Value;

    internal PunEnumValue(long value)
    {
        m_Value = value;
    }

    public static implicit operator PunEnumValue(Enum value)
    {
        return new PunEnumValue(Convert.ToInt64(value));
    }

    public static bool operator ==(PunEnumValue a, PunEnumValue b)
    {
        return a.m_Value == b.m_Value;
    }

    public static bool operator !=(PunEnumValue a, PunEnumValue b)
    {
        return a.m_Value != b.m_Value;
    }

    public bool Equals(PunEnumValue other)
    {
        return m_Value == other.m_Value;
    }

    public override bool Equals(object obj)
    {
        return obj is PunEnumValue && Equals((PunEnumValue)obj);
    }

    public override int GetHashCode()
    {
        return m_Value.GetHashCode();
    }

    public override string ToString()
    {
        return m_Value.ToString();
    }
}
