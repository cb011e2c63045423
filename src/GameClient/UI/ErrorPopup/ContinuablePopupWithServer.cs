/*
 * Adds an optional url line to ContinuablePopup. Show hides the line, while ShowWithUrl fills it,
 * with a null url becoming empty text; both then show the base panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.UI.ErrorPopup
{
	internal sealed class ContinuablePopupWithServer : ContinuablePopup
	{
		[SerializeField]
		private Text m_urlField;

		public override void Show(string errorMessage, EButtonConfiguration buttonConfiguration)
		{
			// The url field may be unassigned, in which case either method shows only the base
			// panel.
			if ((bool)m_urlField)
			{
				m_urlField.enabled = false;
			}
			base.Show(errorMessage, buttonConfiguration);
		}

		public void ShowWithUrl(string errorMessage, EButtonConfiguration buttonConfiguration, string url)
		{
			if ((bool)m_urlField)
			{
				m_urlField.text = url ?? string.Empty;
				m_urlField.enabled = true;
			}
			base.Show(errorMessage, buttonConfiguration);
		}
	}
}
