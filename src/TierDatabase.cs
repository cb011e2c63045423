/*
 * Holds per-tier PvP configuration as a ScriptableObject that is loaded from an asset bundle and
 * reached through the static Main accessor. On enable, each tier's cached server entry is cleared
 * and its crate lists are bound to save-data keys, so reward crates are drawn in rotation from
 * persisted indices. Tier numbers are 1-based and clamped into range on lookup. Medal thresholds
 * and rewards come from server data matched to a tier by name, while gates, guns and crates come
 * from the serialized asset.
 */
using AssetBundles;
using HfxLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class TierDatabase : ScriptableObject
{
    /// <summary>
    /// Save-data keys for the rotation index of each crate list; OnEnable gives every tier these
    /// same keys, so a list's rotation position is shared across tiers.
    /// </summary>
    const string k_DelayedCrateIndex = "Delayed Crate Index";
    const string k_FreeCrateIndex = "Free Crate Index";
    const string k_BaseCrateIndex = "Base Crate Index";
    const string k_DroneCrateIndex = "Drone Crate Index";
    const string k_ChallengeCrateIndex = "Challenge Crate Index";

    public enum EMedalGate
    {
        None,
        BlackOps,
        PrimarySniper,
        Shotgun,
        Assault,
        FreeCrates,
        ChallengeCrates,
        Leaderboards,
        DailyDrone,
        Gear,
        Count
    }

    [Serializable]
    public class CrateList
    {
        /// <summary>
        /// Save-data key of this list's rotation index, set by TierData.Init rather than
        /// serialized; GetCrate reads it, so Init must run before any crate is drawn.
        /// </summary>
        [NonSerialized]
        public string key;

        public List<Crate> list = new List<Crate>();

        /// <summary>
        /// Returns the crate at the saved index wrapped by the list length, or null for a null or
        /// empty list. With three crates and a saved value of 7 it returns list[1] and, when
        /// incrementIndex is true, stores 2 so the next call yields list[2].
        /// </summary>
        public Crate GetCrate(bool incrementIndex)
        {
            if (null == list || 0 == list.Count)
            {
                return null;
            }

            int index = SaveData.Instance.GetInt(key) % list.Count;

            Crate crate = list[index];

            if (incrementIndex)
            {
                ++index;
                SaveData.Instance.SetInt(key, index);
            }

            return crate;
        }
    }

    [Serializable]
    public class ShopCrateSet
    {
        public Crate commonCrate;
        public Crate rareCrate;
        public Crate epicCrate;
        public Crate legendaryCrate;
    }

    [Serializable]
    public class TierData
    {
        public string TierName;

        [FormerlySerializedAs("TrophyThreshold"), Tooltip("- OBSOLETE - ONLY USED TO EXPORT JSON DATA")]
        public int MedalThreshold;                  // How many trophies until promoted to the next tier

        [FormerlySerializedAs("MinTrophies"), Tooltip("- OBSOLETE - ONLY USED TO EXPORT JSON DATA")]
        public int MinMedals;                       // Minimum trophies a player needs to be here

        public MultiplayerMissionData MissionData;
        public List<MPTrainingAI> Bots;

        public List<Gun> Guns;

        [Tooltip("Reward crates for winning a PvP match")]
        public CrateList CrateRewards;

        [Tooltip("Free crates given every few hours")]
        public CrateList FreeCrates;

        [Tooltip("Rewards for base destruction")]
        public CrateList BaseDestructionCrateRewards;

        [Tooltip("Rewards for drone missions")]
        public CrateList DroneCrateRewards;

        [Tooltip("Rewards for challenge missions")]
        public CrateList ChallengeCrateRewards;

        [Tooltip("Crates to show in the shop")]
        public ShopCrateSet ShopCrates;

        [FormerlySerializedAs("BaseTrophyReward"), Tooltip("- OBSOLETE - ONLY USED TO EXPORT JSON DATA")]
        public int BaseMedalReward;

        [FormerlySerializedAs("TrophyVariance"), Tooltip("- OBSOLETE - ONLY USED TO EXPORT JSON DATA")]
        public int MedalVariance;

        [Tooltip("- OBSOLETE - Reward for winning in PVP")]
        public int SoftCurrencyReward;

        [Tooltip("- JSON - Time looking for a match within a threshold")]
        public float ThresholdTime;

        [Tooltip("- JSON - Acceptable trophy variance, increasing after each <ThresholdTime> seconds")]
        public float[] trophyThresholds;

        [Tooltip("- JSON - Minimum waiting time before a bot is elected")]
        public float MinimumBotTime;

        [Tooltip("- JSON - Maximum waiting time before a bot is elected")]
        public float MaximumBotTime;

        [Tooltip("- JSON - theoretical max range for medal difference")]
        public int R = 100;

        /// <summary>
        /// Every distinct non-null crate from all reward lists and the shop set, rebuilt by Init.
        /// </summary>
        [NonSerialized]
        public List<Crate> CrateSet;

        public void Init(string rewards, string free, string baseDestruction, string drones, string challenge)
        {
            // Concat order keeps the first occurrence of each crate, and nulls such as unset shop
            // slots are dropped after Distinct.
            CrateSet = CrateRewards.list.Concat(FreeCrates.list).
                                         Concat(BaseDestructionCrateRewards.list).
                                         Concat(DroneCrateRewards.list).
                                         Concat(ChallengeCrateRewards.list).
                                         Concat(new Crate[] { ShopCrates.commonCrate, ShopCrates.rareCrate, ShopCrates.epicCrate, ShopCrates.legendaryCrate }).
                                         Distinct().
                                         Where(c => c != null).
                                         ToList();

            CrateRewards.key = rewards;
            FreeCrates.key = free;
            BaseDestructionCrateRewards.key = baseDestruction;
            DroneCrateRewards.key = drones;
            ChallengeCrateRewards.key = challenge;
        }

        /// <summary>
        /// Cached server entry for this tier; null means not yet found, and RefreshServerData
        /// resets it so the next ServerData read searches again.
        /// </summary>
        private TierDatabaseServerData ServerDataEntry;
        public void RefreshServerData()
        {
            ServerDataEntry = null;
        }

        public TierDatabaseServerData ServerData {
        
            get
            {
                // Finds this tier's 1-based position by comparing names against every tier in Main
                // and takes the server list entry one below it. The loop does not stop at a match,
                // so with duplicate names the last one wins; with no match the entry stays null
                // and is searched again on the next read.
                if (ServerDataEntry == null)
                {
                    // we do not know which index the entry is stored as
                    // perform a TierName search instead of index based search

                    for (int i = 1; i <= TierDatabase.Main.GetMaxTier(); i++)
                    {
                        TierData tierData = TierDatabase.Main.GetTierData(i);
                        if (tierData.TierName == TierName)
                        {
                            int index = i - 1;
                            ServerDataEntry = TierDatabaseServerDataList.Instance.Data[index];
                        }
                            
                    }
                
                }

                return ServerDataEntry;
            }
        }
    }


    [Serializable]
    public class MedalGateThreshold
    {
        public EMedalGate type;
        public int threshold;
        public string titleString;
        public string messageString;
    }

    [SerializeField]
    List<TierData> Tiers;

    [SerializeField]
    List<MedalGateThreshold> MedalGates;

    [FormerlySerializedAs("maxTrophies")]
    public int maxMedals;

    [Tooltip("This crate will be returned as a default in cases when no crate would be returned for any reason.")]
    public Crate PlaceholderReward;

    private static TierDatabase _main;
    /// <summary>
    /// Lazily fetches the asset from the pvp asset bundle and caches it once found; until that
    /// bundle entry is loaded it logs an error and returns null.
    /// </summary>
    public static TierDatabase Main
    {
        get
        {
            if (_main == null)
            {
                if (AssetBundleDatabase.Instance.IsLoaded("database_pvp", "Assets/Resources/InitialPayload/database_pvp/_TierDatabase.asset"))
                {
                    _main = (TierDatabase)AssetBundleDatabase.Instance.Get("database_pvp", "Assets/Resources/InitialPayload/database_pvp/_TierDatabase.asset");
                }
                else
                {
                    Debug.LogError("TierDatabase.Main has been called before being loaded by AssetBundleDatabase. This will crash.");
                }
            }
            return _main;
        }
    }

    /// <summary>
    /// Clears only the static cache, so the next Main read fetches the asset again.
    /// </summary>
    public void Destroy() { _main = null; }

    public static string GetTierTitleString(int tier)
    {
        return String.Format(TextLocalizationHelper.ExpandLocPlaceholders("$[741:PVP_Tier - ARENA]"), tier);
    }

    /// <summary>
    /// Server caches are cleared before the crate lists get their keys; both loops cover every
    /// tier.
    /// </summary>
    void OnEnable()
    {
        RefreshServerData(this);

        foreach (TierData t in Tiers)
        {
            t.Init(k_DelayedCrateIndex, k_FreeCrateIndex, k_BaseCrateIndex, k_DroneCrateIndex, k_ChallengeCrateIndex);
        }
    }

    public TierData GetTierData(int tier)
    {
        // Tier 0 or lower maps to the first tier and anything above the count maps to the last, so
        // lookups stay in range while the list is non-empty.
        int index = Mathf.Clamp(tier - 1, 0, Tiers.Count - 1);
        return Tiers[index];
    }

    public int GetTierRequirement(Gun g)
    {
        // Returns the 1-based number of the first tier listing the gun, or 0 when no tier lists
        // it.
        int result = 0;

        for (int i = 0; i < Tiers.Count; ++i)
        {
            TierData td = Tiers[i];

            if (td.Guns.Contains(g))
            {
                result = i + 1;  // Tiers aren't 0-indexed
                break;
            }
        }

        return result;
    }

    public int GetTierRequirement(Card c)
    {
        return c.ServerData.Tier;
    }

    public int GetMedalsNeeded(int tier)
    {
        // Reads the threshold stored on the next tier; at the top tier the clamp in GetTierData
        // returns the top tier's own threshold.
        return GetTierData(tier + 1).ServerData.MedalThreshold;
    }

    /// <summary>
    /// Uses the Elo expected-score curve: the expectation is 1/(1+10^((his-my)/R)), and the change
    /// is twice the base reward times the actual result minus that expectation, plus the variance.
    /// With equal medals the expectation is 0.5, so a win gives base+variance and a loss gives
    /// variance-base; the int cast truncates toward zero.
    /// </summary>
    public int MedalsEarned(int myMedals, int hisMedals, int myTier, bool iWon)
    {
        float fBaseMedalReward = GetTierData(myTier).ServerData.BaseMedalReward;
        int iMedalVariance = GetTierData(myTier).ServerData.MedalVariance;
        float t = (hisMedals - myMedals) / (float)GetTierData(myTier).ServerData.R;
        float twoToT = (1.0f + Mathf.Pow(10, t));
        float medals = 2.0f * fBaseMedalReward * ((iWon ? 1.0f : 0.0f) - 1.0f / twoToT) + iMedalVariance;
        int result = (int)(medals);
        return result;
    }

    public int GetMedalsWagered(int playerMedals, int opponentMedals, int tier)
    {
        // The wager is the loss outcome, which is negative unless the variance outweighs the
        // reward at stake.
        return MedalsEarned(playerMedals, opponentMedals, tier, false);
    }

    public int GetMatchupBonus(int ante) { return 0; }

    public int GetMaxTier() { return Tiers.Count; }

    /// <summary>
    /// The first gate of the given type wins; a missing gate reads as a threshold of 0.
    /// </summary>
    public int GetMedalsNeededForGate(EMedalGate type)
    {
        foreach (var gate in MedalGates)
        {
            if (gate.type == type)
            {
                return gate.threshold;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns null when no gate of that type is configured.
    /// </summary>
    public MedalGateThreshold GetGateInfo(EMedalGate type)
    {
        foreach (var gate in MedalGates)
        {
            if (gate.type == type)
            {
                return gate;
            }
        }

        return null;
    }

    /// <summary>
    /// Walks the tiers through GetTierData with 1-based numbers so each tier's server cache is
    /// reset.
    /// </summary>
    public void RefreshServerData(TierDatabase tdb)
    {
        for (int i = 1; i <= tdb.GetMaxTier(); i++)
        {
            tdb.GetTierData(i).RefreshServerData();
        }
    }
}
