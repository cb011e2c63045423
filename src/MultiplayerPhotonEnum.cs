/// <summary>
/// Codes of the game's custom types registered with Photon.
/// </summary>
public enum MultiplayerPhotonEnum : byte
{
    PLAYERINFO = 1
}
