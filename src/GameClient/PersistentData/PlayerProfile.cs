/*
 * Holds the player's settings and cheat flags as one instance, starting from defaults and
 * overwriting them from storage when a profile exists. Settings are read and written through
 * PlayerPrefs, cheat flags through SaveData and SaveDataGetter, and experience lives in
 * RemoteApi.cache. The level is derived from that experience using MultiplayerDatabase thresholds.
 * AddXp sends experience to RemoteApi and raises onModifiedExperience only when the server
 * confirms.
 */
namespace GameClient.PersistentData
{
	using System;
	using SniperRemote.Client;
    using SniperRemote.Dtos;
	using UnityEngine;
	
	public class PlayerProfile : IPlayerProfileCheat, IPlayerProfile, ISingleton
	{
		private const string k_ExperienceKey = "Experience";
		private const string k_ShowBloodKey = "ShowBlood";
		private const string k_ZoomControlKey = "ZoomControl";
		private const string k_ReverseZoomKey = "ReverseZoom";
		private const string k_EnableSliderKey = "EnableSlider";
		private const string k_TouchSensitivityKey = "Touch Sensitivity";
		/// <summary>
		/// SaveData keys for the two cheat flags.
		/// </summary>
		private const string k_GodModeKey = "$$$$GOD MODE$$$$";
		private const string k_UnlimitedTimeKey = "No Time Limits";

		private const string k_ArgumentCannotBeNegative = "Argument cannot be negative.";

		private static PlayerProfile		_Instance;
		
		// settings
		private bool						m_BloodOn;
		/// <summary>
		/// The getters read 1 as pinch-to-zoom and 2 as force-touch zoom; 0, the default, matches
		/// neither.
		/// </summary>
		private int							m_ZoomControlMode;
		private bool						m_EnableSlider;
		private bool						m_ReverseZoomSlider;
		private float						m_TouchSensitivity;

		// cheats
		private bool						m_GodMode;
		private bool						m_UnlimitedTime;

		// callbacks for when XP is modified
		private ModifiedExperienceCallback  m_onModifiedExperience;

		private PlayerProfile(IPersistentData data)
		{
			MakeDefaultProfileData();

			// load profile data if there's anything to load
			if (data.ProfileExists() == true)
			{
				LoadFromStorage(data);
			}
		}
						
		/// <summary>
		/// The event wraps a private delegate so Destroy can clear all subscribers at once.
		/// </summary>
		public event ModifiedExperienceCallback		onModifiedExperience
		{
			add
			{
				m_onModifiedExperience += value;
			}
			remove
			{
				m_onModifiedExperience -= value;
			}
		}
		
		// singleton stuff
		public static IPlayerProfile                Instance
		{
			get
			{
				return _Instance;
			}
		}
		/// <summary>
		/// Throws if an instance exists. Create returns the concrete type, while Instance exposes
		/// only IPlayerProfile.
		/// </summary>
		public static PlayerProfile                 Create(IPersistentData persistentData)
		{
			if (_Instance != null)
				throw new System.InvalidOperationException("PlayerProfile already created.");
			
			_Instance = new PlayerProfile(persistentData);
			SingletonList.Add( _Instance );
			
			return _Instance;
		}
		public void                                 Destroy()
		{
			m_onModifiedExperience = null;
			SingletonList.Remove( _Instance );
			_Instance = null;
		}

		// xp
		public int                                  xp
		{
			get
			{
				// Read from RemoteApi.cache on every access rather than stored here.
				return RemoteApi.cache.xp;
			}
		}
		
		// settings
		public bool bloodOn
		{
			get { return m_BloodOn; }
		}
		
		public int zoomControlMode
		{
			get { return m_ZoomControlMode; }
		}
		
		public bool pinchToZoom
		{
			get { return m_ZoomControlMode == 1; }
		}
		
		public bool forceTouchZoom
		{
			get { return m_ZoomControlMode == 2; }
		}
		
		public bool enableSlider
		{
			get { return m_EnableSlider; }
		}
		
		public bool reverseZoomSlider
		{
			get { return m_ReverseZoomSlider; }
		}
		
		public float touchSensitivity
		{
			get { return m_TouchSensitivity; }
		}
		
		// cheats
		public IPlayerProfileCheat cheat
		{
			// The profile itself serves as the IPlayerProfileCheat.
			get { return this; }
		}
		
		public bool godMode
		{
			get { return m_GodMode; }
		}
		
