/*
 * Shows the time left on the TimeManager timer named Key in the attached Text every frame while it
 * runs, and invokes OnTimerUpdate each time. Once timers are loaded it registers a time-up
 * callback that invokes OnTimerUp, optionally hides the display and unregisters itself.
 * timerRunning records that registration, so Update registers again when the timer runs without
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Text))]
public class TimerDisplay : MonoBehaviour 
{
    public string               Key;
    public UnityEvent           OnTimerUp;
    public UnityEvent           OnTimerUpdate;
    public bool                 DisableOnTimerUp;
    public GameObject           DisplayRoot;
    Text                        text;
    bool                        timerRunning;

    /// <summary>
    /// Toggles DisplayRoot when it is set, otherwise this object itself.
    /// </summary>
    public void SetShowing(bool showing) {
        if (DisplayRoot != null) {
            DisplayRoot.SetActive(showing);
        }
        else {
            gameObject.SetActive(showing);
        }
    }

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void OnEnable() { timerRunning = false; SetTimerCallbacks(); }
    void OnDisable() {
        if(!string.IsNullOrEmpty(Key) && TimeManager.Instance != null) {
            TimeManager.Instance.RemoveTimeUpCallback(Key, TimerCallback);
        }
    }

    void SetTimerCallbacks() 
    {
        if(!string.IsNullOrEmpty(Key))
        {
            TimeManager.OnTimersLoaded(() => {
                // Does nothing if no timer named Key exists yet, though timerRunning is still set
                // to true.
                TimeManager.Instance.SetTimeUpCallback(Key, TimerCallback);
                timerRunning = true;
            });
        }
    }

    void TimerCallback(string key)
    {
        if (OnTimerUp != null)
        {
            OnTimerUp.Invoke();
        }

        if(DisableOnTimerUp) {
            SetShowing(false);
        }

        TimeManager.Instance.RemoveTimeUpCallback(key, TimerCallback);
        timerRunning = false;
    }

	// Update is called once per frame
	void Update ()
	{
        if(TimeManager.Instance == null)
        {
            return;
        }

	    var running = TimeManager.Instance.IsRunning(Key);
        if(running)
        {
            text.text = TimeManager.Instance.GetTimeString(Key);
            if(OnTimerUpdate != null)
            {
                OnTimerUpdate.Invoke();
            }
        }

        //Re-add the callback to this timer if the timer is running and the callback has not been set
        if(running && !timerRunning)
        {
            SetTimerCallbacks();
        }
	}
}
