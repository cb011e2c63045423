/*
 * Drives one card slot in the multiplayer roster: it shows the card, an upgrade progress bar for
 * owned cards, and an info panel with extra buttons. A static Selected field lets only one card's
 * panel be open; opening another closes the previous one first, and while a panel is open its
 * buttons are moved above a backing image. Button presses are forwarded to UnityEvents with the
 * slot index, so the owning screen decides what add and info do.
 */
using UnityEngine;
using UnityEngine.UI;

using HfxLocalization;

using System;


public class MultiplayerRosterCard : MonoBehaviour 
{
    /// <summary>
    /// The card whose info panel is open, or null; shared by every roster card.
    /// </summary>
    static MultiplayerRosterCard Selected;

	public GameObject infoPanel;
	public Image infoPanelBacking;

    public Slider xpSlider;
    private Image xpProgressBarImage;
    public Text xpCount;
    public Color incompleteProgressColor;
    public Color completeProgressColor;

	public RectTransform interactableRoot;
	public RectTransform[] interactables;

	public Button mainButton;

	[Serializable] public class RosterCardInteraction : UnityEngine.Events.UnityEvent<int> { }

	public RosterCardInteraction OnPressedAdd;
	public RosterCardInteraction OnPressedInfo;

	public GameObject infoText;
	public GameObject upgradeText;

	private MultiplayerCardInfoDisplay cardInfoDisplay;

	/// <summary>
	/// Slot position passed to both events, so listeners know which card was pressed.
	/// </summary>
	public int index;

	void Awake()
	{
		cardInfoDisplay = GetComponent<MultiplayerCardInfoDisplay>();

		if (xpSlider != null)
		{
			// Cached so DisplayCard can recolor the fill.
			xpProgressBarImage = xpSlider.fillRect.GetComponent<Image>();
		}
	}

    private bool owned;
	public void DisplayCard( Card card )
	{
		if ( cardInfoDisplay != null )
		{
			cardInfoDisplay.Display( card );
		}

        Inventory.Item itemForCard = Inventory.GetCard(card);

        owned = itemForCard != null;

		if ( owned )
		{
			xpSlider.gameObject.SetActive(true);

			MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(itemForCard);

			// A card counts as maxed only when it has a positive level cap and its level has
			// reached it; a missing requirement entry is also shown as maxed below.
			bool isMaxLevelCap = itemForCard.baseCard.levelCap > 0 && !(itemForCard.level < itemForCard.baseCard.levelCap);

			if (requirements != null && !isMaxLevelCap)
			{
                xpSlider.maxValue = requirements.cardsNeeded;
				xpSlider.value = itemForCard.count;

				if (xpCount != null)
				{
					xpCount.text = string.Format("{0}/{1}", itemForCard.count, requirements.cardsNeeded);
				}

				// Example: a count of 7 of 10 shows 7/10 at 0.7, keeps the info text and uses the
				// incomplete color; 10 of 10 switches to the upgrade text and the complete color.
				bool readyForUpgrade = xpSlider.normalizedValue >= 1;

				if (infoText != null && upgradeText != null)
				{
					infoText.SetActive(!readyForUpgrade);
					upgradeText.SetActive(readyForUpgrade);
				}

				if (readyForUpgrade)
				{
					xpProgressBarImage.color = completeProgressColor;
				}
				else
				{
					xpProgressBarImage.color = incompleteProgressColor;
				}
			}
			else
			{
				xpSlider.maxValue = 1;
				xpSlider.value = 1;

				if (xpCount != null)
				{
					xpCount.text = TextLocalizationHelper.ExpandLocPlaceholders("MAXED");
				}

				xpProgressBarImage.color = completeProgressColor;
			}
		}
		else
		{
			xpSlider.gameObject.SetActive(false);
		}

		if ( mainButton != null )
		{
			// Clearing first keeps repeated DisplayCard calls from stacking ShowInfo listeners.
			mainButton.onClick.RemoveAllListeners();
			mainButton.onClick.AddListener( ShowInfo );
		}
	}

	public void ShowInfo()
	{
		if ( OnPressedInfo != null )
		{
			AudioManager.Instance.PlaySound( "ui_appear_basic" );
			OnPressedInfo.Invoke( index );
		}
	}

	public static void CloseInfoPanel()
	{
		if(Selected != null)
		{
			Selected.ToggleMenu();
		}
	}

	public void ToggleMenu()
	{
        if ( infoPanel == null || infoPanelBacking == null )
		{
			return;
		}

		infoPanel.SetActive( !infoPanel.activeInHierarchy );

		// Opening a new card closes the previous one through its own ToggleMenu, which sets
		// Selected to null and returns its buttons, before this card takes over.
		if ( Selected != this )
		{
            AudioManager.Instance.PlayCachedSound("ui_button_click_basic");

            if (Selected != null)
            {
                Selected.ToggleMenu();
            }

			Selected = this;

            for (int i = 0; i < interactables.Length; i++)
			{
				// Keeping world position leaves the buttons in place on screen while they move
				// under the backing.
				interactables[i].SetParent(infoPanelBacking.transform, true);
			}
		}
		else
		{
			Selected = null;

			for(int i = 0; i < interactables.Length; i++)
			{
				interactables[i].SetParent(mainButton.transform, true);
			}
		}

		// The backing shows only while some card is selected.
		infoPanelBacking.enabled = Selected != null;
	}

	public void LiftButton()
	{
		// Moves the main button over the backing when this card is not the selected one but its
		// backing is still enabled; otherwise returns it under this card.
		if ( Selected != this && infoPanelBacking.enabled )
		{
			mainButton.transform.SetParent( infoPanelBacking.transform, true );
		}
		else
		{
			mainButton.transform.SetParent( transform, true );
		}
	}

	public void AddCard()
	{
		if ( OnPressedAdd != null )
		{
            AudioManager.Instance.PlayCachedSound("ui_button_click_basic");
            OnPressedAdd.Invoke( index );
		}
	}
}
