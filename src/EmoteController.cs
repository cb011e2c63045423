/*
 * Runs the emote menu, where each entry in emoteDataList is a text or an image emote with an
 * optional button. Clicking a button sends that entry's index through MultiplayerManager and
 * closes the menu. DisplayEmote then shows an index on the player or opponent side, hiding that
 * side's current emote first. A single controller is kept as Instance and registered with
 * SingletonList, and a later duplicate destroys its own GameObject on Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TextEmoteDisplayer))]
[RequireComponent(typeof(ImageEmoteDisplayer))]
public class EmoteController : MonoBehaviour, ISingleton
{
	public enum EEmoteType
	{
		Text = 0,
		Image = 1
	}

	[Serializable]
	public struct EmoteData
	{
		public EEmoteType emoteType;

		public Sprite emoteImage;

		public string emoteText;

		public Button emoteButton;
	}

	public RectTransform buttonRoot;

	public List<EmoteData> emoteDataList;

	private List<EmoteButton> m_EmoteButtons;

	public static Action onSurrenderButtonPressed;

	public static EmoteController Instance { get; private set; }

	public ImageEmoteDisplayer imageEmoteDisplayer
	{
		get
		{
			return GetComponent<ImageEmoteDisplayer>();
		}
	}

	public TextEmoteDisplayer textEmoteDisplayer
	{
		get
		{
			return GetComponent<TextEmoteDisplayer>();
		}
	}

	public void ToggleEmoteMenu()
	{
		AudioManager.Instance.PlaySound("ui_button_click_basic");
		buttonRoot.gameObject.SetActive(!buttonRoot.gameObject.activeSelf);
	}

	public void OpenEmoteMenu()
	{
		buttonRoot.gameObject.SetActive(true);
	}

	public void CloseMenu()
	{
		buttonRoot.gameObject.SetActive(false);
	}

	public void SendEmote(int emoteIndexID)
	{
		MultiplayerManager.Instance.NotifyInGameEmote(MultiplayerManager.Instance.Team, emoteIndexID);
	}

	public void DisplayEmote(int emoteIndexID, bool isPlayer)
	{
		// The emote is dropped when not connected or when the index falls outside emoteDataList;
		// for example, index 5 is dropped with five entries.
		if (!MultiplayerManager.Instance.IsConnected(false) || emoteDataList == null || emoteIndexID < 0 || emoteDataList.Count <= emoteIndexID)
		{
			return;
		}
		EmoteData emoteData = emoteDataList[emoteIndexID];
		switch (emoteData.emoteType)
		{
		case EEmoteType.Text:
			DisplayTextEmote(emoteData.emoteText, isPlayer);
			break;
		case EEmoteType.Image:
			DisplayImageEmote(emoteData.emoteImage, isPlayer);
			break;
		}
	}

	private void DisplayTextEmote(string text, bool isPlayer)
	{
		// Both displayers are hidden first, so a text emote never sits on top of an image emote on
		// the same side.
		HideCurrentEmote(isPlayer);
		textEmoteDisplayer.DisplayTextEmote(text, isPlayer);
	}

	private void DisplayImageEmote(Sprite image, bool isPlayer)
	{
		HideCurrentEmote(isPlayer);
		imageEmoteDisplayer.DisplayImageEmote(image, isPlayer);
	}

	private void HideCurrentEmote(bool isPlayer)
	{
		textEmoteDisplayer.Hide(isPlayer);
		imageEmoteDisplayer.Hide(isPlayer);
	}

	private void OnEnable()
	{
		// Registers again if Instance was cleared, for example after Destroy, when the object is
		// enabled again.
		if (Instance == null)
		{
			Init();
		}
	}

	public void Deinstanciate()
	{
		if (Instance == this)
		{
			Destroy();
		}
	}

	private void OnSurrenderButtonPressed()
	{
		if (onSurrenderButtonPressed != null)
		{
			onSurrenderButtonPressed();
		}
	}

	private void Init()
	{
		Instance = this;
		SingletonList.Add(Instance);
		for (int i = 0; i < emoteDataList.Count; i++)
		{
			EmoteData emoteData = emoteDataList[i];
			// The index is copied into a local on each pass, so each listener sends its own index
			// rather than the shared loop variable's final value.
			int emoteIndexID = i;
			if ((bool)emoteData.emoteButton)
			{
				emoteData.emoteButton.onClick.AddListener(delegate
				{
					SendEmote(emoteIndexID);
				});
				emoteData.emoteButton.onClick.AddListener(CloseMenu);
			}
		}
	}

	public void Destroy()
	{
		SingletonList.Remove(Instance);
		Instance = null;
	}

	private void Awake()
	{
		// A second controller destroys its whole GameObject instead of taking over Instance.
		if (Instance != null && Instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Init();
		}
	}

	private void OnDestroy()
	{
		Destroy();
	}
}
