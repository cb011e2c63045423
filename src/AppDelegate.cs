using UnityEngine;

/// <summary>
/// Implements AppDelegate-like functionality. This is basically to enable hooking into the OS
/// pause and focus events on android, which we have been unable to do within the OS.
/// </summary>
public class AppDelegate : MonoBehaviour
{
    #region constants and enums

    /////////////////////////////////////////////////////////////////////////////
    #region types

    public delegate void SystemNotificationListener();

    #endregion

    /////////////////////////////////////////////////////////////////////////////
    #region defines

    private const string k_gameObjectName = "AppDelegate";

    #endregion

    #endregion

    #region instance variables

    /// <summary>
    /// Set only inside the Instance getter. Awake compares against it, so a component whose Awake
    /// runs before the getter has finished still sees null here.
    /// </summary>
    private static AppDelegate s_Instance = null;

    /// <summary>
    /// Notifies listeners when we enter the background.
    /// </summary>
    private SystemNotificationListener m_enterBackgroundDelegate;

    #endregion

    #region static methods

    #region static variables for thread safely locking critical section

    static object _lock = new object();

    #endregion

    public static AppDelegate Instance
    {
        get
        {
            // The lock turns the null check and the creation into one step, so two callers cannot
            // each build a host object.
            lock (_lock)
            {
                if (s_Instance == null)
                {
                    // An AppDelegate already in the scene is reused. A new GameObject is created
                    // only when none is found.
                    AppDelegate instance = SingletonHost.FindInstanceInScene<AppDelegate>();
                    if (instance != null)
                    {
                        SingletonHost.Instance.Subsume(instance.gameObject, true);
                    }
                    else
                    {
                        GameObject go = new GameObject(k_gameObjectName);
                        SingletonHost.Instance.Subsume(go, true);
                        // AddComponent runs this component's Awake before returning, and
                        // s_Instance is still null at that point.
                        instance = go.AddComponent<AppDelegate>();
                    }

                    // Assigned before Initialize, so anything Initialize triggers that reads
                    // Instance gets this object rather than starting a second creation.
                    s_Instance = instance;
                    s_Instance.Initialize();
                }
                return s_Instance;
            }
        }
    }

    #endregion

    #region public instance methods

    /// <summary>
    /// Register for a notification when we move into the background.
    /// </summary>
    /// <param name="listener"></param>
    public void AddEnterBackgroundListener(SystemNotificationListener listener)
    {
        // This is a multicast add: registering the same listener twice calls it twice per notice.
        // No removal method is offered.
        m_enterBackgroundDelegate += listener;
    }

    #endregion

    #region private methods

    /////////////////////////////////////////////////////////////////////////////
    #region monobehavior

    private void Awake()
    {
        // deal with multiple instances
        if (SingletonHost.Instance.CheckInstance<AppDelegate>(this, s_Instance, () => { return AppDelegate.Instance; }) == SingletonHost.ECheckInstanceResult.duplicate)
        {
            // Destroys the whole GameObject, including any other components on it, not just this
            // duplicate component.
            GameObject.Destroy(this.gameObject);
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Sent to all game objects when the player gets or loses focus.
    /// </summary>
    /// <param name="focusStatus">if set to <c>true</c> [focus status].</param>
    private void OnApplicationFocus(bool focusStatus)
    {
        // do nothing, will be handled in the native code
    }

    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Sent to all game objects when the player pauses.
    /// </summary>
    /// <param name="pauseStatus">if set to <c>true</c> [pause status].</param>
    private void OnApplicationPause(bool pauseStatus)
    {
        // do nothing, will be handled in the native code
    }

    /////////////////////////////////////////////////////////////////////////////
    // Callback for on memory warning notification
    private void OnDidReceiveMemoryWarning(string msg)
    {

    }

    /////////////////////////////////////////////////////////////////////////////
    private void Initialize()
    {
        AddEnterBackgroundListener(delegate { }); // placebo listener, to prevent objects from having to be so damn careful about null

        // from here on out, let's not even bother with checks for these being null
        AppDelegateShim.applicationDidEnterBackgroundCallback = this.OnApplicationDidEnterBackground;
        // Only the background notice is forwarded to game listeners. These three assignments
        // replace whatever handler was set on the shim before with a no-op.
        AppDelegateShim.applicationWillEnterForegroundCallback = delegate { };
        AppDelegateShim.applicationDidReceiveMemoryWarningCallback = delegate { };
        AppDelegateShim.applicationWillTerminateCallback = delegate { };
    }

    /////////////////////////////////////////////////////////////////////////////
    #endregion

    /////////////////////////////////////////////////////////////////////////////
    #region notificaton handlers

    private void OnApplicationDidEnterBackground()
    {
        // Listeners run in the order they were added. An exception in one stops the rest from
        // running.
        m_enterBackgroundDelegate.Invoke();
    }

    #endregion

    #endregion
}
