using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


/// <summary>
/// This could be used to store not only types of crates, but actual crate instances that go in inventory.
/// </summary>
public class Crate : ScriptableObject
{
    private const string k_CashCardName = "Cash";
    private const string k_GoldCardName = "Gold";

    private const string k_GraphicsPrefabPathFormat = "Assets/Resources/InitialPayload/CratePrefabs/{0}.prefab";
    private const string k_PreviewSpritePathFormat = "Assets/Resources/InitialPayload/CratePrefabs/CratePictures/{0}.png";


    [Tooltip("Json Reference")]
    public string JsonName;
    [Tooltip("If true, this crate won't automatically get added to the MultiplayerDatabase")]
    public bool dontIncludeInCrateDatabase;
    [SerializeField] private string title;
    [SerializeField] private string localizationTitle;
    [Tooltip("The 3D model to display for this crate")][SerializeField] public string graphicsPrefabName;
    public string previewSpriteName;
    public int tier;
    public int unlockHours;
    public int unlockMinutes;
    public int unlockSeconds;
    public int number;
    public int unlockPrice;
    /// <summary> X=minimum amount, Y=maximum amount </summary>
    [Tooltip("X=minimum amount, Y=maximum amount")]
    public Vector2 cashDrops;
    /// <summary> X=minimum amount, Y=maximum amount, Z=chance </summary>
    [Tooltip("X=minimum amount, Y=maximum amount, Z=chance")]
    public Vector3 goldDrops;
    /// <summary> X=Number of cards, Y=Number of types </summary>
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 commonModifiers;
    /// <summary> X=Number of cards, Y=Number of types </summary>
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 rareModifiers;
    /// <summary> X=Number of cards, Y=Number of types </summary>
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 epicModifiers;
    /// <summary> X=Number of cards, Y=Number of types </summary>
    [Tooltip("X=Number of cards, Y=Number of types")]
    public Vector2 legendaryModifiers;
    public int totalCards;
    public List<CardInfo> cards;

    private List<CardInfo>[] sortedCards;
    private List<CardInfo> loadedCards;
    private List<CardInfo> worker = new List<CardInfo>();
    [NonSerialized]
    private CrateServerData ServerDataEntry = null;

    private string _fullGraphicsAssetPath = null;
    private string _fullPreviewsAssetPath = null;
    private string _title;


    /// <summary>
    /// Clears the saved server data, so it can be recalculated the next time it's needed.
    /// The ServerData property should be the only path to recalculate this.
    /// </summary>
    public void RefreshServerData()
    {
        ServerDataEntry = null;
    }

    private void InitServerData()
    {
        loadedCards = new List<CardInfo>();

        foreach (CrateServerData.CardInfo ci in ServerData.cards)
        {
            // Create the Crate.CardInfo.
            var info = new CardInfo()
            {
                card         = MultiplayerDatabase.GetCard(ci.card),
                weightMultiplier = ci.baseWeight,
                weightBias       = ci.weightBias,
                unlockWeight     = ci.unlockWeight,
                guaranteed       = ci.guaranteed
            };

            // If it's valid, that is, if it's successfully found in the multiplayer database, add it to the list - otherwise, it's broken, so don't use it.
            if (info.card != null) { loadedCards.Add(info); }
        }

        // Buckets are indexed by rarity: 0 Common, 1 Rare, 2 Epic, 3 Legendary. RollDrops reads
        // them by these indexes, so the order must stay in step with it.
        sortedCards    = new List<CardInfo>[4];
        sortedCards[0] = loadedCards.Where(c => c.card.ServerData.Rarity == ItemRarity.Common).ToList();
        sortedCards[1] = loadedCards.Where(c => c.card.ServerData.Rarity == ItemRarity.Rare).ToList();
        sortedCards[2] = loadedCards.Where(c => c.card.ServerData.Rarity == ItemRarity.Epic).ToList();
        sortedCards[3] = loadedCards.Where(c => c.card.ServerData.Rarity == ItemRarity.Legendary).ToList();
        foreach (var list in sortedCards)
        {
            // Moves cards with guaranteed > 0 to the front of each bucket. GetCard returns the
            // first guaranteed card it meets, so a guaranteed card ahead of the others is always
            // the one picked. List.Sort is not stable, so the order among cards of the same kind
            // can change.
            list.Sort(delegate(CardInfo a, CardInfo b)
            {
                if ((a.guaranteed > 0) == (b.guaranteed > 0)) return 0;
                if (a.guaranteed <= 0) return 1;
                return -1;
            });
        }
    }


