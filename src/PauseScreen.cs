/*
 * Pause menu for missions. PressPause stores the time scale and shows the menu, freezing time
 * unless a multiplayer manager exists outside training mode. OnEnable localizes the labels and
 * hides Restart in multiplayer missions. Resume restores the stored time scale. Quit and Restart
 * both set the time scale back to 1, complete the mission status and shut down scripts, then load
 * the front end or reload the level.
 */
using GameClient.Analytics;
using HfxLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour {

	public GameObject RestartButton;
	public Text title;
	public Text restart;
	public Text quit;
	public Text resume;

	private float m_PausedTimeScale;

	private void OnEnable()
	{
		if (RestartButton != null)
		{
			RestartButton.SetActive(!MissionManager.Instance.PlayingMultiplayerMission);
		}

		if (title != null)
		{
			title.text = TextLocalizationHelper.ExpandLocPlaceholders("$[591: PAUSE]"); ;
		}

		if (restart != null)
		{
			restart.text = TextLocalizationHelper.ExpandLocPlaceholders("$[592: RESTART]"); ;
		}

		if (quit != null)
		{
			quit.text = TextLocalizationHelper.ExpandLocPlaceholders("$[593: QUIT]"); ;
		}

		if (resume != null)
		{
			resume.text = TextLocalizationHelper.ExpandLocPlaceholders("$[594: RESUME]"); ;
		}

	}

	public void PressPause()
	{
		// Acting only while the menu is hidden stops a second press from overwriting the stored
		// scale with 0.
		if(gameObject.activeInHierarchy == false)
		{
			m_PausedTimeScale = Time.timeScale;
			// Time keeps running when a multiplayer manager exists, unless it is in training mode.
			if(MultiplayerManager.Instance == null || MultiplayerManager.TrainingMode)
			{
				Time.timeScale = 0;
			}
			gameObject.SetActive(true);
		}
	}

	public void PressQuit()
	{
		FlowManager.BootFromMission = false;

		AudioManager.Instance.PlayCachedSound("ui_button_click_basic");
		Time.timeScale = 1;
		UpdateMissionResults();
		transform.parent.gameObject.SetActive(false);
		ScriptManager.Instance.UninitAll();

		if (MissionManager.Instance.CurrentMissionType != MissionPackage.MissionType.PVP)
		{
			// handled a bit by the PvP code on a loss and by the win conditions for PvP
			AnalyticsManager.eventProcessor.OnMissionCompleted("Quit", "Quit", "Cash: " + 0);
		}

		if (MultiplayerManager.Instance != null)
		{
			Destroy(MultiplayerManager.Instance.gameObject);
		}

		LoadingScreen.LoadFrontEnd();
	}
	
	public void PressResume()
	{
		AudioManager.Instance.PlayCachedSound("ui_button_click_basic");

		Time.timeScale = m_PausedTimeScale;

		gameObject.SetActive(false);
	}

	public void PressRestart()
	{
		// Restart only works without a multiplayer manager; otherwise the press does nothing.
		if(MultiplayerManager.Instance == null)
		{
			Time.timeScale = 1;
			AnalyticsManager.valueStore.OnMissionRestarted();
			UpdateMissionResults();
			FlowManager.BootFromMission = false;
			transform.parent.gameObject.SetActive(false);
			ScriptManager.Instance.UninitAll();
			LoadingScreen.ReloadLevel();
		}
	}
	
	public void UpdateMissionResults()
	{
		// Completing the mission needs a status; when there is none, nothing is recorded.
		if(MissionManager.Instance.CurrentMissionStatus != null)
		{
			MissionManager.Instance.CurrentMissionStatus.CompleteMission();
		}
	}
}
