/*
 * Fills one leaderboard row from Init and keeps the name, id and callback so that a click reports
 * the row's name, id and flag sprite back to the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItem : MonoBehaviour 
{
    [Serializable]
	public class RankingChange
	{
		public GameObject root;
		public Text adjustmentText;
	}

	[SerializeField]
	private Text m_ranking;

	[SerializeField]
	private List<RankingChange> m_rankingAdjustment;

	[SerializeField]
	private Image m_flagImage;

	[SerializeField]
	private Image m_clanImage;

	[SerializeField]
	private Text m_usernameText;

	[SerializeField]
	private Text m_clanNameText;

	[SerializeField]
	private Text m_playerLevelText;

	[SerializeField]
	private Text m_trophiesText;

	[SerializeField]
	private List<GameObject> m_placementGlows;

    private string m_Name;
	private string m_Id;

	private Action<string, string, Sprite> OnClick;

	public void Init(int rank, int rankChange, int trophies, string username, string id, int level, Sprite flag, Action<string, string, Sprite> onClick)
	{
		m_Id = id;
		m_Name = username;
		OnClick = onClick;
		m_ranking.text = rank.ToString();

		RankingChange rankChangeData = null;

		if(rankChange < 0)
		{
			rankChangeData = m_rankingAdjustment[0];
		}
		else if(rankChange == 0)
		{
			rankChangeData = m_rankingAdjustment[1];
		}
		else
		{
			rankChangeData = m_rankingAdjustment[2];
		}

		for(int i = 0; i < 3; ++i)
		{
			m_rankingAdjustment[i].root.SetActive(m_rankingAdjustment[i] == rankChangeData);
		}

		// The custom format adds a sign: 5 gives "+5", -3 gives "-3", 0 gives "0".
		rankChangeData.adjustmentText.text = rankChange.ToString("+#;-#;0");

		m_usernameText.text = username;
		m_playerLevelText.text = string.Format("LVL {0}", level);
		m_trophiesText.text = trophies.ToString();
		m_clanNameText.text = string.Empty;

		// A null flag leaves the previous sprite in place.
		if(null != flag)
		{
			m_flagImage.sprite = flag;
		}

		for(int i = 0; i < 3; ++i)
		{
			// Only ranks 1 to 3 light a glow, e.g. rank 2 lights index 1; rank 4 or higher lights
			// none.
			m_placementGlows[i].SetActive(i == (rank - 1));
		}
	}

	public void WasClicked()
	{
		OnClick(m_Name, m_Id, m_flagImage.sprite);
	}
}
