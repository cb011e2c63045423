/*
 * Drives one crate slot. RefreshDisplay binds a CrateInstance, or hides the slot for null, then
 * loads its preview, title, tier and idle timer text. UpdateState then switches the claim, timer,
 * duration, lock and unlock roots. Update ticks the timer and unlock price while TimeManager runs
 * a timer for the crate's key, re-evaluates state when the timer stops, and hides the slot once
 * the crate is opened. A tap either shows the info popup for a locked timed crate or unlocks and
 * opens it; activeCoroutine blocks further taps until opening ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;
using HfxLocalization;

public class MultiplayerCrateInfoDisplay : MonoBehaviour
{
    public Image crateImage;
    public Text titleText;
    public LocalizedText timerText;
    public LocalizedText tierText;
    public LocalizedText unlockPriceText;
    public LocalizedText durationText;
    public GameObject timerRoot;
    public GameObject claimRoot;
    public GameObject readyRoot;
    public GameObject durationRoot;
    public GameObject lockedRoot;
    public GameObject unlockNowRoot;
    public GameObject tapToUnlockRoot;
    public Graphic[] coloredGraphics;
    public CrateInstance current;
    [Tooltip("Offer to allow player to skip timer to unlock crate if it is currently on a timer")]
    public bool OfferPayOpen = true;
    public UnityEngine.Events.UnityEvent OnOpenCrate;

    private bool timerActive;
    private bool highlighted;
    private Coroutine activeCoroutine;
    private HighlightableButton button;
    // Performance
    private CrateInfoPopup.Context popupContext = new CrateInfoPopup.Context();

    public void RefreshDisplay(CrateInstance chest)
    {
        try
        {
            // SetActive on a destroyed object throws MissingReferenceException, which is caught so
            // the refresh simply stops.
            gameObject.SetActive(chest != null);
        }
        catch (MissingReferenceException)
        {
            return;
        }

        if(chest == null)
        {
            return;
        }

        current = chest;
        Crate crate = chest.crate;

        if (crateImage != null)
        {
            // The image stays hidden until the preview callback supplies a sprite.
            crateImage.enabled = false;
            crate.LoadPreview(
                s =>
                {
                    crateImage.sprite = s;
                    crateImage.enabled = true;
                },
                null);
        }

        if (titleText != null) titleText.text = crate.Title;
        if (tierText != null) tierText.SetTemplateText(TierDatabase.GetTierTitleString(chest.crate.tier));

        // Cached here and rechecked by Update each frame while true.
        timerActive = TimeManager.Instance.IsRunning(current.key);

        // Applies only while no timer runs: a locked crate shows its rounded unlock duration, and
        // an unlocked one shows a zero time.
        if(crate.HasTimer && timerText != null && !timerActive)
        {
            if(current.Locked)
            {
                durationText.SetTemplateText(TextLocalizationHelper.ExpandLocPlaceholders(TimeManager.RoundedTimeSpanFormatString(crate.GetUnlockTime()), 0, int.MaxValue));
            }
            else
            {
                timerText.SetTemplateText(TextLocalizationHelper.ExpandLocPlaceholders(TimeManager.StandardTimeSpanFormatString(TimeSpan.Zero), 0, int.MaxValue));
            }
        }

        UpdateState();
    }

    private IEnumerator OpenChestCoroutine()
    {
        // Hides the slot but keeps current, because the null path returns before current is
        // assigned, so the crate below is still opened.
        RefreshDisplay(null);
        if(current != null)
        {
            if(OnOpenCrate != null)
            {
                OnOpenCrate.Invoke();
            }
            FrontEndEventManager.OpenedCrate();
            yield return CoroutineStarter.Launch(current.GetContents());
        }

        // After the contents coroutine finishes, the header values are refreshed and taps are
        // accepted again.
        if(Header.Instance != null)
        {
            Header.Instance.RefreshValues();
        }
        activeCoroutine = null;
    }

    public void Highlight(bool highlight)
    {
        button.Highlight(highlight);
    }

    public void OpenChest()
    {
        // Runs through CoroutineStarter rather than this component, whose GameObject
        // OpenChestCoroutine deactivates at its first step.
        activeCoroutine = CoroutineStarter.Launch(OpenChestCoroutine());
    }

    public void OnTapChest()
    {
        if(activeCoroutine != null)
        {
            return;
        }

        // Recorded even when the slot is empty.
        MultiplayerScreen.lastSelectedCrate = current;

        if (current == null)
        {
            // No crate in slot to open
        }
        else if(current.Locked && current.crate.HasTimer)
        {
            popupContext.crateInstance = current;
            PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, popupContext, true);
        }
        else
        {
            if(current.Locked)
            {
                current.UnlockCrate();
            }
            OpenChest();
        }
    }

    public void SetColors(Color c)
    {
        for(int i = 0; i < coloredGraphics.Length; i++)
        {
            coloredGraphics[i].color = c;
        }
    }

    private void UpdateState()
    {
        // Ready shows the claim and ready roots; otherwise a running timer shows the timer and
        // unlock-now roots, else the duration root plus either the locked or the tap-to-unlock
        // root.
        bool ready = current != null && current.ReadyToClaim;

        if (claimRoot != null) claimRoot.SetActive(ready);
        if (readyRoot != null) readyRoot.SetActive(ready);
        if (timerRoot != null) timerRoot.SetActive(!ready && timerActive);
        if (durationRoot != null) durationRoot.SetActive(!ready && !timerActive);

        // This is the profile-wide lock, set while any delayed crate is being opened, not this
        // crate's own Locked flag.
        bool locked = MultiplayerProfile.Instance.currentDelayedCrateBeingOpened != null;

        if (lockedRoot != null) lockedRoot.SetActive(ready || timerActive ? false : locked);
        if (tapToUnlockRoot != null) tapToUnlockRoot.SetActive(!ready && !timerActive && !locked);
        if (unlockNowRoot != null) unlockNowRoot.SetActive(!ready && timerActive);

        if (button != null)
        {
            // Highlighted when claimable, or when no other delayed crate is being opened.
            button.Highlight(ready || !locked);
        }
    }

    void Awake()
    {
        button = GetComponent<HighlightableButton>();
    }

    void Update()
    {
        // Skipped entirely while the flow is rebooting.
        if (current != null && !FlowManager.Rebooting)
        {
            if (timerActive)
            {
                if (timerText != null)
                {
                    string timeString = TimeManager.Instance.GetTimeString(current.key); 
                    timerText.SetTemplateText(timeString);
                    // When the timer finishes, the roots switch from timer to ready or duration.
                    if (!TimeManager.Instance.IsRunning(current.key))
                    {
                        timerActive = false;
                        UpdateState();
                    }
                }

                if (unlockPriceText != null)
                {
                    unlockPriceText.text = current.GetUnlockPrice().ToString();
                }
            }

            if(current.Opened)
            {
                // Deactivating the slot also stops further Update calls, so this runs once per
                // opened crate.
                RefreshDisplay(null);
            }
        }
    }
}
