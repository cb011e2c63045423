/*
 * Counts open transactions and disables the current EventSystem while any is open, which blocks UI
 * input until every Begin has a matching End. Example: two begins and one end leave input
 * disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public enum TransactionState
{
    Ready,
    InProgress,
    OK,
    LocalError,
    LocalFailure,
    RemoteError,
    RemoteFailure
}



public static class TransactionBlock
{
    private static int s_transactionCount = 0;
    private static EventSystem s_currentEventSystem = EventSystem.current;

    private static int activeTransactions
    {
        get { return s_transactionCount; }
        set 
        {
            s_transactionCount = value;
            // Switches to a new EventSystem.current when the cached one is gone or has been
            // replaced.
            if (s_currentEventSystem == null || EventSystem.current != null && s_currentEventSystem != EventSystem.current) {
                s_currentEventSystem = EventSystem.current;
            }
            
            if (s_currentEventSystem != null) {
                s_currentEventSystem.enabled = s_transactionCount == 0;
            }
        }
    }

    public static void BeginTransaction()
    {
        ++activeTransactions;
    }

    public static void EndTransaction()
    {
        // Extra ends are ignored, so the count never drops below zero.
        if (activeTransactions == 0)
        {
            return;
        }

        --activeTransactions;
    }
     
}
