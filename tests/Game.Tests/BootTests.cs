using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameClient.Online.DataModel;
using GameClient.Online.Services;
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
    [InlineData("ok", "Ok")]
    [InlineData("DOWN_maintenance", "Down")]
    [InlineData("must_update", "ClientUpdate")]
    public void TheServerStatusComesFromTheEnvironment(string status, string expected)
    {
        Assert.Equal(expected, World.Run<string, string>(ServerStatusBody, status));
    }

    private static string ServerStatusBody(string status)
    {
        GameHost.Configure(World.TempFolder());
        string data = World.TempFolder();
        File.WriteAllText(Path.Combine(data, "environment.json"), "{ \"702\": { \"server_status\": \"" + status + "\" } }");
        using (WebServices services = GameHost.StartServices(data))
        {
            EngineLoop.Start(GameHost.k_firstScene);
            // The game's own class is internal; it is made as RestApiController makes it.
            IGameEnvironmentService environment = (IGameEnvironmentService)Activator.CreateInstance(
                typeof(IGameEnvironmentService).Assembly.GetType("GameClient.Online.Services.Houston.HoustonGameEnvironmentService"), true);
            ((IServiceLifeCycle)environment).Init(new Dictionary<string, object>
            {
                { "productConfig", new HoustonConfig(702, "1.0", "all") },
                { "responseCacheDir", null },
                { "coroutineStarter", new PrivateCoroutineStarter(SingletonHost.Instance) },
                { "callback", null },
            });
            Assert.True(EngineLoop.RunUntil(environment.HaveGameEnvironment, 30));

            string message;
            return environment.GetServerStatus(out message).ToString();
        }
    }

    [Theory]
    [InlineData("[]", false)]
    [InlineData("[702]", true)]
    public void TheGeoFenceBlocksOnlyOnNok(string blockedProducts, bool fenced)
    {
        Assert.Equal(fenced, World.Run<string, bool>(GeoFenceBody, blockedProducts));
    }

    private static bool GeoFenceBody(string blockedProducts)
    {
        GameHost.Configure(World.TempFolder());
        string data = World.TempFolder();
        File.WriteAllText(Path.Combine(data, "geofence.json"), "{ \"blockedProducts\": " + blockedProducts + " }");
        using (WebServices services = GameHost.StartServices(data))
        {
            EngineLoop.Start(GameHost.k_firstScene);
            FlowManager flow = new GameObject("FlowManager").AddComponent<FlowManager>();
            // Only the check runs, not the boot of FlowManager.Start.
            flow.enabled = false;
            bool done = false;
            CoroutineManager.Instance.StartCoroutine(Then(flow.CheckGeoFence(), () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 30));
            return (bool)typeof(FlowManager).GetField("m_GeoFenced", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(flow);
        }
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

    private static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }
}
