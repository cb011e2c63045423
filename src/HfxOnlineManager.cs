/*
 * Owns the game's online controller as a singleton and runs its coroutines on a MonoBehaviour
 * host. Create builds the single instance. Init then builds a RestApiController with the fixed
 * product ID, build version and portal, and moves the state from uninitialized through
 * initializing to initialized; failure returns it to uninitialized so Init can be called again. On
 * success the host gets the controller's Deinit for app quit, and last-chance saves are hooked to
 * the app entering background. The host also stops and starts the analytics session on pause,
 * resume and quit.
 */
using System;
using System.Collections;
using GameClient.Analytics;
using GameClient.Online.Controllers;
using HfxCore;
using HFXOnline.Core;
using UnityEngine;

public class HfxOnlineManager : ICoroutineStarter, ISingleton
{
    #region Fields, Singleton and ctor

    private const int k_HoustonProductId = 702;
    private const string k_Portal = "all";

    private static HfxOnlineManager _Instance;

    private HfxOnlineManagerCoroutineHost m_CoroutineHost;
    private IOnlineController m_Controller;
    private EInitializationState m_ControllerInitState;

    private enum EInitializationState
    {
        uninitialized,
        initializing,
        initialized,
    }

    /// <summary>
    /// Private so that Create is the only way to build one; the coroutine host is fetched or
    /// attached through SingletonHost.
    /// </summary>
    private HfxOnlineManager()
    {
        m_CoroutineHost = SingletonHost.Instance.SubsumeOrAdd<HfxOnlineManagerCoroutineHost>();
        m_ControllerInitState = EInitializationState.uninitialized;
    }

    public static HfxOnlineManager Instance
    {
        get { return _Instance; }
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    public static HfxOnlineManager Create()
    {
        // A second Create throws rather than replacing the instance; Destroy must run first to
        // free the slot.
        if (_Instance != null)
        {
            throw new System.InvalidOperationException();
        }

        _Instance = new HfxOnlineManager();
        SingletonList.Add(_Instance);

        return _Instance;
    }

    #endregion  // Fields, Singleton and ctor

    #region Public Interface

    /// <summary>
    /// Both flags read false before Create or after Destroy, since the instance is then null.
    /// </summary>
    public static bool IsInitialized
    {
        get { return _Instance != null && _Instance.m_ControllerInitState == EInitializationState.initialized; }
    }

    public static bool IsInitializing
    {
        get { return _Instance != null && _Instance.m_ControllerInitState == EInitializationState.initializing; }
    }

    internal IOnlineController controller
    {
        get { return m_Controller; }
    }

    public void Init(Action callback, Action failcallback)
    {
        // Rejects calls while initializing or after success; only the failure path puts the state
        // back to uninitialized.
        if (m_ControllerInitState != EInitializationState.uninitialized)
        {
            throw new System.InvalidOperationException("Already initialized or in the midst of initializing.");
        }

        m_Controller = new RestApiController(this, k_HoustonProductId, BuildInfo.Instance.version, k_Portal);
        m_ControllerInitState = EInitializationState.initializing;
        m_Controller.Init(delegate { OnControllerInitDone(callback); },
                          delegate { OnFailReset(failcallback); });
    }

    private void OnFailReset(Action failcallback)
    {
        m_ControllerInitState = EInitializationState.uninitialized;

        if (failcallback != null)
        {
            failcallback();
        }
    }

    public void AddLastChanceSaveListener(Action listener)
    {
        m_CoroutineHost.AddLastChanceSaveListener(listener);
    }

    public void RemoveLastChanceSaveListener(Action listener)
    {
        m_CoroutineHost.RemoveLastChanceSaveListener(listener);
    }

    #endregion // Public Interface

    #region ICoroutineStarter Implementation

    /// <summary>
    /// Coroutines started here run on the host component, so they stop if that component or its
    /// object is destroyed.
    /// </summary>
    public void ExecuteCoroutine(IEnumerator routine)
    {
        m_CoroutineHost.StartCoroutine(routine);
    }

    #endregion

    #region MonoBehaviour Event Handlers

    private void OnControllerInitDone(Action callback)
    {
        m_ControllerInitState = EInitializationState.initialized;
        FlowManager.TriggerEventOnce(FlowEvent.OnHfxOnlineManagerInitialized);

        // Set only after success, so quitting before initialization finishes does not call the
        // controller's Deinit.
        m_CoroutineHost.deinitCallback = controller.Deinit;

        // Make a subscription to save data upon app quit.
        AppDelegate.Instance.AddEnterBackgroundListener(m_CoroutineHost.DoLastChanceSaves);

        if (callback != null)
        {
            callback();
        }
    }

    #endregion // MonoBehaviour Event Handlers
}

internal class HfxOnlineManagerCoroutineHost : MonoBehaviour
{
    public Action deinitCallback { private get; set; }

    private Action m_LastChanceSaveDelegate;

    /// <summary>
    /// Invokes every listener added through HfxOnlineManager, in the order they were added; does
    /// nothing when none are registered.
    /// </summary>
    internal void DoLastChanceSaves()
    {
        if (m_LastChanceSaveDelegate != null)
        {
            m_LastChanceSaveDelegate();
        }
    }

    internal void AddLastChanceSaveListener(Action listener)
    {
        m_LastChanceSaveDelegate += listener;
    }

    internal void RemoveLastChanceSaveListener(Action listener)
    {
        m_LastChanceSaveDelegate -= listener;
    }

    private void OnApplicationQuit()
    {
        AnalyticsManager.eventProcessor.StopSession();

        // The store exit event is sent only when the tracked screen is the store, before the saves
        // and the controller teardown.
        if (AnalyticsManager.valueStore.currentScreen == "StoreScreens")
        {
            AnalyticsManager.eventProcessor.OnPrimaryStoreExited();
        }

        DoLastChanceSaves();

        if (deinitCallback != null)
        {
            deinitCallback();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // True means the app is going to background, so the session stops; false means it resumed,
        // so a new session starts.
        if (pauseStatus)
        {
            AnalyticsManager.eventProcessor.StopSession();

            if (AnalyticsManager.valueStore.currentScreen == "StoreScreens")
            {
                AnalyticsManager.eventProcessor.OnPrimaryStoreExited();
            }
        }
        else
        {
            AnalyticsManager.eventProcessor.StartSession();
        }
    }
}
