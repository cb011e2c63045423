using System;
using System.IO;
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
            GameHost.Boot();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsWaitingForPrivacyPolicy(), GameHost.k_maxFrames));
            Assert.Null(GameHost.firstException);

            PrivacyPolicyPopup.Instance.ContinueClicked();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames));
            Assert.Null(GameHost.firstError);
            Assert.True(FlowManager.HasEventBeenTriggered(FlowEvent.OnSaveDataInitialized));
            Assert.False(string.IsNullOrEmpty(LoginManager.Instance.userId));
        }
    }

    [Theory]
    [InlineData("[]", "ok", null)]
    [InlineData("[702]", "ok", "The game is not available in your region.")]
    [InlineData("[]", "DOWN_maintenance", "The game server is down for maintenance.")]
    [InlineData("[]", "must_update", "A new version of the game is required.")]
    public void TheBootStopsAtTheErrorTheServicesReport(string blockedProducts, string status, string expected)
    {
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
        File.Copy(Path.Combine(hostData, "geofence.json"), Path.Combine(data, "geofence.json"));
        using (WebServices services = GameHost.StartServices(data))
        {
            GameHost.Boot();
            Assert.True(EngineLoop.RunUntil(() => HfxOnlineManager.Instance != null && !HfxOnlineManager.IsInitializing, 300));
            Assert.False(FlowManager.HasEventBeenTriggered(FlowEvent.OnGameEnvironmentInitialized));

            File.Copy(Path.Combine(hostData, "environment.json"), Path.Combine(data, "environment.json"));
            Assert.True(EngineLoop.RunUntil(() => FlowManager.HasEventBeenTriggered(FlowEvent.OnGameEnvironmentInitialized), 30 * 20));
            Assert.Null(GameHost.firstException);
        }
    }
}
