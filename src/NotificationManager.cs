using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the list of notifications for the current pause or quit. Each entry's id is its list
/// position, and cancelling relies on that.
/// </summary>
public sealed class NotificationManager : ISingleton
{
    // Singleton
    private static NotificationManager s_instance = null;
    public static NotificationManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    string FullClassName = "com.valdemex.ransems.plugins.notifications.NotificationController";
    string MainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

    public List<Notification> notificationList;
    string callbackString = string.Empty;
    bool callbackExists = false;

    public void Destroy()
    {
        SingletonList.Remove(s_instance);
        s_instance = null;
    }

	// Init and clear the manager.
    public static void Init()
    {
		if(s_instance == null)
		{
        	s_instance = new NotificationManager();
			SingletonList.Add(s_instance);
		}

        Instance.CancelAllAndroidNotifications();

        if (Instance.notificationList == null)
        {
            Instance.notificationList = new List<Notification>();
        }
        else
        {
            Instance.notificationList.Clear();
        }
    }

    //cancel all current Android Notifications
    void CancelAllAndroidNotifications()
    {
        // Ids were given out as positions 0..Count-1 when the list was scheduled, so cancelling
        // every index up to Count reaches each one sent to Android.
        if ( notificationList != null && notificationList.Count > 0)
        {
            for (int i = 0; i < notificationList.Count; i++)
                new AndroidJavaClass ( FullClassName ).CallStatic ( "CancelNotification", new object[] { i } );
        }
    }

    // Add a notification to the running list of notifications for the day.
    public void AddNotification(Notification newNotification)
    {
        notificationList.Add(newNotification);        
    }

    // Remove a notification from the running list of notifications.
    public void RemoveNotification(Notification removedNotification)
    {
        // Only an entry that was really in the list gets cancelled. Removing something that isn't
        // there does nothing.
        if(notificationList.Remove(removedNotification))
            removedNotification.Cancel();
    }

    // ordering functionality.
    public void ReplaceList(List<Notification> newList)
    {
        // Makes a copy, so the caller can clear its own list afterwards without emptying this one.
        notificationList = new List<Notification>(newList);
    }

    // Check for a notification callback on app startup.
    public bool CheckForNotificationCallbackBool()
    {
        return callbackExists;
    }

    // Check for a notification callback on app startup.
    public string CheckForNotificationCallbackString()
    {
        return callbackString;
    }

    public void ClearCallback()
    {
        callbackString = string.Empty;
        callbackExists = false;
    }

    // Schedules the notifications at the end of the list of notifications.
    public void ScheduleNotifications()
    {

        // The id is reset to the list position here, so the next Init can cancel by index.
        for (int i = 0; i < notificationList.Count; i++)
        {
            notificationList[i].id = i;
            notificationList[i].Schedule();
        }
    }
}
