/*
 * A popup that offers to spend gold to end a mission package's countdown. Show checks the context
 * and reads the package's current delay. Update then refreshes the remaining time and the pro-rata
 * skip price each frame, and closes the popup once the timer stops. SkipTimer spends the gold, and
 * on success removes the timer, hides the popup and runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.PersistentData;

public class SkipMissionTimerPopup : PopupWindow 
{
	public class Context
	{
		public MissionPackage package;
		public OnSkippedTimerCallback onSkippedTimer;
	}

	public delegate void OnSkippedTimerCallback();

	public Text summaryText;
	public Text skipTimerText;
	public Text skipTimerPriceText;

	public string summaryFormatString = "WAITING FOR BRIEFING: {0} MISSION READY IN {1}";
	public string skipTimerFormatString = "SKIP TIMER TO READY NEXT {0} MISSION";

	/// <summary>
	/// Guards Update: it is false when the context or delay is missing, so those are never
	/// dereferenced.
	/// </summary>
	bool validState = true;

	private Context currentContext;

	private SkippableDelay currentDelay;

	public Button WatchAdButton;
	public GameObject AdButtonText;
	public GameObject AdButtonSpinner;
	private bool m_AdReady = false;

	void Update() 
	{
		if(!validState)
			return;

		MissionPackage pkg = currentContext.package;
			
		if(TimeManager.Instance.IsRunning(pkg.MissionTimerString))
		{
			summaryText.text = string.Format(summaryFormatString, 
			                                 pkg.Title,
			                                 TimeManager.Instance.GetTimeString(pkg.MissionTimerString));
			// Worked out again each frame, so the shown price drops as the timer runs down.
			skipTimerPriceText.text = currentDelay.GetSkipPrice(pkg.MissionTimerString).ToString();
		}
		else
		{
			PopupManager.Instance.Hide();
		}
	}

	public override void Show(object context)
	{
		validState = true;

		currentContext = (Context) context;
		if(currentContext != null)
		{
			skipTimerText.text = string.Format(skipTimerFormatString, 
			                                   currentContext.package.Title);
			currentDelay = currentContext.package.GetCurrentDelay();

			// A package with no current delay makes the popup invalid, and it hides itself below.
			validState &= currentDelay != null;
		}
		else
		{
			validState = false;
		}

		// The ad state and button are reset each time the popup is shown.
		m_AdReady = false;
		WatchAdButton.interactable = false;


		if(!validState)
			PopupManager.Instance.Hide();
	}

	public void SkipTimer()
	{
		GameClient.Analytics.AnalyticsManager.eventProcessor.OnCurrencySpent("Mission Timer: " + MissionManager.Instance.CurrentMission.FullTitle,
		                                                                     0,
		                                                                     currentDelay.GetSkipPrice(currentContext.package.MissionTimerString).ToString(),
		                                                                     "Gold");

		// The price is worked out again at click time. The null failure callback leaves the popup
		// open if the gold spend fails.
		PlayerInventory.Instance.UseGold(currentDelay.GetSkipPrice(currentContext.package.MissionTimerString), OnSkipTimerSuccess, null);
	}

	void OnSkipTimerSuccess()
	{
		// The timer is removed before the callback runs, so the callback sees the mission as
		// ready.
		TimeManager.Instance.RemoveTimer(currentContext.package.MissionTimerString);
		PopupManager.Instance.Hide();

		if(currentContext.onSkippedTimer != null)
		{
			currentContext.onSkippedTimer();
		}

	}
}
