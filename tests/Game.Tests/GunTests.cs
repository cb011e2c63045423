using GameClient.Localization.UI;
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

    /// <summary>
    /// The armory's upgrade tap for the new player's rifle, of whose blueprint no copy is owned,
    /// offers the shop's crate for the blueprint's rarity (common: the tier's first crate) and takes
    /// nothing.
    /// </summary>
    [Fact]
    public void AnUpgradeTapWithNoBlueprintCopyOffersTheRecommendedCrate()
    {
        Assert.Equal("TIER 1 CRATE, sniper_basic level 0, cash 100", World.Run<int, string>(UpgradeTapBody, 0));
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

    private static string UpgradeTapBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            WeaponScreen.WeaponScreen armory = OpenArmory();
            Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
            PlayerInventory.Instance.AddCash(100);
            EngineLoop.RunUntil(() => PlayerInventory.Instance.cash == 100, 10);

            armory.PurchaseUpgrade();
            Assert.True(EngineLoop.RunUntil(() => PopupManager.Instance.IsDisplaying(), 30));
            var crate = (LocalizedText)FrontEndScene.Field(Object.FindObjectOfType<CrateInfoPopup>(), "m_crateName");
            return crate.text + ", " + gun.name + " level " + WeaponManager.Instance.GetGunLevel(gun.name) + ", cash " + PlayerInventory.Instance.cash;
        }
    }

    /// <summary>
    /// Boots a new player to the front end's main menu and opens the armory.
    /// </summary>
    private static WeaponScreen.WeaponScreen OpenArmory()
    {
        FrontEndScene.Boot(true);
        FrontEndScene.RunToMainMenu();
        FrontEndManager.Instance.CurrentMenu.StartTransition("WeaponScreen");
        Assert.True(EngineLoop.RunUntil(() => FrontEndManager.Instance.CurrentMenu is WeaponScreen.WeaponScreen, 60));
        return (WeaponScreen.WeaponScreen)FrontEndManager.Instance.CurrentMenu;
    }
}
