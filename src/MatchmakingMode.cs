/// <summary>Available options for matchmaking (how to fill up rooms).</summary>
/// <remarks>This Enum is used in a Operation to set up the matchmaking for rooms.</remarks>
public enum MatchmakingMode : byte
{
    /// <summary>Fills up rooms (oldest first) to get players together as fast as possible. Default.</summary>
    /// <remarks>Makes most sense with MaxPlayers > 0 and games that can only start with more players.</remarks>
    FillRoom = 0,

    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Less efficient than FillRoom.</summary>
    SerialMatching = 1,

    /// <summary>Joins a (fully) random room. Expected MaxPlayers and FilterProperties must be set.</summary>
    RandomMatching = 2
}
