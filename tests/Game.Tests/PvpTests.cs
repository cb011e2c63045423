using SniperRemote.Client;
using SniperRemote.Dtos;
using StubServices;
using UnityEngine;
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

    /// <summary>
    /// With no opponent found, matchmaking falls back to the tier's bot and its arena; the match
    /// won on bases finalizes (the ending sequence runs) with the winner's medals, and back in the
    /// front end the tier's reward crate is given, with its title.
    /// </summary>
    [Fact]
    public void AMatchWonAgainstTheTiersBotGivesItsMedalsAndCrate()
    {
        Assert.Equal("pvp_mission_1 against Bot_Rookie: ended, medals 25, crate TIER 1 CRATE", World.Run<int, string>(PlayBotMatch, 0));
    }

    private static string PlayBotMatch(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();

            // The PVP screen's launch (SetMultiplay), then matchmaking's bot fallback
            // (ConnectAndJoinRandom.OnLeftRoom) loads the tier's arena.
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.PVP);
            MultiplayerManager.TrainingMode = false;
            MultiplayerManager.Instance.RandomizeName = true;
            MultiplayerManager.Instance.EstablishConnection(false, null, null);
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || GameHost.IsSceneLoaded("PVP_Map1"), 600));
            Assert.Null(GameHost.firstError);

            // The arena's script (MultiplayerMission, the mission scene's): the match starts, its
            // session opens, the player destroys more bases and the match ends.
            MultiplayerMissionStatus status = MultiplayerManager.Instance.missionStatus;
            object valueStore = typeof(FlowManager).Assembly.GetType("GameClient.Analytics.AnalyticsManager").GetProperty("valueStore").GetValue(null);
            valueStore.GetType().GetMethod("OnPvPMatchStart").Invoke(valueStore, null);
            MissionManager.Instance.SaveMissionStatus();
            RemoteApi.BeginPVPSession(new WageredTrophiesDto(), x => { }, x => { });
            status.LocalPlayerInfo.basesDestroyed = 2;
            status.CalculateWinner();
            bool ended = false;
            status.FinalizeStatus(() => ended = true);
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || ended, 300), GameHost.firstError);
            string match = status.Mission.name + " against " + MultiplayerManager.Instance.Bot.name;

            LoadingScreen.LoadFrontEnd();
            Assert.True(EngineLoop.RunUntil(() => GameHost.IsSceneLoaded("FrontEnd"), 600));
            FrontEndScene.Place();
            EngineLoop.RunUntil(() => GameHost.firstError != null || MultiplayerProfile.Instance.delayedCrateCount > 0, 300);
            Assert.Null(GameHost.firstError);
            return match + ": ended, medals " + MultiplayerProfile.Instance.Medals
                + ", crate " + MultiplayerProfile.Instance.delayedCrates[0].crate.Title;
        }
    }
}
