using StubServices;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void ALeaderboardRowOpensThePlayersProfileAndAnUnknownUserIsRefused()
    {
        World.Run(OpenProfilesBody);
    }

    /// <summary>
    /// Taps the leaderboard's row of a player the server keeps a record of, then the row of a user
    /// it does not know.
    /// </summary>
    private static void OpenProfilesBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            // The FrontEnd scene's profile controller and leaderboard screen, not shown: a row's tap
            // (LeaderboardItem.WasClicked) calls the screen's DisplayProfile with the row's name and id.
            new GameObject("PlayerProfileController").AddComponent<PlayerProfileController>();
            GameObject screen = new GameObject("LeaderboardScreen");
            screen.SetActive(false);
            LeaderboardScreen leaderboard = screen.AddComponent<LeaderboardScreen>();
            PlayerInfo opened = null;
            FrontEndEventManager.onClickedProfile += context => opened = (PlayerInfo)context;

            leaderboard.DisplayProfile("Kestrel", "b7e1c2d3a4f50617", null);
            Assert.True(EngineLoop.RunUntil(() => opened != null || GameHost.ShownError() != null, 30));
            Assert.Null(GameHost.ShownError());
            Assert.Equal("Kestrel 1850 tier 2 Black", opened.Name + " " + opened.Medals + " tier " + opened.Tier + " " + opened.AvatarData.ethnicity);

            opened = null;
            leaderboard.DisplayProfile("Nobody", "0000000000000000", null);
            Assert.True(EngineLoop.RunUntil(() => GameHost.ShownError() != null, 30));
            Assert.Equal("Profile does not exist", GameHost.ShownError());
            Assert.Null(opened);
        }
    }
}
