/*
 * Shows the crates of one tier as a popup. Show fills one info box per crate in the Context's
 * tierData, hides the spare boxes and hides the crate summary. Pressing a box's button, wired once
 * in Awake, moves the summary next to that box and displays the box's current crate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Presents a tier-rewards drill-down (level rewards)
/// </summary>

public class TierCrateInfoScreen : PopupWindow
{
	public class Context
	{
		public int tier;
		public TierDatabase.TierData tierData;
	}
	
	[SerializeField]
	private Text					m_tierText;
	
	[SerializeField]
	private CrateSummary			m_crateSummary;
	
	[SerializeField]
	private GameObject				m_crateSummaryBackingButton;
	
	[SerializeField]
	private RectTransform[]			m_crateSummaryPositions;
	
	[SerializeField]
	private List<CrateInfoBox>		m_CrateInfoBoxes;
	
	[Serializable]
	public class CrateInfoBox
	{
		public GameObject 	root;
		public Image		crateImage;
		public Text			cardCount;
		
		[NonSerialized]
		public Crate		currentCrate;
	}
	
	private Context currentContext;

	void Awake()
	{
		RectTransform summaryTF = m_crateSummary.GetComponent<RectTransform>();
		for(int i = 0; i < m_CrateInfoBoxes.Count; i++)
		{
			CrateInfoBox box = m_CrateInfoBoxes[i];
			Button button = box.root.GetComponentInChildren<Button>();

			// A per-iteration copy gives each listener its own box index. Boxes sit in rows of
			// five, so index 7 uses summary position 1 and slot 2.
			int index = i;
			if(button != null)
			{
				button.onClick.AddListener(()=>{
					
					summaryTF.anchoredPosition = m_crateSummaryPositions[index / 5].anchoredPosition;
					m_crateSummary.gameObject.SetActive(true);
					m_crateSummaryBackingButton.SetActive(true);
					m_crateSummary.Display(box.currentCrate, index % 5);
				});
			}
		}
	}

	public override void Show (object context)
	{
		m_crateSummary.gameObject.SetActive(false);
		m_crateSummaryBackingButton.SetActive(false);

		// A context that is not a Context becomes null, and the next line then throws.
		currentContext = context as Context;
		m_tierText.text = TierDatabase.GetTierTitleString(currentContext.tier);
		
		// E.g. 8 boxes and 5 crates fill boxes 0 to 4, and the second loop continues from i to
		// hide boxes 5 to 7.
		int boxCount = Mathf.Min (m_CrateInfoBoxes.Count, currentContext.tierData.CrateSet.Count);
		int i = 0;
		for(; i < boxCount; i++)
		{
			CrateInfoBox box = m_CrateInfoBoxes[i];
			Crate crate = currentContext.tierData.CrateSet[i];
			
			InitCrateInfo(crate, box);
		}
		
		for(; i < m_CrateInfoBoxes.Count; i++)
		{
			m_CrateInfoBoxes[i].root.SetActive(false);
		}
	}
	
	public override void Hide()
	{
		PopupManager.Instance.Hide();
	}
	
	private void InitCrateInfo(Crate crate, CrateInfoBox infoBox)
	{
		infoBox.root.SetActive(true);
		infoBox.currentCrate = crate;
		crate.LoadPreview(s => infoBox.crateImage.sprite = s, null);
		infoBox.cardCount.text = crate.totalCards.ToString();
	}
}
