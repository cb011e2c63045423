using GameClient.PersistentData;
using SniperRemote.Client;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Cash is credited from the server's answer; a purchase dearer than the balance is refused
    /// (onFail) without reaching the server, and the balance stays.
    /// </summary>
    [Fact]
    public void APurchaseTheCashCannotCoverIsRefusedAndTheBalanceStays()
    {
        Assert.Equal("refused, cash 100", World.Run<int, string>(BuyWithTooLittleCash, 150));
    }

    private static string BuyWithTooLittleCash(int price)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        SaveFile medium = new SaveFile();
        PlayerInventory inventory = PlayerInventory.Create(PlayerProfile.Create(medium), medium);
        RemoteApi.ConnectAnonymous("https://gameserver.example/", "store-test", userId => { }, (code, message) => { });
        inventory.AddCash(100);
        EngineLoop.RunUntil(() => inventory.cash == 100, 10);

        string result = "not answered";
        inventory.UseCash(price, () => result = "bought", () => result = "refused");
        EngineLoop.RunUntil(() => false, 5);
        Assert.Null(GameHost.firstException);
        return result + ", cash " + inventory.cash;
    }
}
