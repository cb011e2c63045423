/*
 * Shows one popup window at a time from a fixed set of scene objects chosen by EPopupType. Show
 * hides any different popup already up and queues a display coroutine as an uninterruptible
 * front-end task. That coroutine enables the object and its backing, and sets the header, close
 * button and backing alpha from the window's PopupWindow settings. Unless the window is
 * non-blocking, the coroutine keeps the task alive until Hide clears the showing flag. Hide
 * deactivates the object, restores the header, fires onClosePopup once and clears both events, so
 * a handler covers only the popup it was added for.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupManager : MonoBehaviour, ISingleton
{
	public enum EPopupType
	{
		NoCash,
		NoGold,
		RequiredGun,
		RequiredUpgrade,
		SettingsControls,
		SettingsStats,
		SettingsAbout,
		SettingsHelp,
		SettingsRestore,
		MissionDialogue,
		Survey,
		LeaderBoard,
		SkipMissionTimer,
		Generic,
		CardPurchase,
		GunPerkInfo,
		CardInfo,
		TierCrateInfo,
		CrateInfo,
		BuySCPopup,
		QuitGame,
        None = 999,
	}

    public delegate void WindowCallback(PopupWindow window);

    /// <summary>
    /// Fired once when the popup hides and then cleared. Show may call Hide and clear it, so
    /// subscribe after calling Show.
    /// </summary>
    public event WindowCallback onClosePopup;

    /// <summary>
    /// TappedBackground calls this with the window that was just hidden. Every Hide also clears it.
    /// </summary>
    public event WindowCallback onTapBackground;
	
	[SerializeField]
	private GameObject m_NoCashPopup;

	[SerializeField]
	private GameObject m_NoGoldPopup;

	[SerializeField]
	private GameObject m_RequiredGunPopup;

	[SerializeField]
	private GameObject m_RequiredUpgradePopup;
	
	[SerializeField]
	private GameObject m_SettingsControlsPopup;
	
	[SerializeField]
	private GameObject m_SettingsStatsPopup;
	
	[SerializeField]
	private GameObject m_SettingsAboutPopup;
	
	[SerializeField]
	private GameObject m_SettingsHelpPopup;
	
	[SerializeField]
	private GameObject m_SettingsRestorePopup;
	
	[SerializeField]
	private GameObject m_MissionDialoguePopup;
	
	[SerializeField]
	private GameObject m_LeaderBoardPopup;
	
	[SerializeField]
	private GameObject m_SkipMissionTimerPopup;
	
	[SerializeField]
	private GameObject m_GenericPopup;
	
	[SerializeField]
	private GameObject m_CardPurchasePopup;
	
	[SerializeField]
	private GameObject m_GunPerkInfoPopup;
	
	[SerializeField]
	private GameObject m_CardInfoPopup;
	
	[SerializeField]
	private GameObject m_TierCrateInfoPopup;
	
	[SerializeField]
	private GameObject m_CrateInfoPopup;
	
	[SerializeField]
	private GameObject m_BuySCPopup;
	
	[SerializeField]
	private GameObject m_QuitGamePopup;
	
	[SerializeField]
	private Image m_PopupBacking;

	[SerializeField]
	private Button m_PopupCloseButton;
	
	/// <summary>
	/// Target backing alpha for popups that close on a background tap, reached by a 0.25 second
	/// fade.
	/// </summary>
	[SerializeField]
	private float m_transparencyAlpha;
	
	[SerializeField]
	private bool m_debug;
	
	private static PopupManager _Instance;
	
	private EPopupType current;

	/// <summary>
	/// Set by _Display and cleared by Hide. IsDisplaying exposes it, and blocking popups wait on
	/// it.
	/// </summary>
	bool showing = false;

	PopupWindow currentPopup;

	public static PopupManager Instance
	{
		get { return _Instance; }
	}
	
	void Awake ()
	{
		_Instance = this;
		SingletonList.Add(Instance);
		current = EPopupType.None;
	}

	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}

	void OnDestroy()
	{
		Destroy();
	}

	public EPopupType CurrentPopup { get { return current; } }
	
	/// <summary>
	/// Marked as an error, so any call to this overload fails to compile.
	/// </summary>
	[System.Obsolete("Show(int) is deprecated! Use Show(EPopupType) instead!", true)]
	public void Show(int type)
	{
		Show((EPopupType)type);
	}

	public void Show(EPopupType type, object context = null, bool useDefaultBackground = true)
	{
		// If there are two popups, just hide the current to show the new one.
		if(showing == true && current != type)
			Hide();

		// The display is queued rather than run now, so the window appears when the front-end task
		// queue reaches it. If the same type is already showing, it is not hidden first and its
		// display runs again.
		FrontEndManager.Instance.QueueUninterruptibleTask(_Display(type, context, useDefaultBackground), FrontEndManager.TaskPriority.Generic, "Showing popup "+type);
	}

    public void Hide()
    {
        if (showing == true)
        {
            // Cleared first, so the PopupWindow.Hide call below, which calls back into this
            // method, finds nothing showing and returns.
            showing = false;
            m_PopupBacking.enabled = false;
            GameObject popup = GetPopup(current);
            popup.SetActive(false);

            currentPopup = null;
            // currentPopup keeps the hidden window afterwards, and TappedBackground passes it to
            // its handler.
            currentPopup = popup.GetComponent<PopupWindow>();

            if (currentPopup != null)
            {
                Header.Instance.SetShowing(true);
                currentPopup.Hide();
                if(onClosePopup != null)
                {
                    onClosePopup(currentPopup);
                    onClosePopup = null;
                }
            }
            else
            {
                Header.Instance.SetShowing(true);
                m_PopupCloseButton.enabled = false;
            }

            onTapBackground = null;
            onClosePopup = null;
        }
    }

    public void TappedBackground()
    {
        WindowCallback tapHandler = onTapBackground;
        Hide();
        // Hide clears onTapBackground, so the handler is taken before hiding.
        if (currentPopup != null && tapHandler != null)
        {
            tapHandler(currentPopup);
            onTapBackground = null;
        }
    }

    public void RefreshCurrentPopup(object context)
    {
        currentPopup.Refresh(context);
    }

	IEnumerator _Display(EPopupType popup, object context = null, bool useDefaultBackground = true)
	{	
		// Show background.
		m_PopupBacking.enabled = useDefaultBackground;

		GameObject window = GetPopup(popup);
		window.SetActive(true);
		showing = true;

		// Set current.
		current = popup;

		currentPopup = null;
		currentPopup = window.GetComponent<PopupWindow>();

		// Show background.
		m_PopupBacking.CrossFadeAlpha(1.0f, 0.0f, true);

		if (currentPopup != null)
		{
			Header.Instance.SetShowing(currentPopup.ShowHeader);
			// Show.
			currentPopup.Show(context);
			// Show the close panel if applicable.
			m_PopupCloseButton.enabled = currentPopup.AllowTapBackgroundToClose;
			// Show transparency if the popup is a closable overlay.
			if(currentPopup.AllowTapBackgroundToClose)
				m_PopupBacking.CrossFadeAlpha(m_transparencyAlpha, 0.25f, true);
		}
		else
		{
            Header.Instance.SetShowing(false);
		    m_PopupCloseButton.enabled = false;		
		}

	    // A non-blocking popup ends the queued task after one frame. Any other popup holds the
	    // task until Hide sets showing to false, so later queued tasks wait behind it.
	    if (currentPopup != null && currentPopup.NonBlocking)
	    {	
	        yield return null;
	    }
	    else
	    {
            yield return new WaitWhile(IsDisplaying);
	    }
	}

	GameObject GetPopup(EPopupType popup)
	{
		switch (popup)
		{
		case EPopupType.NoCash:
			return m_NoCashPopup;
		case EPopupType.NoGold:
			return m_NoGoldPopup;
		case EPopupType.RequiredGun:
			return m_RequiredGunPopup;
		case EPopupType.RequiredUpgrade:
			return m_RequiredUpgradePopup;
		case EPopupType.SettingsControls:
			return m_SettingsControlsPopup;
		case EPopupType.SettingsStats:
			return m_SettingsStatsPopup;
		case EPopupType.SettingsAbout:
			return m_SettingsAboutPopup;
		case EPopupType.SettingsHelp:
			return m_SettingsHelpPopup;
		case EPopupType.SettingsRestore:
			return m_SettingsRestorePopup;
		case EPopupType.MissionDialogue:
			return m_MissionDialoguePopup;
		case EPopupType.LeaderBoard:
			return m_LeaderBoardPopup;
		case EPopupType.SkipMissionTimer:
			return m_SkipMissionTimerPopup;
		case EPopupType.Generic:
			return m_GenericPopup;
		case EPopupType.CardPurchase:
			return m_CardPurchasePopup;
		case EPopupType.GunPerkInfo:
			return m_GunPerkInfoPopup;
		case EPopupType.CardInfo:
			return m_CardInfoPopup;
		case EPopupType.TierCrateInfo:
			return m_TierCrateInfoPopup;
		case EPopupType.CrateInfo:
			return m_CrateInfoPopup;
		case EPopupType.BuySCPopup:
			return m_BuySCPopup;
		case EPopupType.QuitGame:
			return m_QuitGamePopup;
        // None and any type without a case here yield null.
        case EPopupType.None:
            return null;
        default:
            return null;
		}
	}

	public bool IsDisplaying()
	{
		return showing;
	}
}

public class PopupWindow : MonoBehaviour
{
    public bool ShowHeader;
    public bool AllowTapBackgroundToClose;
    public bool NonBlocking;

    public virtual void Show(object context)
    {
    }

    /// <summary>
    /// By default, a refresh just shows the window again with the new context.
    /// </summary>
    public virtual void Refresh(object context)
    {
        Show(context);
    }

    /// <summary>
    /// The default closes through PopupManager.Hide, which in turn calls this method. The re-entry
    /// stops there because showing is already false.
    /// </summary>
    public virtual void Hide()
    {
        PopupManager.Instance.Hide();
    }
}
