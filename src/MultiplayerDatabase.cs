/*
 * A ScriptableObject asset that serves the PvP cards, crates, rarity data and nationality flags,
 * and is fetched lazily from the "database_pvp" asset bundle. When the asset is enabled, it merges
 * the per-category card lists into one list, builds name-keyed lookups for cards and crates, and
 * registers two upgrade counters with CallToActionManager. Static helpers reach the data through
 * `instance`, so the bundle must be loaded before any of them is called. Per-rarity `RarityInfo`
 * entries hold the card upgrade tables. Player level stats and crate delays come from
 * `PlayerServerData` rather than from fields on this asset.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SniperRemote.Client;
using System;
using HfxLocalization;
using SniperRemote.Dtos;

public class MultiplayerDatabase : ScriptableObject, ISingleton
{
	/// <summary>
	/// Rebuilt in OnEnable from the five category lists; gunPerks is not part of it.
	/// </summary>
	[HideInInspector]
	public List<Card> cards;
	public List<Card> weaponBlueprintCards;
	public List<Card> gearCards;
	public List<Card> resourceCards;
	public List<Card> specialCards;
	public List<Card> troopCards;
	public List<Card> gunPerks;

    /// <summary>
    /// The crate delay properties below read hours and minutes from ServerData, not from these
    /// fields.
    /// </summary>
    [Tooltip("- for Player.json -")]
    public int freeCrateDelayHours;
    [Tooltip("- for Player.json -")]
    public int freeCrateDelayMinutes;

    [Tooltip("- for Player.json -")]
    public int baseCrateDelayHours;
    [Tooltip("- for Player.json -")]
    public int baseCrateDelayMinutes;

    [Tooltip("- for Player.json -")]
    public int challengeCrateDelayHours;
    [Tooltip("- for Player.json -")]
    public int challengeCrateDelayMinutes;

	public List<Crate> crates;
	public List<Crate> droneMissionRewards;
	public Crate[] debugRewardChests;

	public RarityInfo commonItemInfo;
	public RarityInfo rareItemInfo;
	public RarityInfo epicItemInfo;
	public RarityInfo legendaryItemInfo;

	public int gearActivationTimeSeconds;

	[Tooltip("- OBSOLETE, VALUE IS PICKED FROM JSON - Player Level Info")]
	public PlayerLevelInfo[] playerLevelInfo;

	public NationalityInfo[] nationalities;

	static MultiplayerDatabase _instance;
	/// <summary>
	/// Loads only when the bundle reports the asset as loaded; otherwise it logs an error and
	/// returns null, and every static helper that dereferences it would then throw.
	/// </summary>
	public static MultiplayerDatabase instance {
		get {
			if (_instance == null) {
                
				if (AssetBundles.AssetBundleDatabase.Instance != null && 
                    AssetBundles.AssetBundleDatabase.Instance.IsLoaded("database_pvp", "Assets/Resources/InitialPayload/database_pvp/_MultiplayerDatabase.asset")) {
					_instance = (MultiplayerDatabase)AssetBundles.AssetBundleDatabase.Instance.Get("database_pvp", "Assets/Resources/InitialPayload/database_pvp/_MultiplayerDatabase.asset");
					SingletonList.Add(_instance);
				} else {
                    Debug.LogError("MultiplayerDatabase.Instance has been called before being loaded by AssetBundleDatabase. This will crash.");
				}
				
			}
			return _instance;
		}
	}

	/// <summary>
	/// Clearing _instance makes the next `instance` access fetch the asset from the bundle again.
	/// </summary>
	public void Destroy() {
		SingletonList.Remove(_instance);
		_instance = null;
	}

	public PlayerServerData ServerData {
		get { return PlayerServerData.Instance; }
	}

	private void OnEnable()
	{
		// When a different copy is already the singleton, this copy leaves its lookup dictionaries
		// unbuilt.
		if (_instance != null && _instance != this) {
			return;
		}


		m_Cards = new Dictionary<string, Card>();

        // Union drops a card that appears in more than one list, but two different cards sharing a
        // name would still make the Add below throw on the duplicate key.
        cards = CombineCardLists(weaponBlueprintCards, gearCards, resourceCards, specialCards, troopCards);
		foreach (Card card in cards)
		{
			m_Cards.Add(card.name, card);
		}

		m_Chests = new Dictionary<string, Crate>();
		foreach (Crate chest in crates)
		{
			// Null crate entries are skipped; the card and nationality loops have no such check.
			if (chest == null) {
				continue;
			}

			m_Chests.Add(chest.name, chest);
		}
		

		m_NationalityLookup = new Dictionary<SocialManager.ENationality, NationalityInfo>();
		foreach (var nation in nationalities)
		{
			m_NationalityLookup.Add(nation.nationality, nation);
		}

        // Counts owned deployment cards whose count reaches cardsNeeded for their current level; a
        // null requirement, at max level or with no matching rarity, is not counted.
        CallToActionManager.RegisterCounter("UnitsWithUpgrades", () =>
        {
            var count = 0;

            foreach (var item in Inventory.GetItemsOfType<DeploymentCard>())
            {
                var req = GetRequirements(item);
                if (req != null && item.count >= req.cardsNeeded)
                    count++;
            }

            return count;
        }, "PvPMissionAlerts");

        CallToActionManager.RegisterCounter("PerksWithUpgrades", () =>
		{
			var count = 0;

			foreach (var item in Inventory.GetItemsOfType<GearCard>())
			{
				var req = GetRequirements(item);
				if (req != null && item.count >= req.cardsNeeded)
					count++;
			}

			return count;
		}, "PvPMissionAlerts");
    }

	/// <summary>
	/// Union keeps the first occurrence in list order, so ordering follows weaponBlueprintCards,
	/// then gearCards, and so on; a null list would make Union throw.
	/// </summary>
	private List<Card> CombineCardLists(params List<Card>[] cardLists)
	{
		var ret = new List<Card>();
		foreach (var cl in cardLists)
		{
			ret = ret.Union(cl).ToList();
		}
		return ret;
	}

    /// <summary>
    /// TimeSpan normalises overflowing minutes, so 4 hours and 90 minutes gives 5:30:00.
    /// </summary>
    public TimeSpan FreeCrateDelay
    {
        get
        {
            return new TimeSpan(ServerData.FreeCrateDelayHours, ServerData.FreeCrateDelayMinutes, 0);
        }
    }

    public TimeSpan BaseCrateDelay
    {
        get
        {
            return new TimeSpan(ServerData.BaseCrateDelayHours, ServerData.BaseCrateDelayMinutes, 0);
        }
    }

    public TimeSpan ChallengeCrateDelay
    {
        get
        {
            return new TimeSpan(ServerData.ChallengeCrateDelayHours, ServerData.ChallengeCrateDelayMinutes, 0);
        }
    }

	/// <summary>
	/// Exists only to touch `instance` and trigger the lazy bundle load.
	/// </summary>
	public static void LoadInstance()
	{
		if (instance == null)
		{
		}
	}

	/// <summary>
	/// Returns null for an unknown name instead of throwing.
	/// </summary>
	public static Card GetCard(string name)
	{
		Card card = null;
		instance.m_Cards.TryGetValue(name, out card);
		return card;
	}

    /// <summary>
    /// Linear scan over all cards, returning the first whose JsonName matches, or null.
    /// </summary>
    public static Card GetCardFromJsonName(string jsonName)
    {
        return instance.cards.FirstOrDefault(x => x.JsonName == jsonName);
    }

    /// <summary>
    /// Lazily filters cards by type via `as` cast; the query runs each time it is enumerated.
    /// </summary>
    public static IEnumerable<T> GetCardOfType<T>() where T : Card
	{
		return instance.cards.Select(c => c as T).Where(c => c != null);
	}

    public static IEnumerable<T> GetCollectibleCardsOfType<T>() where T : Card
    {
        return GetCardOfType<T>().Where(card => !card.HideFromUsers);
    }

	public static Crate GetCrate(string name)
	{
		Crate chest = null;
		instance.m_Chests.TryGetValue(name, out chest);
		return chest;
	}

	/// <summary>
	/// Rarities outside the four handled ones get white.
	/// </summary>
	public static Color GetRarityColor(ItemRarity rarity)
	{
		switch (rarity) {
		case ItemRarity.Common:			return instance.commonItemInfo.color;
		case ItemRarity.Rare:			return instance.rareItemInfo.color;
		case ItemRarity.Epic:			return instance.epicItemInfo.color;
		case ItemRarity.Legendary:		return instance.legendaryItemInfo.color;
		default:						return Color.white;
		}
	}
    
    public static string GetRarityString(ItemRarity rarity)
    {
		switch (rarity) {
		// Placeholders are expanded through the localization helper; an unhandled rarity returns
		// the fixed text "NO RARITY" without localization.
		case ItemRarity.Common:			return TextLocalizationHelper.ExpandLocPlaceholders("$[1513:COMMON]");
		case ItemRarity.Rare:			return TextLocalizationHelper.ExpandLocPlaceholders("$[1514:RARE]");
		case ItemRarity.Epic:			return TextLocalizationHelper.ExpandLocPlaceholders("$[1515:EPIC]");
		case ItemRarity.Legendary:		return TextLocalizationHelper.ExpandLocPlaceholders("$[1516:LEGENDARY]");
		default:						return "NO RARITY";
		}
    }

	public static Color GetGunBlueprintCurrencyIconColor(Gun g)
	{
		// Rarity comes from the gun's blueprint server data, not from the gun itself.
		ItemRarity rarity = g.GetBluePrint().ServerData.Rarity;
		return GetRarityColor(rarity);
	}

	public static Sprite GetCardBackingImage(ItemRarity rarity)
	{
		switch (rarity) {
		case ItemRarity.Common:			return instance.commonItemInfo.cardBackingImage;
		case ItemRarity.Rare:			return instance.rareItemInfo.cardBackingImage;
		case ItemRarity.Epic:			return instance.epicItemInfo.cardBackingImage;
		case ItemRarity.Legendary:		return instance.legendaryItemInfo.cardBackingImage;
		default:						return null;
		}
	}

	/// <summary>
	/// Returns null when the level is at or past the rarity's max level, or when the rarity is
	/// unhandled.
	/// </summary>
	public static ItemLevelRequirements GetRequirements(Card card, int level)
	{
		switch (card.ServerData.Rarity) {
		case ItemRarity.Common:			return instance.commonItemInfo.GetRequirements(level);
		case ItemRarity.Rare:			return instance.rareItemInfo.GetRequirements(level);
		case ItemRarity.Epic:			return instance.epicItemInfo.GetRequirements(level);
		case ItemRarity.Legendary:		return instance.legendaryItemInfo.GetRequirements(level);
		default:						return null;
		}
	}

	public static ItemLevelRequirements GetRequirements(Inventory.Item card)
	{
		// Uses the item's current level, so the result is the requirement row indexed by that
		// level.
		return GetRequirements(card.baseCard, card.level);
	}

	public static int GetMaxLevel(Card card)
	{
		switch (card.ServerData.Rarity) {
		case ItemRarity.Common:			return instance.commonItemInfo.MaxLevel();
		case ItemRarity.Rare:			return instance.rareItemInfo.MaxLevel();
		case ItemRarity.Epic:			return instance.epicItemInfo.MaxLevel();
		case ItemRarity.Legendary:		return instance.legendaryItemInfo.MaxLevel();
		default:						return 0;
		}
	}

	public static Crate GetRecommendedShopCrate(Card card)
	{
		// The crate set depends on the player's cached tier; null is returned when the set is
		// missing or the rarity is unhandled.
		TierDatabase.ShopCrateSet set = TierDatabase.Main.GetTierData(RemoteApi.cache.tier).ShopCrates;
		if (set != null)
		{
			switch (card.ServerData.Rarity)
			{
			case ItemRarity.Common: return set.commonCrate;
			case ItemRarity.Rare: return set.rareCrate;
			case ItemRarity.Epic: return set.epicCrate;
			case ItemRarity.Legendary: return set.legendaryCrate;
			}
		}
		return null;
	}

	[Serializable]
	public class ItemLevelRequirements
	{
		public int cardsNeeded;
		public int softCurrencyCost;
		public int xpReward;

        public static explicit operator PriceBundle(ItemLevelRequirements reqs)
        {
            // Maps softCurrencyCost to the first argument and cardsNeeded to the third, with 0 in
            // between.
            return new PriceBundle((int)reqs.softCurrencyCost, 0, reqs.cardsNeeded);
        }
	}

	[Serializable]
	public class RarityInfo
	{
		public ItemRarity rarity;
		public Color color;
		public Sprite cardBackingImage;
		public ItemLevelRequirements[] requirements;

		/// <summary>
		/// One requirement row per level, so a table of 5 rows gives max level 5.
		/// </summary>
		public int MaxLevel() 
		{
			return requirements.Length;
		}

		public ItemLevelRequirements GetRequirements(int level)
		{
			// With 5 rows, level 5 returns null and level -1 is clamped to row 0.
			if (level >= MaxLevel()) {
				return null;
			}
			return requirements[Mathf.Max(level, 0)];
		}
	}

	[Serializable]
	public class PlayerLevelInfo
	{
		public int xpNeeded;
		public float sniperHitPoints;
		public float mainBaseHitPoints;
		public float subBaseHitPoints;
	}

	[Serializable]
	public class NationalityInfo
	{
		public SocialManager.ENationality nationality;
		public Sprite flag;
	}

	/// <summary>
	/// Filled in OnEnable; they stay null on a copy that skipped initialisation.
	/// </summary>
	Dictionary<string, Card> m_Cards;
	Dictionary<string, Crate> m_Chests;

	private Dictionary<SocialManager.ENationality, NationalityInfo> m_NationalityLookup;

	public int GetPlayerXpNeeded(int level)
	{
		// Converts a 1-based level to an index clamped to the list: levels 0 and 1 both read
		// XP[0], and any level past Count reuses the last entry.
		level = Mathf.Clamp(level - 1, 0, ServerData.XP.Count - 1);
		return ServerData.XP[level];
	}

	/// <summary>
	/// Player max level from the server XP table, separate from the static per-card
	/// GetMaxLevel(Card).
	/// </summary>
	public int GetMaxLevel()
	{
		return ServerData.XP.Count;
	}

	public int GetPlayerHitPoints(int level)
	{
        // Same 1-based clamped mapping as GetPlayerXpNeeded.
        level = Mathf.Clamp(level - 1, 0, ServerData.PlayerHP.Count - 1);
		return ServerData.PlayerHP[level];
	}

	public int GetMainBaseHitPoints(int level)
    {
		// Same 1-based clamped mapping, applied to the MainOutpost list.
		level = Mathf.Clamp(level - 1, 0, ServerData.MainOutpost.Count - 1);
		return ServerData.MainOutpost[level];
	}

	public int GetSubBaseHitPoints(int level)
	{
		// Same 1-based clamped mapping, applied to the SubOutpost list.
		level = Mathf.Clamp(level - 1, 0, ServerData.SubOutpost.Count - 1);
        return ServerData.SubOutpost[level];
	}

	public Sprite GetFlag(SocialManager.ENationality nationality)
	{
		NationalityInfo v;
		// Nationalities without an entry in the nationalities array return null.
		if(m_NationalityLookup.TryGetValue(nationality, out v))
		{
			return v.flag;
		}

		return null;
	}
}
