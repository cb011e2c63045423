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

    [Fact]
    public void TheChosenPrimaryMissionLoadsItsLevelFromTheFrontEnd()
    {
        World.Run(LaunchPrimaryMissionBody);
    }

    /// <summary>
    /// The player dies in the first primary mission: its lose conditions, set up as its script
    /// starts (GameScript.Init) and tested each frame as ScriptManager tests them, end the mission
    /// with the message of the first that holds, the death's (the sniper, given no gun, is out of
    /// ammo too). The mission data leaves the death condition's wait after death at 0, which must
    /// end the mission at once, not never.
    /// </summary>
    [Fact]
    public void ThePlayersDeathLosesThePrimaryMission()
    {
        Assert.Equal("You died!", World.Run<int, string>(PlayerDeathBody, 0));
    }

    private static string PlayerDeathBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.Primary);
            MissionData mission = MissionManager.Instance.CurrentMission;
            Assert.Equal("mission_1", mission.name);

            // The mission scene's golden bullet and sniper, under its main camera with the weapon
            // camera and post effects it reads; the sniper has no hit points left.
            FrontEndScene.PlaceMissionCamera();
            new GameObject("GoldenBullet").AddComponent<GoldenBullet>();
            GameObject player = new GameObject("Sniper");
            player.AddComponent<InteractiveObject>();
            player.AddComponent<Sniper>();

            mission.MissionScript.Init();
            string message = null;
            EngineLoop.RunUntil(() => GameHost.firstException != null || (message = mission.TestLoseConditions()) != null, 30);
            Assert.Null(GameHost.firstException);
            return message;
        }
    }

    private static void LaunchPrimaryMissionBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            bool loaded = false;
            FlowManager.Register(onEvent => loaded |= onEvent == FlowEvent.OnLoadMission);

            // The level's scenes replace the front end, then the arms load from the avatar database
            // that the front end's AvatarManager loaded, and the loading screen tells the mission
            // scene's own objects (the engine's, not placed here) to start the mission.
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.Primary);
            FrontEndManager.Instance.TryLaunchMission();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || loaded, 300));

            Assert.Null(GameHost.firstException);
            Assert.True(GameHost.IsSceneLoaded("Region1_Map"));
            Assert.False(GameHost.IsSceneLoaded("FrontEnd"));
            Assert.True(ArmsManager.IsLoaded());
            Assert.True(MissionManager.Instance.CurrentMissionStatus.StartedMission);
        }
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
            // its mission scene's own objects would run the script.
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
