using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CrateTests
{
    /// <summary>
    /// Skipping the timer costs the full price before it starts, the price scaled by the time left
    /// (rounded up) while it runs, and nothing once the crate is unlocked (the shipped crate_tier1:
    /// 3 hours to unlock, 30 gold to skip).
    /// </summary>
    [Theory]
    [InlineData(-1, false, 30)]
    [InlineData(3610, false, 11)]
    [InlineData(3610, true, 0)]
    public void TheUnlockPriceFollowsTheTimeLeft(int secondsLeft, bool unlocked, int expected)
    {
        Assert.Equal(expected, World.Run<int[], int>(UnlockPrice, new[] { secondsLeft, unlocked ? 1 : 0 }));
    }

    private static int UnlockPrice(int[] setup)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        CrateServerDataList.InitFromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "crates.json")));
        // Its cards play no part in the price, and looking them up would need the card database.
        CrateServerDataList.Instance.Data.Find(x => x.crateName == "crate_tier1").cards.Clear();
        new GameObject("TimeManager").AddComponent<TimeManager>();
        EngineLoop.Step();
        Crate crate = ScriptableObject.CreateInstance<Crate>();
        crate.name = "crate_tier1";
        crate.JsonName = "crate_tier1";
        CrateInstance instance = new CrateInstance(crate, 1);

        if (setup[0] >= 0)
        {
            instance.StartTimer(System.TimeSpan.FromSeconds(setup[0]));
        }
        if (setup[1] == 1)
        {
            instance.UnlockCrate();
        }
        int price = instance.GetUnlockPrice();
        Assert.Null(GameHost.firstException);
        return price;
    }
}
