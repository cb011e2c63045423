/// <summary>
/// Team indices of a multiplayer match: player 1 is the blue side (team 0), player 2 the red side.
/// </summary>
public static class Player
{
    public const int PLAYER_1 = 0;
    public const int PLAYER_2 = 1;
    public const int TOTAL_TEAMS = 2;
}
