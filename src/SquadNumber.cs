/// <summary>
/// Squad indices for AssaultMission.MoveToWaypoint, counted from 0: the squad moves once that
/// many waves are cleared.
/// </summary>
public static class SquadNumber
{
    public const int Second = 1;
}
