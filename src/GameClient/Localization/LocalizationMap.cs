using System;
using UnityEngine;

namespace GameClient.Localization
{
	/// <summary>
	/// Associates ELocalization codes with LocalizationResourceList
	/// </summary>
	public class LocalizationMap : ScriptableObject
	{

		/// <summary>
		/// Simple link container
		/// </summary>
		[Serializable]
		public struct LocalizationResourceMapEntry
		{
			public ELocalization localization;
			public LocalizationResourceList resourceList;
		}

		/// <summary>
		/// Maps ELocalization enum values to LocalizationResourceList assets
		/// </summary>
		[SerializeField]
		private LocalizationResourceMapEntry[] m_ResourceMap;

		/// <summary>
		/// Retrieve the handle to the LocalizationResourceList that should be loaded to support this localization
		/// </summary>
		/// <param name="localization">The Locale whose resources should be loaded</param>
		/// <returns>The matching LocalizationResourceList, or null if undefined</returns>
		public LocalizationResourceList GetResourceList(ELocalization localization)
		{
			// A null map behaves as empty; the scan runs from the end, so with duplicate entries
			// the last one wins.
			int i = (m_ResourceMap ?? new LocalizationResourceMapEntry[0]).Length;
			while (--i >= 0)
			{
				if (m_ResourceMap[i].localization == localization)
				{
					// The entry's list may itself be null.
					return m_ResourceMap[i].resourceList;
				}
			}

			return null;
		}

	}
}