    /// <summary>
    /// Data from the server, which, for now, is the same as the client side data, but could be totally different (in the future) and could even contradict the client side data, so this is where that server data should always be fetched from.  The client's copy of data could theoretically be stale -- the server's isn't.
    /// </summary>
    public CrateServerData ServerData
    {
        get
        {
            if (ServerDataEntry == null)
            {
                // Matched by JsonName, not the asset name. If nothing matches, the cache stays
                // null, so the lookup runs again on every access and every caller gets null.
                ServerDataEntry = CrateServerDataList.Instance.Data.Find(item => item.crateName == JsonName);

                if (ServerDataEntry == null)
                    return null;

                // Builds loadedCards and sortedCards only when a server entry is found. Rolling
                // drops before ServerData has returned non-null leaves sortedCards unset.
                InitServerData();
            }
            return ServerDataEntry;
        }
    }

    /// <summary>
    /// Gets the <see cref="GameObject"/> representation of the crate.
    /// It might return a null value if the asset isn't already loaded in the memory.
    /// It's recommended to call <see cref="LoadGraphicAsset"/> before calling this function.
    /// </summary>
    public GameObject graphicsPrefab
    {
        get
        {
            // Bundle lookups use the lowercased name, while the path keeps the original casing.
            var assetName = graphicsPrefabName.ToLower();

            return AssetBundles.AssetBundleDatabase.Instance.IsLoaded(assetName, graphicsAssetPath)
                ? (GameObject) AssetBundles.AssetBundleDatabase.Instance.Get(assetName, graphicsAssetPath)
                : null;
        }
    }


    /// <summary>
    /// Full VFS path of the graphics <see cref="GameObject"/> stored in the asset bundle.
    /// </summary>
    public string graphicsAssetPath
    {
        get
        {
            // The path is cached on first use. Changing graphicsPrefabName later does not change
            // it until the object is enabled again with an empty cache.
            if (string.IsNullOrEmpty(_fullGraphicsAssetPath))
            {
                _fullGraphicsAssetPath = string.Format(k_GraphicsPrefabPathFormat, graphicsPrefabName);
            }

            return _fullGraphicsAssetPath;
        }
    }


    /// <summary>
    /// Full VFS path of the preview <see cref="Sprite"/> stored in the asset bundle.
    /// </summary>
    public string previewAssetPath
    {
        get
        {
            if (string.IsNullOrEmpty(_fullPreviewsAssetPath))
            {
                _fullPreviewsAssetPath = string.Format(k_PreviewSpritePathFormat, previewSpriteName);
            }

            return _fullPreviewsAssetPath;
        }
    }


    public bool HasTimer
    {
        get
        {
            // Reads the server copy of the unlock time. The serialized unlock fields on this asset
            // are not used here.
            return (ServerData.unlockHours + ServerData.unlockMinutes + ServerData.unlockSeconds) > 0;
        }
    }

 
    public string Title
    {
        get
        {
            // Cached once and never refreshed, so a later change of language keeps the first
            // expanded title.
            if (string.IsNullOrEmpty(_title))
            {
                if (!string.IsNullOrEmpty(localizationTitle))
                {
                    _title = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(localizationTitle);
                }
                else
                {
                    _title = title;
                }
            }

            return _title;
        }
    }


    /// <summary>
    /// Clears the cached server data every time this SO loads
    /// </summary>
    private void OnEnable()
    {
        RefreshServerData();
    }

