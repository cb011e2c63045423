using UnityEngine;
using System;
using System.Collections.Generic;
// Track cumulative playtime

public class PlaytimeTracker : MonoBehaviour, ISingleton {
    /// <summary>
    /// Public field, so outside code can replace the instance.
    /// </summary>
    public static PlaytimeTracker Instance;
	public float startTime;

	void Awake( ) 
	{
		// A duplicate tracker destroys its own object, so exactly one instance keeps accumulating
		// time.
		if( Instance != null && Instance != this ) 
		{
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		SingletonList.Add( Instance );
		
		SingletonHost.Instance.Subsume( gameObject, true );
        
        startTime = Time.realtimeSinceStartup;
	}

	public void Destroy()
	{
		SingletonList.Remove( Instance );
		Instance = null;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// Check the pauseStatus to see if we are in the foreground
		// or background
		if (pauseStatus && SaveData.Instance != null)
		{
			//app goes to the background: the time played since startTime is added
            TimeSpan PlaytimeThisSession = TimeSpan.FromSeconds(Time.realtimeSinceStartup - startTime);
            SaveData.Instance.TotalTimePlayed += PlaytimeThisSession;
		}

        startTime = Time.realtimeSinceStartup;
	}
    
    void OnApplicationQuit()
    {
		if (SaveData.Instance != null)
		{
            TimeSpan PlaytimeThisSession = TimeSpan.FromSeconds(Time.realtimeSinceStartup - startTime);
            SaveData.Instance.TotalTimePlayed += PlaytimeThisSession;
		}

        startTime = Time.realtimeSinceStartup;
    }
}
