using UnityEngine;
using Xunit;

public class CrateTests
{
    // Crate "Test": 30 minutes to unlock, 30 gold to skip.
    private const string k_Crates = "{\"Data\":[{\"crateName\":\"Test\",\"unlockMinutes\":30,\"unlockPrice\":30,\"cards\":[]}]}";

    /// <summary>
    /// Skipping the timer costs the full price before it starts, the price scaled by the time left
    /// (rounded up) while it runs, and nothing once the crate is unlocked.
    /// </summary>
    [Theory]
    [InlineData(-1, false, 30)]
    [InlineData(610, false, 11)]
    [InlineData(610, true, 0)]
    public void TheUnlockPriceFollowsTheTimeLeft(int secondsLeft, bool unlocked, int expected)
    {
        Assert.Equal(expected, World.Run<int[], int>(UnlockPrice, new[] { secondsLeft, unlocked ? 1 : 0 }));
    }

    private static int UnlockPrice(int[] setup)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        CrateServerDataList.InitFromJson(k_Crates);
        new GameObject("TimeManager").AddComponent<TimeManager>();
        EngineLoop.Step();
        Crate crate = ScriptableObject.CreateInstance<Crate>();
        crate.name = "Test";
        crate.JsonName = "Test";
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
