/*
 * Shows popups one at a time and queues the rest. ShadowNetPopupData carries the message, optional
 * button text, handler and url. Show displays the data at once when nothing is current and
 * otherwise queues it. ButtonPressed runs the current handler, then shows the next queued popup
 * or, when the queue is empty, hides the panel and withdraws its dim request. The dimmer handle
 * lives from Awake until OnDestroy disposes it.
 */
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.UI.ErrorPopup
{
	public sealed class ShadowNetPopupData
	{
		public string message;

		public string buttonText;

		public Action buttonHandler;

		public string url;
	}

	public sealed class ShadowNetErrorPopup : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_Panel;

		[SerializeField]
		private LocalizedText m_MessageText;

		[SerializeField]
		private Button m_Button;

		[SerializeField]
		private LocalizedText m_ButtonText;

		[SerializeField]
		private Text m_UrlText;

		[SerializeField]
		private PopupDimmer m_PopupDimmer;

		[NonSerialized]
		private IPopupDimmerHandle m_DimmerHandle;

		private Queue<ShadowNetPopupData> m_PopupQueue;

		private ShadowNetPopupData m_CurrentData;

		public bool isShowing
		{
			get
			{
				return m_Panel.activeInHierarchy;
			}
		}

		private void Awake()
		{
			m_PopupQueue = new Queue<ShadowNetPopupData>();
			m_CurrentData = null;
			// Stops in Awake if either button reference is unassigned, since PopulateFields uses
			// both for every popup.
			if (!(bool)m_Button)
			{
				throw new ArgumentNullException("m_Button");
			}
			if (!(bool)m_ButtonText)
			{
				throw new ArgumentNullException("m_ButtonText");
			}
			m_DimmerHandle = m_PopupDimmer.CreateDimmerHandle();
		}

		private void OnDestroy()
		{
			m_DimmerHandle.Dispose();
			m_DimmerHandle = null;
		}

		public void Show(ShadowNetPopupData popupData)
		{
			if (m_CurrentData == null)
			{
				m_CurrentData = popupData;
				PopulateFields();
				m_DimmerHandle.SetDimRequested(true);
				m_Panel.SetActive(true);
			}
			else
			{
				m_PopupQueue.Enqueue(popupData);
			}
		}

		public void ButtonPressed()
		{
			// The handler runs while the current data is still set, so a handler that calls Show
			// queues its popup behind any that are already waiting.
			if (m_CurrentData.buttonHandler != null)
			{
				m_CurrentData.buttonHandler();
			}
			if (m_PopupQueue.Count > 0)
			{
				m_CurrentData = m_PopupQueue.Dequeue();
				PopulateFields();
			}
			else
			{
				m_CurrentData = null;
				m_DimmerHandle.SetDimRequested(false);
				m_Panel.SetActive(false);
			}
		}

		private void PopulateFields()
		{
			m_MessageText.SetTemplateText(m_CurrentData.message);
			// Without button text the button is hidden, and the popup stays up until ButtonPressed
			// is called some other way, since that method is what advances the queue.
			if (string.IsNullOrEmpty(m_CurrentData.buttonText))
			{
				m_Button.gameObject.SetActive(false);
			}
			else
			{
				m_ButtonText.text = m_CurrentData.buttonText;
				m_Button.gameObject.SetActive(true);
			}
			string buildConfig = HfxCore.BuildInfo.Instance.buildConfig;
			// The url line is hidden when the url is empty or the build config is "Submission" or
			// "StoreSubmission".
			if (string.IsNullOrEmpty(m_CurrentData.url) || buildConfig == "Submission" || buildConfig == "StoreSubmission")
			{
				m_UrlText.gameObject.SetActive(false);
				return;
			}
			m_UrlText.text = m_CurrentData.url;
			m_UrlText.gameObject.SetActive(true);
		}
	}
}
