/*
 * Combines dim requests from several callers: each caller gets a handle from CreateDimmerHandle
 * and sets whether it wants dimming, and the dimmer's GameObject is active while any registered
 * handle asks for it. Disposing a handle removes it from the set and re-evaluates, and disposing
 * it again does nothing. After OnDestroy, m_Exists stops any further SetActive calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.UI.ErrorPopup
{
	public class PopupDimmer : MonoBehaviour
	{
		private sealed class Handle : IDisposable, IPopupDimmerHandle
		{
			private PopupDimmer m_Dimmer;

			private bool m_RequestDim;

			public bool DimRequested
			{
				get
				{
					return m_RequestDim;
				}
			}

			public Handle(PopupDimmer dimmer)
			{
				m_Dimmer = dimmer;
				m_RequestDim = false;
			}

			public void SetDimRequested(bool requestDim)
			{
				m_RequestDim = requestDim;
				m_Dimmer.UpdateDimmerObject();
			}

			public void Dispose()
			{
				// Unity's bool check is false once the dimmer has been destroyed, so disposing
				// then leaves both the set and the object untouched.
				if ((bool)m_Dimmer)
				{
					PopupDimmer dimmer = m_Dimmer;
					m_Dimmer = null;
					m_RequestDim = false;
					dimmer.m_DimmerHandles.Remove(this);
					dimmer.UpdateDimmerObject();
				}
			}
		}

		private bool m_Exists = true;

		private HashSet<Handle> m_DimmerHandles = new HashSet<Handle>();

		public IPopupDimmerHandle CreateDimmerHandle()
		{
			Handle handle = new Handle(this);
			m_DimmerHandles.Add(handle);
			return handle;
		}

		private void UpdateDimmerObject()
		{
			if (m_Exists)
			{
				// Handles that exist but never requested dimming count for nothing, so one
				// requesting handle is enough to keep the dimmer on.
				bool anyDimRequested = m_DimmerHandles.Any((Handle h) => h.DimRequested);
				base.gameObject.SetActive(anyDimRequested);
			}
		}

		private void OnDestroy()
		{
			m_Exists = false;
		}
	}
}
