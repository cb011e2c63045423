using System;
using UnityEngine;
using UnityEngine.UI;

//  Component for crate provider buttons on the new home screen
//  NOTE: components are initialized in editor, no need to do any of that
public class CrateProviderButton : MonoBehaviour
{
    [SerializeField]
    Image       m_crateImage;       //  picture of the crate (when inactive)
    [SerializeField]
    TimerDisplay m_timer;           //  timer to next available crate
    [SerializeField]
    Text        m_claimText;        //  Button text that overrides on crate ready
    [SerializeField]
    Image       m_claimCrateImage;  //  picture of the crate ready to be claimed
    [SerializeField]
	CountMeter 	m_meter;			//	progress meter info to next available crate
    [SerializeField]
	Button 		m_button;			//	button to open crate or display information
    [SerializeField]
    Text        m_HighlightTitle; // This is the Text that has to be preserved when the Button highlights
	
    MultiplayerProfile.CrateProvider m_provider;
	HighlightableButton highlightableButton;
	
    //  Action or callback if timer is active and a non active button is pressed
    UnityEngine.Events.UnityAction m_onpressedWhileTimerActive;
    UnityEngine.Events.UnityAction m_onpressedWhileInProgress;

    // references the button in the slot
    public HighlightableButton button
    {
        get 
        {
			return highlightableButton;
        }
    }
    // Initialized once on instantiation
    void Awake()
    {
        // Pressing the button always goes through OpenCrate, which picks claim, timer or progress
        // behaviour from the provider's current state.
        m_button.onClick.AddListener(OpenCrate);
        // Redraws when the countdown ends so the slot can leave its timer state without a press.
        m_timer.OnTimerUp.AddListener(UpdateButton);
		
		// Null when the serialized button is a plain Button; Highlight calls below check for that.
		highlightableButton = m_button as HighlightableButton;
    }

    void OnEnable()
    {
        // Re-syncs the display every time the slot becomes visible, since provider state may have
        // changed while hidden.
        UpdateButton();
    }

    public void SetCratePovider(MultiplayerProfile.CrateProvider provider)
    {
        m_provider = provider;
        // The meter is scaled to the provider threshold; a threshold of 0 leaves the slot
        // non-interactive in UpdateButton.
        m_meter.MaxValue = provider.threshold;

        SetMeterCountGetter(GetProviderProgress);

        // The timer reads its countdown by this key, so it must be set before UpdateButton shows
        // the timer.
        m_timer.Key = provider.timerString;

        UpdateButton();
    }

    int GetProviderProgress()
    {
        // Guards the meter getter, which can run before a provider has been assigned.
        if (m_provider == null)
            return 0;
        return m_provider.progress;
    }

    public void SetMeterCountGetter(Func<int> counter) 
	{
		m_meter.GetCount = counter;
		m_meter.UpdateValue();
	}

    //  Callback function responsible for updating the crate button display
    public void UpdateButton()
    {
        //  Reset the text and image displays of the slot
        m_timer.SetShowing(false); 
		// Everything is hidden first so exactly one of claim text, timer or meter shows
		// afterwards, chosen in priority order claim, timer, progress.
		m_claimText.gameObject.SetActive(false);
		m_meter.gameObject.SetActive(false);

        //  Disable the slot button if threshold is 0 (slot needs to play a match to update)
        bool interactable = m_provider != null && m_provider.threshold > 0;
        m_button.interactable = interactable;

        if (m_provider != null)
        {
            if (m_crateImage != null)
            {
                // The idle crate picture follows the provider's current crate, so it is reloaded
                // on every update.
                LoadCrateSprite(m_crateImage);
            }

            if (m_provider.canClaim)    //  Slot is ready to claim, display "CLAIM" vs "OPEN"
            {
                m_claimText.gameObject.SetActive(true); 

                if (m_claimCrateImage != null)
                {
                    LoadCrateSprite(m_claimCrateImage);
                }
            }
            else if (!m_provider.canProgress) //  Free crate slot has a timer active, the slot is disabled at the moment
            {
                m_timer.SetShowing(true);
            }
            else if (m_provider.threshold > 0)  //  Progress based slot is showing progress bar (not done yet)
            {
                m_meter.gameObject.SetActive(true);
				m_meter.UpdateValue();
            }

            if (highlightableButton != null)
            {
                // The highlight is on only while a crate can be claimed.
                highlightableButton.Highlight(m_provider.canClaim);
            }

            if (m_HighlightTitle != null)
            {
                // Hidden while claimable, matching the highlight state.
                m_HighlightTitle.enabled = !m_provider.canClaim;
            }
        }
    }

    void LoadCrateSprite(Image image)
    {
        // Hidden until the preview arrives, so a stale sprite never shows; with no crate found it
        // stays hidden with no sprite.
        image.enabled = false;
        var crate = MultiplayerDatabase.GetCrate(m_provider.currentCrateGetter());
        if (crate != null)
        {
            // The preview may arrive later; the callback enables the image only when it does.
            crate.LoadPreview(delegate(Sprite s) 
            {
                image.sprite = s;
                image.enabled = true;
            });
        }
        else
        {
            image.sprite = null;
        }
    }

    public void OpenCrate()
    {
        //  Do action based on current slot state
        if (m_provider != null)
        {
            //  If crate is ready to claim
            if (m_provider.canClaim)
            {
                //  Otherwise crate the rewards
                string crate = m_provider.GetCrate();
                // An empty crate id means nothing to claim, so the press is dropped without
                // queueing and without the refresh below.
                if (string.IsNullOrEmpty(crate))
                {
                    return;
                }
                else
                {
                    //  Queue the rewards and open the new reward crate popup
                    MultiplayerProfile.Instance.QueueRewardCrate(crate);
                }
            }
            //  Otherwise if crate is timed and can't progress
            else if (!m_provider.canProgress)
            {
                //  Output that the crate is in a timer
                if (m_onpressedWhileTimerActive != null)
                {
                    m_onpressedWhileTimerActive();
                }
            }
            else
            {
                //  Output that the crate is in-progress
                if (m_onpressedWhileInProgress != null)
                {
                    m_onpressedWhileInProgress();
                }
            }
        }

        //  Refresh button states and text displays
        UpdateButton();
    }

    //  Sets callbacks for the crate button dependent on the crate's state
    public void SetPressedWhileUnclaimableCallbacks(UnityEngine.Events.UnityAction timerRunning, UnityEngine.Events.UnityAction inProgress)
    {
        // Either callback may be null; OpenCrate then does nothing for that state.
        m_onpressedWhileTimerActive = timerRunning;
        m_onpressedWhileInProgress = inProgress;
    }

    //  Debugging function
    public override string ToString()
    {
        return string.Format("[<color=#A6AD3C>CrateProviderButton</color> {0}]", gameObject.name);
    }
}
