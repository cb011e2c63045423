/*
 * Boots the game in an isolated world through EngineLoop and checks what the boot leaves loaded.
 * Base arrives only after the boot scene exists, and the first scene decides the loaded set. The
 * OBB loader stays incomplete when set up through EngineLoop.Configure directly. A SingletonHost
 * placed in the scene stays the instance across a scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests
{
    [Fact]
    public void BootWaitsForTheObbLoaderThenAddsBase()
    {
        World.Run(BootWaitsForTheObbLoaderThenAddsBaseBody);
    }

    private static void BootWaitsForTheObbLoaderThenAddsBaseBody()
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene, typeof(CoroutineManager).Assembly);
        // The never-true condition spends the whole 20-step budget, so Base still missing shows it
        // waits for the boot scene rather than arriving late.
        EngineLoop.RunUntil(() => false, 20);
        Assert.False(GameHost.IsSceneLoaded("Base"));

        GameHost.CreateBootScene();
        Assert.True(EngineLoop.RunUntil(() => GameHost.IsSceneLoaded("Base"), 30));
        // Base is added beside the first scene, not in its place.
        Assert.True(GameHost.IsSceneLoaded(GameHost.k_firstScene));
        Assert.Null(GameHost.firstException);
    }

    [Theory]
    [InlineData("Common", "FrontEnd,Base")]
    [InlineData("Mission_Test", "Mission_Test")]
    [InlineData("PVP_UnitTest", "PVP_UnitTest,Base")]
    [InlineData("Base", "Base")]
    public void TheFirstSceneDecidesWhatIsLoaded(string firstScene, string expected)
    {
        Assert.Equal(expected, World.Run<string, string>(LoadedScenesAfterBoot, firstScene));
    }

    private static string LoadedScenesAfterBoot(string firstScene)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(firstScene, typeof(CoroutineManager).Assembly);
        GameHost.CreateBootScene();
        EngineLoop.RunUntil(() => false, 30);

        var loaded = new List<string>();
        // Scenes are listed in SceneManager's order, so expected strings such as FrontEnd,Base
        // also fix that order.
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            loaded.Add(SceneManager.GetSceneAt(i).name);
        }
        return string.Join(",", loaded);
    }

    [Fact]
    public void TheObbLoaderWaitsWithoutTheNoObbMarker()
    {
        World.Run(ObbLoaderWithoutMarkerBody);
    }

    private static void ObbLoaderWithoutMarkerBody()
    {
        EngineLoop.Reset();
        // Set up straight through EngineLoop with two fresh, empty folders instead of
        // GameHost.Configure; after 30 steps the loader must still report its load incomplete.
        EngineLoop.Configure(World.TempFolder(), World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        GameHost.CreateBootScene();
        EngineLoop.RunUntil(() => false, 30);
        Assert.False(AndroidOBBLoader.instance.isLoadComplete);
    }

    [Fact]
    public void SingletonHostPrefersTheSceneInstanceAndSurvivesASceneLoad()
    {
        World.Run(SingletonHostBody);
    }

    private static void SingletonHostBody()
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        SingletonHost placed = new GameObject("PlacedHost").AddComponent<SingletonHost>();

        Assert.Same(placed, SingletonHost.Instance);
        SceneManager.LoadScene("FrontEnd");
        EngineLoop.Step();
        // Unity's overloaded != treats a destroyed object as null, so this checks the placed host
        // outlived the load of FrontEnd.
        Assert.True(placed != null);
        Assert.Same(placed, SingletonHost.Instance);
    }
}
