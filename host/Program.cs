// The start: `dotnet run --project host` boots the game's scripts on the engine stand-in.
using System;
using StubServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        // Must come first: it resets the engine loop and hooks the log listener that fills
        // firstError and firstException, which every check below reads.
        GameHost.Configure();
        GameHost.announce = message => Console.WriteLine("[boot] " + message);
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] loaded " + scene.name + " (" + mode + ")");
        using (WebServices services = GameHost.StartServices())
        {
            GameHost.Boot();
            // Stops at the first of four outcomes (unhandled exception, privacy popup, error popup
            // or FrontEnd scene), capped at 30 * 60 * 5 = 9000 frames.
            bool ended = EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsWaitingForPrivacyPolicy() || GameHost.ShownError() != null || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames);
            if (GameHost.firstException == null)
            {
                // The stuck-task overlay shows a step a frame after the boot announces it.
                EngineLoop.Step();
            }
            if (GameHost.firstError != null)
            {
                Console.Error.WriteLine("[host] first error:\n" + GameHost.firstError);
            }
            // Checked before the popup and the timeout, so an exception exits with 1 whatever else
            // happened.
            if (GameHost.firstException != null)
            {
                Console.Error.WriteLine("[host] stopped on an unhandled exception");
                return 1;
            }
            if (GameHost.ShownError() != null)
            {
                Console.Error.WriteLine("[host] the boot shows an error popup and waits for the player: " + GameHost.ShownError());
                return 1;
            }
            // Exit code 2 keeps a timeout apart from the failures that return 1.
            if (!ended)
            {
                Console.Error.WriteLine("[host] the boot did not finish within " + GameHost.k_maxFrames + " frames");
                return 2;
            }
            // Stopping at the privacy popup counts as a finished boot and exits with 0.
            if (GameHost.IsWaitingForPrivacyPolicy())
            {
                Console.WriteLine("[host] the boot waits at the privacy policy popup for the player (frame " + Time.frameCount + ")");
                return 0;
            }
            Console.WriteLine("[host] the front end is loaded (frame " + Time.frameCount + ")");
            return 0;
        }
    }
}
