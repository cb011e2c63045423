using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class for card-like objects (Deployment Card, Item Card, Blueprint,...)
/// </summary>
public class Card : AssetBundleScriptableObject
{
    /// <summary>
    /// Zero-padded formats, e.g. 42 prints as "0042" and "042%".
    /// </summary>
    protected const string DefaultValueFormatString = "{0:0000}";
    protected const string DefaultPercentFormatString = "{0:000}%";

    /// <summary>
    /// This represents a field that holds a stat (ex: max health for a DeploymentCard)
    /// </summary>
    [Serializable]
    public class UpgradableStat
    {
        public string statName;

        public string localizedName;

        /// <summary>
        /// If true, the stat will be formatted into the card's UI description field
        /// </summary>
        [Tooltip("If true, the stat will be formatted into the card's UI description field")]
        public bool displayInDescription;

        /// <summary>
        /// If true, the stat will be formatted into the card's UI stats field
        /// </summary>
        [Tooltip("If true, the stat will be formatted into the card's UI stats field")]
        public bool displayInStats;

        /// <summary>
        /// If true, values will be treated like a fraction of 1.0 and multiplied accordingly
        /// </summary>
        [Tooltip("If true, values will be treated like a fraction of 1.0 and multiplied accordingly")]
        public bool showDpsValue;
        
        /// <summary>
        /// How the stat will be formatted as a string in the description (ex: 0.00); "0" is default.
        /// </summary>
        public string displayFormat = "0";

        /// <summary>
        /// Values for the card level
        /// </summary>
        public List<float> levelValues = new List<float>();

        /// <summary>
        /// Get the level-specific stat value
        /// </summary>
        public float GetValue(int level)
        {
            // Levels are 1-based and clamped down to the last entry, e.g. level 7 with 5 values
            // reads the fifth; a level of 0 or below indexes out of range.
            if( level > levelValues.Count )
            {
                level = levelValues.Count;
            }

            // An empty list always yields 0 for any level.
            return levelValues.Count > 0 ? levelValues[ level - 1 ] : 0;
        }

        public string GetStatName()
        {
            // Falls back to the raw stat name when no localized name is set.
            return string.IsNullOrEmpty(localizedName) ? statName : localizedName;
        }
    }

    /// <summary>
    /// Specific JSON name this card refers to
    /// </summary>
    [Tooltip("Json Reference")]
    public string JsonName;

    [Tooltip("Available server-side")]
    public bool Available;

    [Tooltip("Don't automatically add this card to the MultiplayerDatabase")]
    public bool DontAddToDatabase;

    /// <summary>
    /// The display name for the actual card (ex: Technical)
    /// </summary>
    [Tooltip("Name displayed on the card / Card ID")]
    public string DeploymentName;

    /// <summary>
    /// Use this when you want to be more descriptive, pick a more descriptive name etc
    /// </summary>
    [Tooltip("Subtitle -- alternate or more descriptive name")]
    public string Subtitle;

    /// <summary>
    /// Icon used for the card with no additional info. DO NOT USE IN CODE - this get nullified and converted into a path to cut bundle dependencies.
    /// </summary>
    [Tooltip("Icon used for the card with no additional info. DO NOT USE IN CODE - this get nullified and converted into a path to cut bundle dependencies")]
    public Sprite DeploymentPicture;

    /// <summary>
    /// Path of the deployment picture for the card.
    /// </summary>
    public string DeploymentLink;

    [Tooltip("Card description")]
    [TextArea]
    public string Description;

    /// <summary>
    /// Whether it sits in the player inventory or not.
    /// </summary>
    [Tooltip("Don't keep this card in inventory")]
    public bool UseWhenAcquired;

    /// <summary>
    /// Does users see this card or not.
    /// </summary>
    [Tooltip("Don't show this card in standard collection displays (Keep its existance hidden from players)")]
    public bool HideFromUsers;

    /// <summary>
    /// Associated card to this one.
    /// </summary>
    [Tooltip("Used when a card depends on another card (like drone operator spawning drones")]
    public Card RelatedCard;

    /// <summary>
    /// Stats that can be upgraded on this card.
    /// </summary>
    [Tooltip("- OBSOLETE, VALUE IS PICKED FROM JSON - Upgradable Stats values")]
    public UpgradableStat[] UpgradableStats;
    
    /// <summary>
    /// [NOT USED IN ANY CALCULATIONS IN CODE] Max stack. Solely used for exporting to JSON.
    /// </summary>
    [Tooltip("- ONLY USED FOR EXPORT IN JSON")]
    public int maxStack = 100000; 

    /// <summary>
    /// [NOT USED IN ANY CALCULATIONS IN CODE] Compensation value. Solely used for exporting to JSON.
    /// </summary>
    [Tooltip("- ONLY USED FOR EXPORT IN JSON")]
    public int compensationValue = 5;

    /// <summary>
    /// Defines the rarity of the card
    /// </summary>
    [Tooltip("- OBSOLETE - NOW ONLY USED FOR EXPORT - Card rarity (for drawing from chests)")]
    public ItemRarity rarity;

    /// <summary>
    /// [NOT USED IN ANY CALCULATIONS IN CODE] Unlockable Tier. Now takes data from JSON. This is solely used for exporting to JSON.
    /// </summary>
    [Tooltip("- ONLY USED FOR EXPORT IN JSON")]
    public int Tier;

    /// <summary>
    /// Max level for the card.
    /// </summary>
    public int levelCap;

