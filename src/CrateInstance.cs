using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A class representing a usable instance of a crate.
/// In the future, this could also be used for gameplay, as a box that the player can pick up.
/// </summary>
public class CrateInstance
{
    public enum EState
    {
        Locked,
        Unlocking,
        Unlocked,
        Opened
    }

    public Crate crate;
    public string key;          // For gameplay using cases
    private string timerKey;    // For getting time left for timer
    private EState _crateState;

    public List<Inventory.Item> rolledDrops = new List<Inventory.Item>();
    public delegate void CrateCallback(CrateInstance crate);
    public event CrateCallback OnOpenCrate;
    public event CrateCallback OnStartTimer;
    public event CrateCallback OnUnlockCrate;
    public event CrateCallback OnStateChange;


    public CrateInstance(Crate c, int instanceID = 0, string timerKey = null)
    {
        crate = c;
        // The key is "<asset name> <id>". With a null crate, key stays null and the constructor
        // then fails at c.number.
        if (c != null) key = c.name + " " + instanceID;

        // Used for timer key name. -- but they should be the same.
        if (!string.IsNullOrEmpty(timerKey))
        {    
            this.timerKey = timerKey;
        }
        // Just gather the crate timer from the name. 
        else
        {
            this.timerKey = key;
        }

        crateState = EState.Locked;
        loadedAssets = false;

        // Don't add this to saved files until after the game ends -- to protect against exploits.
        if (LoadingScreen.State == LoadingScreen.Status.Disabled)
        {
            SaveData.Instance.TotalCrates += 1;
            c.number = SaveData.Instance.TotalCrates;

            // Total unlock time in seconds.
            int timeUnlockTime = c.unlockSeconds + (c.unlockMinutes * 60) + (c.unlockHours * 3600);

            // PVP              "Last Played Match Id" = matchID
            if (MissionManager.Instance.PlayingMultiplayerMission)
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateAcquired(
                    c.name + ", " + c.number,
                    "PVP: " + GameClient.Analytics.AnalyticsManager.valueStore.previousMatchID,
                    "Tier: " + c.ServerData.tier.ToString(),
                    timeUnlockTime);
            }
            // PVE
            else if (MissionManager.Instance.CurrentRegionIndex % 4 == 0) // boss missions
            {
                // switching between BnH and PvE will cause a null, so needed null check
                if (MissionManager.Instance.LastPlayedMissionStatus != null)
                    GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateAcquired(
                        c.name + ", " + c.number,
                        "PVE: " + MissionManager.Instance.LastPlayedMissionStatus.Mission.FullTitle,
                        "Tier: " + c.ServerData.tier.ToString(),
                        timeUnlockTime);
                else
                    GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateAcquired(
                        c.name + ", " + c.number,
                        "PVE: ",
                        "Tier: " + c.ServerData.tier.ToString(),
                        timeUnlockTime);
            }
            // BOUNTY HUNT
            else if (MissionManager.Instance.PlayingDroneMission)
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateAcquired(
                    c.name + ", " + c.number,
                    "DRONE",
                    "Tier: " + c.ServerData.tier.ToString(),
                    timeUnlockTime);
            }
            // OTHER SOURCE (FACEBOOK, ETC)
            else
            {
                GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateAcquired(
                    c.name + ", " + c.number,
                    "FREE",
                    "Tier: " + c.ServerData.tier.ToString(),
                    timeUnlockTime);
            }
        }
    }

    /// <summary>
    /// Updates state, runs callbacks
    /// </summary>
    public EState crateState
    {
        get
        {
            return _crateState;
        }
        set
        {
            Boolean stateChanged = _crateState != value;
            this._crateState = value;
            // OnStateChange is raised only on an actual change, so setting the same state does not
            // notify.
            if (stateChanged && OnStateChange != null) OnStateChange(this);
        }
    }

    /// <summary>
    /// Returns true once the crate graphics and card pictures have been loaded
    /// </summary>
    public bool loadedAssets { get; private set; }

    /// <summary>
    /// Returns true if this crate is locked
    /// </summary>
    public Boolean Locked
    {
        get
        {
            return (crateState == EState.Locked || crateState == EState.Unlocking);
        }
    }

    /// <summary>
    /// Returns true if this crate has been opened and has an existing rolledDrops list
    /// </summary>
    public Boolean Opened
    {
        get
        {
            return (crateState == EState.Opened);
        }
    }

    /// <summary>
    /// Returns true if this crate has finished unlocking, but has not yet had its rolledDrops applied to the inventory
    /// </summary>
    public Boolean ReadyToClaim
    {
        get
        {
            return (crateState == EState.Unlocked);
        }
    }

    /// <summary>
    /// Used for the timer key name
    /// </summary>
    public string TimerKey
    {
        get
        {
            return timerKey;
        }
    }

    public TimeSpan GetTimeRemaining()
    {
        return TimeManager.Instance.GetTime(timerKey);
    }

    public void SetTimerKey(String key)
    {
        this.timerKey = key;
    }

    /// <summary>
    /// Starts a timer for unlockTime duration, then sets the crate to the "Unlocked" state
    /// </summary>
    public void StartTimer(TimeSpan time)
    {
        Log(" Starting timer");

        TimeManager.Instance.StartTimer(timerKey, time);
        crateState = EState.Unlocking;

        if (OnStartTimer != null)
        {
            OnStartTimer(this);
            // One-shot: subscribers are dropped after the first start.
            OnStartTimer = null;
        }
    }

    /// <summary>
    /// Checks whether this crate is timer-locked, and set it accordingly
    /// </summary>
    public void UpdateStateIfUnlocking()
    {
        if (TimeManager.Instance.IsRunning(timerKey))
        {
            crateState = EState.Unlocking;
        }
    }

    public void StartTimer()
    {
        StartTimer(crate.GetUnlockTime());
    }

    /// <summary>
    /// Stops the crate timer
    /// </summary>
    public void StopTimer()
    {
        TimeManager.Instance.RemoveTimer(timerKey);
    }

    /// <summary>
    /// Return 0 if the crate is already unlocked, otherwise calculates the price to unlock it
    /// </summary>
    public int GetUnlockPrice()
    {
        if (!Locked)
        {
            return 0;
        }
        
        if (TimeManager.Instance.IsRunning(timerKey))
        {
            TimeSpan time = TimeManager.Instance.GetTime(timerKey);
            double timeLeft = time.TotalSeconds;
            double unlockTime = crate.GetUnlockTime().TotalSeconds;

            // Price scales with the time left and is rounded up, with a minimum of 1. Example:
            // price 30 with 600 s of 1800 s left gives 10. An unlock time of 0 gives NaN or
            // infinity here.
            return Mathf.Max(Mathf.CeilToInt(crate.ServerData.unlockPrice * (float)(timeLeft / unlockTime)), 1);
        }
        else
        {
            return crate.ServerData.unlockPrice;
        }
    }

    /// <summary>
    /// Unlock this crate using gold
    /// </summary>
    public void PayOpen()
    {
        Log("Skipping timer");
        // The price is computed now. OnPayOpenSuccess computes it again after unlocking, when it
        // returns 0, so the analytics report 0.
        GameClient.PersistentData.PlayerInventory.Instance.UseGold(GetUnlockPrice(), OnPayOpenSuccess);
    }

    /// <summary>
    /// If you paid for an unlock, do the regular unlocking and open process
    /// </summary>
    private void OnPayOpenSuccess()
    {
        GameClient.Analytics.AnalyticsManager.eventProcessor.OnCurrencySpent("Crate: " + crate.name, crate.tier, GetUnlockPrice().ToString(), "Gold");
        UnlockCrate();
        // Open runs before StopTimer, so the timer is still registered while the contents are
        // being granted.
        Open();
        StopTimer();
    }

    /// <summary>
    /// Opens this crate.
    /// </summary>
    public void Open()
    {
        CoroutineStarter.Launch(OpenCrateCoroutine());
        FrontEndEventManager.OpenedCrate();
    }

    /// <summary>
    /// Marks this crate as unlocked (so it can be opened)
    /// </summary>
    public void UnlockCrate()
    {
        if (crateState == EState.Unlocked) {
            return;//already unlocked
        }

        crateState = EState.Unlocked;

        // If the callback exists (even though the event will trigger before this event), run it, then null it.
        if (OnUnlockCrate != null) {
            OnUnlockCrate(this);
            OnUnlockCrate = null;
        }
    }

    private IEnumerator OpenCrateCoroutine()
    {
        if (Header.Instance != null) Header.Instance.RefreshValues();

        // Only the drop-rolling part is awaited. Assets load in a separate coroutine, so
        // loadedAssets can still be false once this returns.
        yield return GetContents();
    }


    /// <summary>
    /// IEnumerator for getting crate contents when a crate is opened.
    /// </summary>
    public IEnumerator GetContents()
    {
        if (crateState == EState.Opened) {
            //already opened
            yield break;
        }

        // Drops already present, from a save, are kept so reopening does not roll again.
        if (rolledDrops.Count == 0) //not saved with a crate or loaded from a file
            yield return CoroutineStarter.Launch(crate.RollDrops(this));
        CoroutineStarter.Launch(LoadAssets());
        // Items are granted right away. Drops are rolled by the awaited coroutine above, but art
        // loading is not awaited.
        GetItems();
        yield return 0;
    }

    private IEnumerator LoadAssets()
    {
        // Prepare the crate prefab.
        crate.LoadGraphicAsset();

        for (int i = 0; i < rolledDrops.Count; i++)
        {
            if (rolledDrops[i].baseCard != null)
            {
                Log("loading deployment picture for " + rolledDrops[i].baseCard);
                yield return rolledDrops[i].baseCard.LoadDeploymentPicture(null, null);
                Log("deployment picture for " + rolledDrops[i].baseCard + " loaded");
            }
        }
        // Turns out loading all these cards at once when there are several, even if they're asynchronous, kind of messes with the performance -- main thread gets sluggish.  I think we should just load these cards one at a time.

        Log(this + " loading crate graphics " + crate.graphicsPrefabName);
        // Polls each frame with no timeout. If the bundle never loads, loadedAssets stays false.
        while (crate.graphicsPrefab == null)
        {
            //make sure the crate model has been loaded too before continuing
            yield return 1;
        }
        Log("crate graphics " + crate.graphicsPrefabName + " loaded");

        loadedAssets = true;
    }


    /// <summary>
    /// This runs only when opening the crate to acquire its contents, whether posted or a normal crate.
    /// </summary>
    void GetItems()
    {
        List<Inventory.Item> usedCards = new List<Inventory.Item>();
        for (int i = 0; i < rolledDrops.Count; i++)
        {
            Inventory.Item card = rolledDrops[i];
            if (card != null && card.baseCard != null)
            {
                // Cards flagged UseWhenAcquired skip the inventory and only get OnReceiveCard.
                if (card.baseCard.UseWhenAcquired == false)
                {
                    Inventory.AddItem(card);
                    usedCards.Add(card);
                }

                card.baseCard.OnReceiveCard(card);

                // Analytics.
                if (!card.baseCard.DeploymentName.Equals("GOLD") && !card.baseCard.DeploymentName.Equals("CASH"))
                {
                    GameClient.Analytics.AnalyticsManager.eventProcessor.OnCardAcquired(
                        "Crate: " + crate.name + ", " + crate.number,
                        card.baseCard.DeploymentName,
                        card.count.ToString());
                }
                else if (card.baseCard.DeploymentName.Equals("GOLD"))
                {
                    GameClient.Analytics.AnalyticsManager.eventProcessor.OnCurrencyAcquired(
                        "Crate: " + crate.name + ", " + crate.number,
                        card.count.ToString(),
                        "Gold");

                    SaveData.Instance.TotalGoldEarned += card.count;
                }
                else if (card.baseCard.DeploymentName.Equals("CASH"))
                {
                    GameClient.Analytics.AnalyticsManager.eventProcessor.OnCurrencyAcquired(
                        "Crate: " + crate.name + ", " + crate.number,
                        card.count.ToString(),
                        "Cash");

                    SaveData.Instance.TotalCashEarned += card.count;
                }
            }
        }

        //now set this crate to "opened", after finishing this processing
        crateState = EState.Opened;

        // If this exists, run the callback, then null it.
        if (OnOpenCrate != null)
        {
            OnOpenCrate(this);
            OnOpenCrate = null;
            var dropSummaries = new List<string>();
            for (int i = 0; i < rolledDrops.Count; i++)
            {
                dropSummaries.Add(rolledDrops[i].baseCard + ": " + rolledDrops[i].count);
            }

            GameClient.Analytics.AnalyticsManager.eventProcessor.OnCrateOpened(crate.name + ", " + crate.number, dropSummaries);
        }

        // Every state listener is dropped once the crate is opened, so later state changes notify
        // no one.
        OnStateChange = null;
    }

    void Log(string message)
    {
    }

    public override string ToString()
    {
        return string.Format("[{0}] {1} [{2}]", "<color=#B0E1EC>CrateInstance</color>", key, crateState.ToString());
    }
}
