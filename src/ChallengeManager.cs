/*
 * Tracks stat-driven challenges across missions and feeds both the challenge crate meter and a
 * per-mission summary for display. At Init, challenges are loaded from the remote cache, or three
 * fixed defaults are generated. OnMissionStart decides whether tracking runs, hooks each active
 * ChallengeModel to its stat and builds the summary view data. Stat changes then flow through
 * UpdateChallenge into OnChallengeUpdated and OnChallengeComplete, and a completed challenge is
 * swapped for a random replacement held in newChallenges. OnMissionEnd records multiplayer result
 * stats, unhooks challenges, promotes the replacements into the active list and saves to the
 * remote API, so OnMissionStart must run before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SniperRemote.Dtos;
using SniperRemote.Client;
using UnityEngine;
using HfxLocalization;

public class ChallengeManager : FlowSingleton, ISingleton
{
    private const string k_SaveDataKey = "ActiveChallenges";

    public static ChallengeManager Instance;

    private struct ChallengeStorageWrapper
    {
        public List<ChallengeManager.ChallengeModel> activeChallenges;

        public List<string> completedChallengeNames;
    }

    /// <summary>
    /// Per-challenge snapshot for the end-of-mission summary: startingProgress is frozen at Init
    /// while finalProgress follows the challenge.
    /// </summary>
    public class ChallengeSummarySubData
    {
        public int startingProgress;
        public int finalProgress;
        public int threshold;
        public bool complete;
        public string formattedDescription;
        public string replacementDescription;

        public bool progressMade
        {
            get
            {
                return this.finalProgress > this.startingProgress;
            }
        }

        public ChallengeSummarySubData() { }

        public void Init(int startingValue, int thresholdValue, string formattedDescriptionString)
        {
            this.startingProgress = startingValue;
            this.finalProgress = this.startingProgress;
            this.threshold = thresholdValue;
            this.complete = false;
            this.formattedDescription = formattedDescriptionString;
        }

        public void UpdateChallengeProgress(int progress)
        {
            this.finalProgress = progress;
            // Complete once progress reaches the threshold; for example, threshold 10 with
            // progress 10 gives true.
            this.complete = (this.finalProgress >= this.threshold);
        }
    }

    /// <summary>
    /// Summary of the crate meter for one mission, with up to three challenge entries keyed by stat
    /// name.
    /// </summary>
    public class ChallengeSummaryViewData
    {
        public Dictionary<string, ChallengeManager.ChallengeSummarySubData> challengeSubData;
        public int startingProgress;
        public int finalProgress;
        public int threshold;
        public bool complete;
        public bool progressMade;

        public ChallengeSummaryViewData() { }

        public void Init(int startingValue, int thresholdValue)
        {
            this.challengeSubData = new Dictionary<string, ChallengeManager.ChallengeSummarySubData>(3);
            this.startingProgress = startingValue;
            this.finalProgress = this.startingProgress;
            this.threshold = thresholdValue;
            this.complete = false;
            this.progressMade = false;
        }

        public void AddSubData(string name, ChallengeManager.ChallengeSummarySubData data)
        {
            // Duplicate names and any entry beyond the third are ignored, so the first three
            // distinct challenges added are kept.
            if (!this.challengeSubData.ContainsKey(name) && this.challengeSubData.Count < 3)
            {
                this.challengeSubData[name] = data;
            }
        }

        public void UpdateSubdataProgress(string name, int progress)
        {
            // The dictionary indexer throws KeyNotFoundException if this name was never added.
            this.challengeSubData[name].UpdateChallengeProgress(progress);
        }

        public void UpdateProgress(int progress)
        {
            this.finalProgress = progress;
            // Both flags compare against values captured at Init, so they reflect the whole
            // mission rather than the last change.
            this.progressMade = (this.finalProgress > this.startingProgress);
            this.complete = (this.finalProgress >= this.threshold);
        }
    }

    public enum EChallengeDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    /// <summary>
    /// One challenge bound to a stat: progress accumulates stat deltas up to threshold, and the two
    /// callbacks notify the manager.
    /// </summary>
    [Serializable]
    public class ChallengeModel
    {
        public Gun gun;
        public string statName;
        public ChallengeManager.EChallengeDifficulty difficulty;
        public string description;
        [SerializeField]
        private int m_Progress;
        public Action<ChallengeManager.ChallengeModel> onProgressMade;
        public Action<ChallengeManager.ChallengeModel> onChallengeComplete;
        public int threshold;

        public string formatedDescription
        {
            get
            {
                // Placeholders are expanded first; then {0} is filled with the threshold and, for
                // gun challenges, {1} with the gun's localized name.
                var formatedDescription = TextLocalizationHelper.ExpandLocPlaceholders(this.description, 0, Int32.MaxValue);
                
                try
                {
                    return (this.gun == null) ? string.Format(formatedDescription, this.threshold) : string.Format(formatedDescription, this.threshold, this.gun.GetLocalizedName());
                }
                catch
                {
                    // Any formatting failure returns a fixed diagnostic text instead of throwing
                    // into callers.
                    return "A GUN CHALLENGE HAS HAD IT'S REQUIRED GUN OBJECT SET TO NULL";
                }
            }
        }

        public int progress
        {
            get
            {
                return this.m_Progress;
            }
            set
            {
                this.m_Progress = value;
            }
        }

        public ChallengeModel() { }
        
        /// <summary>
        /// Subscribes UpdateChallenge to the stat's change event and routes both callbacks to the
        /// manager singleton, so Instance must already be set; repeated Init calls add the
        /// callbacks again.
        /// </summary>
        public void Init()
        {
            StatManager.Instance[this.statName].onStatChanged += new Action<int>(this.UpdateChallenge);
            this.onProgressMade += new Action<ChallengeManager.ChallengeModel>(ChallengeManager.Instance.OnChallengeUpdated);
            this.onChallengeComplete += new Action<ChallengeManager.ChallengeModel>(ChallengeManager.Instance.OnChallengeComplete);
        }

        public void UnInit()
        {
            // New delegate instances still remove the earlier ones, because delegate removal
            // matches by target and method.
            StatManager.Instance[this.statName].onStatChanged -= new Action<int>(this.UpdateChallenge);
            this.onProgressMade -= new Action<ChallengeManager.ChallengeModel>(ChallengeManager.Instance.OnChallengeUpdated);
            this.onChallengeComplete -= new Action<ChallengeManager.ChallengeModel>(ChallengeManager.Instance.OnChallengeComplete);
        }

        /// <summary>
        /// Here delta is the stat's change. For example, progress 8, threshold 10 and delta 5 give
        /// min(13, 10) = 10, so the progress callback fires and then the completion callback.
        /// Progress is reported first so the summary sees the final value before the manager
        /// retires the challenge.
        /// </summary>
        public void UpdateChallenge(int delta)
        {
            this.progress = Mathf.Min(this.progress + delta, this.threshold);
            if (this.onProgressMade != null)
            {
                this.onProgressMade(this);
            }
            if (this.progress >= this.threshold && this.onChallengeComplete != null)
            {
                this.onChallengeComplete(this);
            }
        }
    }

    /// <summary>
    /// Size of the crate meter in the summary; the shown progress is pinned to this value once the
    /// crate provider reports a claimable crate.
    /// </summary>
    public int crateThreshold = 5;
    /// <summary>
    /// Stat names completed since the last pool reset; they are excluded from random replacement
    /// picks and saved with the active list.
    /// </summary>
    private List<string> previouslyCompletedChallenges;
    /// <summary>
    /// Replacements picked during the current mission; they stay out of activeChallenges until
    /// OnMissionEnd and are recreated by OnMissionStart.
    /// </summary>
    private List<ChallengeManager.ChallengeModel> newChallenges;

    public List<ChallengeManager.ChallengeModel> activeChallenges { get; private set; }

    private ChallengeManager.ChallengeSummaryViewData m_SummaryViewData;
    public bool trackingChallenges { get; private set; }

    /// <summary>
    /// Requires a sub-data entry for this stat, which OnMissionStart creates; the |= keeps
    /// progressMade true once any challenge has advanced.
    /// </summary>
    private void OnChallengeUpdated(ChallengeManager.ChallengeModel model)
    {
        var subData = this.m_SummaryViewData.challengeSubData[model.statName];
        subData.UpdateChallengeProgress(model.progress);
        this.m_SummaryViewData.progressMade |= subData.progressMade;
    }

    /// <summary>
    /// Runs from the model's completion callback: it retires the challenge, records it, advances
    /// the crate provider by one and queues a replacement of the same difficulty, whose description
    /// is shown beside the finished one.
    /// </summary>
    private void OnChallengeComplete(ChallengeManager.ChallengeModel challenge)
    {
        this.activeChallenges.Remove(challenge);
        challenge.UnInit();
        this.previouslyCompletedChallenges.Add(challenge.statName);
        MultiplayerProfile.Instance.challengeCrateProvider.AddProgress(1);
        int progress = MultiplayerProfile.Instance.challengeCrateProvider.progress;
        // When a crate is claimable, the summary shows a full meter of crateThreshold, whatever
        // the provider's raw progress.
        if (MultiplayerProfile.Instance.challengeCrateProvider.canClaim)
        {
            progress = this.crateThreshold;
        }
        this.m_SummaryViewData.UpdateProgress(progress);
        // The finished stat is already in previouslyCompletedChallenges, so it is picked again
        // only if the pool runs dry and is reset.
        ChallengeManager.ChallengeModel newRandomChallenge = this.GetNewRandomChallenge(challenge.difficulty);
        this.newChallenges.Add(newRandomChallenge);
        this.m_SummaryViewData.challengeSubData[challenge.statName].replacementDescription = newRandomChallenge.formatedDescription;
    }

    public ChallengeManager.ChallengeModel GetNewRandomChallenge(ChallengeManager.EChallengeDifficulty difficulty)
    {
        // This already excludes stats held by active and queued challenges; completed ones are
        // filtered out below.
        List<string> availableChallenges = this.GetAvailableChallenges();
        this.previouslyCompletedChallenges.ForEach(delegate (string x)
        {
            availableChallenges.Remove(x);
        });
        // Example: with enabled stats A to E, B and C active, and A, D and E completed, nothing is
        // left, so the list is rebuilt as A, D and E and the completion history is cleared to
        // restart the cycle.
        if (availableChallenges.Count == 0)
        {
            availableChallenges = this.GetAvailableChallenges();
            this.previouslyCompletedChallenges.Clear();
        }
        // The int overload of Random.Range excludes its upper bound, so every index in the list
        // can be drawn.
        return this.GetNewChallenge(availableChallenges[UnityEngine.Random.Range(0, availableChallenges.Count)], difficulty);
    }

    /// <summary>
    /// Lists the enabled stats a new challenge may use. A stat is dropped if it is already active
    /// or queued, if its required card is not in the inventory, if the player's tier is below its
    /// required tier, if its required gun is not owned, or if its required mode is locked in the
    /// current region. The checks run in that order and stop at the first failure.
    /// </summary>
    private List<string> GetAvailableChallenges()
    {
        List<StatData> enabledStats = StatManager.Instance.statDataList.FindAll((StatData x) => x.challengeData.enabled);
        List<string> availableStatNames = new List<string>(enabledStats.Count);
        foreach (StatData statData in enabledStats)
        {
            bool isAvailable = true;
            if (this.activeChallenges.Exists((ChallengeManager.ChallengeModel x) => x.statName == statData.statID))
            {
                isAvailable = false;
            }
            else
            {
                if (this.newChallenges.Exists((ChallengeManager.ChallengeModel x) => x.statName == statData.statID))
                {
                    isAvailable = false;
                }
                else
                {
                    if (statData.challengeData.RequiredCard != null && Inventory.GetCard(statData.challengeData.RequiredCard) == null)
                    {
                        isAvailable = false;
                    }
                    else
                    {
                        if (statData.challengeData.RequiredTier > 0 && RemoteApi.cache.tier < statData.challengeData.RequiredTier)
                        {
                            isAvailable = false;
                        }
                        else
                        {
                            if (statData.challengeData.RequiredGun != null && !WeaponManager.Instance.IsGunOwned(statData.challengeData.RequiredGun))
                            {
                                isAvailable = false;
                            }
                            else
                            {
                                // A value of zero skips the mode check, and any value without a
                                // case below leaves the stat available; the Gear case checks tier
                                // 2 or higher instead of a region lock.
                                if (statData.challengeData.RequiredUnlock != 0)
                                {
                                    switch (statData.challengeData.RequiredUnlock)
                                    {
                                        case ChallengeData.ERequiredModeUnlock.Assault:
                                            {
                                                if (MissionManager.Instance.CurrentRegion.IsLocked(MissionPackage.MissionType.SupportAssault))
                                                {
                                                    isAvailable = false;
                                                }
                                                break;
                                            }
                                        case ChallengeData.ERequiredModeUnlock.Shotgun:
                                            {
                                                if (MissionManager.Instance.CurrentRegion.IsLocked(MissionPackage.MissionType.SupportShotgun))
                                                {
                                                    isAvailable = false;
                                                }
                                                break;
                                            }
                                        case ChallengeData.ERequiredModeUnlock.Sniper:
                                            {
                                                if (MissionManager.Instance.CurrentRegion.IsLocked(MissionPackage.MissionType.Primary))
                                                {
                                                    isAvailable = false;
                                                }
                                                break;
                                            }
                                        case ChallengeData.ERequiredModeUnlock.Gear:
                                            {
                                                if (RemoteApi.cache.tier < 2)
                                                {
                                                    isAvailable = false;
                                                }
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (isAvailable)
            {
                availableStatNames.Add(statData.statID);
            }
        }
        return availableStatNames;
    }

    /// <summary>
    /// Builds an unhooked model for the named stat; an unknown name falls back to the first enabled
    /// stat's data but keeps the given name. Difficulty indexes thresholds directly: Easy 0, Medium
    /// 1, Hard 2.
    /// </summary>
    public ChallengeManager.ChallengeModel GetNewChallenge(string name, ChallengeManager.EChallengeDifficulty difficulty)
    {
        List<StatData> enabledStats = StatManager.Instance.statDataList.FindAll((StatData x) => x.challengeData.enabled);
        int statIndex = enabledStats.FindIndex((StatData x) => x.statID == name);
        if (statIndex < 0 || statIndex >= enabledStats.Count)
        {
            statIndex = 0;
        }
        ChallengeData challengeData = enabledStats[statIndex].challengeData;
        return new ChallengeManager.ChallengeModel
        {
            statName = name,
            description = challengeData.description,
            gun = challengeData.RequiredGun,
            threshold = challengeData.thresholds[(int)difficulty],
            difficulty = difficulty
        };
    }

    public void OnMissionEnd()
    {
        // Does nothing unless OnMissionStart turned tracking on.
        if (!this.trackingChallenges)
        {
            return;
        }
        // Result stats are recorded only in multiplayer, and a win means destroying more bases
        // than the enemy. For example, a 3–0 result counts as played, won, hat trick and shut out,
        // plus flawless if the local player was never shot. These run before the UnInit pass, so
        // any stat-change notifications they raise still reach hooked challenges.
        if (MultiplayerManager.Instance != null)
        {
            StatManager.Instance["MultiplayerMatchesPlayed"].count++;
            MultiplayerMissionStatus missionStatus = MultiplayerManager.Instance.missionStatus;
            if (missionStatus.LocalPlayerInfo.basesDestroyed > missionStatus.EnemyPlayerInfo.basesDestroyed)
            {
                StatManager.Instance["MultiplayerMatchesWon"].count++;
            }
            if (missionStatus.LocalPlayerInfo.basesDestroyed == 3)
            {
                StatManager.Instance["HatTrickWin"].count++;
            }
            if (missionStatus.EnemyPlayerInfo.basesDestroyed == 0 && missionStatus.LocalPlayerInfo.basesDestroyed > missionStatus.EnemyPlayerInfo.basesDestroyed)
            {
                StatManager.Instance["ShutOutWin"].count++;
            }
            if (!missionStatus.LocalPlayerInfo.wasShot && missionStatus.LocalPlayerInfo.basesDestroyed > missionStatus.EnemyPlayerInfo.basesDestroyed)
            {
                StatManager.Instance["FlawlessVictory"].count++;
            }
        }
        // Completed challenges were already unhooked and removed; this detaches the rest, then the
        // replacements join, so the saved list holds the survivors plus their replacements.
        this.activeChallenges.ForEach((ChallengeManager.ChallengeModel x) => x.UnInit());
        this.activeChallenges.AddRange(this.newChallenges);
        this.newChallenges.Clear();
        this.SaveChallenges();
    }

    public void OnMissionStart()
    {
        // Tracking is off while the challenge-crate medal gate is locked, during onboarding
        // missions and in training mode.
        this.trackingChallenges = !(MedalGates.IsLocked(TierDatabase.EMedalGate.ChallengeCrates) || MissionManager.Instance.CurrentMission.IsOnboarding || (MultiplayerManager.TrainingMode));
        if (!this.trackingChallenges)
        {
            return;
        }
        // Challenges are hooked to stats only while the crate provider can progress, but the
        // summary below is still built for every active challenge.
        if (MultiplayerProfile.Instance.challengeCrateProvider.canProgress)
        {
            this.activeChallenges.ForEach((ChallengeManager.ChallengeModel x) => x.Init());
        }
        this.m_SummaryViewData = new ChallengeManager.ChallengeSummaryViewData();
        this.m_SummaryViewData.Init(MultiplayerProfile.Instance.challengeCrateProvider.progress, this.crateThreshold);
        for (int i = 0; i < this.activeChallenges.Count; i++)
        {
            ChallengeManager.ChallengeModel challengeModel = this.activeChallenges[i];
            ChallengeManager.ChallengeSummarySubData challengeSummarySubData = new ChallengeManager.ChallengeSummarySubData();
            challengeSummarySubData.Init(challengeModel.progress, challengeModel.threshold, challengeModel.formatedDescription);
            this.m_SummaryViewData.AddSubData(challengeModel.statName, challengeSummarySubData);
        }
        // A fresh replacement list for each mission; GetAvailableChallenges reads it, so random
        // picks depend on this having run.
        this.newChallenges = new List<ChallengeManager.ChallengeModel>(3);
    }

    public ChallengeManager.ChallengeSummaryViewData GetViewData()
    {
        return this.m_SummaryViewData;
    }

    public void ResetChallenges()
    {
        GenerateStartingChallenges();
    }

    /// <summary>
    /// Replaces all state with three fixed starting challenges, one per difficulty, and empties the
    /// completion history; the models stay unhooked until OnMissionStart.
    /// </summary>
    private void GenerateStartingChallenges()
    {
        previouslyCompletedChallenges = new List<string>();
        activeChallenges = new List<ChallengeModel>(3);
        activeChallenges.Add(GetNewChallenge("TotalKillshotDistance", ChallengeManager.EChallengeDifficulty.Easy));
        activeChallenges.Add(GetNewChallenge("EnemiesKilled", ChallengeManager.EChallengeDifficulty.Medium));
        activeChallenges.Add(GetNewChallenge("HeadShots", ChallengeManager.EChallengeDifficulty.Hard));
    }

    /// <summary>
    /// Rebuilds challenges from the remote cache, falling back to the defaults if either list is
    /// missing or the active count is not three. Threshold, difficulty and progress are restored as
    /// saved, while description and gun come from the current stat data.
    /// </summary>
    private void LoadChallenges()
    {
        string data = SaveData.Instance.GetData("ActiveChallenges");
        this.activeChallenges = new List<ChallengeManager.ChallengeModel>(3);
        if (RemoteApi.cache.activeChallenges == null || RemoteApi.cache.completedChallenges == null || RemoteApi.cache.activeChallenges.Count != 3)
        {
            this.previouslyCompletedChallenges = new List<string>();
            this.GenerateStartingChallenges();
            return;
        }
        this.previouslyCompletedChallenges = RemoteApi.cache.completedChallenges;
        List<StatData> enabledStats = StatManager.Instance.statDataList.FindAll((StatData x) => x.challengeData.enabled);
        foreach (ChallengeDto.ChallengeData savedChallenge in RemoteApi.cache.activeChallenges)
        {
            int index = enabledStats.FindIndex((StatData x) => x.statID == savedChallenge.ChallengeName);
            ChallengeData challengeData = enabledStats[index].challengeData;
            ChallengeManager.ChallengeModel loadedChallenge = new ChallengeManager.ChallengeModel
            {
                threshold = savedChallenge.Threshold,
                difficulty = (ChallengeManager.EChallengeDifficulty)savedChallenge.Difficulty,
                progress = savedChallenge.Progress,
                statName = savedChallenge.ChallengeName,
                description = challengeData.description,
                gun = challengeData.RequiredGun
            };
            this.activeChallenges.Add(loadedChallenge);
        }
    }

    /// <summary>
    /// Calls to this method are kept only in builds that define UNITY_EDITOR or HFX_ENABLE_TRACE.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("HFX_ENABLE_TRACE")]
    private void TraceLoadedChallenges()
    {
        activeChallenges.ForEach(delegate(ChallengeModel x)
        {
        });
        previouslyCompletedChallenges.ForEach(delegate(string x)
        {
        });
    }

    /// <summary>
    /// Sends each active challenge's name, difficulty, progress and threshold, plus the completion
    /// history, to the remote API; descriptions and guns are re-read from stat data on load.
    /// </summary>
    private void SaveChallenges()
    {
        ChallengeDto challengeDto = new ChallengeDto();
        List<ChallengeDto.ChallengeData> challengeDataList = new List<ChallengeDto.ChallengeData>(this.activeChallenges.Count);
        foreach (ChallengeManager.ChallengeModel challenge in this.activeChallenges)
        {
            challengeDataList.Add(new ChallengeDto.ChallengeData
            {
                Difficulty = (int)challenge.difficulty,
                Progress = challenge.progress,
                Threshold = challenge.threshold,
                ChallengeName = challenge.statName
            });
        }
        challengeDto.ActiveChallenges = challengeDataList;
        challengeDto.CompletedChallenges = this.previouslyCompletedChallenges;
        RemoteApi.SaveChallenges(challengeDto);
    }

    /// <summary>
    /// Keeps one live instance: a later duplicate destroys its own GameObject before touching
    /// shared state, while the first registers, loads challenges and is then handed to
    /// SingletonHost.
    /// </summary>
    protected override void Init()
    {
        if (Instance != null && Instance != this)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        Instance = this;
        SingletonList.Add(Instance);
        LoadChallenges();

        SingletonHost.Instance.Subsume(gameObject, true);
    }

    /// <summary>
    /// Clears the static reference so a new manager can register; OnDestroy calls this.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }

    /// <summary>
    /// Drops the first active challenge and appends an Easy one for the given stat without hooking
    /// it; RemoveAt throws on an empty list.
    /// </summary>
    public void DebugAddChallenge(string statID)
    {
        this.activeChallenges.RemoveAt(0);
        this.activeChallenges.Add(this.GetNewChallenge(statID, ChallengeManager.EChallengeDifficulty.Easy));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy();
    }
}
