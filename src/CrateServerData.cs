/*
 * Holds crate definitions as JSON-ready records. CrateServerDataList is a singleton rebuilt by
 * JsonUtility when InitFromJson gets text for the "crates" key, and
 * RegisterDataOrIntializeFromSource wires that handler to the remote API. Destroy deregisters it
 * and clears the instance. A CrateServerData built from a Crate copies the unlock timer, price,
 * drop ranges and per-rarity modifier counts, and it turns each card entry into a plain CardInfo
 * that holds the card's name instead of a reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CrateServerDataList : ISingleton
{
    #region Singleton contract
	public void Destroy()
	{
		SniperRemote.Client.RemoteApi.DeregisterInitHandler("crates");
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
    #endregion

    public List<CrateServerData> Data = null;
    private static CrateServerDataList _Instance = null;

    public static CrateServerDataList Instance
    {
        get
        {
            return _Instance;
        }
    }

    public static void InitFromJson(string jsonData)
    {
        // Each call swaps in a new object, so earlier references keep the old list.
        _Instance = JsonUtility.FromJson<CrateServerDataList>(jsonData);
        SingletonList.Add(_Instance);
    }

    public static void RegisterDataOrIntializeFromSource()
    {
        #region Prod classic method
        SniperRemote.Client.RemoteApi.RegisterInitHandler("crates", InitFromJson);
        #endregion

    }
}

[Serializable]
public class CrateServerData
{
    public string crateName;
    public int tier;
    public int unlockHours;
    public int unlockMinutes;
    public int unlockSeconds;
    public int unlockPrice;

    [Tooltip("X=minimum amount, Y=maximum amount")]
    public Vector2 cashDrops;

    [Tooltip("X=minimum amount, Y=maximum amount, Z=chance")]
    public Vector3 goldDrops;

    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 commonModifiers;
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 rareModifiers;
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 epicModifiers;
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 legendaryModifiers;

    public int totalCards;

    [Serializable]
    public class CardInfo
    {
        public string card;
        /// <summary>
        /// Copied from the crate entry's weightMultiplier, so this JSON field name differs from the
        /// source field.
        /// </summary>
        public float baseWeight;
        public float weightBias;
        public float unlockWeight;
        public int guaranteed;
    }

    public List<CardInfo> cards;
    public CrateServerData()
    {
    }

    public CrateServerData(Crate c)
    {
        crateName = c.JsonName;
        tier = c.tier;
        unlockHours = c.unlockHours;
        unlockMinutes = c.unlockMinutes;
        unlockSeconds = c.unlockSeconds;
        unlockPrice = c.unlockPrice;
        cashDrops = c.cashDrops;
        goldDrops = c.goldDrops;
        commonModifiers = c.commonModifiers;
        rareModifiers = c.rareModifiers;
        epicModifiers = c.epicModifiers;
        legendaryModifiers = c.legendaryModifiers;
        totalCards = c.totalCards;
        // Starts a new list, so the record never shares the crate's list.
        cards = new List<CardInfo>();
        foreach (Crate.CardInfo card in c.cards)
        {
            // Empty slots in the crate's card list are skipped rather than written as entries.
            if (card == null)
                continue;
            CardInfo jsonCardInfo = new CardInfo();
            // Stores the name of the referenced card object, e.g. a card asset named "Sniper"
            // becomes "Sniper".
            jsonCardInfo.card = card.card.name;
            jsonCardInfo.baseWeight = card.weightMultiplier;
            jsonCardInfo.weightBias = card.weightBias;
            jsonCardInfo.unlockWeight = card.unlockWeight;
            jsonCardInfo.guaranteed = card.guaranteed;

            cards.Add(jsonCardInfo);
        }
    }
    public static string JSONResourcePath = "json/crates.json";
    public static string JSONRelativeServerPath = "app_data/crates.json";

    public static string JSONPath
    {
        get
        {
            // For example, this gives <dataPath>/Resources/json/crates.json.
            return Application.dataPath + "/Resources/" + JSONResourcePath;
        }
    }

}
