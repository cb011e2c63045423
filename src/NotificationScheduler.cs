/*
 * Rebuilds the device's local notification schedule whenever the app pauses or quits. It collects
 * notifications from crate timers, free crates, crate providers, the drone mission timer and the
 * card store expiry. It drops inactive entries and caps the list, sorts the rest by delay and
 * spaces them apart. It then appends a forgotten-crate nudge and two long-term reminders, sorts
 * again, and has NotificationManager schedule them. When the app resumes, NotificationManager.Init
 * cancels what was scheduled and empties the list.
 */
using HfxLocalization;
using SniperRemote.Client;
using SniperRemote.Dtos;
using System;
using System.Linq;
using UnityEngine;

public class NotificationScheduler : MonoBehaviour
{
    /// <summary>
    /// Minimum gap, in seconds, enforced between consecutive timer-based notifications; 3600 is one
    /// hour.
    /// </summary>
    public int bufferSecondsBetweenNotifications = 3600;
    /// <summary>
    /// Maximum number of collected notifications kept after inactive ones are dropped; the later
    /// nudge and reminders are added on top of this cap.
    /// </summary>
    public int numberOfBakeTimeNotificationsAtOnce = 5;

    void Awake()
    {
        // Registers this object with the singleton host before the manager is first initialised.
        SingletonHost.Instance.Subsume(gameObject, true);
        NotificationManager.Init();
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ScheduleNotifications();
        }
        else //this else occurs on [AWAKE] too
        {
            // Resuming cancels the Android notifications by index and clears the list, so nothing
            // fires while the player is in the app.
            NotificationManager.Init();
        }
    }

    void ScheduleNotifications()
    {
        // Each rebuild starts from an empty list, so repeated pauses do not pile up duplicate
        // entries.
        NotificationManager.Init();
        bool crateReadyToClaim = false;

        // Crate notifications need both singletons; without them this section is skipped, but the
        // store, drone and reminder steps still run.
        if (MultiplayerProfile.Instance != null && TimeManager.Instance != null)
        {
            double secondsLeft;
            bool statement;
            //Schedule bake time crates
            foreach (CrateInstance crates in MultiplayerProfile.Instance.delayedCrates)
            {
                if (crates != null)
                {
                    TimeSpan timeLeft = TimeManager.Instance.GetTime(crates.key);
                    secondsLeft = timeLeft.TotalSeconds;
                    // A timer that has already run out gives a false statement, and that entry is
                    // removed by the filtering loop below.
                    statement = (secondsLeft > 0);
                    NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1335: A crate has been unlocked]"), "Crate Unlock", secondsLeft));
                    // The flag only ever becomes true, so any claimable source anywhere in this
                    // method triggers the forgotten-crate nudge.
                    if (crates.ReadyToClaim)
                        crateReadyToClaim = crates.ReadyToClaim;
                }
            }

            //Schedule NextFreeCrate 
            CrateInstance nextFreeCrate = MultiplayerProfile.Instance.NextFreeCrate;
            if (nextFreeCrate != null)
            {

                TimeSpan timeLeft = TimeManager.Instance.GetTime(nextFreeCrate.key);
                secondsLeft = timeLeft.TotalSeconds;
                statement = (secondsLeft > 0);
                NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1336: A free crate has been unlocked]"), "Free Crate Unlock", secondsLeft));
                if (nextFreeCrate.ReadyToClaim)
                    crateReadyToClaim = true;
            }

            CrateInstance nextFreeCratePlaceHolder = MultiplayerProfile.Instance.nextFreeCratePlaceHolder;
            if (nextFreeCratePlaceHolder != null)
            {

                TimeSpan timeLeft = TimeManager.Instance.GetTime(nextFreeCratePlaceHolder.key);
                secondsLeft = timeLeft.TotalSeconds;
                // The placeholder free crate also requires the free-crates medal gate to be
                // unlocked, both for its own notification and for counting as claimable.
                statement = (secondsLeft > 0 && !MedalGates.IsLocked(TierDatabase.EMedalGate.FreeCrates));
                NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1336: A free crate has been unlocked]"), "Free Crate Unlock", secondsLeft));
                if (nextFreeCratePlaceHolder.ReadyToClaim && !MedalGates.IsLocked(TierDatabase.EMedalGate.FreeCrates))
                    crateReadyToClaim = true;
            }

            //Schedule baseCrateProvider
            MultiplayerProfile.CrateProvider baseCrateProvider = MultiplayerProfile.Instance.baseCrateProvider;
            if (baseCrateProvider != null)
            {
                TimeSpan timeLeft = TimeManager.Instance.GetTime(baseCrateProvider.timerString);
                secondsLeft = timeLeft.TotalSeconds;
                statement = (secondsLeft > 0);
                NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1337: A domination crate is now available]"), "Domination Crate Available", secondsLeft));
                if (baseCrateProvider.canClaim)
                    crateReadyToClaim = baseCrateProvider.canClaim;
            }

            //Schedule challengeCrateProvider 
            MultiplayerProfile.CrateProvider challengeCrateProvider = MultiplayerProfile.Instance.challengeCrateProvider;
            if (challengeCrateProvider != null)
            {
                TimeSpan timeLeft = TimeManager.Instance.GetTime(challengeCrateProvider.timerString);
                secondsLeft = timeLeft.TotalSeconds;
                statement = (secondsLeft > 0);
                NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1338: A challenge crate is now available]"), "Challenge Crate Available", secondsLeft));
                if (challengeCrateProvider.canClaim)
                    crateReadyToClaim = challengeCrateProvider.canClaim;
            }
        }

        //GetCardStoreData for Store Reset
        RemoteApi.GetCardStoreData
        (
            (CardStoreDto obj) =>
            {
                ScheduleStoreNotifications(new DateTime(obj.expiry));
            },
            (FailResponse obj) =>
            {
                // On failure, DateTime.MinValue is earlier than now, so ScheduleStoreNotifications
                // adds nothing.
                ScheduleStoreNotifications(DateTime.MinValue);
            }
        );

        if (TimeManager.Instance != null)
        {
            //If the player has unlocked the drones, but not currently on a mission, schedule daily drone notification
            TimeSpan timeUntilNextDroneMission = TimeManager.Instance.GetTime("Drone Mission Timer");
            double secondsUntilNextDroneMission = timeUntilNextDroneMission.TotalSeconds;
            // Requires drone missions unlocked in region 0 and at least one second left on the
            // timer.
            bool statement = !MissionDatabase.Main.GetRegion(0).IsLocked(MissionPackage.MissionType.Drone) && secondsUntilNextDroneMission >= 1;
            if (statement)
            {
                NotificationManager.Instance.AddNotification(new Notification(statement, TextLocalizationHelper.ExpandLocPlaceholders("$[1340: A drone mission is now available]"), "Drone Avaliable", secondsUntilNextDroneMission));
            }
        }

        for (var i = 0; i < NotificationManager.Instance.notificationList.Count; i++)
        {
            // Removing at i and then decrementing re-examines the same index. Example with limit 5
            // and 7 active entries: removals at index 5 repeat until the count is 5.
            if (i >= numberOfBakeTimeNotificationsAtOnce || !NotificationManager.Instance.notificationList[i].statement)
            {
                NotificationManager.Instance.RemoveNotification(NotificationManager.Instance.notificationList[i]);
                i--;
            }
        }

        //Reorder
        var sortedList = NotificationManager.Instance.notificationList.OrderBy(n => n.secondsUntilNotification).ToList();
        // Sorting ascending by delay is needed so the spacing pass below only ever pushes later
        // entries further out.
        NotificationManager.Instance.ReplaceList(sortedList);
        sortedList.Clear();

        //check time between notifications, and fix any notificaitons that are too close together.
        for (var i = 0; i < NotificationManager.Instance.notificationList.Count - 1; i++)
        {
            // Adjusted values feed the next comparison, so pushes cascade. Example with a 3600
            // buffer: delays 100, 1000 and 5000 become 100, 3700 and 7300.
            if ((NotificationManager.Instance.notificationList[i + 1].secondsUntilNotification - NotificationManager.Instance.notificationList[i].secondsUntilNotification) < bufferSecondsBetweenNotifications)
            {
                NotificationManager.Instance.notificationList[i + 1].secondsUntilNotification = NotificationManager.Instance.notificationList[i].secondsUntilNotification + bufferSecondsBetweenNotifications;
            }
        }

        if (crateReadyToClaim)
        {
            // Evaluates to 900 seconds, i.e. 15 minutes after scheduling.
            double tempSeconds = TimeManager.Now.AddMinutes(15).Subtract(TimeManager.Now).TotalSeconds;
            NotificationManager.Instance.AddNotification(new Notification(crateReadyToClaim, TextLocalizationHelper.ExpandLocPlaceholders("$[1341: You forgot to unlock a crate!]"), "Forgotten Crate", tempSeconds));
        }

        // The reminders fall 3 and 6 days out (259200 and 518400 seconds) and are always added,
        // outside the cap and spacing rules.
        double tempSeconds3 = TimeManager.Now.AddDays(3).Subtract(TimeManager.Now).TotalSeconds;
        NotificationManager.Instance.AddNotification(new Notification(true, TextLocalizationHelper.ExpandLocPlaceholders("$[1342: Your team really needs you!]"), "Reminder 3", tempSeconds3));
        double tempSeconds6 = TimeManager.Now.AddDays(6).Subtract(TimeManager.Now).TotalSeconds;
        NotificationManager.Instance.AddNotification(new Notification(true, TextLocalizationHelper.ExpandLocPlaceholders("$[1343: Your team really needs you]"), "Reminder 6", tempSeconds6));
        // Re-sorted so the ids that NotificationManager.ScheduleNotifications assigns by index
        // follow firing order.
        sortedList = NotificationManager.Instance.notificationList.OrderBy(n => n.secondsUntilNotification).ToList();
        NotificationManager.Instance.ReplaceList(sortedList);

        //Schedule all notifications from the current time;
        NotificationManager.Instance.ScheduleNotifications();
    }
    private void ScheduleStoreNotifications(DateTime expiry)
    {
        if (NotificationManager.Instance != null)
        {
            // A negative difference means the store has already reset; such expiries fail the
            // check below and add nothing.
            double seconds = (expiry - TimeManager.Now).TotalSeconds;
            bool hasExpired = expiry >= TimeManager.Now;
            if (hasExpired)
                NotificationManager.Instance.AddNotification(new Notification(hasExpired, TextLocalizationHelper.ExpandLocPlaceholders("$[1344: New cards are available for sale]"), "Card Reset", seconds));
        }
    }
}
