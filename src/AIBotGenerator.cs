/*
 * Builds an opponent bot for the player's tier as a coroutine. GenerateBot copies behaviour
 * settings from a random template of that tier into a new training AI, requests a remote loadout,
 * and waits each frame until a callback sets m_IsDone. ConvertLoadoutDto resolves card, gear and
 * gun names into m_SelectedLoadout, and any failure leaves that field null. A valid loadout fills
 * in the gun, levels, deck and gear; otherwise the template itself becomes the bot. Callers poll
 * BotGenerationComplete, then call GetGeneratedBot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SniperRemote.Client;

public class AIBotGenerator : FlowSingleton, ISingleton
{
    public static AIBotGenerator Instance;
    public bool UseRandomBots = false;

    /// <summary>
    /// These are the template pools for tiers 1 to 6; GetTierList picks one, and GenerateBot draws
    /// a random entry from it.
    /// </summary>
    public List<MPTrainingAI> Tier1TemplateAIs;
    public List<MPTrainingAI> Tier2TemplateAIs;
    public List<MPTrainingAI> Tier3TemplateAIs;
    public List<MPTrainingAI> Tier4TemplateAIs;
    public List<MPTrainingAI> Tier5TemplateAIs;
    public List<MPTrainingAI> Tier6TemplateAIs;

    /// <summary>
    /// Cards and CardLevels, like Gear and GearLevels, are parallel lists filled in step, so index
    /// i pairs an item with its level.
    /// </summary>
    private class LoadoutData
    {
        public Gun EquippedGun;
        public int PlayerLevel;
        public int GunLevel;
        public List<DeploymentCard> Cards      = new List<DeploymentCard>();
        public List<int>            CardLevels = new List<int>();
        public List<GearCard>       Gear       = new List<GearCard>();
        public List<int>            GearLevels = new List<int>();
    }

    /// <summary>
    /// Either remote callback sets this flag, and GenerateBot's wait loop exits once it is true.
    /// </summary>
    private bool m_IsDone = false;
    private LoadoutData m_SelectedLoadout = null;

    /// <summary>
    /// This stays null while generation runs, and BotGenerationComplete turns true once it is
    /// assigned.
    /// </summary>
    private MPTrainingAI m_GeneratedBot = null;

    protected override void Init()
    {
        // A second instance calls Destroy and returns without registering; Destroy only acts when
        // this object is the registered instance.
        if (Instance != null && Instance != this)
        {
            this.Destroy();
            return;
        }

        Instance = this;
        SingletonList.Add(Instance);
        SingletonHost.Instance.Subsume(this.gameObject, true);
    }

    public void Destroy()
    {
        if (Instance != null && Instance == this)
        {
            SingletonList.Remove(Instance);
            Instance = null;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Any request failure ends the wait with no loadout, which makes GenerateBot fall back to the
    /// template.
    /// </summary>
    private void FailCallback(FailResponse response)
    {
        m_IsDone = true;
        m_SelectedLoadout = null;
    }

    /// <summary>
    /// Converts the remote loadout into LoadoutData. Slots named None are skipped. Any other
    /// unresolved name, or a gun name missing from SniperGuns, clears the result and ends the wait,
    /// so a loadout is used only when every named item resolves.
    /// </summary>
    private void ConvertLoadoutDto(SniperRemote.Dtos.PlayerLoadoutStore.PlayerLoadoutDto dto)
    {
        m_IsDone = false;
        m_SelectedLoadout = new LoadoutData();

        // Will always have 4 of these.
        for (int i = 0; i < 4; ++i)
        {
            string cardName = dto.DeployableCards[i];
            // A name that matches a card of another type also gives null through the as cast, and
            // it is treated as unresolved.
            DeploymentCard cardMatch = MultiplayerDatabase.instance.cards.Find(x => x.JsonName == cardName) as DeploymentCard;
            if (cardMatch != null)
            {
                int cardLevel = dto.DeployableCardLevels[i];
                // Skipped slots shift later cards down; e.g. slots A, None, B, C become Cards A,
                // B, C at indices 0 to 2.
                m_SelectedLoadout.Cards.Add(cardMatch);
                m_SelectedLoadout.CardLevels.Add(cardLevel);
            }
            else if (cardName != "None") // If the card is "None" it's always fine
            {
                // This means that we couldn't find a match, which 
                // should be considered an error.
                m_IsDone = true;
                m_SelectedLoadout = null;
                return;
            }
        }

        // Will always have 3 of these.
        for (int i = 0; i < 3; ++i)
        {
            string gearName = dto.GearCards[i];
            GearCard cardMatch = MultiplayerDatabase.instance.cards.Find(x => x.JsonName == gearName) as GearCard;
            if (cardMatch != null)
            {
                int gearLevel = dto.GearCardLevels[i];
                m_SelectedLoadout.Gear.Add(cardMatch);
                m_SelectedLoadout.GearLevels.Add(gearLevel);
            }
            else if (gearName != "None") // If the card is "None" it's always fine
            {
                m_SelectedLoadout = null;
                m_IsDone = true;
                return;
            }
        }

        // Get the gun.
        string gunName = dto.GunName;
        Gun gunMatch = WeaponDatabase.Database().SniperGuns.Find(x => x.JsonName == gunName);
        if (gunMatch != null)
        {
            m_SelectedLoadout.EquippedGun = gunMatch;
        }
        else
        {
            m_IsDone = true;
            m_SelectedLoadout = null;
            return;
        }

        m_SelectedLoadout.PlayerLevel = dto.PlayerLevel;
        m_SelectedLoadout.GunLevel = dto.GunLevel;

        m_IsDone = true;
    }

    private List<MPTrainingAI> GetTierList(int tier)
    {
        switch (tier)
        {
            case 1:
                return Tier1TemplateAIs;
            case 2:
                return Tier2TemplateAIs;
            case 3:
                return Tier3TemplateAIs;
            case 4:
                return Tier4TemplateAIs;
            case 5:
                return Tier5TemplateAIs;
            case 6:
                return Tier6TemplateAIs;
            // Any tier outside 1 to 6 falls back to the tier 1 pool.
            default:
                return Tier1TemplateAIs;
        }
    }

    public System.Collections.IEnumerator GenerateBot()
    {
        int tier = RemoteApi.cache.tier;

        m_GeneratedBot = null;

        // Get a blank training AI to store our generated player in.
        MPTrainingAI newAI = ScriptableObject.CreateInstance<MPTrainingAI>();

        // Assign some settings from a random AI of the appropriate tier.
        List<MPTrainingAI> templateList = GetTierList(tier);
        // Integer Random.Range excludes its maximum, so any index from 0 to Count - 1 can be
        // drawn.
        MPTrainingAI templateAI = templateList[UnityEngine.Random.Range(0, templateList.Count)];

        newAI.Profile = templateAI.Profile;
        newAI.CanChangeVantages = templateAI.CanChangeVantages;
        newAI.LingerFactor = templateAI.LingerFactor;
        newAI.OnboardingLaneOverride = templateAI.OnboardingLaneOverride;
        newAI.MaxCooldownPatience = templateAI.MaxCooldownPatience;
        newAI.CardValueThreshold = templateAI.CardValueThreshold;
        newAI.BaseHealthThreshold = templateAI.BaseHealthThreshold;
        newAI.CoverDuration = templateAI.CoverDuration;
        newAI.PlayerSearchTime = templateAI.PlayerSearchTime;
        newAI.PlayerSearchTimeWithGlint = templateAI.PlayerSearchTimeWithGlint;
        newAI.UnitSearchTime = templateAI.UnitSearchTime;
        newAI.PriorityUnitSearchTime = templateAI.PriorityUnitSearchTime;
        newAI.Accuracy = templateAI.Accuracy;
        newAI.RecoilRecoveryFactor = templateAI.RecoilRecoveryFactor;
        newAI.HeadShotAccuracy = templateAI.HeadShotAccuracy;
        newAI.PlayerTier = templateAI.PlayerTier;
        newAI.TargetPriority = templateAI.TargetPriority;

        newAI.AIDeck = new MultiplayerProfile.Deck();
        newAI.AIGear = new MultiplayerProfile.Deck();
        
        // Get a random loadout.
        m_IsDone = false;
        m_SelectedLoadout = null;
        // Both fields are reset before the request because either callback may set them at any
        // time after it is made.
        RemoteApi.GetPlayerLoadout(tier, ConvertLoadoutDto, FailCallback);
        while (!m_IsDone)
        {
            yield return null;
        }
        LoadoutData randomLoadout = m_SelectedLoadout;
        if (randomLoadout == null)
        {
            // The fallback returns the template asset itself, not the partly filled newAI.
            m_GeneratedBot = templateAI;
            yield break;
        }

        // Fill out the remaining elements of the player with the random loadout.
        newAI.EquippedGun = randomLoadout.EquippedGun;
        newAI.GunLevel = randomLoadout.GunLevel;
        newAI.PlayerLevel = randomLoadout.PlayerLevel;

        if (SaveData.Instance.QuickCheatsEnabled)
        {
            // With quick cheats on, the template asset's name is used instead of its PlayerName.
            newAI.PlayerName = templateAI.name;
        }
        else
        {
            newAI.PlayerName = templateAI.PlayerName;
        }

        Inventory.Item tmpItem;
        for (int i = 0; i < randomLoadout.Cards.Count; i++)
        {
            tmpItem = new Inventory.Item(randomLoadout.Cards[i]);
            tmpItem.level = randomLoadout.CardLevels[i];
            // Cards fill deck slots from 0 in list order, so skipped None slots leave no gaps in
            // the deck.
            newAI.AIDeck.SetCard(tmpItem, i, false);
        }
        newAI.AIDeck.SetRelatedCards();

        for (int i = 0; i < randomLoadout.Gear.Count; i++)
        {
            tmpItem = new Inventory.Item(randomLoadout.Gear[i]);
            tmpItem.level = randomLoadout.GearLevels[i];
            newAI.AIGear.SetCard(tmpItem, i, false);
        }
        newAI.AIGear.SetRelatedCards();

        // Assign the generated AI to the object member
        m_GeneratedBot = newAI;
    }

    /// <summary>
    /// This stays false for the whole wait and turns true once either a generated bot or the
    /// fallback template is assigned.
    /// </summary>
    public bool BotGenerationComplete { get { return m_GeneratedBot != null; } }

    public MPTrainingAI GetGeneratedBot()
    {
        return m_GeneratedBot;
    }
}
