using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Localization
{
	/// <summary>
	/// Simple collection of resource references that should be loaded together in one Locale
	/// </summary>
	public class LocalizationResourceList : ScriptableObject, ICollection<LocalizationResource>
	{

		private const string k_ErrCollectionIsReadOnly = "The Collection is read-only.";

		/// <summary>
		/// Provides IEnumerable
		/// </summary>
		/// <returns>A co-routine iterator - actual IEnumerator implementations are low-level side effects</returns>
		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Both enumerators share one iterator over the serialized array.
			return GetEnumerator();
		}

		/// <summary>
		/// Enumerates the localization resources of this list
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<LocalizationResource> GetEnumerator()
		{
			// A null array enumerates as empty rather than throwing.
			if (m_LocalizationResources != null)
			{
				for (int i = 0; i < m_LocalizationResources.Length; i++)
				{
					yield return m_LocalizationResources[i];
				}
			}
		}

		/// <summary>
		/// Not implemented on read-only collections
		/// </summary>
		/// <param name="item"></param>
		public void Add(LocalizationResource item)
		{
			throw new NotSupportedException(k_ErrCollectionIsReadOnly);
		}

		/// <summary>
		/// Not implemented on read-only collections
		/// </summary>
		public void Clear()
		{
			throw new NotSupportedException(k_ErrCollectionIsReadOnly);
		}

		/// <summary>
		/// Determines whether the list contains the given resource
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(LocalizationResource item)
		{
			// Compares with the element type's equality through Array.IndexOf.
			return m_LocalizationResources != null && Array.IndexOf(m_LocalizationResources, item) >= 0;
		}

		public void CopyTo(LocalizationResource[] array, int arrayIndex)
		{
			if (m_LocalizationResources != null)
			{
				// Copies nothing for a null array; the destination must have room for Count
				// elements from arrayIndex.
				Array.Copy(m_LocalizationResources, 0, array, arrayIndex, m_LocalizationResources.Length);
			}
		}

		/// <summary>
		/// Retrieves the number of localization resources contained by this list
		/// </summary>
		public int Count
		{
			get
			{
				return m_LocalizationResources == null ? 0 : m_LocalizationResources.Length;
			}
		}

		/// <summary>
		/// Interface support - the collection is always read-only
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Not implemented on read-only collections
		/// </summary>
		/// <param name="item"></param>
		public bool Remove(LocalizationResource item)
		{
			throw new NotSupportedException(k_ErrCollectionIsReadOnly);
		}

		// Localization resource slots

		[SerializeField]
		LocalizationResource[] m_LocalizationResources;
		
	}
}
