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

		/// <summary>
		/// Resizes the message box to the panel height, minus the button's height and bottom offset
		/// when the restart button is visible.
		/// </summary>
		public void Show(string errorMessage, ButtonConfiguration buttonConfiguration)
		{
			m_ErrorMessageField.SetTemplateText(errorMessage);
			ButtonConfiguration buttonConfiguration2 = buttonConfiguration;
			if (buttonConfiguration2 != ButtonConfiguration.NoButton)
			{
				if (buttonConfiguration2 == ButtonConfiguration.RestartButton)
				{
					m_RestartButton.gameObject.SetActive(true);
					RectTransform component = m_RestartButton.GetComponent<RectTransform>();
					RectTransform component2 = m_ErrorMessageField.GetComponent<RectTransform>();
					RectTransform rectTransform = (RectTransform)component2.parent;
					// Example: panel 400, button 80 tall at offset 20 makes offsetMin.y
					// -(400-80-20) = -300.
					component2.offsetMin = new Vector2(component2.offsetMin.x, 0f - (rectTransform.rect.height - component.rect.height - component.offsetMin.y));
				}
			}
			else
			{
				m_RestartButton.gameObject.SetActive(false);
				RectTransform component3 = m_ErrorMessageField.GetComponent<RectTransform>();
				RectTransform rectTransform2 = (RectTransform)component3.parent;
				component3.offsetMin = new Vector2(component3.offsetMin.x, 0f - rectTransform2.rect.height);
			}
			m_Panel.SetActive(true);
		}

		public void InduceReboot()
		{
			FlowManager.Reboot();
		}
	}
}
