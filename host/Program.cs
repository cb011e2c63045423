// The start: `dotnet run --project host` boots the game's scripts on the engine stand-in.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Configure();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] loaded " + scene.name + " (" + mode + ")");
        GameHost.Boot();

        bool booted = EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("Base"), GameHost.k_maxFrames);
        if (GameHost.firstError != null)
        {
            Console.Error.WriteLine("[host] first error:\n" + GameHost.firstError);
        }
        if (GameHost.firstException != null)
        {
            Console.Error.WriteLine("[host] stopped on an unhandled exception");
            return 1;
        }
        if (!booted)
        {
            Console.Error.WriteLine("[host] the boot did not finish within " + GameHost.k_maxFrames + " frames");
            return 2;
        }
        Console.WriteLine("[host] boot finished at frame " + Time.frameCount);
        return 0;
    }
}
