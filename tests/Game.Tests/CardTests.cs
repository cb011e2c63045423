using GameClient.PersistentData;
using SniperRemote.Client;
using StubServices;
using UnityEngine;
using Xunit;

public class CardTests
{
    /// <summary>
    /// The tier's drone crate, once earned, opens into the cards its server data lists, as many as
    /// it holds, and pays its cash.
    /// </summary>
    [Fact]
    public void AnEarnedCrateOpensIntoTheInventory()
    {
        Assert.Equal("cards 4 of crate_tier1, cash paid", World.Run<int, string>(OpenEarnedCrate, 0));
    }

    private static string OpenEarnedCrate(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();
            Crate crate = TierDatabase.Main.GetTierData(RemoteApi.cache.tier).DroneCrateRewards.GetCrate(false);
            // A won drone mission earns the crate; the main menu's drone button claims it.
            MultiplayerProfile.Instance.droneRewardCrateAvailable = true;
            MultiplayerProfile.Instance.GetDroneCrate();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstError != null || Inventory.Count > 0 && PlayerInventory.Instance.cash > 0, 300));
            Assert.Null(GameHost.firstError);

            int cards = 0;
            foreach (Inventory.Item item in Inventory.GetItems())
            {
                Assert.Contains(crate.ServerData.cards, x => x.card == item.baseCard.name);
                cards += item.count;
            }
            int cash = PlayerInventory.Instance.cash;
            bool paid = cash >= crate.ServerData.cashDrops.x && cash < crate.ServerData.cashDrops.y;
            return "cards " + cards + " of " + crate.name + (paid ? ", cash paid" : ", cash " + cash);
        }
    }

    /// <summary>
    /// A card is upgraded with the copies and the cash that its rarity's next level asks (a common
    /// card at level 1: 2 copies, 20 cash, 4 XP); with too little cash nothing is spent.
    /// </summary>
    [Theory]
    [InlineData(3, 100, "level 2, copies 1, cash 80, xp 4")]
    [InlineData(3, 10, "level 1, copies 3, cash 10, xp 0")]
    public void ACardIsUpgradedWithEnoughCopiesAndCash(int copies, int cash, string expected)
    {
        Assert.Equal(expected, World.Run<int[], string>(Upgrade, new[] { copies, cash }));
    }

    private static string Upgrade(int[] copiesAndCash)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            Card card = MultiplayerDatabase.GetCard("unit_rifleman");
            Inventory.AddCard(card, copiesAndCash[0]);
            PlayerInventory.Instance.AddCash(copiesAndCash[1]);
            EngineLoop.RunUntil(() => PlayerInventory.Instance.cash == copiesAndCash[1], 10);
            PopupManager.Instance.Show(PopupManager.EPopupType.CardInfo, new CardInfoPopup.Context { card = card });
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<CardInfoPopup>() != null, 10));
            Object.FindObjectOfType<CardInfoPopup>().PressedUpgrade();
            EngineLoop.RunUntil(() => GameHost.firstError != null || RemoteApi.cache.xp > 0, 10);
            Assert.True(GameHost.firstError == null, GameHost.firstError);
            Inventory.Item item = Inventory.GetCard(card);
            return "level " + item.level + ", copies " + item.count + ", cash " + PlayerInventory.Instance.cash + ", xp " + RemoteApi.cache.xp;
        }
    }
}