    /// <summary>
    /// Cached lookup from the server list; null means not yet looked up or not found.
    /// </summary>
    private CardServerData ServerDataEntry;
    /// <summary>
    /// Shared filters for stats shown in the stats field and in the description.
    /// </summary>
    private static Predicate<UpgradableStat> dls = (UpgradableStat s) => s.displayInStats;
    private static Predicate<UpgradableStat> dlt = (UpgradableStat s) => s.displayInDescription;

    /// <summary>
    /// Name of the complete card (Upon making changes of overriding this property, make sure its unique),
    /// There's several places where TypeDisplayName is used for uniqueness.
    /// </summary>
    public virtual string TypeDisplayName
    {
        get { return "Card"; }
    }

    #region json
    /// <summary>
    /// Clears the cache whenever the asset is enabled so stale server data is not reused.
    /// </summary>
    private void OnEnable()
    {
        RefreshServerData();
    } 

    /// <summary>
    /// Clears the cached server data so it gets looked up again from the json cache.
    /// </summary>
    public void RefreshServerData()
    {
        ServerDataEntry = null;
    }

    /// <summary>
    /// Associated json server data for this card, looked up by JsonName and cached until refreshed.
    /// </summary>
    public CardServerData ServerData
    {
        get
        {
            // A failed lookup leaves the cache null, so the search repeats on every access until
            // data appears.
            if(ServerDataEntry == null)
            {
                // UnitCard is tested before DeploymentCard, so subclass data lists win over the
                // base ones.
                if (this is UnitCard)
                {
                    ServerDataEntry = CardServerDataList.Instance.UnitCardData.Find(item => item.Name == JsonName);
                }
                else if (this is DeploymentCard)
                {
                    ServerDataEntry = CardServerDataList.Instance.DeploymentCardData.Find(item => item.Name == JsonName);
                }
                else
                {
                    ServerDataEntry = CardServerDataList.Instance.CardData.Find(item => item.Name == JsonName);
                }
            }
            
            return ServerDataEntry;
        }
    }
    #endregion

    /// <summary>
    /// Gets the stat value as a string
    /// </summary>
    public virtual string GetValueString(UpgradableStat stat, int level)
    {
        return GetValue(stat, level).ToString(stat.displayFormat);
    }

    public virtual string GetValueUpgradeValueString(UpgradableStat stat, int level)
    {
        float currentValue = GetValue(stat, level);
        // The next level is clamped by GetValue, so at the top level the difference is 0 and an
        // empty string is returned.
        float nextValue = GetValue(stat, level + 1);
        float diff = nextValue - currentValue;
        // Positive changes get a leading "+", e.g. 10 to 12 shows "+2" with the default "0"
        // format.
        return !Mathf.Approximately(diff, 0) ? (diff > 0 ? "+" : "") + diff.ToString(stat.displayFormat) : string.Empty;
    }

    /// <summary>
    /// Obtain the stat value for the level
    /// </summary>
    public float GetValue(UpgradableStat stat, int level)
    {
        return stat.GetValue( level );
    }

    public float GetValue(string name, int level)
    {
        // Reads stats from server data, not the serialized UpgradableStats; returns -1 when the
        // name is not found.
        for (int i = 0; i < ServerData.UpgradableStats.Count; i++)
        {
            if(ServerData.UpgradableStats[i].statName == name)
                return GetValue(ServerData.UpgradableStats[i], level);
        }

        return -1f;
    }
    
    /// <summary>
    /// Get the fields to format into the description (or null if you don't want a description)
    /// </summary>
    public virtual List<UpgradableStat> GetDescriptionFieldArguments()
    {
        // Copies into a new list so filtering never touches the server data's own list.
        return new List<UpgradableStat>(ServerData.UpgradableStats).FindAll(dlt);
    }

    /// <summary>
    /// Get the fields to format into the stats (or null if you don't want stats)
    /// </summary>
    public virtual List<UpgradableStat> GetStatsFieldArguments()
    {
        return new List<UpgradableStat>(ServerData.UpgradableStats).FindAll(dls);
    }

    /// <summary>
    /// Can the card level up or not. (ProgressionCard.cs addtionally needs to be checked.)
    /// </summary>
    public virtual bool CanLevelUp
    {
        get { return true; }
    }
    
    /// <summary>
    /// Gets the description for display
    /// </summary>
    public string GetDescription()
    {
        return Description;
    }

    #region Card Pictures

    /// <summary>
    /// Loads the detailed card picture, and by default sets the value to dictionary
    /// (which keeps track of all the images to make sure they only get loaded once)
    /// </summary>
    public Coroutine LoadDeploymentPicture(Action<Sprite> onLoad = null, Action onFail = null)
    {
        // Every successful load also stores the sprite in the shared cache before the caller is
        // told.
        Action<Sprite> caller = (s) =>
        {
            CardDictionary.SetDeployment(this, s);

            if (onLoad != null)
            {
                onLoad(s);
            }
        };

        return CoroutineStarter.Launch(ImageLink.LoadImage("cards_pictures", DeploymentLink, caller, onFail));
    }

    /// <summary>
    /// Gets the cached card picture.
    /// </summary>
    public Sprite GetDeploymentPicture()
    {
        // Returns null until a load has stored a picture for this card.
        Sprite pic = CardDictionary.GetDeployment(this);
        return pic;
    }

    #endregion // Card Pictures

    /// <summary>
    /// Returns self explanatory (ex: Technical (Common)).
    /// </summary>
    public override string ToString()
    {
        // Throws when server data was not found, since Rarity is read from it.
        return string.Format("{0} ({1})", DeploymentName, ServerData.Rarity);
    }

    public virtual void OnReceiveCard(Inventory.Item instance)
    {
    }
}
