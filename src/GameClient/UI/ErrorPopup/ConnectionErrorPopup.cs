/*
 * Connection error panel with one button that either starts the login again or reboots the game,
 * depending on whether LoginManager is still on its initial connection. Show uses the same flag to
 * pick the button caption.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.UI.ErrorPopup
{
	internal sealed class ConnectionErrorPopup : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_Panel;

		[SerializeField]
		private LocalizedText m_ErrorMessageField;

		[SerializeField]
		private Button m_RetryButton;

		[SerializeField]
		private Text m_RetryButtonTest;

		[SerializeField]
		private Text m_ErrorUrlField;

		public bool isShowing
		{
			get
			{
				return m_Panel.activeInHierarchy;
			}
		}

		public void Show(int closeCode, string errorMessage, string url)
		{
			m_ErrorMessageField.SetTemplateText(errorMessage);
			// A null url is shown as empty text.
			m_ErrorUrlField.text = url ?? string.Empty;
			// The caption is a plain literal, not a localized string, and matches the branch that
			// RetryLogin takes.
			m_RetryButtonTest.text = (LoginManager.Instance.IsInitialConnect ? "RETRY" : "RESTART");
			m_Panel.SetActive(true);
		}

		public void RetryLogin()
		{
			m_Panel.SetActive(false);
			if (LoginManager.Instance.IsInitialConnect)
			{
				LoginManager.Instance.StartLogin(null);
			}
			else
			{
				FlowManager.Reboot();
			}
		}
	}
}
