/// <summary>
/// Team numbers as MultiplayerManager.Team holds them.
/// </summary>
public static class PhotonTeams
{
    public const int SNIPERS = 0;
}