    /// <summary>
    /// Coroutine that fills instance.rolledDrops. Rarities are rolled rarest first, so commons can
    /// fill whatever count is left.
    /// </summary>
    public IEnumerator RollDrops(CrateInstance instance)
    {
        yield return new WaitForSeconds(0.5f);
        instance.rolledDrops.Clear();
        int count = 0;
        count += Roll(ServerData.legendaryModifiers, instance.rolledDrops, sortedCards[3]);
        count += Roll(ServerData.epicModifiers, instance.rolledDrops, sortedCards[2]);
        count += Roll(ServerData.rareModifiers, instance.rolledDrops, sortedCards[1]);
        // This writes into the shared server data. With totalCards 10 and 3 rarer cards rolled,
        // the common count becomes 7. Because Roll takes chance from x, the value is used as a
        // card count and not as a probability.
        ServerData.commonModifiers.x = ServerData.totalCards - count;
        count += Roll(ServerData.commonModifiers, instance.rolledDrops, sortedCards[0]);
        // If rolling fell short, the shortfall is added to the last drop rolled. If nothing was
        // rolled at all, the shortfall is lost.
        if (count < ServerData.totalCards)
        {
            Inventory.Item card = instance.rolledDrops.LastOrDefault();
            if (card != null) card.count += (ServerData.totalCards - count);
        }
        // Sorts drops by ascending rarity enum value. Cash and gold are inserted after this, so
        // they stay at index 0 and 1.
        instance.rolledDrops.Sort(delegate(Inventory.Item a, Inventory.Item b)
        {
            return (int)a.baseCard.rarity - (int)b.baseCard.rarity;
        });

        // Always drop cash.
        var cash = MultiplayerDatabase.GetCard(k_CashCardName);
        Inventory.Item item = new Inventory.Item(cash);
        // The float Range is truncated to int, so cashDrops.y itself is almost never reached. A
        // result of 0 drops no cash.
        item.count = (int)UnityEngine.Random.Range(ServerData.cashDrops.x, ServerData.cashDrops.y);
        if (item.count > 0) instance.rolledDrops.Insert(0, item);

        // Gold can drop randomly. 
        var gold = UnityEngine.Random.value <= ServerData.goldDrops.z;
        if (gold)
        {
            var goldCard = MultiplayerDatabase.GetCard(k_GoldCardName);
            item = new Inventory.Item(goldCard);
            item.count = (int)UnityEngine.Random.Range(ServerData.goldDrops.x, ServerData.goldDrops.y);
            // Gold goes at index 1 so it sits right after cash. If cash was skipped, gold ends up
            // at index 1 after the first card.
            if (item.count > 0) instance.rolledDrops.Insert(1, item);
        }
    }
    /// <summary>
    /// Normalizes selection weights. Owned cards get a weight inversely proportional to how many
    /// have been acquired, then weightMultiplier is applied and weightBias added. Unowned cards use
    /// unlockWeight. Example: acquired counts 1 and 3 give a total of 4, so raw weights are 4 and
    /// 1.33, normalized to 0.75 and 0.25.
    /// </summary>
    private void UpdateWeights(List<CardInfo> cards)
    {
        float total = 0f;
        foreach (CardInfo card in cards)
        {
            Inventory.Item realCard = Inventory.GetCard(card.card);
            if (realCard != null)
            {
                card.totalAcquired = realCard.totalAcquiredHistory;
                total += card.totalAcquired;
            }
            else
            {
                card.totalAcquired = 0;
            }
        }
        float sumWeight = 0;
        foreach (CardInfo card in cards)
        {
            if (card.totalAcquired == 0)
                card.modifiedWeight = 0;
            else
                card.modifiedWeight = total / card.totalAcquired;
            sumWeight += card.modifiedWeight;
        }
        // If no card is owned, sumWeight is 0, so this division is skipped.
        if (sumWeight > 0)
            foreach (CardInfo card in cards)
                card.modifiedWeight /= sumWeight;
        sumWeight = 0;
        foreach (CardInfo card in cards)
        {
            if (card.totalAcquired > 0)
            {
                card.modifiedWeight *= card.weightMultiplier;
                card.modifiedWeight += card.weightBias;
            }
            else
            {
                card.modifiedWeight = card.unlockWeight;
            }
            sumWeight += card.modifiedWeight;
        }
        // If every final weight is 0, this divides by zero and every weight becomes NaN. GetCard
        // then falls back to the first card.
        foreach (CardInfo card in cards)
            card.modifiedWeight /= sumWeight;
    }
    private CardInfo GetCard(List<CardInfo> cards)
    {
        float select = UnityEngine.Random.value;
        float total = 0;
        foreach (CardInfo card in cards)
        {
            total += card.modifiedWeight;
            // A guaranteed card is returned as soon as the loop reaches it, whatever the random
            // value.
            if (total >= select || card.guaranteed > 0) return card;
        }
        // Fallback for when rounding or NaN weights keep the running total below select.
        return cards[0];
    }
    /// <summary>
    /// modifiers.x sets how many cards are drawn and modifiers.y how many distinct types. Each
    /// whole unit always counts, and a fractional remainder counts with that probability. Example:
    /// x = 2.5 gives 2 cards plus one more with a 50% chance. Returns the number of cards, not of
    /// list entries.
    /// </summary>
    private int Roll(Vector2 modifiers, List<Inventory.Item> dropList, List<CardInfo> cards)
    {
        if (cards.Count == 0) return 0;

        float chance = modifiers.x;
        float chanceFalloff = modifiers.y;
        int card = 0;
        int type = 0;
        for (; chance > 0; chance--)
        {
            if (UnityEngine.Random.value <= chance) card++;
        }
        if (card == 0) return card;
        for (; chanceFalloff > 0; chanceFalloff--)
        {
            // The number of types is capped by both the number of cards and the size of the card
            // pool.
            if (type >= card || type >= cards.Count) break;
            if (UnityEngine.Random.value <= chanceFalloff) type++;
        }
        worker.Clear();
        // worker is a copy of the pool, so chosen types can be removed without changing
        // sortedCards.
        foreach (CardInfo c in cards) worker.Add(c);
        int remaining = card;
        if (type > 1)
        {
            for (int i = 1; i < type; i++)
            {
                if (remaining <= 0) break;
                UpdateWeights(worker);
                CardInfo c = GetCard(worker);
                // Range(int, int) excludes the upper bound, which leaves at least one card for
                // each remaining type. A guaranteed count can be larger than remaining, so the
                // totals may go over the rolled count.
                int copies = c.guaranteed <= 0 ? UnityEngine.Random.Range(1, remaining - type + i) : c.guaranteed;
                dropList.Add(new Inventory.Item(c.card) { count = copies });
                remaining -= copies;
                worker.Remove(c);
            }
        }
        if (remaining > 0)
        {
            UpdateWeights(worker);
            CardInfo c = GetCard(worker);
            // When the last type is guaranteed, its fixed count replaces whatever remains.
            dropList.Add(new Inventory.Item(c.card) { count = (c.guaranteed <= 0 ? remaining : c.guaranteed) });
        }

        return card;
    }

