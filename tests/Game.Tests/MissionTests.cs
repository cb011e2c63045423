using GameClient.PersistentData;
using StubServices;
using UnityEngine;
using Xunit;

public class MissionTests
{
    [Fact]
    public void AWonPrimaryMissionAdvancesTheProgressAndCreditsTheReward()
    {
        World.Run(WinPrimaryMissionBody);
    }

    private static void WinPrimaryMissionBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            FrontEndManager.Instance.CurrentMenu.StartTransition("SoloMissionScreen");
            Assert.True(EngineLoop.RunUntil(() => FrontEndManager.Instance.CurrentMenu is SoloMissionScreen, 60));
            // The screen shows the new player's rifle, which the server hands out.
            Assert.Equal("sniper_basic", ((SoloMissionScreen)FrontEndManager.Instance.CurrentMenu).CurrentSniperGunName.text);

            // The primary mission's button selects its package (SoloMissionButton.Launch), the
            // loading screen's start keeps the mission's status (LoadingScreen.PressedStart), the
            // mission script sets the win and the result screen completes it. The level is not loaded:
            // its arms wait on the avatar database.
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.Primary);
            MissionPackage primary = MissionManager.Instance.CurrentMissionPackage;
            Assert.Equal("mission_1", MissionManager.Instance.CurrentMission.name);
            MissionManager.Instance.SaveMissionStatus();
            MissionStatus status = MissionManager.Instance.LastPlayedMissionStatus;
            status.Success = true;
            status.CompleteMission();
            // The server's answer comes on a later frame.
            EngineLoop.RunUntil(() => PlayerInventory.Instance.cash != 0, 30);

            Assert.Equal(1, primary.CompletedMissions());
            Assert.Equal("mission_2", primary.CurrentMission.name);
            Assert.True(primary.IsDelayed());
            Assert.Equal(100, PlayerInventory.Instance.cash);
            Assert.Equal(50, PlayerProfile.Instance.xp);
        }
    }
}
