/*
 * Fatal error panel that can be left only by rebooting through its restart button. Show resizes
 * the message area from its parent's height, so the text either uses the full height or stays
 * above the button.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.UI.ErrorPopup
{
	internal sealed class FatalErrorPopup : MonoBehaviour
	{
		public enum ButtonConfiguration
		{
			NoButton,
			RestartButton
		}

		[SerializeField]
		private GameObject m_Panel;

		[SerializeField]
		private LocalizedText m_ErrorMessageField;

		[SerializeField]
		private Button m_RestartButton;

		public bool isShowing
		{
			get
			{
				return m_Panel.activeInHierarchy;
			}
		}

		public void Show(string errorMessage, ButtonConfiguration buttonConfiguration)
		{
			m_ErrorMessageField.SetTemplateText(errorMessage);
			// With no button, the message's bottom offset becomes minus the parent's height. With
			// the button, a 400-high parent, a 60-high button and a button bottom offset of 20
			// give -(400 - 60 - 20) = -320, which is 80 units higher than the -400 used without a
			// button.
			if (buttonConfiguration != ButtonConfiguration.NoButton)
			{
				if (buttonConfiguration == ButtonConfiguration.RestartButton)
				{
					m_RestartButton.gameObject.SetActive(true);
					RectTransform buttonRect = m_RestartButton.GetComponent<RectTransform>();
					RectTransform messageRect = m_ErrorMessageField.GetComponent<RectTransform>();
					RectTransform messageParent = (RectTransform)messageRect.parent;
					messageRect.offsetMin = new Vector2(messageRect.offsetMin.x, 0f - (messageParent.rect.height - buttonRect.rect.height - buttonRect.offsetMin.y));
				}
			}
			else
			{
				m_RestartButton.gameObject.SetActive(false);
				RectTransform messageRect = m_ErrorMessageField.GetComponent<RectTransform>();
				RectTransform messageParent = (RectTransform)messageRect.parent;
				messageRect.offsetMin = new Vector2(messageRect.offsetMin.x, 0f - messageParent.rect.height);
			}
			m_Panel.SetActive(true);
		}

		public void InduceReboot()
		{
			FlowManager.Reboot();
		}
	}
}
