/*
 * Runs the front-end matchmaking menu. On transition in, it resets its flags, shows the player's
 * tier and a random tip, hides the header and starts the search coroutine; when multiplayer play
 * is off it also starts bot selection. The search waits for a MultiplayerManager, starts the
 * status-dot and tip loops, and hands itself to each ConnectAndJoinRandom. It then waits for
 * initialization and connection before showing the first search message. Cancelling, a polled
 * Photon error, or finished bot selection each stop this screen's coroutines, and transition out
 * stops them and shows the header again.
 */
using GameClient.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using GameClient.Localization.UI;
using UnityEngine.UI;

public class MatchmakingScreen : FrontEndMenu
{
    public LocalizedText statusText;
    public LocalizedText tipAndHintsText;
    public LocalizedText tierText;
    public LocalizedText loadingInfo;
    public Slider waitTimeSlider;
    [Tooltip("How long to show each tip")]
    public float tipDisplaySeconds;
    public string[] tipMessages = new string[]
    {
        "DESTROY ENEMY MAIN BASE BEFORE TIME RUNS OUT!",
        "KILL ENEMY SNIPERS AND HEAVIES QUICKLY!",
        "DON'T FORGET TO DEPLOY SPECIAL TROOPS!"
    };
    public string[] waitTimeMessages = new string[] 
    {
        "Waiting for another player to join game",
        "Broadening search"
    };
    

    /// <summary>
    /// Makes OnDisconnectedFromPhoton act once per visit; OnTransitionIn clears it.
    /// </summary>
    private bool HandlingError = false;
    /// <summary>
    /// Makes PressedCancel act once per visit, since both the cancel button and the disconnect
    /// handler can reach it.
    /// </summary>
    private bool cancelled;
    private int currentTip;
    /// <summary>
    /// Holds the base status text that AnimateStatus appends dots to; only SetStatus replaces it.
    /// </summary>
    private string _statusMessage;
    [NonSerialized]
    public bool joinBotMatch = false;
    public UnityEngine.Events.UnityEvent OnMatchReady;

    public override IEnumerator OnTransitionIn()
    {
        HandlingError = false;
        cancelled = false;

        yield return base.OnTransitionIn();

        tierText.SetTemplateText(string.Format(TierDatabase.GetTierTitleString(SniperRemote.Client.RemoteApi.cache.tier)));

        currentTip = UnityEngine.Random.Range(0, tipMessages.Length);
        tipAndHintsText.SetTemplateText(tipMessages[currentTip]);

        Header.Instance.SetShowing(false);
        PhotonNetwork.networkingPeer.DisconnectTimeout = 12000;

        StartCoroutine(FindMatch());

        //SP
        if (!MultiplayerManager.MultiplayerPlay) {
            // PressSP is an iterator returning IEnumerable, so its enumerator must be taken before
            // StartCoroutine can run it.
            StartCoroutine(PressSP().GetEnumerator());
        }
    }

    public override void OnTransitionOut(bool deactivate)
    {
        base.OnTransitionOut(deactivate);

        StopAllCoroutines();
        Header.Instance.SetShowing(true);
    }

    private void SetStatus(string str)
    {
        _statusMessage = str;
        statusText.SetTemplateText(str);
    }

    private IEnumerator AnimateStatus()
    {
        // Every second the stored message is shown, and on three of every four ticks a dot is
        // appended after showing it, so the appended dot appears on the next tick.
        int step = 0;

        while (true)
        {
            statusText.SetTemplateText(_statusMessage);
            if (step > 0)
            {
                _statusMessage += ".";
            }
            yield return new WaitForSeconds(1.0f);
            step = (step + 1) % 4;
        }
    }

    public void SetNumberOfSearches(int numSearches)
    {
        // Clamps the search count to the last message: with the default two entries, 0 shows the
        // first message and 1 or more shows "Broadening search".
        SetStatus(waitTimeMessages[Mathf.Min(numSearches, waitTimeMessages.Length - 1)]);
    }

