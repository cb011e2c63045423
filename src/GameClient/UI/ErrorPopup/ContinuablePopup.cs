/*
 * Error panel with one button whose OK, Continue or Retry caption is looked up in the localization
 * string table by a fixed id for each configuration. Show sets the message and caption and makes
 * the button clickable. Dismiss is a coroutine that disables the button at once and hides the
 * panel after a real-time delay, so it still finishes when the time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using HfxLocalization;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.UI.ErrorPopup
{
	internal class ContinuablePopup : MonoBehaviour
	{
		public enum EButtonConfiguration
		{
			OkButton,
			ContinueButton,
			RetryButton
		}

		private static readonly SortedList<EButtonConfiguration, int> s_CaptionDict;

		[SerializeField]
		private GameObject m_Panel;

		[SerializeField]
		private LocalizedText m_ErrorMessageField;

		[SerializeField]
		private Button m_button;

		[SerializeField]
		private Text m_buttonCaption;

		public bool isShowing
		{
			get
			{
				return m_Panel.activeInHierarchy;
			}
		}

		static ContinuablePopup()
		{
			s_CaptionDict = new SortedList<EButtonConfiguration, int>
			{
				{
					EButtonConfiguration.OkButton,
					1330
				},
				{
					EButtonConfiguration.ContinueButton,
					1331
				},
				{
					EButtonConfiguration.RetryButton,
					1332
				}
			};
		}

		public virtual void Show(string errorMessage, EButtonConfiguration buttonConfiguration)
		{
			m_ErrorMessageField.SetTemplateText(errorMessage);
			int captionId = s_CaptionDict[EButtonConfiguration.OkButton];
			s_CaptionDict.TryGetValue(buttonConfiguration, out captionId);
			string caption = LocalizationSelector.stringTable[captionId];
			// When the table has no string for the id, the id itself is shown as text.
			m_buttonCaption.text = caption ?? captionId.ToString();
			m_button.interactable = true;
			m_Panel.SetActive(true);
		}

		public void Hide()
		{
			m_Panel.SetActive(false);
		}

		public IEnumerator Dismiss(float delaySeconds)
		{
			// The button is disabled during the delay so it cannot be pressed again while the
			// panel is closing.
			m_button.interactable = false;
			yield return new WaitForSecondsRealtime(delaySeconds);
			Hide();
		}
	}
}