    public TimeSpan GetUnlockTime()
    {
        return new TimeSpan(ServerData.unlockHours, ServerData.unlockMinutes, ServerData.unlockSeconds);
    }

    /// <summary>
    /// Coroutine that loads the preview <see cref="Sprite"/> texture either from the memory
    /// or from the asset bundle asynchronously.
    /// </summary>
    /// <param name="onLoad">Event for when the sprite is loaded.</param>
    /// <param name="onFail">Event for when the sprite fails to be loaded.</param>
    public Coroutine LoadPreview(Action<Sprite> onLoad, Action onFail = null)
    {
        return SpriteDictionary.LoadSprite(this, "crate_pictures", previewAssetPath, onLoad, onFail);
    }

    /// <summary>
    /// Preloads the <see cref="GameObject"/> so the rendering is instantaneous when the perspective changes.
    /// </summary>
    public void LoadGraphicAsset()
    {
        var assetName = graphicsPrefabName.ToLower();

        if (AssetBundles.AssetBundleDatabase.Instance.IsLoaded(assetName, graphicsAssetPath) == false)
        {
            AssetBundles.AssetBundleDatabase.Instance.LoadAsset(
                assetName, 
                graphicsAssetPath, 
                AssetBundles.AssetBundleDatabase.Type.GameObject,
                false,
                false,
                string.Empty);
        }
    }

    public void UnloadGraphicAsset()
    {
        var assetName = graphicsPrefabName.ToLower();

        if (AssetBundles.AssetBundleDatabase.Instance.IsLoaded(assetName, graphicsAssetPath))
        {
            AssetBundles.AssetBundleDatabase.Instance.UnloadBundle(assetName, true);
        }
    }

    public Transform InstantiateGraphicPrefab(Transform parent)
    {
        Transform graphicsTransform = null;

        // Returns null if the prefab is not loaded yet. LoadGraphicAsset must run and finish
        // first.
        if (graphicsPrefab != null)
        {
            var g = (GameObject) UnityEngine.Object.Instantiate(graphicsPrefab, Vector3.zero, Quaternion.identity);

            // Allows the crates to hang or sit above either the top or bottom box, instead of both at the same place.
            Transform[] t = g.GetComponentsInChildren<Transform>();
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i].name == "Hlpr_Root")
                    graphicsTransform = t[i];
            }      

            // Don't use transform x,y,z-- wind up w/ multiple errors. Instead use SetParent.
            graphicsTransform.SetParent(parent, false);

            // Some crates go lower than others. Only affects those crates that have the CratePrefabOffset scripts.
            CratePrefabOffset offset = g.GetComponent<CratePrefabOffset>();
            if (offset != null)
            { 
                offset.OffsetRoot(parent, graphicsTransform);
            }    

            // The clone is destroyed once its helper root has been moved under parent. Only that
            // subtree stays.
            UnityEngine.Object.Destroy(g);
        }
        return graphicsTransform;
    }

    [Serializable]
    public class CardInfo
    {
        public Card card;
        public float weightMultiplier;
        public float weightBias;
        public float unlockWeight;
        public int guaranteed;
        [NonSerialized]
        public float modifiedWeight;
        [NonSerialized]
        public int totalAcquired;
    }
}
