using GameClient.PersistentData;
using StubServices;
using UnityEngine;
using Xunit;

public class GunTests
{
    /// <summary>
    /// The armory's upgrade (WeaponScreen.PurchaseUpgrade) pays the next level's cash, then the
    /// gun takes its blueprint's copies and goes up a level (a common blueprint at level 1: 2
    /// copies, 20 cash).
    /// </summary>
    [Fact]
    public void AGunUpgradeTakesItsBlueprintCopiesAndCash()
    {
        Assert.Equal("sniper_basic level 1, copies 1, cash 80", World.Run<int, string>(UpgradeBody, 0));
    }

    private static string UpgradeBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
            Inventory.AddCard(MultiplayerDatabase.GetCard(gun.GetBluePrintName()), 3);
            PlayerInventory.Instance.AddCash(100);
            EngineLoop.RunUntil(() => PlayerInventory.Instance.cash == 100, 10);

            MultiplayerDatabase.ItemLevelRequirements reqs = MultiplayerDatabase.GetRequirements(gun.GetBluePrint(), WeaponManager.Instance.GetGunLevel(gun.name) + 1);
            PlayerInventory.Instance.UseCash(reqs.softCurrencyCost, () => WeaponManager.Instance.UpgradeGun(gun.name));
            EngineLoop.RunUntil(() => GameHost.firstError != null || WeaponManager.Instance.GetGunLevel(gun.name) > 0, 30);
            Assert.True(GameHost.firstError == null, GameHost.firstError);
            return gun.name + " level " + WeaponManager.Instance.GetGunLevel(gun.name) + ", copies " + Inventory.GetCard(gun.GetBluePrintName()).count
                + ", cash " + PlayerInventory.Instance.cash;
        }
    }
}
