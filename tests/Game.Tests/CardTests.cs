using System.Collections.Generic;
using System.Reflection;
using GameClient.Localization.UI;
using GameClient.PersistentData;
using SniperRemote.Client;
using StubServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
        using (WebServices services = BootToFrontEnd())
        {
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
    /// A card is upgraded only with the copies and the cash that its rarity's next level asks
    /// (a common card at level 1: 2 copies, 20 cash, 4 XP); otherwise nothing is spent.
    /// </summary>
    [Theory]
    [InlineData(3, 100, "level 2, copies 1, cash 80, xp 4")]
    [InlineData(1, 100, "level 1, copies 1, cash 100, xp 0")]
    [InlineData(3, 10, "level 1, copies 3, cash 10, xp 0")]
    public void ACardIsUpgradedWithEnoughCopiesAndCash(int copies, int cash, string expected)
    {
        Assert.Equal(expected, World.Run<int[], string>(Upgrade, new[] { copies, cash }));
    }

    private static string Upgrade(int[] copiesAndCash)
    {
        using (WebServices services = BootToFrontEnd())
        {
            Card card = MultiplayerDatabase.GetCard("unit_rifleman");
            Inventory.AddCard(card, copiesAndCash[0]);
            PlayerInventory.Instance.AddCash(copiesAndCash[1]);
            EngineLoop.RunUntil(() => PlayerInventory.Instance.cash == copiesAndCash[1], 10);
            CardInfoPopup popup = PlaceCardInfoPopup();

            popup.Show(new CardInfoPopup.Context { card = card });
            popup.PressedUpgrade();
            EngineLoop.RunUntil(() => GameHost.firstError != null || RemoteApi.cache.xp > 0, 10);
            Assert.True(GameHost.firstError == null, GameHost.firstError);
            Inventory.Item item = Inventory.GetCard(card);
            return "level " + item.level + ", copies " + item.count + ", cash " + PlayerInventory.Instance.cash + ", xp " + RemoteApi.cache.xp;
        }
    }

    /// <summary>
    /// Boots with the privacy policy accepted (as BootTests does) until FrontEnd is loaded, and
    /// equips a sniper rifle, which the analytics of every purchase and crate name.
    /// </summary>
    private static WebServices BootToFrontEnd()
    {
        GameHost.Configure(World.TempFolder());
        WebServices services = GameHost.StartServices();
        GameHost.Boot();
        Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsWaitingForPrivacyPolicy(), GameHost.k_maxFrames));
        PrivacyPolicyPopup.Instance.ContinueClicked();
        Assert.True(EngineLoop.RunUntil(() => GameHost.firstException != null || GameHost.IsSceneLoaded("FrontEnd"), GameHost.k_maxFrames));
        Assert.Null(GameHost.firstError);
        WeaponManager.Instance.EquipGun(WeaponManager.Instance.GetGun("sniper_basic"));
        return services;
    }

    /// <summary>
    /// The FrontEnd objects an upgrade reads: the card info popup with its widgets, the header it
    /// refreshes, the front end manager the header asks, and the onboarding (not done).
    /// </summary>
    private static CardInfoPopup PlaceCardInfoPopup()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // Woken but not started: their starts load the front end's other content.
        new GameObject("FrontEndManager").AddComponent<FrontEndManager>().enabled = false;
        new GameObject("FrontEndOnboarding").AddComponent<FrontEndOnboarding>().enabled = false;

        GameObject root = new GameObject("Header");
        root.SetActive(false);
        Header header = root.AddComponent<Header>();
        header.Cash = Add<Text>(root);
        header.Gold = Add<Text>(root);
        header.BackButton = Add<Transform>(root).gameObject;
        header.SettingsButton = Add<Transform>(root).gameObject;
        header.ProfileDisplay = Add<SocialProfileDisplay>(root);
        header.ProfileDisplay.usernameText = Add<Text>(root);
        header.ProfileDisplay.levelText = Add<Text>(root);
        header.ProfileDisplay.levelHighlightedText = Add<Text>(root);
        header.ProfileDisplay.experienceBar = Add<Slider>(root);
        header.ProfileDisplay.flag = Add<Image>(root);
        header.ProfileDisplay.experienceAnimator = Add<Animator>(root);
        header.CrateDisplay = Add<MultiplayerCrateInfoDisplay>(root);
        header.CrateDisplayAlert = Add<Transform>(root).gameObject;
        header.CrateDisplayButton = Add<Button>(root);
        header.CrateInfoButton = Add<Button>(root);
        header.shopUpdateAlert = Add<AlertMarker>(root);
        header.CashAnimator = Add<Animator>(root);
        header.GoldAnimator = Add<Animator>(root);
        root.SetActive(true);

        root = new GameObject("CardInfoPopup");
        root.SetActive(false);
        CardInfoPopup popup = root.AddComponent<CardInfoPopup>();
        popup.title = Add<LocalizedText>(root);
        popup.subtitle = Add<LocalizedText>(root);
        popup.rarity = Add<LocalizedText>(root);
        popup.description = Add<LocalizedText>(root);
        popup.xpBonus = Add<LocalizedText>(root);
        popup.maxLevelText = Add<LocalizedText>(root);
        popup.equipButtonText = Add<LocalizedText>(root);
        popup.pictureInfo = Add<MultiplayerCardInfoDisplay>(root);
        popup.pictureInfo.Picture = Add<CardImage>(root);
        SetField(popup.pictureInfo.Picture, "m_backingImage", Add<Image>(root));
        SetField(popup.pictureInfo.Picture, "m_cardImage", Add<Image>(root));
        Slider xp = Add<Slider>(root);
        xp.fillRect = Add<Image>(root).rectTransform;
        popup.rosterCardInfo = Add<MultiplayerRosterCard>(root);
        popup.rosterCardInfo.xpSlider = xp;
        popup.upgradeCost = Add<CostDisplay>(root);
        popup.costRoot = Add<Transform>(root).gameObject;
        popup.xpRewardRoot = Add<Transform>(root).gameObject;
        popup.upgradeButton = Add<HighlightableButton>(root);
        popup.equipButton = Add<Button>(root);
        root.SetActive(true);
        EngineLoop.Step();
        return popup;
    }

    private static T Add<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Sets a private serialized field that refers to another object, as the engine's scene loader does.
    /// </summary>
    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
