/*
 * Fills a crate's info panel from its server data. It shows the arrow for the given index, the
 * cash range and card count, rows for guaranteed rarities, and icons for whether the crate holds
 * guns, troops or gear.
 */
using GameClient;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

public class CrateSummary : MonoBehaviour
{
	[SerializeField]
	private LocalizedText m_cashCount;
	[SerializeField]
	private LocalizedText m_cardCount;
	[SerializeField]
	private CrateInfoPopup.ContentsFactoid m_guarenteedRares;

	[SerializeField]
	private CrateInfoPopup.ContentsFactoid m_guarenteedEpics;

	[SerializeField]
	private CrateInfoPopup.ContentsFactoid m_guarenteedLegendaries;

	[SerializeField]
	private Image m_containsGunsIcon;

	[SerializeField]
	private Image m_containsNoGunsIcon;

	[SerializeField]
	private Image m_containsTroopsIcon;

	[SerializeField]
	private Image m_containsNoTroopsIcon;

	[SerializeField]
	private Image m_containsGearIcon;

	[SerializeField]
	private Image m_containsNoGearIcon;

	[SerializeField]
	private GameObject[] m_arrows;

	public void Display(Crate crate, int index)
	{
		// Only the arrow at index is shown, and an index outside the array hides all of them.
		for (int i = 0; i < m_arrows.Length; i++)
		{
			m_arrows[i].SetActive(i == index);
		}
		// Cash drop range as min-max with group separators; 1000 and 2500 become 1,000-2,500 in an
		// English culture.
		m_cashCount.text = string.Format("{0:N0}-{1:N0}", crate.ServerData.cashDrops.x, crate.ServerData.cashDrops.y);
		m_cardCount.text = crate.ServerData.totalCards.ToString("0");
		// A guarantee row appears when the modifier's x is 1 or more; a count of exactly 1 takes
		// the singular form.
		bool hasRares = crate.ServerData.rareModifiers.x >= 1f;
		m_guarenteedRares.root.SetActive(hasRares);
		float rareCount;
		if (hasRares)
		{
			rareCount = crate.ServerData.rareModifiers.x;
			m_guarenteedRares.text.text = string.Format("At least {0:N0} RARE{1}", rareCount, (!(rareCount > 1f)) ? string.Empty : "S");
		}
		bool hasEpics = crate.ServerData.epicModifiers.x >= 1f;
		m_guarenteedEpics.root.SetActive(hasEpics);
		float epicCount;
		if (hasEpics)
		{
			epicCount = crate.ServerData.epicModifiers.x;
			m_guarenteedEpics.text.text = string.Format("At least {0:N0} EPIC{1}", epicCount, (!(epicCount > 1f)) ? string.Empty : "S");
		}
		bool hasLegendaries = crate.ServerData.legendaryModifiers.x >= 1f;
		m_guarenteedLegendaries.root.SetActive(hasLegendaries);
		float legendaryCount;
		if (hasLegendaries)
		{
			legendaryCount = crate.ServerData.legendaryModifiers.x;
			// Legendary takes a different suffix: a count of 1 gives LEGENDARY and 2 gives
			// LEGENDARIES.
			m_guarenteedLegendaries.text.text = string.Format("At least {0:N0} LEGENDAR{1}", legendaryCount, (!(legendaryCount > 1f)) ? "Y" : "IES");
		}
		// Each category starts as absent and flips to present when any listed card is of that
		// type; cards of other types change no icon.
		m_containsGunsIcon.enabled = false;
		m_containsNoGunsIcon.enabled = true;
		m_containsTroopsIcon.enabled = false;
		m_containsNoTroopsIcon.enabled = true;
		m_containsGearIcon.enabled = false;
		m_containsNoGearIcon.enabled = true;
		foreach (Crate.CardInfo card in crate.cards)
		{
			if (card.card is Blueprint)
			{
				m_containsGunsIcon.enabled = true;
				m_containsNoGunsIcon.enabled = false;
			}
			else if (card.card is DeploymentCard)
			{
				m_containsTroopsIcon.enabled = true;
				m_containsNoTroopsIcon.enabled = false;
			}
			else if (card.card is GearCard)
			{
				m_containsGearIcon.enabled = true;
				m_containsNoGearIcon.enabled = false;
			}
		}
	}
}
