using Xunit;

public class PvpTests
{
    /// <summary>
    /// A forfeit decides the match first; then equal bases destroyed is a draw, all three bases an
    /// instant win, and otherwise more bases destroyed wins.
    /// </summary>
    [Theory]
    [InlineData(3, 0, true, false, "FORFEIT: Your connection was lost")]
    [InlineData(0, 0, false, true, "VICTORY: Your opponent has lost connection")]
    [InlineData(3, 3, false, false, "DRAW: Out of time")]
    [InlineData(1, 3, false, false, "DEFEAT: All allied bases destroyed")]
    [InlineData(2, 1, false, false, "VICTORY: More enemy bases destroyed")]
    [InlineData(1, 2, false, false, "DEFEAT: More allied bases destroyed")]
    public void TheWinnerFollowsForfeitsThenBasesDestroyed(int localBases, int enemyBases, bool localForfeits, bool enemyForfeits, string expected)
    {
        MultiplayerMissionStatus status = new MultiplayerMissionStatus(null);
        MultiplayerMissionStatus.PlayerInfo local = status.playerInfo[status.localPlayerID];
        MultiplayerMissionStatus.PlayerInfo enemy = status.playerInfo[1 - status.localPlayerID];
        local.basesDestroyed = localBases;
        enemy.basesDestroyed = enemyBases;
        if (localForfeits)
        {
            local.Forfeit();
        }
        if (enemyForfeits)
        {
            enemy.Forfeit();
        }

        status.CalculateWinner();
        Assert.Equal(expected, status.GetRoundResult() + ": " + status.GetRoundResultDescription());
    }
}
