/*
	Results screen for post multiplayer match
*/
using UnityEngine;
using UnityEngine.UI;
using SniperRemote.Client;

public class ResultScreenPVP : MonoBehaviour
{
	public ResultScreenPVPPlayerInfo redPlayerInfo;
	public ResultScreenPVPPlayerInfo bluePlayerInfo;
	public GameObject multiplayerHUD;

	[Header("Tier info")]
	public Text victoryText;
	public Color[] winStateColors;

	public Text medalsGainedText;
	public Text tierText;
	public Text medalsTotalText;
	public Text medalsNeededText;
	public Slider tierProgressSlider;

	/// <summary>
	/// Hides the tug-of-war display and the multiplayer HUD, then fills both player panels and the
	/// local player's tier progress. The local player is shown as blue and the enemy as red.
	/// </summary>
	public void ShowMultiplayerStats()
	{
		TugOWar.Instance.gameObject.SetActive(false);
		gameObject.SetActive(true);
		multiplayerHUD.SetActive(false);

		// grab multiplayer mission status
		MultiplayerMissionStatus missionstatus = MultiplayerManager.Instance.missionStatus;

		MultiplayerMissionStatus.PlayerInfo localplayerinfo = missionstatus.LocalPlayerInfo;
		bluePlayerInfo.ShowData(localplayerinfo);
		redPlayerInfo.ShowData(missionstatus.EnemyPlayerInfo);

		victoryText.text = missionstatus.GetWinStateString(localplayerinfo.winState);
		// The win state's numeric value indexes winStateColors, so the array needs an entry for
		// each win state.
		victoryText.color = winStateColors[(int)localplayerinfo.winState];

		// Format "+0;-0" always shows a sign: 15 gives "+15", -4 gives "-4", and 0 gives "+0".
		medalsGainedText.text = localplayerinfo.medalReward.ToString("+0;-0");
		tierText.text = TierDatabase.GetTierTitleString(localplayerinfo.tier);

		int medalstotal = RemoteApi.cache.medals;
		int medalsneeded = TierDatabase.Main.GetMedalsNeeded(localplayerinfo.tier);
		medalsTotalText.text = medalstotal.ToString();
		medalsNeededText.text = string.Format("/{0}",medalsneeded);
		// Max is set before value. For example, 120 medals of 200 needed fills the slider to 60%.
		tierProgressSlider.maxValue = medalsneeded;
		tierProgressSlider.value = medalstotal;
	}
}
