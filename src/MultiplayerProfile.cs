/*
 * Holds the player's multiplayer state: troop decks, gear loadouts, several kinds of reward
 * crates, a daily cap on soft-currency rewards and medal-based tier changes. Create builds the
 * singleton and Initialize sets up empty decks, crate slots, alerts and an inventory hook.
 * LoadProfile then fills that state from the remote cache and local save data, and sets Loaded.
 * Most save calls are skipped until Loaded is true, so loading does not write back half-built
 * state. Crates are timed through TimeManager callbacks keyed by string names, and many callbacks
 * are deferred until TimeManager reports its timers are loaded.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameClient.PersistentData;
using SniperRemote.Client;
using AssetBundles;
using System.Text;

public class MultiplayerProfile : ISingleton
{
   // PlayerProfile Loaded Status
   public bool Loaded;

   // CrateCallbacks
   public delegate void CrateCallback(CrateInstance crate);

   // Crate Providers
   public CrateProvider baseCrateProvider, challengeCrateProvider;

   // Crate Providers and Variables Serialization Keys
   private const string k_CurrentDeckIndex = "PvP Selected Deck";
   private const string k_GearLoadout = "PvP Gear Loadout";
   private const string k_CurrentGearLoadoutIndex = "PvP Selected Loadout";
   private const string k_Crates = "PvP Crate";
   private const string k_CrateCount = "PvP Crate Counter";
   private const string k_DailyCrate = "PvP Free Crate";
   private const string k_FreeCrateTimer = "PvP Free Crate Timer";
   private const string k_BaseCrateCount = "PvP Base Crate Count";
   private const string k_BaseCrateProgress = "PvP Current Base Crate Progress";
   private const string k_BaseCrateTimer = "PvP Base Crate Timer";
   private const string k_ChallengeCrateCount = "PvP Challenge Crate Count";
   private const string k_ChallengeCrateProgress = "PvP Challenge Crate Progress";
   private const string k_ChallengeCrateTimer = "PvP Challenge Crate Timer";
   private const string k_DroneCrate = "Drone Crate";

   // Delayed Crates
   private const int k_MaxDelayedCrates = 4;
   /// <summary>
   /// Lazily reads the running crate counter from save data on first access and caches it in
   /// _crateCount. Every assignment writes through to save data at once, so the persisted counter
   /// never lags the cached one.
   /// </summary>
   private int crateCount
   {
      get
      {
         if (!_crateCount.HasValue)
         {
            _crateCount = SaveData.Instance.GetInt(k_CrateCount);
         }
         return _crateCount.Value;
      }
      set
      {
         _crateCount = value;
         SaveData.Instance.SetInt(k_CrateCount, value);
      }
   }
   private int? _crateCount = null;

   // UI
   public string clan;
   public static MultiplayerProfile Instance;
   public CrateInstance nextFreeCratePlaceHolder;

   // Delayed Crates
   public CrateInstance[] delayedCrates = new CrateInstance[k_MaxDelayedCrates];
   /// <summary>
   /// Counts occupied slots rather than tracking a number, because slots are freed out of order
   /// when crates open. With slots [A, null, B, null] this returns 2.
   /// </summary>
   public int delayedCrateCount
   {
      get
      {
         int delayedCrateCount = 0;

         for (int i = 0; i < k_MaxDelayedCrates; i++)
         {
            if (delayedCrates[i] != null)
            {
               delayedCrateCount++;
            }
         }

         return delayedCrateCount;
      }
   }
   public int maxDelayedCrates
   {
      get
      {
         return k_MaxDelayedCrates;
      }
   }
   public CrateInstance currentDelayedCrateBeingOpened;
   /// <summary>
   /// Slot index chosen by the most recent AddDelayedCrate call, including slots restored by
   /// LoadProfile.
   /// </summary>
   public int lastReceivedDelayedCrateIndex { get; private set; }
   public CrateCallback OnReceivedFreeCrate;
   public CrateCallback OnReceivedDelayedCrate;
   public CrateCallback OnDelayedCrateStartTimer;
   public CrateCallback OnDelayedCrateUnlock;

   // Used for Reward Crate Assets
   public bool currentlyLoadingCrateAsset
   {
      get
      {
         return _loadingCrateAssetCount > 0;
      }
      private set
      {
         if (value)
         {
            _loadingCrateAssetCount++;
         }
         else
         {
            _loadingCrateAssetCount = Mathf.Max(0, _loadingCrateAssetCount - 1);
         }
      }
   }
   private int _loadingCrateAssetCount;

   public int HighestTier
   {
      get
      {
         return RemoteApi.cache.highestTier;
      }
   }

   public int HighestMedals
   {
      get
      {
         return SaveData.Instance.GetInt("highest trophies");
      }
      set
      {
         SaveData.Instance.SetInt("highest trophies", value);
      }
   }

   private int tier
   {
      get
      {
         return RemoteApi.cache.tier;
      }
   }

   public const int k_TroopDeckCount = 3;
   public const int k_GearLoadoutCount = 3;

   public readonly Deck[] troopDecks = new Deck[k_TroopDeckCount];

   public int Medals
   {
      get
      {
         return RemoteApi.cache.medals;
      }
   }
   public int LastTierAdjustment;

   /// <summary>
   /// A positive debugLevel on Sniper.Instance overrides the real profile level. A value of zero or
   /// less falls through to PlayerProfile.
   /// </summary>
   public int level
   {
      get
      {
         if (Sniper.Instance != null && Sniper.Instance.debugLevel > 0)
         {
            return Sniper.Instance.debugLevel;
         }
         else
         {
            return PlayerProfile.Instance.GetLevel();
         }
      }
   }

   public int currentDeckIndex { get; private set; }
   public Deck currentDeck
   {
      get
      {
         return troopDecks[currentDeckIndex];
      }
      // Finds the given deck by reference among troopDecks and persists its index. A deck not held
      // in the array is silently ignored and leaves the selection unchanged.
      set
      {
         for (int i = 0; i < troopDecks.Length; i++)
         {
            if (troopDecks[i] == value)
            {
               currentDeckIndex = i;
               SaveData.Instance.SetInt(k_CurrentDeckIndex, currentDeckIndex);
               break;
            }
         }
      }
   }

   public readonly Deck[] gearLoadouts = new Deck[k_GearLoadoutCount];

   public int currentGearLoadoutIndex { get; private set; }
   public Deck currentGearLoadout
   {
      get
      {
         return gearLoadouts[currentGearLoadoutIndex];
      }
      // Same reference search as currentDeck, applied to gearLoadouts and persisted under the
      // loadout key.
      set
      {
         for (int i = 0; i < gearLoadouts.Length; i++)
         {
            if (gearLoadouts[i] == value)
            {
               currentGearLoadoutIndex = i;
               SaveData.Instance.SetInt(k_CurrentGearLoadoutIndex, currentGearLoadoutIndex);
               break;
            }
         }
      }
   }

   // Reward Crates
   private Stack<CrateInstance> crateQueue;
   /// <summary>
   /// The front of freeCrates, or null when the queue is empty.
   /// </summary>
   public CrateInstance NextFreeCrate
   {
      get
      {
         if (freeCrates.Count == 0) return null;
         return freeCrates.Peek();
      }
   }
   public System.TimeSpan FreeCrateTimer
   {
      get
      {
         return TimeManager.Instance.GetTime(k_FreeCrateTimer);
      }
   }
   public Queue<CrateInstance> freeCrates = new Queue<CrateInstance>();
   public bool RewardCratesQueued { get { return crateQueue.Count > 0; } }

   // Drone Crates
   public CrateInstance currentDroneCrate;
   public bool droneRewardCrateAvailable;

   // Soft Currency
   private int softCurrencyRewardsToday
   {
      get
      {
         if (!_softCurrencyRewardsToday.HasValue)
         {
            _softCurrencyRewardsToday = SaveData.Instance.GetInt(k_DailySoftCurrencyRewardsToday);
         }
         return _softCurrencyRewardsToday.Value;
      }
      set
      {
         _softCurrencyRewardsToday = value;
         SaveData.Instance.SetInt(k_DailySoftCurrencyRewardsToday, value);
      }
   }
   private int? _softCurrencyRewardsToday = null;
   private const string k_DailySoftCurrencyRewardsToday = "Daily Soft Currency Rewards Today";
   private const string k_DailySoftCurrencyRewardsTimer = "Daily Soft Currency Rewards Timer";
   private const int k_MaxDailySoftCurrencyRewards = 20;
   public int lastSoftCurrencyReward { get; private set; }

   StringBuilder stringBuilder = new StringBuilder();

   // Instantiation
   public static MultiplayerProfile Create()
   {
      // Instance is assigned before Initialize runs, so callbacks built during Initialize that use
      // Instance already see this object.
      Instance = new MultiplayerProfile();
      SingletonList.Add(Instance);
      Instance.Initialize();
      return Instance;
   }
   /// <summary>
   /// Drops every crate listener and unregisters the singleton so old subscribers are not called
   /// after teardown.
   /// </summary>
   public void Destroy()
   {
      OnReceivedFreeCrate = null;
      OnReceivedDelayedCrate = null;
      OnDelayedCrateStartTimer = null;
      OnDelayedCrateUnlock = null;

      SingletonList.Remove(Instance);
      Instance = null;
   }
   /// <summary>
   /// Also called again from LoadProfile, so it rebuilds decks, loadouts, crate slots and providers
   /// from scratch each time it runs.
   /// </summary>
   private void Initialize()
   {
      clan = string.Empty;

      for (int i = 0; i < troopDecks.Length; i++)
      {
         // Copies the loop variable so each deck's save callback captures its own index instead of
         // the final value of i.
         int index = i;
         troopDecks[i] = new Deck(() => SaveDeck(index));
      }

      for (int i = 0; i < gearLoadouts.Length; i++)
      {
         int index = i;
         gearLoadouts[i] = new Deck(() => SaveLoadout(index));
      }

      for (int i = 0; i < delayedCrates.Length; i++)
      {
         delayedCrates[i] = null;
         int index = i;
         // One alert per delayed-crate slot, true while that slot holds a crate that is ready to
         // claim.
         CallToActionManager.RegisterAlert(CallToActionKeys.GetDelayedCrateAvailableKey(i), () => delayedCrates[index] != null && delayedCrates[index].ReadyToClaim, "PvPMissionAlerts");
      }

      freeCrates.Clear();

      InitChallengeCrateProvider();
      InitBaseCrateProvider();

      nextFreeCratePlaceHolder = new CrateInstance(MultiplayerDatabase.GetCrate("FreeCratePlaceHolder"));
      nextFreeCratePlaceHolder.key = k_FreeCrateTimer;

      crateQueue = new Stack<CrateInstance>();

      Inventory.Clear();
      // Declared as null first so the lambda can refer to itself and unsubscribe.
      Inventory.ItemCallback onReceivedNewItem = null;
      // Auto-fills decks with newly received cards. A DeploymentCard that deck 0 lacks, while deck
      // 0 has a free slot, is added to every troop deck. Otherwise a GearCard is handled the same
      // way with the gear loadouts. Once both deck 0 and loadout 0 are full, the handler removes
      // itself from Inventory.OnReceivedNewItem.
      onReceivedNewItem = (Inventory.Item i) =>
      {
         bool correctType = i.baseCard is DeploymentCard;
         bool hasEmptySlot = troopDecks.Length > 0;
         bool deckNotFull = troopDecks[0].Count() < Deck.TroopDeckSize;
         bool cardNotInDeck = !troopDecks[0].Contains(i.baseCard);

         if (correctType && hasEmptySlot && deckNotFull && cardNotInDeck)
         {
            for (int k = 0; k < troopDecks.Length; k++)
            {
               // AddCard defaults to save=true, so each deck's save callback runs and SaveDeck
               // sends it to the remote API.
               troopDecks[k].AddCard(i); // autosave
            }
            return;
         }

         correctType = i.baseCard is GearCard;
         hasEmptySlot = gearLoadouts.Length > 0;
         deckNotFull = gearLoadouts[0].Count() < Deck.GearLoadoutSize;
         cardNotInDeck = !gearLoadouts[0].Contains(i.baseCard);

         if (correctType && hasEmptySlot && deckNotFull && cardNotInDeck)
         {
            for (int k = 0; k < gearLoadouts.Length; k++)
            {
               gearLoadouts[k].AddCard(i); // autosave
            }
            return;
         }

         if (troopDecks[0].Count() >= Deck.TroopDeckSize && gearLoadouts[0].Count() >= Deck.GearLoadoutSize)
         {
            Inventory.OnReceivedNewItem -= onReceivedNewItem;
         }
      };
      Inventory.OnReceivedNewItem += onReceivedNewItem;

      // Starting the free-crate timer waits until TimeManager has loaded, since GetFreeCrate
      // relies on StartTimer and SetTimeUpCallback.
      TimeManager.OnTimersLoaded(() =>
      {
         GetFreeCrate(false);
      });
   }

   /// <summary>
   /// Configures the challenge provider. It holds up to 2 crates, uses the delay from
   /// MultiplayerDatabase, and takes its progress threshold from ChallengeManager, or 0 when there
   /// is no ChallengeManager. With 0, canClaim is false and AddProgress does nothing.
   /// </summary>
   private void InitChallengeCrateProvider()
   {
      challengeCrateProvider = new CrateProvider
      {
         counterString = k_ChallengeCrateCount,
         progressString = k_ChallengeCrateProgress,
         timerString = k_ChallengeCrateTimer,
         maxCount = 2,
         crateGenerator = () =>
         {
            return TierDatabase.Main.GetTierData(tier).ChallengeCrateRewards.GetCrate( true ).name;
         },
         currentCrateGetter = () =>
         {
            return TierDatabase.Main.GetTierData(tier).ChallengeCrateRewards.GetCrate( false ).name;
         },
         delayGenerator = () =>
         {
            return MultiplayerDatabase.instance.ChallengeCrateDelay;
         },
         thresholdGenerator = () =>
         {
            return ChallengeManager.Instance != null ? ChallengeManager.Instance.crateThreshold : 0;
         }
      };
      CallToActionManager.RegisterAlert("ClaimChallengeCrate", () =>
      {
         return challengeCrateProvider.canClaim;
      },
      "SoloMissionAlerts");
      // The alert is registered under the solo group and is also added to the PvP aggregate list,
      // so it counts in both places.
      CallToActionManager.AddAlertToAggregateList("ClaimChallengeCrate", "PvPMissionAlerts");
   }
   /// <summary>
   /// Same structure as the challenge provider, but with a fixed threshold of 10. For example,
   /// progress reaching 10 or more makes canClaim true.
   /// </summary>
   private void InitBaseCrateProvider()
   {
      baseCrateProvider = new CrateProvider
      {
         counterString = k_BaseCrateCount,
         progressString = k_BaseCrateProgress,
         timerString = k_BaseCrateTimer,
         maxCount = 2,
         crateGenerator = () =>
         {
           return TierDatabase.Main.GetTierData(tier).BaseDestructionCrateRewards.GetCrate( true ).name;
         },
         currentCrateGetter = () =>
         {
            return TierDatabase.Main.GetTierData(tier).BaseDestructionCrateRewards.GetCrate( false ).name;
         },
         delayGenerator = () =>
         {
            return MultiplayerDatabase.instance.BaseCrateDelay;
         },
         thresholdGenerator = () =>
         {
            return 10;
         }
      };
      CallToActionManager.RegisterAlert("ClaimBaseCrate", () =>
      {
         return baseCrateProvider.canClaim;
      },
      "PvPMissionAlerts");
   }

   // Asset Loading
   IEnumerator LoadCrateAsset(string crateName)
   {
      // Raises the loading counter before the request and lowers it only after the asset reports
      // loaded. The loop yields one frame per check.
      currentlyLoadingCrateAsset = true;
      AssetBundleDatabase.Instance.LoadAsset("chests", crateName, AssetBundleDatabase.Type.ScriptableObject);

      while (!AssetBundleDatabase.Instance.IsLoaded("chests", crateName))
      {
         yield return 0;
      }
      currentlyLoadingCrateAsset = false;
   }

   /// <summary>
   /// During onboarding the crate comes by name from FrontEndOnboarding; afterwards it is drawn
   /// from the current tier's CrateRewards. The instance is placed in a free slot before listeners
   /// hear of it, so OnReceivedDelayedCrate can read it from delayedCrates.
   /// </summary>
   IEnumerator GetDelayedCrateCoroutine()
   {
      Crate crate = null;
      if (!FrontEndOnboarding.Instance.OnboardingComplete)
      {
         string crateName = FrontEndOnboarding.Instance.GetRewardCrateName();
         crate = MultiplayerDatabase.GetCrate(crateName);
      }
      else
      {
         crate = TierDatabase.Main.GetTierData(tier).CrateRewards.GetCrate( true );
      }
      var ci = GetCrateInstance(crate);
      AddDelayedCrate(ci);
      // When the player starts this crate's timer, the time-up callback that unlocks it is
      // attached.
      ci.OnStartTimer += (CrateInstance cc) =>
      {
         SetDelayedCrateTimerCallback(cc);
      };

      if (OnReceivedDelayedCrate != null)
         OnReceivedDelayedCrate(ci);

      yield return 0;
   }
   public void GetDelayedCrate()
   {
      // Checks for a free slot before starting the coroutine; AddDelayedCrate repeats the check
      // when the crate is actually placed.
      if (delayedCrateCount < delayedCrates.Length)
      {
         // get a reward crate
         TimeManager.Instance.StartCoroutine(GetDelayedCrateCoroutine());
      }
   }
   public CrateInstance GetUnlockedDelayedCrate()
   {
      // Slots can have gaps, because opening a crate sets its slot to null. The loop looks at
      // every slot, not only the first delayedCrateCount slots.
      for (int i = 0; i < delayedCrates.Length; i++)
      {
         CrateInstance ci = delayedCrates[i];
         if (ci != null && !ci.Locked) return ci;
      }
      return null;
   }
   /// <summary>
   /// Keeps at most 2 free crates. With skipDelay the crate is added at once; otherwise it is
   /// handed out when the free-crate timer ends. The crate is picked when the timer starts, not
   /// when it ends. The time-up callback calls GetFreeCrate again, so timers chain until the queue
   /// holds 2 crates. Nothing happens while the FreeCrates medal gate is locked.
   /// </summary>
   public void GetFreeCrate(bool skipDelay)
   {
      if (freeCrates.Count < 2 && !MedalGates.IsLocked(TierDatabase.EMedalGate.FreeCrates))
      {
         CrateInstance ci = GetCrateInstance(TierDatabase.Main.GetTierData(tier).FreeCrates.GetCrate( true ));

         if (skipDelay)
         {
            AddFreeCrate(ci);
            if (Loaded)
            {
               SaveFreeCrates();
            }
         }
         else
         {
            var delay = MultiplayerDatabase.instance.FreeCrateDelay;
            // overrideOldTimer is false, so a timer already running is left as it is, and the callback
            // is only attached when a new timer actually started.
            var success = TimeManager.Instance.StartTimer(k_FreeCrateTimer, delay, overrideOldTimer: false);
            if (success)
            {
               TimeManager.Instance.SetTimeUpCallback(k_FreeCrateTimer, (key) =>
               {
                  AddFreeCrate(ci);
                  GetFreeCrate(false);
                  if (Loaded)
                  {
                     SaveFreeCrates();
                  }
               }, false);
            }
         }
      }
   }
   // silently give player a crate eg: mission victory, challenge victory
   public Coroutine GetCrateSilently(Crate crate)
   {
      // Built directly rather than through GetCrateInstance, so it takes no crateCount index and
      // is not pushed onto crateQueue when opened.
      CrateInstance ci = new CrateInstance(crate);
      ci.UnlockCrate();
      return CoroutineStarter.Launch(ci.GetContents());
   }

   /// <summary>
   /// Uses GetCrateInstance, so the crate takes a crateCount index and its OnOpenCrate subscription
   /// pushes it onto crateQueue. The front end is told about the opened crate only after
   /// GetContents finishes and only when present is true.
   /// </summary>
   IEnumerator GetRewardCrateCoroutine(Crate crate, bool present = false)
   {
      CrateInstance ci = GetCrateInstance(crate);
      ci.UnlockCrate();

      yield return CoroutineStarter.Launch(ci.GetContents());

      if (present)
         FrontEndEventManager.OpenedCrate();
   }
   /// <summary>
   /// Waits for the named crate asset to finish loading from the "chests" bundle before fetching
   /// and casting it, then continues as the Crate overload.
   /// </summary>
   IEnumerator GetRewardCrateCoroutine(string crateName, bool present = false)
   {
      yield return CoroutineStarter.Launch(LoadCrateAsset(crateName));

      Crate crate = (Crate)AssetBundleDatabase.Instance.Get("chests", crateName);

      yield return CoroutineStarter.Launch(GetRewardCrateCoroutine(crate, present));
   }
   public void QueueRewardCrate(string crateName)
   {
      TimeManager.Instance.StartCoroutine(GetRewardCrateCoroutine(crateName, true));
   }

   /// <summary>
   /// Returns null when nothing is queued, otherwise the most recently opened reward crate.
   /// </summary>
   public CrateInstance DequeueRewardCrate()
   {
      if (RewardCratesQueued)
      {
         return crateQueue.Pop();
      }
      return null;
   }

   /// <summary>
   /// Static, and works through Instance. When the crate's timer ends it unlocks the crate. On
   /// unlock it clears currentDelayedCrateBeingOpened if that is this crate, then raises
   /// OnDelayedCrateUnlock.
   /// </summary>
   public static void SetDelayedCrateTimerCallback(CrateInstance ci)
   {
      TimeManager.Instance.SetTimeUpCallback(ci.key, (string key) => ci.UnlockCrate(), false);
      ci.OnUnlockCrate += (CrateInstance c) =>
      {
         if (Instance.currentDelayedCrateBeingOpened == c)
         {
            Instance.currentDelayedCrateBeingOpened = null;
         }

         if (Instance.OnDelayedCrateUnlock != null)
         {
            Instance.OnDelayedCrateUnlock(c);
         }
      };
   }

   // force player to get a crate eg: from drone or blackops
   public void GetCrateNow(Crate crate, bool present = true)
   {
      CoroutineStarter.Launch(GetRewardCrateCoroutine(crate, present));
   }

   public void GetDroneCrate()
   {
      // The flag is cleared and saved right after the crate is launched, so a second call gives
      // nothing until droneRewardCrateAvailable is set again.
      if (droneRewardCrateAvailable)
      {
         // Award a tier appropriate drone crate
         GetCrateNow(TierDatabase.Main.GetTierData(tier).DroneCrateRewards.GetCrate( true ), true);

         droneRewardCrateAvailable = false;
         SaveDroneCrate();
      }
   }

   public void GetBlackOpsCrate(RegionData region)
   {
      if (MissionManager.Instance.IsBlackOpsCrateAvailable(region))
      {
         var crateName = GetNextBlackOpsRewardCrateName(region);

         // The region is marked unavailable only when a crate name was found, so an empty lookup
         // leaves the crate claimable.
         if (!string.IsNullOrEmpty(crateName))
         {
            CoroutineStarter.Launch(GetRewardCrateCoroutine(crateName, true));
            MissionManager.Instance.SetBlackOpsCrateAvailable(region, false);
         }
      }
   }

   /// <summary>
   /// Picks the reward entry for the current tier from the region's last BlackOps mission, clamping
   /// the tier into 1..Count. For example, tier 5 with 3 entries gives crates[2], and tier 0 gives
   /// crates[0]. Returns null when the region has no last BlackOps mission.
   /// </summary>
   public string GetNextBlackOpsRewardCrateName(RegionData region)
   {
      MissionData mission = region[MissionPackage.MissionType.BlackOps].LastMission;

      if (mission != null)
      {
         var crates = mission.CrateRewardType;

         int tierClamped = Mathf.Clamp(tier, 1, crates.Count);

         return crates[tierClamped - 1];
      }

      return null;
   }

   /// <summary>
   /// Places a crate in the slot given by index, or in the first empty slot when index is negative.
   /// The slot index is captured by the callbacks: opening the crate empties that slot and saves it
   /// once Loaded. Any state change re-saves the slot even before Loaded. Does nothing when all
   /// slots are full.
   /// </summary>
   private void AddDelayedCrate(CrateInstance ci, int index = -1)
   {
      if (delayedCrateCount < delayedCrates.Length)
      {
         int i = index;
         if (i < 0)
         {
            i = 0;
            while (i < delayedCrates.Length)
            {
               if (delayedCrates[i] == null)
               {
                  break;
               }
               i += 1;
            }
         }

         ci.OnOpenCrate += (CrateInstance c) =>
         {
            delayedCrates[i] = null;
            if (Loaded)
            {
               SaveDelayedCrate(i);
            }
         };

         ci.OnStateChange += (CrateInstance c) =>
         {
            SaveDelayedCrate(i);
         };

         delayedCrates[i] = ci;
         lastReceivedDelayedCrateIndex = i;

         if (Loaded)
         {
            SaveDelayedCrate(i);
         }
      }
   }
   /// <summary>
   /// Free crates are stored unlocked and without a timer key, so they can be opened at once.
   /// Opening one dequeues the front of the queue rather than searching for this crate, then calls
   /// GetFreeCrate to start the next timer. A crate offered while the queue already holds 2 is
   /// dropped.
   /// </summary>
   private void AddFreeCrate(CrateInstance ci)
   {
      if (freeCrates.Count < 2)
      {
         ci.SetTimerKey(null);
         ci.UnlockCrate();
         ci.OnOpenCrate += (CrateInstance c) =>
         {
            freeCrates.Dequeue();
            GetFreeCrate(false);

            if (Loaded)
            {
               SaveFreeCrates();
            }
         };

         freeCrates.Enqueue(ci);

         if (OnReceivedFreeCrate != null)
            OnReceivedFreeCrate(ci);

         if (Loaded)
         {
            SaveFreeCrates();
         }
      }
   }
   /// <summary>
   /// With no crate given, picks a random entry from debugRewardChests. The new instance takes the
   /// current counter and the counter is then increased and saved. For example, counter 7 gives the
   /// instance index 7 and stores 8, so each instance made here gets a distinct index.
   /// </summary>
   public CrateInstance GetCrateInstance(Crate c = null)
   {
      if (c == null)
      {
         Crate[] crates = MultiplayerDatabase.instance.debugRewardChests;
         c = crates[UnityEngine.Random.Range(0, crates.Length)];
      }
      var crateInstance = new CrateInstance(c, crateCount);
      crateInstance.OnOpenCrate += OnOpenedCrate;
      crateCount++;

      return crateInstance;
   }

   private void OnOpenedCrate(CrateInstance crate)
   {
      crateQueue.Push(crate);
   }

   /// <summary>
   /// Returns the current tier's reward while fewer than 20 rewards were granted today, and 0 once
   /// the cap is reached. With award false it only reports the amount. The daily count rises only
   /// inside AddCash's completion callback, so a grant that never completes does not use up the
   /// cap.
   /// </summary>
   public int GetSoftCurrencyReward(bool award=true)
   {
      int softCurrencyReward = 0;
      if (softCurrencyRewardsToday < k_MaxDailySoftCurrencyRewards)
      {
         TierDatabase.TierData tierData = TierDatabase.Main.GetTierData(tier);
         softCurrencyReward = tierData.ServerData.SoftCurrencyReward;
         if(award)
         {
            lastSoftCurrencyReward = softCurrencyReward;

            PlayerInventory.Instance.AddCash(lastSoftCurrencyReward, () =>
            {
               softCurrencyRewardsToday += 1;
            });
         }
      }
      return softCurrencyReward;
   }
   public void ResetLastSoftCurrencyReward()
   {
      lastSoftCurrencyReward = 0;
   }

   public void FixCurrentDeck()
   {
      // Only a deck that fails IsValid is repaired. Each slot holding something other than a
      // DeploymentCard is emptied, with save=true, so the fix is sent out through the deck's save
      // callback.
      if (!currentDeck.IsValid())
      {
         var cd = currentDeck;
         for (int i = 0; i < Deck.TroopDeckSize; i++)
         {
            var item = cd[i];
            if (item != null)
            {
               if (!(item.baseCard is DeploymentCard))
               {
                  cd.SetCard(null, i, true);
               }
            }
         }
      }
   }
   /// <summary>
   /// A level below 1, including the default -1, means the player's current level. The two methods
   /// below follow the same rule.
   /// </summary>
   public int GetSniperHitpoints(int level = -1)
   {
      if (level < 1)
      {
         level = this.level;
      }

      int hp = MultiplayerDatabase.instance.GetPlayerHitPoints(level);

      return hp;
   }
   public int GetMainBaseHitpoints(int level = -1)
   {
      if (level < 1)
      {
         level = this.level;
      }

      int hp = MultiplayerDatabase.instance.GetMainBaseHitPoints(level);

      return hp;
   }
   public int GetSubBaseHitpoints(int level = -1)
   {
      if (level < 1)
      {
         level = this.level;
      }

      int hp = MultiplayerDatabase.instance.GetSubBaseHitPoints(level);

      return hp;
   }

   /// <summary>
   /// Works out the new medal total and tier without changing the profile, then passes tier,
   /// highest tier and medals to onComplete. The total is floored at 0. Gaining medals can climb
   /// several tiers up to GetMaxTier. For example, tier 3 with 90 medals gaining 20 gives 110; if
   /// tier 4 needs 100 and tier 5 needs 200, the result is tier 4 and LastTierAdjustment 1.
   /// </summary>
   public void AwardMedals(int count, Action<int, int, int> onComplete)
   {
      var now = Math.Max(0, Medals + count);
      var t = this.tier;
      var highestTier = this.HighestTier;

      if (count != 0)
      {
         // LastTierAdjustment is reset only for a nonzero count, so a count of 0 leaves the
         // previous adjustment in place.
         LastTierAdjustment = 0;

         if (count > 0) // Awarding
         {
            // HighestMedals is the only value here that is written at once; the tier results are
            // handed to onComplete.
            HighestMedals = Mathf.Max(HighestMedals, now);

            var threshold = TierDatabase.Main.GetTierData(t + 1).ServerData.MedalThreshold;
            while (t < TierDatabase.Main.GetMaxTier() && now >= threshold)
            {
               t++;
               this.LastTierAdjustment++;
               threshold = TierDatabase.Main.GetTierData(t + 1).ServerData.MedalThreshold;
            }

            highestTier = Mathf.Max(t, highestTier);
         }
         else if (count < 0) // Deducting
         {
            var floor = TierDatabase.Main.GetTierData(t).ServerData.MinMedals;
            while (t > 1 && now < floor)
            {
               this.LastTierAdjustment--;
               t--;
               floor = TierDatabase.Main.GetTierData(t).ServerData.MinMedals;
            }

            highestTier = Mathf.Max(t, highestTier);
         }
      }

      onComplete(t, highestTier, now);
   }

   /// <summary>
   /// Uses the highest medal count ever held rather than the current count, so losing medals later
   /// does not re-lock a gate.
   /// </summary>
   public bool IsLockedByMedalCount(TierDatabase.EMedalGate gate)
   {
      return HighestMedals < TierDatabase.Main.GetMedalsNeededForGate(gate);
   }

   #region Serialization

   public void SaveProfile()
   {
      SaveCards();
      SaveDecks();
      SaveLoadouts();
      SaveCrates();
   }

   /// <summary>
   /// Sends the whole inventory keyed by card name, with force set; SaveCard sends one entry
   /// without force.
   /// </summary>
   public void SaveCards()
   {
      var cards = Inventory.GetItems();
      var entries = new Dictionary<string, SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry>(cards.Count);
      foreach (var card in cards)
      {
         entries[card.baseCard.name] = new SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry
         {
            Level = card.level,
            Count = card.count,
            TotalAcquired = card.totalAcquiredHistory,
            Index = card.index
         };
      }

      var cardDict = new SniperRemote.Dtos.DictionaryDto<SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry>(entries);
      RemoteApi.SaveCardCollection(cardDict, force: true);
   }
   public void SaveCard(Inventory.Item item)
   {
      var entries = new Dictionary<string, SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry>();
      entries[item.baseCard.name] = new SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry
      {
         Level = item.level,
         Count = item.count,
         TotalAcquired = item.totalAcquiredHistory,
         Index = item.index
      };

      var cardDict = new SniperRemote.Dtos.DictionaryDto<SniperRemote.Dtos.ClientSharedModels.CardCollectionEntry>(entries);
      RemoteApi.SaveCardCollection(cardDict, force: false);
   }

   public void SaveDecks()
   {
      for (int i = 0; i < troopDecks.Length; i++)
      {
         SaveDeck(i);
      }
      SaveData.Instance.SetInt(k_CurrentDeckIndex, currentDeckIndex);
   }

   /// <summary>
   /// Stores each slot as the card's inventory index, or -1 for an empty slot. LoadProfile maps
   /// these back with Inventory.GetCard.
   /// </summary>
   public void SaveDeck(int deckIndex)
   {
      int[] cardIndices = new int[Deck.TroopDeckSize];
      for (int i = 0; i < Deck.TroopDeckSize; i++)
      {
         Inventory.Item card = troopDecks[deckIndex][i];
         cardIndices[i] = card != null ? troopDecks[deckIndex][i].index : -1;
      }

      var deckConfig = new SniperRemote.Dtos.DeckConfigurationDto { DeckIndex = deckIndex, CardIndices = cardIndices };
      RemoteApi.SetDeckConfiguration(deckConfig);
   }

   public void SaveLoadouts()
   {
      for (int i = 0; i < gearLoadouts.Length; i++)
      {
         SaveLoadout(i);
      }
      SaveData.Instance.SetInt(k_CurrentGearLoadoutIndex, currentGearLoadoutIndex);
   }
   public void SaveLoadout(int deckIndex)
   {
      int[] cardIndices = new int[Deck.GearLoadoutSize];
      for (int i = 0; i < Deck.GearLoadoutSize; i++)
      {
         Inventory.Item card = gearLoadouts[deckIndex][i];
         cardIndices[i] = card != null ? gearLoadouts[deckIndex][i].index : -1;
      }

      var deckConfig = new SniperRemote.Dtos.DeckConfigurationDto { DeckIndex = deckIndex, CardIndices = cardIndices };
      RemoteApi.SetGearConfiguration(deckConfig);
   }

   public void SaveCrates()
   {
      for (int i = 0; i < delayedCrates.Length; i++)
      {
         SaveDelayedCrate(i);
      }
      SaveFreeCrates();
      SaveDroneCrate();
   }
   /// <summary>
   /// Writes the crate key and its numeric state separated by a space. An empty slot is written as
   /// the fixed marker text instead.
   /// </summary>
   public void SaveDelayedCrate(int index)
   {
      stringBuilder.Length = 0;
      if (delayedCrates[index] == null)
      {
         stringBuilder.Append("__EmptySlot__ -1 -1 ");
      }
      else
      {
         stringBuilder.Append(delayedCrates[index].key + " ");
         stringBuilder.Append((int)(delayedCrates[index].crateState));
      }
      SaveData.Instance.SetData(k_Crates + index, stringBuilder.ToString());
   }

   /// <summary>
   /// Writes the count and then each key. Each crate is dequeued and re-enqueued, so after Count
   /// rotations the queue is back in its original order.
   /// </summary>
   public void SaveFreeCrates()
   {
      stringBuilder.Length = 0;
      stringBuilder.Append(freeCrates.Count + " ");
      for (int i = 0; i < freeCrates.Count; i++)
      {
         CrateInstance freeCrate = freeCrates.Dequeue();
         stringBuilder.Append(freeCrate.key + " ");
         freeCrates.Enqueue(freeCrate);
      }
      SaveData.Instance.SetData(k_DailyCrate, stringBuilder.ToString());
   }
   public void SaveDroneCrate()
   {
      SaveData.Instance.SetBool(k_DroneCrate, droneRewardCrateAvailable);
   }

   /// <summary>
   /// Runs only once per Loaded profile. Cards are inserted first because decks and loadouts are
   /// rebuilt by looking up inventory indices. SetCard is called with save=false so restoring decks
   /// does not send them back out.
   /// </summary>
   public void LoadProfile()
   {
      if (Loaded)
      {
         return;
      }
      Initialize();

      // Load Cards
      {
         foreach (var savedCard in RemoteApi.cache.cardCollection)
         {
            Inventory.Item card = new Inventory.Item(null);

            // card, count
            card.baseCard = MultiplayerDatabase.GetCard(savedCard.Key);
            card.count = savedCard.Value.Count;
            card.totalAcquiredHistory = savedCard.Value.TotalAcquired;
            card.level = savedCard.Value.Level;
            card.index = savedCard.Value.Index;
            Inventory.InsertItem(card);
         }
      }

      // Load Decks
      int deckSize = Deck.TroopDeckSize;
      var deckData = RemoteApi.cache.deckConfigurations;
      for (int i = 0; i < k_TroopDeckCount; i++)
      {
         for (int j = 0; j < deckSize; j++)
         {
            troopDecks[i].SetCard(Inventory.GetCard(deckData[i, j]), j, false);
         }
      }

      currentDeckIndex = SaveData.Instance.GetInt(k_CurrentDeckIndex);

      // Load Loadouts
      deckSize = Deck.GearLoadoutSize;
      var loadoutData = RemoteApi.cache.gearConfigurations;
      for (int i = 0; i < deckSize; i++)
      {
         for (int j = 0; j < deckSize; j++)
         {
            gearLoadouts[i].SetCard(Inventory.GetCard(loadoutData[i, j]), j, false);
         }
      }

      currentGearLoadoutIndex = SaveData.Instance.GetInt(k_CurrentGearLoadoutIndex);

      // Gear in the selected loadout is equipped at its stored level as soon as it is restored.
      for (int i = 0; i < Deck.GearLoadoutSize; i++)
      {
         if (currentGearLoadout[i] != null)
         {
            GearCard gear = (GearCard)currentGearLoadout[i].baseCard;
            gear.OnEquip(currentGearLoadout[i].level);
         }
      }

      // Load Delayed Crates
      for (int i = 0; i < delayedCrates.Length; i++)
      {
         string crateString = SaveData.Instance.GetData(k_Crates + i);
         if (string.IsNullOrEmpty(crateString)) continue;
         // The first piece names the crate and the next two are parsed as the instance index and
         // the state. Entries whose name yields no crate from the database are skipped and the
         // slot stays empty.
         string[] cratePieces = crateString.Split(' ');
         Crate crate = MultiplayerDatabase.GetCrate(cratePieces[0]);
         if (crate == null)
         {
            continue;
         }
         int index = int.Parse(cratePieces[1]);
         var ci = new CrateInstance(crate, index);
         CrateInstance.EState state = (CrateInstance.EState)int.Parse(cratePieces[2]);
         ci.crateState = state;
         ci.OnOpenCrate += OnOpenedCrate;
         // The saved slot number is passed so each crate returns to the slot it was saved from.
         AddDelayedCrate(ci, i);

         // If the crate's timer has already run out, this unlocks the crate and notifies unlock
         // listeners.
         TimeManager.CallLateTimeUpCallbackIfNeeded(ci.key, (_1, _2) =>
         {
            ci.UnlockCrate();
            if (OnDelayedCrateUnlock != null) OnDelayedCrateUnlock(ci);
         }, callForAll: false);

         TimeManager.OnTimersLoaded(() =>
         {
            ci.UpdateStateIfUnlocking();
         });
      }

      // Once timers exist, a crate whose timer is still running becomes the one being opened and
      // gets its unlock callback. The others get the callback attached when their timer is
      // started.
      TimeManager.OnTimersLoaded(() =>
      {
         foreach (CrateInstance ci in delayedCrates)
         {
            if (ci != null)
            {
               if (TimeManager.Instance.IsRunning(ci.key))
               {
                  currentDelayedCrateBeingOpened = ci;
                  SetDelayedCrateTimerCallback(ci);
               }
               else
               {
                  ci.OnStartTimer += (CrateInstance cc) =>
                  {
                     SetDelayedCrateTimerCallback(cc);
                  };
               }
            }
         }
      });

      // Load Free Crates
      int freeCrateCount = 0;
      string freeCrateString = SaveData.Instance.GetData(k_DailyCrate);
      if (!string.IsNullOrEmpty(freeCrateString))
      {
         string[] freeCratePieces = freeCrateString.Split(' ');
         freeCrateCount = int.Parse(freeCratePieces[0]);
         if (freeCrateCount > 0)
         {
            for (int i = 0; i < freeCrateCount; i++)
            {
               // Entries after the leading count are read in pairs of name and index, so entry i
               // starts at piece i*2+1. For example, entry 1 reads pieces 3 and 4.
               int offset = i * 2 + 1;
               Crate crate = MultiplayerDatabase.GetCrate(freeCratePieces[offset]);
               if (crate == null)
               {
                  continue;
               }
               int index = int.Parse(freeCratePieces[offset + 1]);
               var ci = new CrateInstance(crate, index);
               ci.OnOpenCrate += OnOpenedCrate;
               AddFreeCrate(ci);
            }
         }
      }

      // When the free-crate timer already expired, a crate is granted at once and the timer
      // restarts for the remaining time. For example, with a 4-hour delay and 1 hour between
      // offline and Now, it restarts at 3 hours.
      TimeManager.CallLateTimeUpCallbackIfNeeded(k_FreeCrateTimer, (_, offline) =>
      {
         GetFreeCrate(true);

         var freeCrateDelay = MultiplayerDatabase.instance.FreeCrateDelay;
         var timePassed = TimeManager.Now - offline;
         TimeManager.Instance.StartTimer(k_FreeCrateTimer, freeCrateDelay - timePassed, overrideOldTimer: false);
      }, callForAll: false);

      // Replaces any time-up callback on the free-crate timer. When it ends a crate is drawn for
      // the tier current at that moment, the next timer is started and the queue is saved even if
      // Loaded is still false.
      TimeManager.Instance.SetTimeUpCallback(k_FreeCrateTimer, (key) =>
      {
         CrateInstance ci = GetCrateInstance(TierDatabase.Main.GetTierData(tier).FreeCrates.GetCrate( true ));
         AddFreeCrate(ci);
         GetFreeCrate(false);
         SaveFreeCrates();
      }, false);

      baseCrateProvider.Load();
      challengeCrateProvider.Load();

      // load Drone Crates
      droneRewardCrateAvailable = SaveData.Instance.GetBool(k_DroneCrate);

      // Check for Daily Limit
      Action resetSCRewards = () =>
      {
         softCurrencyRewardsToday = 0;
         TimeManager.Instance.StartTimer(k_DailySoftCurrencyRewardsTimer, TimeManager.LocalMidnight, true);
      };
      TimeManager.CallLateTimeUpCallbackIfNeeded(k_DailySoftCurrencyRewardsTimer, (_1, _2) => resetSCRewards(), callForAll: true);
      TimeManager.Instance.SetTimeUpCallback(k_DailySoftCurrencyRewardsTimer, (_) => resetSCRewards(), false);

      // Resets the highest-medals record to the current count, then marks the profile loaded so
      // later saves take effect.
      HighestMedals = Medals;
      Loaded = true;
   }

   #endregion Serialization

   // Decks
   [Serializable]
   public class Deck
   {
      private const int k_TroopDeckSize = 4;
      private const int k_GearLoadoutSize = 3;
      public static int TroopDeckSize
      {
         get
         {
            return k_TroopDeckSize;
         }
      }
      public static int GearLoadoutSize
      {
         get
         {
            return k_GearLoadoutSize;
         }
      }

      /// <summary>
      /// Both troop decks and gear loadouts use this 4-slot array; gear loadouts use only the first
      /// 3 slots.
      /// </summary>
      [UnityEngine.SerializeField]
      public Inventory.Item[] deck = new Inventory.Item[k_TroopDeckSize];

      [UnityEngine.HideInInspector]
      public Card[] relatedCards = new Card[k_TroopDeckSize];
      public Action saveCallback;

      public Deck(Action saveCallback = null)
      {
         this.saveCallback = saveCallback;
      }

      /// <summary>
      /// IsSubclassOf matches only types derived from DeploymentCard, so an item whose card is
      /// exactly DeploymentCard is not listed.
      /// </summary>
      public List<DeploymentCard> GetDeployableItemList()
      {
         List<DeploymentCard> cards = new List<DeploymentCard>(deck.Length);
         for (int i = 0; i < deck.Length; i++)
         {
            if (deck[i] != null && deck[i].baseCard.GetType().IsSubclassOf(typeof(DeploymentCard)))
            {
               cards.Add(deck[i].baseCard as DeploymentCard);
            }
         }
         return cards;
      }

      /// <summary>
      /// Reallocates relatedCards if it is missing or shorter than the deck, then mirrors each
      /// slot's RelatedCard, using null for empty slots.
      /// </summary>
      public void SetRelatedCards()
      {
         if (relatedCards == null || relatedCards.Length < deck.Length)
         {
            relatedCards = new Card[k_TroopDeckSize];
         }

         for (int i = 0; i < deck.Length; i++)
         {
            if (deck[i] != null && deck[i].baseCard != null)
            {
               Card card = deck[i].baseCard.RelatedCard;
               relatedCards[i] = card;
            }
            else
            {
               relatedCards[i] = null;
            }
         }
      }

      public int GetIndexOfCard(Card card)
      {
         return deck.ToList().FindIndex(x => (Card)x.baseCard == card);
      }

      /// <summary>
      /// Indices at or past the deck length return null instead of throwing.
      /// </summary>
      public Inventory.Item this[int i]
      {
         get { return i < deck.Length ? deck[i] : null; }
      }

      /// <summary>
      /// With save true the deck's saveCallback runs, which for profile decks sends the deck to the
      /// remote API.
      /// </summary>
      public void SetCard(Inventory.Item item, int index, bool save=true)
      {
         deck[index] = item;
         if(save)
         {
            saveCallback();
         }
      }
      /// <summary>
      /// Fills the first empty slot; when every slot is taken, slot 0 is overwritten.
      /// </summary>
      public void AddCard(Inventory.Item item, bool save=true)
      {
         bool cardSet = false;
         for (int i = 0; i < deck.Length; i++)
         {
            if (deck[i] == null)
            {
               SetCard(item, i, save);
               cardSet = true;
               break;
            }
         }

         if (!cardSet)
         {
            SetCard(item, 0, save);
         }
      }
      /// <summary>
      /// A deck is valid when every troop slot is empty or holds a DeploymentCard; an empty deck
      /// counts as valid.
      /// </summary>
      public bool IsValid()
      {
         bool valid = true;
         for (int i = 0; i < k_TroopDeckSize; i++)
         {
            valid &= deck[i] == null || deck[i].baseCard is DeploymentCard;
         }
         return valid;
      }
      public bool Contains(Inventory.Item card)
      {
         return Contains(card.baseCard);
      }
      public bool Contains(Card card)
      {
         for (int i = 0; i < k_TroopDeckSize; i++)
         {
            if (deck[i] != null && deck[i].baseCard == card)
            {
               return true;
            }
         }
         return false;
      }
      public int Count()
      {
         int count = 0;
         for (int i = 0; i < deck.Length; ++i)
         {
            if (deck[i] != null)
            {
               count++;
            }
         }
         return count;
      }
      public void Clear()
      {
         for (int i = 0; i < deck.Length; i++)
         {
            if (deck[i] != null)
            {
               deck[i] = null;
            }
         }
      }
      public override string ToString()
      {
         return string.Format(
                "[FIRSTCHOICE] {0}\n[SECONDCHOICE] {1}\n[THIRDCHOICE] {2}\n[FOURTHCHOICE] {3}",
                deck[0] != null ? deck[0].ToString() : "NULL",
                deck[1] != null ? deck[1].ToString() : "NULL",
                deck[2] != null ? deck[2].ToString() : "NULL",
                deck[3] != null ? deck[3].ToString() : "NULL");
      }
   }
   /// <summary>
   /// Holds a count of claimable crates and progress toward the next claim, both kept in save data
   /// under the configured keys. Progress is added only while count is above 0. Once progress
   /// reaches the threshold, GetCrate spends one count and resets progress. Whenever count is below
   /// maxCount, a timer runs that adds one count when it ends.
   /// </summary>
   public class CrateProvider
   {
      public delegate void CrateEvent();
      public event CrateEvent OnGetCrate;
      public event CrateEvent OnCrateAvailable;

      // types
      // challenge
      // base

      // progress stored in save data
      // enough progress earns a new crate, and resets progress

      // count stored in save data
      // when count is below count max, new countdown timer starts
      // when the timer runs out, the count is incremented and the timer restarts (if count is below max)

      // when count is at max, no new timer

      public string counterString;
      public string progressString;
      public string timerString;
      public int maxCount;
      public Func<string> crateGenerator;
      public Func<string> currentCrateGetter;
      public Func<TimeSpan> delayGenerator;
      public Func<int> thresholdGenerator;

      // threshold means progress required to complete a crate.  range between 0 and some number
      // count restricts how many crates can be acquired in total at different times, and generates a timer to how long before you
      // generate a crate
      public int threshold
      {
         get
         {
            return thresholdGenerator != null ? thresholdGenerator() : 0;
         }
      }

      public int progress
      {
         get;
         private set;
      }
      public int count
      {
         get;
         private set;
      }
      /// <summary>
      /// True when a positive threshold has been met or passed. For example, threshold 10 and
      /// progress 12 is claimable, while threshold 0 never is.
      /// </summary>
      public bool canClaim
      {
         get
         {
            return threshold > 0 && !(progress < threshold);
         }
      }
      public bool canProgress
      {
         get
         {
            return count > 0;
         }
      }

      public override string ToString()
      {
         return "[<color=#BF2A23>CrateProvider</color> " + this.counterString + "] " +
             "\nthreshold = " + threshold +
             "\nprogress = " + progress +
             "\ncount = " + count +
             "\ncan claim = " + canClaim +
             "\ncan progress = " + canProgress +
             "\ntimer = " + (TimeManager.Instance != null ? (TimeManager.Instance.IsRunning(timerString) ? TimeManager.Instance.GetTimeString(timerString) : "not running") : "TimeManager not yet initialized");
      }

      /// <summary>
      /// Sets the count, clears progress and saves both. The refill timer is started only after
      /// timers load, and only if count is below maxCount and no timer is already running.
      /// </summary>
      public void Reset(int count)
      {
         this.count = count;
         this.progress = 0;

         TimeManager.OnTimersLoaded(() =>
         {
            if (count < maxCount && !TimeManager.Instance.IsRunning(timerString))
            {
               StartTimer();
            }
         });

         SaveData.Instance.SetInt(progressString, progress);
         SaveData.Instance.SetInt(counterString, count);
      }

      /// <summary>
      /// Progress has no upper cap, but only reaching the threshold matters, since GetCrate resets
      /// it to 0.
      /// </summary>
      public void AddProgress(int value)
      {
         if (!canProgress || threshold < 1)
         {
            return;
         }

         progress += value; // no cap;
         SaveData.Instance.SetInt(progressString, progress);
      }

      /// <summary>
      /// Returns null unless a crate is in stock and claimable. Otherwise it draws the crate name,
      /// spends one count, clears progress, makes sure a refill timer runs, raises OnGetCrate and
      /// saves both values.
      /// </summary>
      public string GetCrate()
      {
         if (count > 0 && canClaim)
         {
            string crateName = crateGenerator();

            this.count--;
            this.progress = 0;

            if (!TimeManager.Instance.IsRunning(timerString)) StartTimer();

            if (OnGetCrate != null)
            {
               OnGetCrate();
            }

            SaveData.Instance.SetInt(counterString, this.count);
            SaveData.Instance.SetInt(progressString, this.progress);

            return crateName;
         }
         return null;
      }

      /// <summary>
      /// Does nothing while the timer is already running, so repeated calls never stack timers or
      /// callbacks.
      /// </summary>
      private void StartTimer()
      {
         var timer = TimeManager.Instance;
         if (!timer.IsRunning(timerString))
         {
            timer.StartTimer(timerString, delayGenerator(), overrideOldTimer: false);
            timer.SetTimeUpCallback(timerString, (key) =>
            {
               AddCrate();
            }, false);
         }
      }

      // happens either from a call after counter is done ticking and overflow is handled
      // also happens when crates are created on load and its time to replenish crate supplies from call to CallLateTimeUpCallbackIfNeeded and StartTimer
      private void AddCrate()
      {
         count++;
         SaveData.Instance.SetInt(counterString, count);
         if (count < maxCount)
         {
            StartTimer();
         }

         if (OnCrateAvailable != null)
         {
            OnCrateAvailable();
         }
      }

      /// <summary>
      /// Restores count and progress from save data. If the timer already ran out, one crate is
      /// added and any next timer is shortened by the time already passed. After timers load, a
      /// running timer gets its time-up callback attached again, and a stopped one is started when
      /// count is below maxCount.
      /// </summary>
      public void Load()
      {
         count = SaveData.Instance.GetInt(counterString);
         progress = SaveData.Instance.GetInt(progressString);

         TimeManager.CallLateTimeUpCallbackIfNeeded(timerString, (_, offline) =>
         {
            AddCrate();

            // if count is below max, start new timer
            if (count < maxCount)
            {
               var duration = delayGenerator();
               var timePassed = TimeManager.Now - offline;
               TimeManager.Instance.StartTimer(timerString, duration - timePassed, overrideOldTimer: false);
            }
         }, callForAll: false);

         TimeManager.OnTimersLoaded(() =>
         {
            // if the count is at the max, don't start another timer
            if (count < maxCount)
            {
               if (!TimeManager.Instance.IsRunning(timerString))
               {
                  StartTimer();
               }
               else
               {
                  TimeManager.Instance.SetTimeUpCallback(timerString, (key) =>
                  {
                     this.AddCrate();
                  }, false);
               }
            }
         });
      }
   }
}
