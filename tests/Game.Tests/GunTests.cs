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

    /// <summary>
    /// The armory's refresh shows the new player's rifle's first perk, reached at level 0 (perks
    /// count the level from 1), with none of the one upgrade to the next perk done.
    /// </summary>
    [Fact]
    public void TheArmoryShowsTheStartingRiflesFirstPerk()
    {
        Assert.Equal("STEADY AIM, 0 of 1", World.Run<int, string>(ArmoryPerkBody, 0));
    }

    /// <summary>
    /// A rifle upgraded once reaches its second perk (upgradesNeeded 2): in a mission the sniper
    /// (Sniper.ActivatePerkEffects) turns that perk's effect on, critical hits' multiplier up by half.
    /// </summary>
    [Fact]
    public void AnUpgradedRiflesPerkIsOnInAMission()
    {
        Assert.Equal(1.5f, World.Run<int, float>(PerkInMissionBody, 0));
    }

    /// <summary>
    /// The armory's jump to the assault rifles (WeaponPicker.ScrollToWeaponType) from the second
    /// sniper rifle, with no assault rifle equipped, shows the first assault rifle: the sniper
    /// rifle's place is past the one assault rifle.
    /// </summary>
    [Fact]
    public void AJumpToAGunTypeWithFewerModelsShowsItsFirstModel()
    {
        Assert.Equal("sniper_advanced, then assault_basic", World.Run<int, string>(TypeJumpBody, 0));
    }

    /// <summary>
    /// The armory shown again (WeaponScreen.OnEnable, as the menu's transition in activates it)
    /// shows its upgrade panel again at once: the panel's transition, hidden as it woke and whose
    /// animator has no instant show, falls back to its animated show.
    /// </summary>
    [Fact]
    public void TheArmoryShownAgainShowsItsUpgradePanel()
    {
        Assert.True(World.Run<int, bool>(ArmoryShownAgainBody, 0));
    }

    private static bool ArmoryShownAgainBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            WeaponScreen.WeaponScreen armory = OpenArmory();
            var transition = (FrontEndMenuTransitionAnimation)FrontEndScene.Field(armory, "m_WeaponUpgradeTransitionAnimator");
            armory.gameObject.SetActive(false);
            armory.gameObject.SetActive(true);
            return transition.Showing && transition.animator.GetBool("Show");
        }
    }

    private static string UpgradeBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            Gun gun = UpgradeRifle();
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

    private static string ArmoryPerkBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            WeaponScreen.WeaponScreen armory = OpenArmory();
            var name = (LocalizedText)FrontEndScene.Field(armory, "m_gunPerkNameText");
            var progress = (CountMeter)FrontEndScene.Field(armory, "m_gunPerkProgress");
            EngineLoop.RunUntil(() => !string.IsNullOrEmpty(name.text), 60);
            return name.text + ", " + progress.Value + " of " + progress.MaxValue;
        }
    }

    private static string TypeJumpBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            var picker = (WeaponScreen.WeaponPicker)FrontEndScene.Field(OpenArmory(), "m_WeaponPicker");
            picker.ScrollHorz(1);
            string before = picker.CurrentGun.name;
            picker.ScrollToWeaponType((int)Gun.GunType.Assault);
            return before + ", then " + picker.CurrentGun.name;
        }
    }

    private static float PerkInMissionBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.Boot(true);
            FrontEndScene.RunToMainMenu();
            UpgradeRifle();
            // The primary mission's level replaces the front end.
            MissionManager.Instance.SelectMissionPackage(MissionPackage.MissionType.Primary);
            FrontEndManager.Instance.TryLaunchMission();
            Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("Region1_Map"), 300));
            Assert.Null(GameHost.firstException);

            // The mission scene's sniper, under its main camera with the weapon camera and post
            // effects it reads, takes the mission's gun and turns its perks on, as on
            // FlowEvent.OnSniperInitialized.
            FrontEndScene.PlaceMissionCamera();
            Sniper sniper = new GameObject("Sniper").AddComponent<Sniper>();
            sniper.AddGun(WeaponManager.Instance.CurrentMissionGun.name, false);
            sniper.ActivatePerkEffects();
            return ValueManager.Instance["Critical Hit Multiplier"];
        }
    }

    /// <summary>
    /// Boots a new player to the front end's main menu and opens the armory. Its gun view's spawn
    /// of the rifle logs an exception: the rifle's prefab is a blank placeholder, with no Hlpr_Root;
    /// the screen's refresh and buttons do not wait for it.
    /// </summary>
    private static WeaponScreen.WeaponScreen OpenArmory()
    {
        FrontEndScene.Boot(true);
        FrontEndScene.RunToMainMenu();
        FrontEndManager.Instance.CurrentMenu.StartTransition("WeaponScreen");
        Assert.True(EngineLoop.RunUntil(() => FrontEndManager.Instance.CurrentMenu is WeaponScreen.WeaponScreen, 60));
        return (WeaponScreen.WeaponScreen)FrontEndManager.Instance.CurrentMenu;
    }

    /// <summary>
    /// Upgrades the new player's rifle once as the armory's upgrade does, with the copies and cash
    /// it needs: the cash is paid, then the gun takes the copies and goes up a level.
    /// </summary>
    private static Gun UpgradeRifle()
    {
        Gun gun = WeaponManager.Instance.equippedGun(Gun.GunType.Sniper);
        Inventory.AddCard(MultiplayerDatabase.GetCard(gun.GetBluePrintName()), 3);
        PlayerInventory.Instance.AddCash(100);
        EngineLoop.RunUntil(() => PlayerInventory.Instance.cash == 100, 10);

        MultiplayerDatabase.ItemLevelRequirements reqs = MultiplayerDatabase.GetRequirements(gun.GetBluePrint(), WeaponManager.Instance.GetGunLevel(gun.name) + 1);
        PlayerInventory.Instance.UseCash(reqs.softCurrencyCost, () => WeaponManager.Instance.UpgradeGun(gun.name));
        EngineLoop.RunUntil(() => GameHost.firstError != null || WeaponManager.Instance.GetGunLevel(gun.name) > 0, 30);
        Assert.True(GameHost.firstError == null, GameHost.firstError);
        return gun;
    }
}