    public IEnumerator FindMatch()
    {
        MultiplayerManager mm = SingletonHost.Instance.GetComponentInChildren<MultiplayerManager>(true);
        float waitForMMTime = Time.realtimeSinceStartup;

        AnalyticsManager.valueStore.StartWaitingForPlayer();

        // Looks for the manager every 0.25 seconds of real time; after about 10 seconds it ends
        // quietly, with no status animation, tips or connection handoff started.
        while (mm == null)
        {
            if (Time.realtimeSinceStartup - waitForMMTime > 10f)
            {
                // Something very wrong; eject
                yield break;
            }
            yield return new WaitForSeconds(.25f);
            mm = SingletonHost.Instance.GetComponentInChildren<MultiplayerManager>(true);
        }
        mm.gameObject.SetActive(true);

        StartCoroutine(AnimateStatus());
        StartCoroutine(CycleTips());
        // Each ConnectAndJoinRandom in the scene is enabled and given this screen so it can call
        // back, for example into SetNumberOfSearches.
        ConnectAndJoinRandom[] cajr = FindObjectsOfType<ConnectAndJoinRandom>();
        for (int ix = 0; ix < cajr.Length; ++ix)
        {
            cajr[ix].enabled = true;
            cajr[ix].matchMakingScreen = this;
        }

        // Yields a frame at a time until the manager can connect, then shows "Connecting" until
        // IsConnected(true) reports a connection.
        while (!MultiplayerManager.IsInitializedForConnections)
        {
            yield return 1;
        }
        SetStatus("Connecting");

        while (!MultiplayerManager.Instance.IsConnected(true))
        {
            yield return 0;
        }

        SetNumberOfSearches(0);
    }

    public void PressedCancel()
    {
        if(cancelled)
        {
            return;
        }
        cancelled = true;

        MultiplayerManager.MultiplayerPlay = false;
        PhotonNetwork.PurgeMeFromRoom();
        AnalyticsManager.valueStore.OnEndLoading();

        // Ends the search, dot animation, tip cycling and any bot-selection wait started by this
        // screen.
        this.StopAllCoroutines();

        FrontEndManager.Instance.BackTransition();
    }
    
    public IEnumerable PressSP() {
        MultiplayerManager.MultiplayerPlay = false;
        // Bot selection runs on the manager's own coroutine host, so this screen's
        // StopAllCoroutines calls do not end it.
        MultiplayerManager.Instance.StartCoroutine(MultiplayerManager.Instance.SelectBot());

        while (!MultiplayerManager.Instance.BotSelectionComplete) {
            yield return null;
        }

        // Once selection completes, this screen's loops are stopped before OnMatchReady fires.
        StopAllCoroutines();
        OnMatchReady.Invoke();
    }
    public IEnumerator CycleTips()
    {
        // Starts one past the random first tip and wraps: with three tips starting at 2, the order
        // is 0, 1, 2, 0.
        while (gameObject.activeInHierarchy)
        {
            currentTip++;
            currentTip %= tipMessages.Length;
            tipAndHintsText.SetTemplateText(tipMessages[currentTip]);
            yield return new WaitForSeconds(tipDisplaySeconds);
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        if(!HandlingError)
        {
            HandlingError = true;
            // Cancels back only when a FrontEndManager exists, but the disconnect and
            // networking-thread stop happen either way.
            if (FrontEndManager.Instance != null)
            {
                PressedCancel();
            }

            MultiplayerManager.Instance.Disconnect();
            PhotonNetwork.networkingPeer.StopThread();

        }
    }

    void Update()
    {
        // Polls the static error flag each frame and clears it after handling, so one error
        // triggers one handling pass.
        if (MultiplayerManager.PhotonError)
        {
            OnDisconnectedFromPhoton();
            MultiplayerManager.PhotonError = false;
        }
    }
}
