/*
 * Shows a blocking spinner with a screen dim while work is outstanding: counted blocking tasks, a
 * server session recovery, or a pending server response. Awake claims the single instance and
 * subscribes to RemoteApi events that set the recovery and pending flags. It also creates the
 * dimmer handle and the Animator reference that every state uses. Update drives a state machine in
 * which each To method runs a state's entry actions and returns a closure that picks the next
 * state each frame. Start sets the first state, so m_CurrentState is null until then.
 */
using GameClient.UI.ErrorPopup;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class BlockingAsyncTaskPopup : MonoBehaviour, ISingleton
{
    public static BlockingAsyncTaskPopup Instance { get; private set; }

    /// <summary>
    /// Clears Instance so that a later Awake can claim the slot.
    /// </summary>
    void ISingleton.Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }

    #region State

    [SerializeField]
    private Text m_Message;

    [SerializeField]
    private PopupDimmer m_PopupDimmer;

    [SerializeField]
    private float m_SignalSpinnerDelay;

    [SerializeField]
    private float m_SpinnerMinDisplayTime;

    /// <summary>
    /// When false, Delay and Active fall back to Inactive, which then stays where it is.
    /// </summary>
    [System.NonSerialized]
    public bool EnableSpinner = true;

    //- MIN TIME
    //--- Once the spinner starts, it should remain for a minimum amount of time, even if the task finishes early

    [System.NonSerialized]
    private IPopupDimmerHandle m_DimmerHandle;

    [System.NonSerialized]
    private Animator m_SpinAnimator;

    [System.NonSerialized]
    private float m_Timer;

    private const string k_ServerDelayMessage = "$[1519:The server is taking longer than normal to respond. Please wait.]";
    private const string k_ServerConnectionLostMessage = "$[1520:The connection to the server has been lost and the game is attempting recovery. Quitting now could cause data loss.]";
    private const string k_NetworkReachabilityMessage = "$[1333:No internet reachability.]";
    #endregion

    #region GameObjectMethods

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor, which sets both timings
    /// to one second by default.
    /// </summary>
    private void Reset()
    {
        m_SpinnerMinDisplayTime = 1f;
        m_SignalSpinnerDelay = 1f;
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        Instance = this;
        SingletonList.Add(Instance);

        // OnDestroy removes exactly these four handlers, so any handler added here must also be
        // removed there.
        SniperRemote.Client.RemoteApi.sessionRecoveryBeginEvent += RecoveryBegin;
        SniperRemote.Client.RemoteApi.sessionRecoveryEndEvent += RecoveryEnd;

        SniperRemote.Client.RemoteApi.responsePendingBeginEvent += ResponsePendingBegin;
        SniperRemote.Client.RemoteApi.responsePendingEndEvent += ResponsePendingEnd;

        m_DimmerHandle = m_PopupDimmer.CreateDimmerHandle();
        m_SpinAnimator = GetComponent<Animator>();
        m_Timer = 0f;
    }

    private void OnDestroy()
    {
        SniperRemote.Client.RemoteApi.sessionRecoveryBeginEvent -= RecoveryBegin;
        SniperRemote.Client.RemoteApi.sessionRecoveryEndEvent -= RecoveryEnd;

        SniperRemote.Client.RemoteApi.responsePendingBeginEvent -= ResponsePendingBegin;
        SniperRemote.Client.RemoteApi.responsePendingEndEvent -= ResponsePendingEnd;

        m_DimmerHandle.Dispose();
        m_DimmerHandle = null;
        m_SpinAnimator = null;
    }

    private void Start()
    {
        EnableSpinner = true;
        m_CurrentState = ToInactive();
    }

    private delegate FunctionState FunctionState();
    /// <summary>
    /// Follows returned states until a closure returns null, so a chain such as Inactive to Active
    /// runs its entry actions and the new closure within one frame.
    /// </summary>
    private void UpdateState()
    {
        FunctionState next;
        while ((next = m_CurrentState()) != null)
        {
        	m_CurrentState = next;
        }
    }

    private FunctionState ToInactive()
    {
        m_SpinAnimator.SetBool("Blocking", false);
        m_DimmerHandle.SetDimRequested(false);

        return () => {
            if(EnableSpinner)
            {
                // Blocking tasks or a recovery skip the delay, while a pending response on its own
                // waits in Delay first.
                if (m_BlockingTaskCount > 0 || m_RecoveryInProgress) { return ToActive(); }
                if (m_ReponsePending) { return ToDelay(); }
            }
            return null;
        };
    }

    private FunctionState ToDelay()
    {
        // For example, with m_SignalSpinnerDelay at 1 and 60 frames per second, the timer loses
        // about 0.0167 per frame and Active starts after roughly 60 frames, unless the response
        // ends first.
        m_Timer = m_SignalSpinnerDelay;

        return () => {
            if (!EnableSpinner) {return ToInactive();}
            if (m_BlockingTaskCount > 0 || m_RecoveryInProgress) {return ToActive();}
            if (!m_ReponsePending) {return ToInactive();}

            if (m_Timer > 0f)
            {
                 m_Timer -= Time.deltaTime;
            }
            else
            {
                return ToActive();
            }
            return null;
        };
    }

    private FunctionState ToActive()
    {
        // The minimum display time restarts on every entry into Active.
        m_Timer = m_SpinnerMinDisplayTime;
        m_SpinAnimator.SetBool("Blocking", true);
        m_DimmerHandle.SetDimRequested(true);

        return () => {
            if (!EnableSpinner)
            {
                m_Message.gameObject.SetActive(false);
                return ToInactive();
            }

            // Having no reachability takes priority over both server messages.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_Message.text = k_NetworkReachabilityMessage;
                m_Message.gameObject.SetActive(true);
            }
            else
            {
                m_Message.text = m_RecoveryInProgress
                               ? k_ServerConnectionLostMessage
                               : k_ServerDelayMessage;

                // The server text shows during recovery or when no blocking task is counted, so a
                // spinner raised only by tasks has no message.
                m_Message.gameObject.SetActive(m_RecoveryInProgress || m_BlockingTaskCount <= 0);
            }

            // Leaving Active needs the minimum time to have passed and nothing outstanding; work
            // that is still running after the timer ends keeps the state Active.
            if (m_Timer > 0f)
            {
                 m_Timer -= Time.deltaTime;
            }
            else if (m_BlockingTaskCount <= 0 && !m_RecoveryInProgress && !m_ReponsePending)
            {
                m_Message.gameObject.SetActive(false);
                return ToInactive();
            }
            return null;
        };
    }

    private FunctionState m_CurrentState;

    private void Update()
    {
        UpdateState();
    }

    #endregion

    #region PublicMethods

    /// <summary>
    /// Calls must be paired. Any count above zero forces Active, and zero or below counts as no
    /// blocking work.
    /// </summary>
    public void IncrementTaskCount() { ++m_BlockingTaskCount; }
    public void DecrementTaskCount() { --m_BlockingTaskCount; }

    #endregion

    #region PrivateMethods

    private void RecoveryBegin()        { m_RecoveryInProgress = true; }
    /// <summary>
    /// Any end of recovery clears the flag, whatever the value of success.
    /// </summary>
    private void RecoveryEnd(bool success) { if (success) {} m_RecoveryInProgress = false; }

    private void ResponsePendingBegin() { m_ReponsePending = true; }
    private void ResponsePendingEnd()   { m_ReponsePending = false; }

    #endregion

    private int m_BlockingTaskCount;

    private bool m_RecoveryInProgress;
    private bool m_ReponsePending;
}
