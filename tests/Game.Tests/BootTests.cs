using System;
using System.IO;
using AssetBundles;
using GameClient.UI.ErrorPopup;
using HFXOnline.Core;
using StubServices;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void AcceptingThePrivacyPolicyBootsToTheFrontEnd()
    {
        World.Run(BootToFrontEndBody);
    }

    private static void BootToFrontEndBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            // Returning from BootToFrontEnd is not enough: the save data must be initialised and a
            // user id issued.
            Assert.True(FlowManager.HasEventBeenTriggered(FlowEvent.OnSaveDataInitialized));
            Assert.False(string.IsNullOrEmpty(LoginManager.Instance.userId));
        }
    }

    [Fact]
    public void ARebootBootsToTheFrontEndAgain()
    {
        World.Run(RebootToFrontEndBody);
    }

    private static void RebootToFrontEndBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            // This is kept from before the reboot, because the reboot must come back to the same
            // account.
            string userId = LoginManager.Instance.userId;

            FlowManager.Reboot();
            // FrontEnd must unload first, within 10 frames, so the next wait cannot pass on the
            // scene from before the reboot.
            Assert.True(EngineLoop.RunUntil(() => !GameHost.IsSceneLoaded("FrontEnd"), 10));
            // An exception ends the wait early, so a failing boot does not run all k_maxFrames
            // frames.
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames));
            Assert.Null(GameHost.firstError);
            Assert.Equal(userId, LoginManager.Instance.userId);
        }
    }

    [Fact]
    public void ASecondStartFindsThePlayersRecord()
    {
        // Both starts share one persistent data folder, so the second start reads what the first
        // one saved.
        string persistentData = World.TempFolder();
        string userId = World.Run<string, string>(FirstStartBody, persistentData);
        Assert.Equal(userId + " Fenwick", World.Run<string, string>(SecondStartBody, persistentData));
    }

    /// <summary>
    /// Boots to FrontEnd accepting the privacy policy, names the player and returns the user id.
    /// </summary>
    private static string FirstStartBody(string persistentData)
    {
        GameHost.Configure(persistentData);
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            // The game's SaveData is internal: its name entry sets SaveData.Instance.UserName.
            Type saveData = typeof(FlowManager).Assembly.GetType("SaveData", true);
            saveData.GetProperty("UserName").SetValue(saveData.GetProperty("Instance").GetValue(null), "Fenwick");
            // The server's answer comes on a later frame.
            EngineLoop.RunUntil(() => false, 2);
            return LoginManager.Instance.userId;
        }
    }

    /// <summary>
    /// Boots on the persistent data of an earlier start, which goes past the privacy policy to
    /// FrontEnd, and returns the user id and the player's name.
    /// </summary>
    private static string SecondStartBody(string persistentData)
    {
        GameHost.Configure(persistentData);
        using (WebServices services = GameHost.StartServices())
        {
            GameHost.Boot();
            // The privacy policy also ends the wait, so a start that asks for it again fails at
            // once on the FrontEnd check.
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsWaitingForPrivacyPolicy() || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames));
            Assert.Null(GameHost.firstError);
            Assert.True(GameHost.IsSceneLoaded("FrontEnd"));
            return LoginManager.Instance.userId + " " + SocialManager.UserName;
        }
    }

    [Theory]
    [InlineData("[]", "ok", null)]
    [InlineData("[702]", "ok", "The game is not available in your region.")]
    [InlineData("[]", "DOWN_maintenance", "The game server is down for maintenance.")]
    [InlineData("[]", "must_update", "A new version of the game is required.")]
    public void TheBootStopsAtTheErrorTheServicesReport(string blockedProducts, string status, string expected)
    {
        // Both values travel as one space-joined string that is split on spaces, so neither value
        // may contain a space.
        Assert.Equal(expected, World.Run<string, string>(ShownErrorBody, blockedProducts + " " + status));
    }

    /// <summary>
    /// Boots with the geo-fence's blocked products and the environment's server status given, and
    /// returns the error the boot shows before it fetches the asset bundle URL, or null.
    /// </summary>
    private static string ShownErrorBody(string servicesData)
    {
        string[] blockedAndStatus = servicesData.Split(' ');
        GameHost.Configure(World.TempFolder());
        string data = World.TempFolder();
        string hostData = Path.Combine(AppContext.BaseDirectory, "ServicesData");
        File.WriteAllText(Path.Combine(data, "geofence.json"), "{ \"blockedProducts\": " + blockedAndStatus[0] + " }");
        File.WriteAllText(Path.Combine(data, "environment.json"),
            File.ReadAllText(Path.Combine(hostData, "environment.json")).Replace("\"ok\"", "\"" + blockedAndStatus[1] + "\""));
        using (WebServices services = GameHost.StartServices(data))
        {
            GameHost.Boot();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.ShownError() != null
                || FlowManager.HasEventBeenTriggered(FlowEvent.OnAssetBundleUrlFetched), 600));
            Assert.Null(GameHost.firstException);
            return GameHost.ShownError();
        }
    }

    [Fact]
    public void ARebootForgetsTheEventsThatFiredOnce()
    {
        World.Run(RebootBody);
    }

    private static void RebootBody()
    {
        GameHost.Configure(World.TempFolder());
        // A reboot before any event has fired.
        FlowManager.OnReboot();
        FlowManager.TriggerEventOnce(FlowEvent.OnBoot);
        FlowManager.OnReboot();
        Assert.False(FlowManager.HasEventBeenTriggered(FlowEvent.OnBoot));
    }

    [Fact]
    public void AFailedEnvironmentFetchIsRetried()
    {
        World.Run(RetryBody);
    }

    private static void RetryBody()
    {
        GameHost.Configure(World.TempFolder());
        string data = World.TempFolder();
        string hostData = Path.Combine(AppContext.BaseDirectory, "ServicesData");
        // Only the geo-fence is served, so without environment.json the first environment fetch
        // fails.
        File.Copy(Path.Combine(hostData, "geofence.json"), Path.Combine(data, "geofence.json"));
        using (WebServices services = GameHost.StartServices(data))
        {
            GameHost.Boot();
            Assert.True(EngineLoop.RunUntil(() => HfxOnlineManager.Instance != null && !HfxOnlineManager.IsInitializing, 300));
            // The manager has finished initialising without the environment, so a later success
            // can only come from a retry.
            Assert.False(FlowManager.HasEventBeenTriggered(FlowEvent.OnGameEnvironmentInitialized));

            File.Copy(Path.Combine(hostData, "environment.json"), Path.Combine(data, "environment.json"));
            Assert.True(EngineLoop.RunUntil(() => FlowManager.HasEventBeenTriggered(FlowEvent.OnGameEnvironmentInitialized), 30 * 20));
            Assert.Null(GameHost.firstException);
        }
    }

    [Fact]
    public void TheMissingBundlePopupsRebootBootsToTheFrontEndAgain()
    {
        World.Run(MissingBundleRebootBody);
    }

    /// <summary>
    /// The tier database's bundle answers 404 after the manifest has listed it: the boot shows the
    /// missing bundle popup, whose Reboot button boots again, to FrontEnd once the bundle is served.
    /// </summary>
    private static void MissingBundleRebootBody()
    {
        GameHost.Configure(World.TempFolder());
        string data = World.TempFolder();
        string hostData = Path.Combine(AppContext.BaseDirectory, "ServicesData");
        // The whole host data tree is copied, so the bundle can be moved away without touching the
        // shared ServicesData.
        foreach (string file in Directory.GetFiles(hostData, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(hostData, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string bundle = Path.Combine(data, "AssetBundles", "database_pvp");
        using (WebServices services = GameHost.StartServices(data))
        {
            GameHost.Boot();
            // The bundle is hidden only after the hash list is in, so the manifest lists it and
            // its download answers 404.
            Assert.True(EngineLoop.RunUntil(() => AssetBundleManager.HashListInitialized, GameHost.k_maxFrames));
            Directory.Move(bundle, bundle + ".away");
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.ShownError() != null, GameHost.k_maxFrames));
            Assert.Contains("(6001) Failed downloading bundle database_pvp: 404 Not Found", GameHost.ShownError());

            // The bundle is put back before Reboot is pressed, so the second boot can download it.
            Directory.Move(bundle + ".away", bundle);
            UnityEngine.Object.FindObjectOfType<ShadowNetErrorPopup>().ButtonPressed();
            Assert.True(EngineLoop.RunUntil(() => FlowManager.Rebooting, 10));
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsWaitingForPrivacyPolicy(), GameHost.k_maxFrames));
            PrivacyPolicyPopup.Instance.ContinueClicked();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames));
            Assert.Null(GameHost.firstException);
        }
    }
}
