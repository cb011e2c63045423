/*
 * Fills one player's panel on the multiplayer results screen from a PlayerInfo: total score, which
 * of three bases are alive, name and clan, gun kills and kills for four deck cards. ShowData calls
 * Clear first, so base icons and card slots from an earlier fill are reset before new data is
 * written.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenPVPPlayerInfo : MonoBehaviour
{
	public Text totalScoreText;

	[System.Serializable]
	public class BaseIcon
	{
		public GameObject graphicsRoot;
		public string name;
		bool _on;

		public bool On
		{
			get
			{
				return _on;
			}
			set
			{
				// Turning off always applies. Turning on only applies while the icon is off, so
				// setting true on an icon already on skips SetActive.
				if (value == false || _on == false)
				{
					graphicsRoot.SetActive(value);
					_on = value;
				}
			}
		}
	}
	public BaseIcon smallBase;
	public BaseIcon mediumBase;
	public BaseIcon bigBase;

	[System.Serializable]
	public class PlayerNameAndClan
	{
		public Text name;
		public Text clan;
	}
	public PlayerNameAndClan nameAndClan;

	[System.Serializable]
	public class KillScoreCard
	{
		public CardImage cardImage;
		public Text killText;
	}
	public KillScoreCard playerScore;
	public KillScoreCard[] cardScores;

	public void ShowData(MultiplayerMissionStatus.PlayerInfo playerinfo)
	{
		Clear();

		// total score
		totalScoreText.text = playerinfo.totalScore.ToString();
	
		// Bases alive or dead
		bigBase.On = playerinfo.mainBaseAlive;
		// The left base drives smallBase and the right base drives mediumBase.
		smallBase.On = playerinfo.leftBaseAlive;
		mediumBase.On = playerinfo.rightBaseAlive;

		// name and clan
		nameAndClan.name.text = playerinfo.name;
		if(nameAndClan.clan != null)
			nameAndClan.clan.text = playerinfo.clan;

		// personal kills		
		Gun gun = string.IsNullOrEmpty(playerinfo.gun) ? null : WeaponManager.Instance.GetGun(playerinfo.gun);

		playerScore.cardImage.SetCard(gun == null ? null : gun.GetBluePrint());
		playerScore.killText.text = string.Format("KILLS: {0}",playerinfo.personalKills);

		// card kills
		for (int i = 0; i < 4; i++)
		{
			Inventory.Item item = playerinfo.deck[i];
			// An empty deck slot is skipped and keeps the blank card and empty text set by Clear.
			// The loop expects deck, cardKills and cardScores to hold at least four entries.
			if (item == null)
				continue;
			cardScores[i].cardImage.SetCard(item.baseCard);
			cardScores[i].killText.text = string.Format("KILLS: {0}", playerinfo.cardKills[i]);
		}
	}

	public void Clear()
	{
		smallBase.On = false;
		mediumBase.On = false;
		bigBase.On = false;
		for(int i = 0; i < 4; i++)
		{
			cardScores[i].cardImage.SetCard(null);
			cardScores[i].killText.text = string.Empty;			
		}
	}
}
