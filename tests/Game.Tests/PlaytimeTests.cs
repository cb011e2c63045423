using System;
using System.Reflection;
using StubServices;
using UnityEngine;
using Xunit;

public class PlaytimeTests
{
    [Fact]
    public void TheTimePlayedIsAddedWhenTheGameGoesToTheBackground()
    {
        World.Run(PauseBody);
    }

    /// <summary>
    /// Plays two seconds past the boot, spends five in the background and comes back: the total
    /// time played grows by the time from the start to the pause, not by the time away.
    /// </summary>
    private static void PauseBody()
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            // The game's SaveData is internal.
            Type saveDataType = typeof(FlowManager).Assembly.GetType("SaveData", true);
            object saveData = saveDataType.GetProperty("Instance").GetValue(null);
            PropertyInfo totalTimePlayed = saveDataType.GetProperty("TotalTimePlayed");
            TimeSpan before = (TimeSpan)totalTimePlayed.GetValue(saveData);
            float started = PlaytimeTracker.Instance.startTime;
            float pauseAt = Time.realtimeSinceStartup + 2f;
            EngineLoop.RunUntil(() => Time.realtimeSinceStartup >= pauseAt, 1000);
            float played = Time.realtimeSinceStartup - started;

            EngineLoop.SendApplicationMessage("OnApplicationPause", true);
            float awayUntil = Time.realtimeSinceStartup + 5f;
            EngineLoop.RunUntil(() => Time.realtimeSinceStartup >= awayUntil, 1000);
            EngineLoop.SendApplicationMessage("OnApplicationPause", false);

            Assert.Null(GameHost.firstException);
            Assert.Equal(played, ((TimeSpan)totalTimePlayed.GetValue(saveData) - before).TotalSeconds, 3);
        }
    }
}
