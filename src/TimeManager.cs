/*
 * Keeps named countdown timers measured against server time, saves them in SaveData, and also
 * offers named stopwatches and time-span formatting. Init builds the collections and calls
 * InitializeSession, which starts a server time sync, reloads the saved timer keys and then runs
 * the callbacks queued through OnTimersLoaded. Saved timers that ran out while the app was closed
 * are set aside for CallLateTimeUpCallbackIfNeeded instead of firing. Each frame while time is
 * Valid, Update queues end callbacks for expired timers and requests a resync;
 * TimerValidatedCallback runs them after the sync succeeds, then saves. Pausing marks the time
 * state Invalid, and a long pause reboots the flow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SniperRemote.Client;
using UnityEngine;

public class TimeManager : FlowSingleton, ISingleton
{
    #region sub-types

    /// <summary>
    /// Update acts on expired timers only in Valid; Validating stops a second sync request; a
    /// failed sync sets Error.
    /// </summary>
    public enum ServerTimeState
    {
        Invalid,
        Validating,
        Valid,
        Error,
    }

    public delegate void TimeUpCallback(string name);

    public delegate void TimerCallback();

    public delegate void LateTimeUpCallback(string name, DateTime ended);

    /// <summary>
    /// In-memory countdown that stores only start and duration, so running, timeLeft and end are
    /// worked out from the current server time on each read.
    /// </summary>
    class Timer
    {
        public string key;
        public DateTime start;
        public TimeSpan duration;
        public TimeUpCallback onTimerEnd;
        public TimeUpCallback onTimerEndFinalise;
        // set to true for timers that are intended to keep running indefinitely
        public bool autoRestart;


        /// <summary>
        /// True while less than duration has passed since start, so a zero or negative duration is
        /// never running. Example: with start 10:00 and duration 30 min, it turns false at 10:30.
        /// </summary>
        public bool running
        {
            get
            {
                return TimeManager.Now - start < duration;
            }
        }

        public TimeSpan timeLeft
        {
            get
            {
                // Example: with start 10:00, duration 30 min and Now 10:20, this gives 10 min;
                // after expiry it is zero rather than negative.
                return running ? end - TimeManager.Now : TimeSpan.Zero;
            }
        }

        public DateTime end
        {
            get
            {
                return start + duration;
            }

            set
            {
                // Keeps start fixed and changes duration so that start + duration equals the new
                // end.
                duration = value - start;
            }
        }

        public override string ToString()
        {
            return string.Format("[<color=#F5B349>timer</color>] {0}\nstart: {1}\nduration: {2}\nautorestart: {3}", key, start, duration, autoRestart);
        }
    }

    #endregion


    #region fields stolen from NimrodServerTime

    private const string k_SavedTimersKey = "TimerManager Timers";
    /// <summary>
    /// These suffixes are added to a timer key to form the SaveData keys of its start date and
    /// duration, e.g. "energy" is stored under "energyStart" and "energyTime"; k_SavedTimersKey
    /// holds the list of keys.
    /// </summary>
    private const string k_StartTimeString = "Start";
    private const string k_DurationString = "Time";

    #endregion

    //periodically save the timers. This allows things like energy to keep saving while you play through a mission or play a game that takes several hours
    //set to -1 (or something else under 0) to disable
    public int periodicSaveMinutes;
    //When turned on, this also allows for timers to save when the app is about to be closed.
    public bool savePeriodically;
    public const string saveKey = "TimeManager Periodic Save";
	//Length of time the user can have the app paused before trigger app reboot (in seconds)
	private const int Timeout = 450;

    /// <summary>
    /// Queued until InitializeSession finishes loading, then invoked once and cleared.
    /// </summary>
    static TimerCallback OnTimersLoadedCallback;
    /// <summary>
    /// Update adds one closure per expired timer, and TimerValidatedCallback runs them once after a
    /// successful sync.
    /// </summary>
    static TimerCallback OnTimersValidatedCallback;
    ServerTimeState timeState;


    #region public static status properties
    /// <summary>
    /// All timer arithmetic uses this server-synchronised clock, not the device clock.
    /// </summary>
    public static DateTime Now { get { return SniperRemote.Client.RemoteApi.cache.ServerTime; } }
    public static DateTime Today { get { return Now.Date; } }
    public static DateTime Tomorrow { get { return Today.AddDays(1); } }
    // a date time at midnight converted to local time
    public static DateTime LocalMidnight { get { return ConvertToLocal(Tomorrow); } }
    public static TimeSpan ShortDelay { get { return TimeSpan.FromSeconds(30); } }
    /// <summary>
    /// Server time elapsed since the last play date recorded in SaveData.
    /// </summary>
    public static TimeSpan TimeSinceLastSession { get { return Now - SaveData.Instance.LastPlayDate; } }
    #endregion

    public static TimeManager Instance;

    #region DEBUGGING
    public bool debug = false;
    #endregion
    
    /// <summary>
    /// Subtracts the UtcOffset stored in SaveData from the given time; LocalMidnight applies it to
    /// the server's next midnight.
    /// </summary>
    public static DateTime ConvertToLocal(DateTime utcTime)
    {
        return utcTime - SaveData.Instance.UtcOffset;
    }

    /// <summary>
    /// Runs cb at once if the instance has finished InitializeSession; otherwise queues it to run
    /// right after the timers are loaded.
    /// </summary>
    public static void OnTimersLoaded(TimerCallback cb)
    {
        if(Instance != null && Instance._Initialized)
        {
            cb();
        }
        else
        {
            OnTimersLoadedCallback += cb;
        }
    }

    /// <summary>
    /// Fires end callbacks only for timers that are still running, since expired ones are left to
    /// Update. It then drops every timer, stopwatch and late-ended entry and saves, which writes an
    /// empty timer list. m_attemptedKeyLoads is kept, so keys loaded before are not loaded again.
    /// </summary>
    public void Reset(bool callOnTimerEnd = true)
    {
        if(callOnTimerEnd)
        {
            for(int i = 0; i < m_RunningTimers.Count; ++i)
            {
                var timer = m_RunningTimers[i];
                if(!timer.running)
                {
                    continue;
                }

                if(timer.onTimerEnd != null)
                {
                    timer.onTimerEnd(timer.key);
                }

                if(timer.onTimerEndFinalise != null)
                {
                    timer.onTimerEndFinalise(timer.key);
                }
            }
        }

        m_Timers.Clear();
        m_RunningTimers.Clear();
        m_Stopwatches.Clear();
        m_EndedWhileNotPlaying.Clear();

        SaveTimes();
    }

    private Timer GetTimer(string key)
    {
        Timer timer;
        if(!m_Timers.TryGetValue(key, out timer))
        {
            return null;
        }

        return timer;
    }
    /// <summary>
    /// Never returns null: an unknown key gets a new, stopped stopwatch registered under it.
    /// </summary>
    private Stopwatch GetStopwatch(string key)
    {
        Stopwatch sw;
        if(!m_Stopwatches.TryGetValue(key, out sw))
        {
            sw = new Stopwatch();
            m_Stopwatches.Add(key, sw);
        }

        return sw;
    }

    /// <summary>
    /// Days are dropped. Example: 3725 s gives "01:02:05" and 90 s gives "01:30".
    /// </summary>
    public static string StandardTimeSpanFormatString(TimeSpan time)
    {
        if(time.Hours > 0)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
        }
        return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Shows only the largest non-zero unit, truncated and padded to two digits. Example: 3 h 45
    /// min gives "03h" and zero gives "00s".
    /// </summary>
    public static string MinimalTimeSpanFormatString(TimeSpan time)
    {
        if (time.Days > 0)
        {
            return string.Format("{0:D2}d", time.Days);
        }
        if (time.Hours > 0)
        {
            return string.Format("{0:D2}h", time.Hours);
        }
        if (time.Minutes > 0)
        {
            return string.Format("{0:D2}m", time.Minutes);
        }
        return string.Format("{0:D2}s", time.Seconds);
    }

    /// <summary>
    /// Picks the unit the same way as the minimal form, but without padding and with a word unit,
    /// e.g. 2 days 23 h gives "2 Days".
    /// </summary>
    public static string RoundedTimeSpanFormatString(TimeSpan time)
    {
        if (time.Days > 0)
        {
            return string.Format("{0:D0} Days", time.Days);
        }
        if (time.Hours > 0)
        {
            return string.Format("{0:D0} Hours", time.Hours);
        }

        if (time.Minutes > 0)
        {
            return string.Format("{0:D0} Minutes", time.Minutes);
        }
        return string.Format("{0:D0} Seconds", time.Seconds);
    }

    public bool IsRunning(string key)
    {
        Timer timer = GetTimer(key);
        return timer != null && timer.running;
    }

    /// <summary>
    /// Returns false only when a running timer already has this name and overrideOldTimer is false.
    /// Otherwise a fresh timer replaces any old one, so callbacks registered on the old timer do
    /// not carry over and must be set again.
    /// </summary>
    public bool StartTimer(string name, TimeSpan duration, bool overrideOldTimer = true, bool autoRestart = false)
    {
        Timer timer = GetTimer(name);
        if(timer != null)
        {
            if(timer.running && !overrideOldTimer)
            {
                return false;
            }
            else
            {
                m_RunningTimers.Remove(timer);
            }
        }
        
        Timer newTimer = new Timer
        {
            start = Now,
            duration = duration,
			key = name,
            autoRestart = autoRestart
        };
        m_Timers[name] = newTimer;
        m_RunningTimers.Add(newTimer);

        // Skipped before InitializeSession, so saving cannot overwrite the stored list before the
        // saved timers have been loaded.
        if(this._Initialized)
        {
            SaveTimes();
        }

        return true;
    }
    
    /// <summary>
    /// The duration is date minus Now. A past date gives a negative duration, so the timer is
    /// already expired and Update fires its callbacks on the next validated frame. autoRestart is
    /// always false here.
    /// </summary>
    public bool StartTimer(string name, DateTime date, bool overrideOldTimer = true)
    {
        return StartTimer(name, date - Now, overrideOldTimer);
    }

    public void StartStopwatch(string name)
    {
        Stopwatch sw = GetStopwatch(name);
        if(sw != null)
        {
            sw.Reset();
            sw.Start();
        }
    }

    /// <summary>
    /// Returns zero both for unknown names and for expired timers.
    /// </summary>
    public TimeSpan GetTime(string name)
    {
        Timer timer = GetTimer(name);
        if(timer == null) 
        { 
            return TimeSpan.Zero; 
        }
        return timer.timeLeft;
    }
	
    public string GetTimeString(string name)
    {
        return StandardTimeSpanFormatString(GetTime(name));
    }

    public TimeSpan GetStopwatchElapsed(string name)
    {
        Stopwatch sw = GetStopwatch(name);
        if(sw == null) 
        { 
            return TimeSpan.Zero; 
        }
        return sw.Elapsed;
    }

    /// <summary>
    /// The out values are filled for any timer still held, even an expired one; the return value
    /// says whether it is still running.
    /// </summary>
    public bool GetTimerInfo(string name, out DateTime start, out TimeSpan duration)
    {
        Timer info = GetTimer(name);
        if(info == null)
        {
            start = DateTime.MinValue;
            duration = TimeSpan.Zero;
            return false;
        }
        start = info.start;
        duration = info.duration;
        return info.running;
    }

    public string GetStopwatchElapsedString(string name)
    {
        // Milliseconds is only the 0–999 part of the elapsed time, so 1.25 s is shown as "250 ms".
        return string.Format("{0} ms", GetStopwatchElapsed(name).Milliseconds);
    }

    /// <summary>
    /// Final callbacks run after the normal ones for the same expiry. Nothing is registered if no
    /// timer with this name exists yet, which is why callers wrap this call in OnTimersLoaded.
    /// </summary>
    public void SetTimeUpCallback(string name, TimeUpCallback cb, bool final = false)
    {
        Timer timer = GetTimer(name);
        if(timer != null && cb != null)
        {
            if(final)
            {
                timer.onTimerEndFinalise += cb;
            }
            else
            {
                timer.onTimerEnd += cb;
            }
        }
    }

    /// <summary>
    /// Removes cb from both the normal and the final callback lists.
    /// </summary>
    public void RemoveTimeUpCallback(string name, TimeUpCallback cb)
    {
        Timer timer = GetTimer(name);
        if(timer != null && cb != null)
        {
            timer.onTimerEnd -= cb;
            timer.onTimerEndFinalise -= cb;
        }
    }

    public void RemoveTimer(string name)
    {
        Timer old = null;
        if(m_Timers.TryGetValue(name, out old))
        {
            m_Timers.Remove(name);
            m_RunningTimers.Remove(old);
        }

        // Zeroes the stored duration so that a stored copy of this key loads as expired; the saved
        // key list is only rewritten by the next SaveTimes.
        SaveData.Instance.SetTime(name + k_DurationString, TimeSpan.Zero);
    }

    /// <summary>
    /// Waits until the timers are loaded. A key that expired while the app was not running reports
    /// its end time; with callForAll, any other key that is not running reports DateTime.MinValue.
    /// Entries are not removed, so repeated calls report again.
    /// </summary>
    public static void CallLateTimeUpCallbackIfNeeded(string key, LateTimeUpCallback cb, bool callForAll = false)
    {
        OnTimersLoaded(() =>
        {
            Timer timer;
            if(Instance.m_EndedWhileNotPlaying.TryGetValue(key, out timer))
            {
                cb(key, timer.end);
            }
            else if(callForAll && !Instance.IsRunning(key))
            {
                cb(key, DateTime.MinValue);
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy();
    }

    protected override void Init()
    {
        // A second instance destroys its own object and leaves the existing one in place.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        SingletonHost.Instance.Subsume(gameObject, true);
        Instance = this;
        SingletonList.Add(Instance);

        // The collections must exist before InitializeSession, because loading fills them.
        m_Timers = new Dictionary<string, Timer>();
        m_Stopwatches = new Dictionary<string, Stopwatch>();
        m_EndedWhileNotPlaying = new Dictionary<string, Timer>();
        m_attemptedKeyLoads = new HashSet<string>();
        m_RunningTimers = new List<Timer>();
        
        InitializeSession();
    }

    public void Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }

    private void Update()
    {
        // Expiry is acted on only while connected and with a validated server time, so it is
        // judged against a synced clock.
        if(_Initialized && RemoteApi.isConnected && timeState == ServerTimeState.Valid)
        {
            for(int i = 0; i < m_RunningTimers.Count; ++i)
            {
                var t = m_RunningTimers[i];
                if(t.running)
                {
                    continue;
                }

                // The callbacks are queued rather than called here. The closure captures t, so it
                // acts on that timer even if the key is restarted before the closure runs. An
                // auto-restarting timer keeps its duration and restarts from Now, e.g. a 5-minute
                // save timer fires again 5 minutes later.
                OnTimersValidatedCallback += () =>
                {
                    if(t.onTimerEnd != null)
                    {
                        t.onTimerEnd(t.key);
                    }

                    if(t.onTimerEndFinalise != null)
                    {
                        t.onTimerEndFinalise(t.key);
                    }

                    if(t.autoRestart)
                    {
                        t.start = Now;
                    }
                    else
                    {
                        // A timer restarted under the same key since then stays.
                        if(GetTimer(t.key) == t)
                        {
                            m_Timers.Remove(t.key);
                        }
                        m_RunningTimers.Remove(t);
                    }
                };
                
            }

            // Requesting a resync switches the state to Validating, which stops this loop from
            // queuing the same timers again until the sync completes.
            if(OnTimersValidatedCallback != null)
            {
                UpdateTimeState(true);
            }
        }
    }

    /// <summary>
    /// Success handler for the server time sync: it runs and clears the queued expiry closures,
    /// marks time Valid and saves, so removed or restarted timers are stored.
    /// </summary>
    void TimerValidatedCallback()
    {
        if(OnTimersValidatedCallback != null)
        {
            OnTimersValidatedCallback();
            OnTimersValidatedCallback = null;
        }

        timeState = ServerTimeState.Valid;
        SaveTimes();
    }

    //this will poll the stored timers from SaveData
    //timers that ran out while not playing are kept aside for late callbacks
    public void InitializeSession()
    {
        // Runs only once per instance, and only when SaveData exists.
        if(SaveData.Instance == null || _Initialized) 
        { 
            return; 
        }

        // Set before loading, because LoadTimer returns early while this is false.
        _Initialized = true;
        
        UpdateTimeState(true);
    
        string timerdata = SaveData.Instance.GetData(k_SavedTimersKey);
        // No saved list means no timers to restore.
        if(timerdata == null) 
        {
            timerdata = string.Empty; 
        }

        // The list is written with a trailing comma: "energy,chest," splits into "energy", "chest"
        // and an empty entry, which is skipped.
        var timers = timerdata.Split(',');
        foreach(var timer in timers)
        {
            if(!string.IsNullOrEmpty(timer))
            {
                LoadTimer(timer);
            }
        }

        

        if(OnTimersLoadedCallback != null)
        {
            OnTimersLoadedCallback();
            OnTimersLoadedCallback = null;
        }

        // overrideOldTimer is false, so a save timer restored with time left keeps that time; the
        // save callback is attached in either case.
        if(savePeriodically && periodicSaveMinutes > 0)
        {
            StartTimer(saveKey, TimeSpan.FromMinutes(periodicSaveMinutes), false, true);
            SetTimeUpCallback(saveKey, (key) =>
            {
                SaveTimes();
            });
        }
    }

    /// <summary>
    /// Writes the start and duration of every timer in the running list, including expired ones not
    /// yet processed, then stores their keys as "a,b," under k_SavedTimersKey.
    /// </summary>
    void SaveTimes()
    {
        if(SaveData.Instance != null)
        {
            var timerList = string.Empty;
            foreach(var timer in m_RunningTimers)
            {
                SaveData.Instance.SetDate(timer.key + k_StartTimeString, timer.start);
                SaveData.Instance.SetTime(timer.key + k_DurationString, timer.duration);

                timerList += timer.key + ",";
            }

            SaveData.Instance.SaveOnEndSession();
            SaveData.Instance.SetData(k_SavedTimersKey, timerList);
        }
    }

    /// <summary>
    /// Loads each key at most once per instance, and only when both its start and its duration are
    /// found.
    /// </summary>
    void LoadTimer(string key)
    {
        if(!_Initialized)
        {
            return;
        }

        if(m_attemptedKeyLoads.Contains(key))
        {
            return;
        }

        m_attemptedKeyLoads.Add(key);

        DateTime start;
        TimeSpan duration = default(TimeSpan);

        var found = SaveData.Instance.GetDate(key + k_StartTimeString, out start);
        found &= SaveData.Instance.GetTime(key + k_DurationString, out duration);

        if(found)
        {
            // autoRestart is not saved, so it is restored only for the periodic save key, and only
            // when periodic saving is enabled.
            Timer timer = new Timer
            {
                start = start,
                duration = duration,
                key = key,
                autoRestart = key == saveKey && savePeriodically && periodicSaveMinutes > 0
            };

            // Timers that ran out while the app was closed go only into m_EndedWhileNotPlaying, so
            // IsRunning is false for them and Update never fires their callbacks; the first entry
            // stored for each key is kept.
            if(!timer.running)
            {
                if(!m_EndedWhileNotPlaying.ContainsKey(key))
                {
                    m_EndedWhileNotPlaying.Add(key, timer);
                }

                return;
            }

            m_Timers[key] = timer;
            m_RunningTimers.Add(timer);
        }
    }

    /// <summary>
    /// The pause length is measured with the device clock. The first pause stamp is kept until
    /// resume; a resume after at least 450 s (7.5 minutes) reboots the flow and requests no resync.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (!calculateTimeout)
            {
                pausedTimeStamp = System.DateTime.Now;
                calculateTimeout = true;
            }
        }
        else if (calculateTimeout)
        {
            calculateTimeout = false;
            TimeSpan timeout = (System.DateTime.Now - pausedTimeStamp);
            if (timeout.TotalSeconds >= Timeout)
            {
                FlowManager.Reboot();
                return;
            }
        }

        // Pausing marks time Invalid; resuming starts a new sync.
        UpdateTimeState(!paused);
    }

    /// <summary>
    /// With valid true, a sync starts unless one is already running; if rebooting or not
    /// Initialized, nothing changes. With valid false, the state is always set to Invalid. A failed
    /// sync shows an error popup and sets Error, after which Update stays idle until another sync
    /// succeeds.
    /// </summary>
    void UpdateTimeState(bool valid)
    {
        if(!FlowManager.Rebooting && Initialized && valid != false)
        {
            if (timeState != ServerTimeState.Validating)
            {
                timeState = ServerTimeState.Validating;
                SniperRemote.Client.RemoteApi.SyncTimeToServer(TimerValidatedCallback, (response) => 
				{ 
					ShadowNetPopups.Instance.ShowShadowNetError(response.code, response.message, "OK");
                    timeState = ServerTimeState.Error; 
			    });
            }
        }
        else if(!valid)
        {
            timeState = ServerTimeState.Invalid;
        }
    }

    #region private state

    /// <summary>
    /// m_Timers maps each key to its latest timer, while m_RunningTimers is what Update scans and
    /// SaveTimes saves; expired timers stay in both until their queued callback removes them.
    /// m_EndedWhileNotPlaying holds saved timers that were found expired at load.
    /// </summary>
    Dictionary<string, Timer>       m_Timers;
    Dictionary<string, Stopwatch>   m_Stopwatches;
    Dictionary<string, Timer>       m_EndedWhileNotPlaying;
    HashSet<string>                 m_attemptedKeyLoads;
    List<Timer>                     m_RunningTimers;
    bool                            _Initialized;
    DateTime                        pausedTimeStamp;
    private bool                    calculateTimeout;
	#endregion
}
