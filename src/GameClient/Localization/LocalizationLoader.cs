using GameClient.Localization.UI;
using HfxLocalization;
using HfxLocalization.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace GameClient.Localization
{
	/// <summary>
	/// Global resource loader for a specific language
	/// </summary>
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class LocalizationLoader : MonoBehaviour, ISingleton
	{
		// Inspector Properties

		/// <summary>
		/// Forces a particular localization, overriding what the device OS specifies
		/// </summary>
		[Tooltip("Use the localization specified in the Localization field at run time (don't use system language).")]
		[SerializeField] bool m_OverrideSystemLanguage;
		/// <summary>
		/// Should only be changed at design time when not using system localization.  Changing this
		///  field at run time (or reverting to a scene that has it set to something other than 
		/// ELocalization.system) at runtime will trigger an ApplyLocalization()
		/// </summary>
		[SerializeField] ELocalization m_Localization;
		/// <summary>
		/// Connects ELocalization enum values to LocalizationResourceList assets
		/// </summary>
		[Tooltip("The LocalizationMap asset which specifies the localized assets for each localization.")]
		[SerializeField] LocalizationMap m_Map;

		/// <summary>
		/// Triggered when delay-loaded localization resources have completed loading.  This is NOT called at startup.
		/// 
		/// The intent is for this event to trigger a sweep through the scene, causing all localized 
		/// components to reload their data from the updated localization dictionary.
		/// </summary>
		[SerializeField] UnityEvent m_LocalizationChangedEvent;

		/// <summary>
		/// Should be checked for the real (boot) instance and unchecked for design-time surrogates.
		/// </summary>
		[Tooltip("Should be checked for the real (boot) instance and unchecked for design-time surrogates.")]
		[SerializeField] bool m_IsMaster = false;

		// Singleton Instance

		/// <summary>
		/// The singleton instance of this loader
		/// </summary>
		static LocalizationLoader s_Instance = null;

		/// <summary>
		/// Counts level loads pending, used to dispatch the LocalizationChangedEvent
		/// </summary>
		int m_LoadsPending;


		// State

		/// <summary>
		/// Tracks the localization that was last loaded
		/// </summary>
		int m_CurrentLocalization = -1;
		

		// Exposed Properties

		/// <summary>
		/// Determines the resource Locale to load
		/// </summary>
		public ELocalization localization { get { return s_Instance.m_Localization; } }
		/// <summary>
		/// Connects ELocalization enum values to LocalizationResourceList assets
		/// </summary>
		public LocalizationMap map { get { return s_Instance.m_Map; } }
		/// <summary>
		/// Triggered when delay-loaded localization resources have completed loading
		/// </summary>
		public UnityEvent localizationChangedEvent { get { return s_Instance.m_LocalizationChangedEvent; } private set { m_LocalizationChangedEvent = value; } }

		/// <summary>
		/// True only once a localization has been applied and every queued resource load has
		/// finished; false while there is no instance.
		/// </summary>
		public static bool IsAnyLocalizationLoaded()
		{
			return (s_Instance != null)
				&& (s_Instance.m_LoadsPending == 0)
				&& (s_Instance.m_CurrentLocalization != -1);
		}


		/// <summary>
		/// Instantly sets the localization and reloads the scene
		/// </summary>
		/// <param name="localization"></param>
		public void SetLocalization(ELocalization localization)
		{
			// Field first, then apply: ApplyLocalization compares this field against the last
			// loaded value and does nothing if they match.
			m_Localization = localization;
			ApplyLocalization();
		}

		/// <summary>
		/// Instantly changes the localization and reloads the scene
		/// This is the UnityEvent target-compatible version of SetLocalization(ELocalization).
		/// </summary>
		/// <param name="localization"></param>
		public void SetLocalization(int localization)
		{
			// Any int is cast as is, including values with no ELocalization member.
			SetLocalization((ELocalization)localization);
		}

		/// <summary>
		/// Case-statement that chooses a ELocalization value based on the SystemLanguage.
		/// Defaults to ELocalization.english;
		/// </summary>
		/// <param name="systemLanguage">The source language</param>
		/// <returns>The target localization</returns>
		public static ELocalization ChooseBestLocalization(SystemLanguage systemLanguage)
		{
			ELocalization localization;

			// An override on the live instance wins over the OS language entirely, so the switch
			// below is never reached.
			if ((s_Instance != null) && s_Instance.m_OverrideSystemLanguage)
			{
				return s_Instance.m_Localization;
			}

			// System languages not listed here, including SystemLanguage.Unknown, fall back to
			// english.
			switch(systemLanguage)
			{
			case SystemLanguage.English:
				localization = ELocalization.english;
				break;
			case SystemLanguage.French:
				localization = ELocalization.french;
				break;
			case SystemLanguage.German:
				localization = ELocalization.german;
				break;
			case SystemLanguage.Spanish:
				localization = ELocalization.spanish;
				break;
			case SystemLanguage.Italian:
				localization = ELocalization.italian;
				break;
			case SystemLanguage.Portuguese:
				localization = ELocalization.portuguese;
				break;
			case SystemLanguage.Russian:
				localization = ELocalization.russian;
				break;
			case SystemLanguage.Japanese:
				localization = ELocalization.japanese;
				break;
			case SystemLanguage.Korean:
				localization = ELocalization.korean;
				break;
			default:
				localization = ELocalization.english;
				break;
			}

			return localization;
		}

		// Unity Event Functions

		void Awake()
		{
			SetMasterInstance();
		}

		/// <summary>
		/// OnEnable
		/// </summary>
		void OnEnable()
		{
			// Reset before applying so re-enabling always reloads, even when the localization is
			// unchanged.
			SetMasterInstance();
			m_CurrentLocalization = -1;

			if (Application.isPlaying)
			{
				if (!m_OverrideSystemLanguage)
				{
					// In edit mode the serialized value is kept so designers see the chosen
					// localization.
					m_Localization = ChooseBestLocalization(Application.systemLanguage);
				}
			}

			ApplyLocalization();
		}

		/// <summary>
		/// OnValidate
		/// </summary>
		void OnValidate()
		{
			// Inspector edits reload immediately; ApplyLocalization skips the work when the value
			// did not change.
			ApplyLocalization();
		}

		/// <summary>
		/// OnDestroy
		/// </summary>
		void OnDestroy()
		{
			// Only the registered instance clears the shared string table, so destroying a
			// surrogate leaves the active text intact.
			if (s_Instance == this)
			{
				UnloadLocalizationResources();
				Destroy();
			}
		}

		
		/// <summary>
		/// Ensures that only one resource loader is running and it’s the master
		/// </summary>
		void SetMasterInstance()
		{
			// A master arriving after another instance evicts it; the non-master path leaves an
			// existing instance in place and this one stays inactive.
			if (m_IsMaster && (s_Instance != null) && (s_Instance != this))
			{
				if (Application.isPlaying)
				{
					// Prefer the boot-time (Master) instance - destroy the one that was already loaded
					UnityEngine.Object.Destroy(s_Instance);
				}

				// Clears the static slot so the block below registers this master instance.
				Destroy();
			}

			if (s_Instance == null)
			{
				s_Instance = this;
				SingletonList.Add(s_Instance);

				// Only at play time, so edit-mode surrogates are not moved into the permanent
				// host.
				if (Application.isPlaying)
				{
					// Cause this object to align with the singleton semantics of HFx where it lives forever
					// Scene reloads might not dispose of this object, but it may reload. All the better. 
					SingletonHost.Instance.Subsume(gameObject, /* permanent: */ true);
				}
			}
		}

		// ISingleton methods

		/// <summary>
		/// Ensure that this localization loader is removed from the static singletons
		/// </summary>
		public void Destroy()
		{
			// Removes whatever s_Instance currently holds, then nulls it.
			SingletonList.Remove(s_Instance);
			s_Instance = null;
		}
		

		void ApplyLocalization()
		{
			// Non-registered loaders never touch the shared string table.
			if (s_Instance == this)
			{
				// m_CurrentLocalization starts at -1, so the first apply always loads.
				if (m_CurrentLocalization != (int)m_Localization)
				{
					m_CurrentLocalization = (int)m_Localization;
					LoadLocalization(m_Localization);
				}
			}
		}

		/// <summary>
		/// Loads the resource specified by a LocalizationResourceList with a particular localization.
		/// </summary>
		/// <param name="localization">Which localization to load</param>
		void LoadLocalization(ELocalization localization)
		{
			// Terminate any ongoing localization resource loads
			StopAllCoroutines();
			// Coroutines are stopped first so a late finishing load from the old language cannot
			// write into the cleared table.
			UnloadLocalizationResources();

			// Reset because stopped coroutines never reach their decrement.
			m_LoadsPending = 0;

			LocalizationResourceList resourceList = null;

			if( m_Map != null)
			{
				resourceList = m_Map.GetResourceList( localization );

				if( resourceList != null )
				{
					LoadLocalizationResources(resourceList);
				}
			}
			// Started even when the map or list is missing, so listeners still fire with an empty
			// table.
			StartCoroutine(InvokeChangeActionsWhenLoadingComplete());
		}


		void UnloadLocalizationResources()
		{
			// The string table is static and shared by all localized components.
			LocalizationSelector.stringTable.Clear();
		}

		/// <summary>
		/// Loads all the resources defined in the provided LocalizationResourceList
		/// </summary>
		/// <param name="resourceList">The collection of resources to load</param>
		void LoadLocalizationResources(LocalizationResourceList resourceList)
		{
			// Other resource types are ignored and add nothing to the pending count.
			foreach( LocalizationResource resource in resourceList )
			{
				switch(resource.type)
				{
				case ELocalizationResourceType.stringTableStreamingCookieJar:
					{
						// Counted before the coroutine starts so the completion watcher cannot see
						// zero early.
						m_LoadsPending++;
						// Builds a path into the packaged application archive; the resource name
						// is appended as is.
						string uri = "jar:file://" + Application.dataPath + "!/assets/" + resource.name;
						StartCoroutine(OpenTextReader(uri, LoadCookieJar));
					}
					break;
				case ELocalizationResourceType.stringTableStreamingStringDictionary:
					{
						m_LoadsPending++;
						string uri = "jar:file://" + Application.dataPath + "!/assets/" + resource.name;
						StartCoroutine(OpenBinaryReader(uri, LoadStringDictionary));
					}
					break;
				}
			}
		}

		/// <summary>
		/// Standard co-routine - calls the LocalizationChangedEvent after all
		/// the localization resources have paged into memory and have been executed
		/// </summary>
		/// <returns>Co-routine enumerator</returns>
		IEnumerator InvokeChangeActionsWhenLoadingComplete()
		{
			// Polls once per frame until every reader coroutine has decremented the counter.
			while(m_LoadsPending > 0)
			{
				yield return null;
			}

			m_LocalizationChangedEvent.Invoke();
		}


		/// <summary>
		/// Opens a simple file in common web text format
		/// </summary>
		/// <param name="filePath">Path to the file</param>
		/// <param name="tfp">Function to parse the opened file</param>
		/// <returns>Coroutine enumerator</returns>
		IEnumerator OpenTextReader(string filePath, TextFileProcessor tfp)
		{
			Debug.LogFormat("Localization is loading \"{0}\"", filePath);

			using (WWW www = new WWW(filePath))
			{
				yield return www;

				var stream = new MemoryStream(www.bytes);

				using (TextReader reader = new StreamReader(stream))
				{
					Debug.Assert(reader != null, "Failed to open resource!");

					tfp(reader, filePath);
				}
			}

			// Decremented only after parsing; an exception in the processor leaves the count above
			// zero and the event never fires.
			m_LoadsPending--;
		}


		/// <summary>
		/// Opens a binary file
		/// </summary>
		/// <param name="filePath">Path to the file</param>
		/// <param name="bfp">Function to parse the opened file</param>
		/// <returns>Coroutine enumerator</returns>
		IEnumerator OpenBinaryReader(string filePath, BinaryFileProcessor bfp)
		{
			Debug.LogFormat("Localization is loading \"{0}\"", filePath);

			using (WWW www = new WWW(filePath))
			{
				yield return www;

				using (Stream stream = new MemoryStream(www.bytes))
				{
					Debug.Assert(stream != null, "Failed to open resource!");

					bfp(stream, filePath);
				}
			}

			m_LoadsPending--;
		}


		/// <summary>
		/// Parses a simple file in common web text format and submits it to the string table
		/// </summary>
		/// <param name="reader">Opened text stream</param>
		/// <param name="filePath">The path to the file for debug reporting</param>
		void LoadCookieJar(TextReader reader, string filePath)
		{
			// Entries are gathered in a temporary list and submitted to the table in one call.
			var tempList = new List<KeyValuePair<int, string>>();
			var loader = new CookieJarLoader(reader, tempList, filePath);

			loader.Load();

			LocalizationSelector.stringTable.AddItems(tempList);
			// Called once per file, so each loaded resource finishes its own batch.
			LocalizationSelector.stringTable.FinishAdding();
		}


		/// <summary>
		/// Parses a binary string dictionary file and submits it to the string table
		/// </summary>
		/// <param name="stream">Opened stream containing binary data</param>
		/// <param name="filePath">The path to the file for debug reporting</param>
		void LoadStringDictionary(Stream stream, string filePath)
		{
			BinaryReader br = new BinaryReader(stream);

			// Entries go straight to the table through the callback rather than a temporary list.
			var loader = new RiffStringDictionaryLoader(br, LocalizationSelector.stringTable.AddItems, filePath);

			loader.Load();

			LocalizationSelector.stringTable.FinishAdding();
		}

		// Classes, Enums, Structs, and Delegates

		/// <summary>
		/// Signature for loading binary files
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="filePath"></param>
		delegate void BinaryFileProcessor(Stream stream, string filePath);

		/// <summary>
		/// Signature for loading simple web text (like CSV) files
		/// </summary>
		/// <param name="tr"></param>
		/// <param name="filePath"></param>
		delegate void TextFileProcessor(TextReader tr, string filePath);
		
	}
}
