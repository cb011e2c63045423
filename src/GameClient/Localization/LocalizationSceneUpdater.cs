using HfxLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameClient.Localization
{
	/// <summary>
	/// Finds script-level definitions for entities that should support localization and
	/// provides a simple method to reload the string table
	/// 
	/// It is a simpler solution but has the drawback that it doesn’t make the scene object 
	/// to localization linkage data-driven in a ScriptableObject, which is highly attractive 
	/// to designers and artists, to simplify content creation.
	/// 
	/// Use _This class example as your model, not the LocalizationPrefabUpdater._
	/// </summary>
	public class LocalizationSceneUpdater : MonoBehaviour
	{
		/// <summary>
		/// Adding a localized component type means adding an entry here; each entry pairs a type
		/// with its refresh callback.
		/// </summary>
		static readonly List<UpdaterEntry> k_UpdaterList = new List<UpdaterEntry>()
		{
			new UpdaterEntry(typeof(GameClient.Localization.UI.LocalizedText), UpdateLocalizedText),
			new UpdaterEntry(typeof(HfxLocalization.UI.UiTextLocalizer), UpdateUiTextLocalizer),
		};

		private struct UpdaterEntry
		{
			public UpdaterEntry(Type type, Action<UnityEngine.Object,StringTable> action) : this()
			{
				this.type = type;
				this.action = action;
			}

			public Type type { get; private set; }
			public Action<UnityEngine.Object, StringTable> action { get; private set; }
		}

		/// <summary>
		/// Finds all localizable objects in the scene and updates them
		/// </summary>
		public void UpdateSceneObjects()
		{
			foreach(UpdaterEntry entry in k_UpdaterList)
			{
				// FindObjectsOfType returns active objects only, so inactive labels refresh later
				// through their own OnEnable.
				UnityEngine.Object[]	objects = UnityEngine.Object.FindObjectsOfType(entry.type);

				foreach(UnityEngine.Object o in objects)
				{
					// The table is passed for the callback signature; the shown callbacks do not
					// read it.
					entry.action(o, LocalizationSelector.stringTable);
				}
			}

		}

		static private void UpdateLocalizedText(UnityEngine.Object o, StringTable stringTable)
		{
			// The cast is valid because this callback is only registered for LocalizedText.
			UI.LocalizedText ltext = (UI.LocalizedText)o;

			ltext.UpdateTarget();
		}

		static private void UpdateUiTextLocalizer(UnityEngine.Object o, StringTable stringTable)
		{
			HfxLocalization.UI.UiTextLocalizer ltext = (HfxLocalization.UI.UiTextLocalizer)o;

			ltext.UpdateTarget();
		}
	}
}
