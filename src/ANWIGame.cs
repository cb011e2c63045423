/// <summary>
/// The multiplayer game's sides: the master client plays Left (team 0), the other client Right.
/// </summary>
public static class ANWIGame
{
    public enum Team
    {
        Left = 0,
        Right = 1
    }
}