		public bool unlimitedTime
		{
			get { return m_UnlimitedTime; }
		}

		/// <summary>
		/// Only negative values throw. There is no TransactionBlock around this request; a failure
		/// only shows an error popup.
		/// </summary>
		public void                                 AddXp(int value)
		{
			if (value < 0)
			{
				throw new System.ArgumentException(k_ArgumentCannotBeNegative, "value");
			}

			RemoteApi.AddExperience(value, x =>
                {
                    if (m_onModifiedExperience != null) m_onModifiedExperience();
                }, x =>
                {
                    ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message, "OK");
                });
		}
		
		/// <summary>
		/// Starts at 1 and climbs while xp reaches the next level's threshold, stopping at the
		/// maximum. Example: thresholds of 100 for level 2 and 250 for level 3 with xp 180 give
		/// level 2.
		/// </summary>
		public int GetLevel()
		{
			int level = 1;
			
			while ((level < GetMaxLevel()) && (xp >= GetRequiredExperienceForLevel(level + 1)))
			{
				++level;
			}
			
			return level;
		}
		
		public int GetRequiredExperienceForLevel(int level)
		{
			return MultiplayerDatabase.instance.GetPlayerXpNeeded(level);
		}
		
		public int GetMaxLevel()
		{            
			return MultiplayerDatabase.instance.GetMaxLevel();
		}
		
		// settings setters
		public void SetBloodEnabled(bool enabled)
		{
			m_BloodOn = enabled;
			// Stored as the bool.ToString text; LoadFromStorage reads the same literal key and
			// parses it back, so both sides must keep matching key strings.
			PlayerPrefs.SetString("Blood", enabled.ToString());
		}
		
		public void SetZoomControlMode(int mode)
		{
			m_ZoomControlMode = mode;
			PlayerPrefs.SetInt("ZoomControlMode", mode);
		}
		
		public void SetSliderEnabled(bool enabled)
		{
			m_EnableSlider = enabled;
			PlayerPrefs.SetString(k_EnableSliderKey, enabled.ToString());
		}
		
		public void SetTouchSensitivity(float sensitivity)
		{
			m_TouchSensitivity = sensitivity;
			PlayerPrefs.SetFloat("TouchSensitivity", sensitivity);
		}

		public void SetReverseZoomSliderEnabled(bool enabled)
		{
			m_ReverseZoomSlider = enabled;
			PlayerPrefs.SetString("ReverseZoomSlider", enabled.ToString());
		}

		// cheats setters
		public void SetGodMode(bool enable)
		{
			m_GodMode = enable;
			// Cheat flags persist through SaveData, not PlayerPrefs.
			SaveData.Instance.SetBool(k_GodModeKey, m_GodMode);
		}
		
		public void SetUnlimitedTime(bool enable)
		{
			m_UnlimitedTime = enable;
			SaveData.Instance.SetBool(k_UnlimitedTimeKey, m_UnlimitedTime);
		}

		// private methods
		private void                                MakeDefaultProfileData()
		{
			// These defaults match the fallbacks LoadFromStorage passes to PlayerPrefs and
			// SaveDataGetter.
			m_BloodOn = true;
			m_ZoomControlMode = 0;
			m_EnableSlider = true;
			m_ReverseZoomSlider = false;
			m_TouchSensitivity = 1.0f;
			m_GodMode = false;
			m_UnlimitedTime = false;
		}

		private void                                LoadFromStorage(IPersistentData data)
		{
			SaveDataGetter saveDataGetter = new SaveDataGetter(data);

			// settings
			m_BloodOn = bool.Parse(PlayerPrefs.GetString("Blood", "true"));
			m_ZoomControlMode = PlayerPrefs.GetInt("ZoomControlMode", 0);
			// bool.Parse accepts "true" or "false" in any letter case and throws FormatException
			// on any other stored text.
			m_EnableSlider = bool.Parse(PlayerPrefs.GetString(k_EnableSliderKey, "true"));
			m_ReverseZoomSlider = bool.Parse(PlayerPrefs.GetString("ReverseZoomSlider", "false"));
			m_TouchSensitivity = PlayerPrefs.GetFloat("TouchSensitivity", 1.0f);

			// Cheat flags come from saved profile data through SaveDataGetter, defaulting to off.
			m_GodMode = saveDataGetter.GetBool(k_GodModeKey, false);
			m_UnlimitedTime = saveDataGetter.GetBool(k_UnlimitedTimeKey, false);
		}
	}
}
