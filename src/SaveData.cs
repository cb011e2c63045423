/*
 * Holds the player's saved data behind one singleton and turns typed values to and from stored
 * strings. Create picks the storage: a local SaveFile when LoginManager has no user id, otherwise
 * SaveCloud, and the constructor hands the same store to the player profile and inventory. Most
 * keys are written as strings through that store and parsed back on read, while dates, timers,
 * equipped guns, gun collections and stats go straight to RemoteApi, and dates, timers and
 * equipped guns are read from RemoteApi.cache whichever store is chosen. Several flags and dates
 * are cached in nullable fields after their first read.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GameClient.PersistentData;
using SniperRemote.Client;
using SniperRemote.Dtos;
using SniperRemote.Dtos.KeyValueStore;

class SaveData : ISaveData, ISingleton
{
    protected const string k_OnInstallEvent = "OnInstallEvent";
    
    /// <summary>
    /// Each string is used as the storage key exactly as written, so changing the text, including
    /// spaces and capitals, leaves values saved under the old text unreachable.
    /// </summary>
    protected const string k_TotalGold = "TotalGold";
    protected const string k_TotalCash = "TotalCash";
    protected const string k_TotalCrates = "TotalCrates";
    protected const string k_UserName = "Username";
    protected const string k_Nationality = "Nationality";
    protected const string k_TimePlayed = "TimePlayed";
    protected const string k_Version = "Version";
    /// <summary>
    /// ProfileExists counts a stored profile only if its Version value equals this string exactly;
    /// any other string, or none, reads as no profile.
    /// </summary>
    protected const string k_CurrentVersion = "1.994";
    
    protected const string k_Region = "Region";
    protected const string k_Progress = "Progress";
    protected const string k_Attempts = "Attempts";
    protected const string k_Unlocked_MissionTypes = "UnlockedMissionTypes";
    protected const string k_New_MissionTypes = "NewMissionTypes";
    protected const string k_NumberMissionsPVE = "NumberMissionsPVE";
    protected const string k_NumberMissionsPVP = "NumberMissionsPVP";
    
    protected const string k_EquippedShotgun = "EquippedShotgun";
    protected const string k_EquippedSniperRifle = "EquippedSniperRifle";
    protected const string k_EquippedAssaultRifle = "EquippedAssaultRifle";
    protected const string k_Unlocked_ArmorPiercing = "UnlockedArmorPiercing";
    protected const string k_Unlocked_Thermal = "UnlockedThermal";
    protected const string k_Unlocked_SlowMo = "UnlockedSlowMo";

    protected const string k_FirstSessionDate = "FirstSessionDate";
    protected const string k_LastSessionDate = "LastSessionDate";
    protected const string k_LastSocialReset = "LastSocialReset";
    protected const string k_LastGiftSent = "LastGiftSent";
    protected const string k_LastRequestSent = "LastRequestSent";
    protected const string k_ShowAllGuns = "ShowAllGuns";
    protected const string k_FreePlayer = "FreePlayer";
    protected const string k_DevIapEnabled = "DevIapEnabled";
    protected const string k_NotificationsOn = "Notifications On";
    protected const string k_LeftHandedControl = "LeftHandedControls";
    protected const string k_PrivacyPolicy = "PrivacyPolicy";
	protected const string k_TotalNumberSessions = "TotalNumberSessions";
	protected const string k_TotalNumberStoreVisits = "TotalStoreVisits";
	protected const string k_TotalNumberStorePrimaryPurchases = "TotalPrimaryStorePurchases";
	/// <summary>
	/// The stored key text names secondary purchases even though the constant and the
	/// TotalPurchases property do not; saved data lives under this text.
	/// </summary>
	protected const string k_TotalPurchases = "TotalNumberStoreSecondaryPurchases";
    protected const string k_TotalBulletsShot = "TotalBulletsShot";

    //new HUD buttons
    protected const string k_SendsLeft = "SendsLeft";
    protected const string k_RequestsLeft = "RequestsLeft";
    protected const string k_UtcOffset = "UtcOffset";

    // debug options
    private const string k_RetryAlwaysAvailable = "Retry Always Available";
    private const string k_InputRenderer = "Input Renderer Enabled";
    private const string k_FPSDisplay = "FPS DIsplay Enabled";
    private const string k_IsDebugMenuUsed = "Debug Menu Used";
    private const string k_QuickCheatsEnabled = "Quick Cheats Enabled";
    private const string k_HideUIOption = "Show Hide UI Option";

    // explicitly disable onboarding popups
    private const string k_OnboardingEnabled = "Onboarding Enabled";

    // leaderboards
    private const string k_RealLeaderboardEnabled = "Real Leaderboard Enabled";
    
    /// <summary>
    /// Created in the constructor but only loaded at the end of Create, after the first-session and
    /// daily-reset steps.
    /// </summary>
    public MultiplayerProfile MultiplayerProfile { get; private set; }
    
    public delegate void InitializeOnLoadTask();
    private IPersistentData m_SavedData;
    
    /// <summary>
    /// If the singleton already exists the task runs at once, skipping a null task; otherwise it
    /// joins the static multicast delegate that Create invokes a single time and then clears.
    /// Destroy also drops any tasks still pending.
    /// </summary>
    public static void AddOnInitializedSaveDataTask(InitializeOnLoadTask t)
    {
        if(Instance != null)
        {
            if(t != null) t();
        }
        else
        {
            OnInitializedSavedDataCB += t;
        }
    }
    
    private static InitializeOnLoadTask OnInitializedSavedDataCB;
    
    /// <summary>
    /// Private so the only way in is Create. The profile is built from the medium before the
    /// inventory, because PlayerInventory.Create takes that profile along with the same medium.
    /// </summary>
    private SaveData(IPersistentData medium)
    {
        m_SavedData = medium;
        MultiplayerProfile = MultiplayerProfile.Create();
        var profile = PlayerProfile.Create(medium);
        PlayerInventory.Create(profile, medium);
    }
    
    /// <summary>
    /// Maps each EFloatFormat to a .NET numeric format string: Fn keeps n decimals and R
    /// round-trips the float. Format uses R for any value not listed; for example 3.14159f with
    /// fixed2 gives 3.14.
    /// </summary>
    static readonly Dictionary<EFloatFormat, string> k_floatFormatDict = new Dictionary<EFloatFormat, string> {
        { EFloatFormat.fixed1,      "F1" },
        { EFloatFormat.fixed2,      "F2" },
        { EFloatFormat.fixed3,      "F3" },
        { EFloatFormat.fixed4,      "F4" },
        { EFloatFormat.fixed6,      "F6" },
        { EFloatFormat.roundTrip,   "R"  }
    };

    static SaveData _Instance;
    public static SaveData Instance { get{ return _Instance; } }
    
    /// <summary>
    /// Only the first call builds the instance, but every call repeats the steps after it:
    /// first-session setup, the daily mission reset, the flow event, the multiplayer profile load
    /// and CallToActionManager.Load.
    /// </summary>
    public static void Create()
    {
        if(_Instance == null)
        {
            // A null user id selects the local SaveFile store; any other id selects SaveCloud.
            var backend = LoginManager.Instance.userId == null ? 
                (IPersistentData)new SaveFile() :
                (IPersistentData)new SaveCloud();
            _Instance = new SaveData(backend);
            
            SingletonList.Add(_Instance);
            
            // Queued tasks run here, after the instance is set and registered but before
            // Initialize writes the first-session values, so on a first session they see the
            // profile before that setup.
            if(OnInitializedSavedDataCB != null)
            {
                OnInitializedSavedDataCB();
                OnInitializedSavedDataCB = null;
            }
        }
        
        // A first session is one with no FirstSessionDate in RemoteApi.cache.dates.
        if(_Instance.IsFirstSession())
        {
            Instance.Initialize();
        }

        // LastPlayDate is read once and then cached for the instance. If its date part differs
        // from today, for example a last session yesterday, both daily mission counters go back to
        // 0; if no date was stored, LastPlayDate stores now first.
        if(Instance.LastPlayDate.Date != TimeManager.Today)
        {
            Instance.NumberMissionsPVP = 0;
            Instance.NumberMissionsPVE = 0;
        }
            
        FlowManager.TriggerEventOnce(FlowEvent.OnSaveDataInitialized);
        Instance.MultiplayerProfile.LoadProfile();

        CallToActionManager.Load();
    }

    /// <summary>
    /// Clears pending tasks and the static instance so the next Create builds a new object; values
    /// cached in nullable fields go with the old one.
    /// </summary>
    public void Destroy()
    {
        OnInitializedSavedDataCB = null;
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    bool IsFirstSession()
    {
        DateTime date;
        return GetDate(k_FirstSessionDate, out date)==false;
    }

    /// <summary>
    /// Seeds a new profile: the social user name, the local UTC offset, and the first-session,
    /// last-session and last-social-reset dates all set to now. Quick cheats start on only in debug
    /// builds, and OptionsMenu.InitializeSaveData runs last.
    /// </summary>
    public void Initialize()
    {
        m_SavedData.SetValue(k_UserName, Social.localUser.userName);
        // Stored as ticks through SetLong and read back by UtcOffset; a +2 hour offset is
        // 72000000000 ticks.
        SetLong(k_UtcOffset, System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Ticks);
        
        SetDate(k_FirstSessionDate, TimeManager.Now);
        SetDate(k_LastSessionDate, TimeManager.Now);
        SetDate(k_LastSocialReset, TimeManager.Now);
        
        QuickCheatsEnabled = Debug.isDebugBuild;
        
        OptionsMenu.InitializeSaveData();
    }

    /// <summary>
    /// True only when the store reports a profile and its Version value matches k_CurrentVersion; a
    /// missing version fails the comparison.
    /// </summary>
    public bool ProfileExists()
    {
        bool ex = false;
        if(m_SavedData.ProfileExists())
        {
            var ver = m_SavedData.GetValue(k_Version);
            ex = ver == k_CurrentVersion;
        }
        return ex;
    }
    
    public void SetData(string name, string value)
    {
        m_SavedData.SetValue(name, value);
    }
    
    public string GetData(string name)
    {
        return m_SavedData.GetValue(name);
    }
    
    /// <summary>
    /// Missing or unparsable values read as 0; parsing uses the invariant culture, like
    /// TryParseFloat.
    /// </summary>
    public float GetFloat(string name)
    {
        float val;
        if (TryParseFloat(Instance.GetData(name), out val))
            return val;
        return 0;
    }

    #region PVE / PVP Alert Counts

    /// <summary>
    /// Stored with SetInt in invariant digits and reset to 0 by Create when the last play date is
    /// not today.
    /// </summary>
    public int NumberMissionsPVE
    {
        get
        {
            return GetInt(k_NumberMissionsPVE);
        }
        set
        {
            SetInt(k_NumberMissionsPVE, value);
        }
    }

    public int NumberMissionsPVP
    {
        get
        {
            return GetInt(k_NumberMissionsPVP);
        }
        set
        {
            SetInt(k_NumberMissionsPVP, value);
        }
    }

    #endregion
    
    /// <summary>
    /// Reads through the static Instance, not this object, so Create must have run. int.TryParse
    /// here uses the current culture, unlike TryParseInt; a missing or unparsable value reads as 0.
    /// </summary>
    public int GetInt(string name)
    {
        int val;
        if (int.TryParse(Instance.GetData(name), out val))
            return val;

        return 0;
    }

    /// <summary>
    /// Same path as GetInt; UtcOffset relies on the 0 default to give a zero offset when none was
    /// stored.
    /// </summary>
    public long GetLong(string name)
    {
        long val;
        if (long.TryParse(Instance.GetData(name), out val))
            return val;

        return 0;
    }

    /// <summary>
    /// bool.TryParse accepts True or False in any case; anything else, or a missing value, reads as
    /// false.
    /// </summary>
    public bool GetBool(string name)
    {
        bool val;
        if (bool.TryParse(Instance.GetData(name), out val))
            return val;

        return false;
    }

    /// <summary>
    /// Dates are read from RemoteApi.cache.dates, not from the chosen store, and SetDate writes
    /// them through RemoteApi, so they follow that service whichever store Create picked.
    /// </summary>
    public bool GetDate(string key, out DateTime result)
    {
        return RemoteApi.cache.dates.TryGetValue(key, out result);
    }
    
    public bool GetTime(string key, out TimeSpan result)
    {
        return RemoteApi.cache.timers.TryGetValue(key, out result);
    }

    /// <summary>
    /// TimeSpan.ToString gives the constant format, for example 90 minutes as 01:30:00, sent with
    /// RemoteApi.SaveTimer; GetTime reads timers back from RemoteApi.cache.timers.
    /// </summary>
    public void SetTime(string key, TimeSpan value)
    {
        var dto = new SniperRemote.Dtos.TimerDto {
            Key = key,
            TimeSpanString = value.ToString(),
        };
        RemoteApi.SaveTimer(dto);
    }

    /// <summary>
    /// Writes the end time remotely but leaves this instance's cached LastPlayDate unchanged.
    /// </summary>
    public void SaveOnEndSession()
    {
        SetDate(k_LastSessionDate, TimeManager.Now);
    }

    public int Region
    {
        get
        {
            // Convert.ToInt32 turns a null value into 0 but throws on an empty or non-numeric
            // string; the other Convert-based counters below follow the same rule.
            return Convert.ToInt32(m_SavedData.GetValue(k_Region));
        }
        set
        {
            m_SavedData.SetValue(k_Region, value.ToString());
        }
    }
    
    public bool OnInstallEventCalled
    {
        get
        {
            return GetBool(k_OnInstallEvent);
        }
        set
        {
            SetBool(k_OnInstallEvent, value);
        }
    }
    
    /// <summary>
    /// Names come from the cached equipped-guns record; a gun type with no case here gives
    /// string.Empty.
    /// </summary>
    public string EquippedGun(Gun.GunType type)
    {
        switch (type)
        {
            case Gun.GunType.Assault:
                return RemoteApi.cache.equippedGuns.EquippedAssaultRifleName;
            case Gun.GunType.Sniper:
                return RemoteApi.cache.equippedGuns.EquippedSniperRifleName;
            case Gun.GunType.Shotgun:
                return RemoteApi.cache.equippedGuns.EquippedShotgunName;
            default:
                return string.Empty;
        }
    }

    public string UserName
    {
        get
        {
            return m_SavedData.GetValue(k_UserName);
        }
        set
        {
            m_SavedData.SetValue(k_UserName, value);
        }
    }

    #region Turrets

    public int UnlockedThermal
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_Unlocked_Thermal));
        }
        set
        {
            // string.Empty + value is the ToString text of value, which the getter parses back
            // with Convert.ToInt32.
            m_SavedData.SetValue(k_Unlocked_Thermal, string.Empty + value);
        }
    }

    public int UnlockedSlowMo
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_Unlocked_SlowMo));
        }
        set
        {
            m_SavedData.SetValue(k_Unlocked_SlowMo, string.Empty + value);
        }
    }
    
    public int UnlockedArmorPiercing
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_Unlocked_ArmorPiercing));
        }
        set
        {
            m_SavedData.SetValue(k_Unlocked_ArmorPiercing, string.Empty + value);
        }
    }

    #endregion

    public int Nationality
    {
        get
        {
            return GetInt(k_Nationality);
        }
        set
        {
            SetInt(k_Nationality, value);
        }
    }

    #region TimePlayed
    /// <summary>
    /// Throws if the value is not in TimeSpan format; a missing value (a new profile) reads as zero.
    /// </summary>
    public TimeSpan TotalTimePlayed
    {
        get
        {
            string myDate = m_SavedData.GetValue(k_TimePlayed);
            // The setter's TimeSpan.ToString output, such as 1.02:03:04 for one day, two hours,
            // three minutes and four seconds, is what TimeSpan.Parse reads back here.
            return myDate == null ? TimeSpan.Zero : TimeSpan.Parse(myDate);
        }
        set
        {
            m_SavedData.SetValue(k_TimePlayed, value.ToString());
        }
    }
    #endregion

    # region Free Player

    public bool FreePlayer
    {
        get
        {
            // Reads through GetBool but writes bool.ToString directly; Format(bool) gives the same
            // text, so either path reads back the same.
            return GetBool(k_FreePlayer);
        }
        set
        {
            m_SavedData.SetValue(k_FreePlayer, value.ToString());
        }
    }

    public bool ShowAllGuns
    {
        get
        {
            bool result;
            // bool.TryParse sets result to false when it fails, so a missing or bad value reads as
            // false; the flags below rely on the same rule.
            bool.TryParse(m_SavedData.GetValue(k_ShowAllGuns), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_ShowAllGuns, value.ToString());
        }
    }
    public bool DevIapEnabled
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_DevIapEnabled), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_DevIapEnabled, value.ToString());
        }
    }
    public bool RetryAlwaysAvailable
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_RetryAlwaysAvailable), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_RetryAlwaysAvailable, value.ToString());
        }
    }

    public bool InputRendererEnabled
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_InputRenderer), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_InputRenderer, value.ToString());
        }
    }


    public bool FPSDisplayEnabled
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_FPSDisplay), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_FPSDisplay, value.ToString());
        }
    }

    public bool DebugMenuUsed
    {
        get
        {
            bool result = false;
            bool.TryParse(m_SavedData.GetValue(k_IsDebugMenuUsed), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_IsDebugMenuUsed, value.ToString());
        }
    }
    public bool QuickCheatsEnabled
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_QuickCheatsEnabled), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_QuickCheatsEnabled, value.ToString());
        }
    }

    public bool HideUIOption
    {
        get
        {
            bool result;
            if (!bool.TryParse(m_SavedData.GetValue(k_HideUIOption), out result))
            {
                result = false;
            }

            return result;
        }
        set
        {
            m_SavedData.SetValue(k_HideUIOption, value.ToString());
        }
    }

    /// <summary>
    /// Cached after the first read for the life of this instance; the setter updates store and
    /// cache together, but writes made to the key another way, such as SetData, are not seen until
    /// a new instance reads it.
    /// </summary>
    private bool? _onboardingDisabled;
    public bool OnboardingDisabled
    {
        get
        {
            if (!_onboardingDisabled.HasValue)
            {
                bool result;
                if (!bool.TryParse(m_SavedData.GetValue(k_OnboardingEnabled), out result))
                {
                    result = false;
                }
                _onboardingDisabled = result;
            }
            return _onboardingDisabled.Value;
        }
        set
        {
            m_SavedData.SetValue(k_OnboardingEnabled, value.ToString());
            _onboardingDisabled = value;
        }
    }

    /// <summary>
    /// Same caching as OnboardingDisabled: a missing or unparsable value reads and caches false.
    /// </summary>
    private bool? _realLeaderboardEnabled;
    public bool RealLeaderboardEnabled
    {
        get
        {
            if (!_realLeaderboardEnabled.HasValue)
            {
                bool result;
                if (!bool.TryParse(m_SavedData.GetValue(k_RealLeaderboardEnabled), out result))
                {
                    result = false;
                }
                _realLeaderboardEnabled = result;
            }
            return _realLeaderboardEnabled.Value;
        }
        set
        {
            m_SavedData.SetValue(k_RealLeaderboardEnabled, value.ToString());
            _realLeaderboardEnabled = value;
        }
    }

    #endregion

    #region Notifications

    public bool NotificationsOn
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_NotificationsOn), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_NotificationsOn, value.ToString());
        }
    }

    public bool LeftHandedControls
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_LeftHandedControl), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_LeftHandedControl, value.ToString());
        }
    }

    #endregion

    public bool PrivacyPolicy
    {
        get
        {
            bool result;
            bool.TryParse(m_SavedData.GetValue(k_PrivacyPolicy), out result);
            return result;
        }
        set
        {
            m_SavedData.SetValue(k_PrivacyPolicy, value.ToString());
        }
    }

	public int TotalNumberSessions
	{
		get
		{
			return Convert.ToInt32(m_SavedData.GetValue(k_TotalNumberSessions));
		}
		set
		{
			m_SavedData.SetValue(k_TotalNumberSessions, string.Empty + value);
		}
	}
	
	public int TotalNumberStoreVisits
	{
		get
		{
			return Convert.ToInt32(m_SavedData.GetValue(k_TotalNumberStoreVisits));
		}
		set
		{
			m_SavedData.SetValue(k_TotalNumberStoreVisits, string.Empty + value);
		}
	}
	
	public int TotalNumberStorePrimaryPurchases
	{
		get
		{
			return Convert.ToInt32(m_SavedData.GetValue(k_TotalNumberStorePrimaryPurchases));
		}
		set
		{
			m_SavedData.SetValue(k_TotalNumberStorePrimaryPurchases, string.Empty + value);
		}
	}
    
	public int TotalPurchases
	{
		get
		{
			return Convert.ToInt32(m_SavedData.GetValue(k_TotalPurchases));
		}
		set
		{
			m_SavedData.SetValue(k_TotalPurchases, string.Empty + value);
		}
	}

    #region HUD Buttons

    /// <summary>
    /// Read through GetInt, so a missing count is 0 rather than an exception as with the
    /// Convert-based counters.
    /// </summary>
    public int SendsLeft
    {
        get
        {
            return GetInt(k_SendsLeft);
        }
        set
        {
            SetInt(k_SendsLeft, value);
        }
    }

    public int RequestsLeft
    {
        get
        {
            return GetInt(k_RequestsLeft);
        }
        set
        {
            SetInt(k_RequestsLeft, value);
        }
    }

    #endregion
    
    private DateTime? _FirstPlayDate;
    public DateTime FirstPlayDate
    {
        get
        {
            // The first read loads the date from RemoteApi.cache or, when none is stored, takes
            // now and saves it, so the value is fixed for this instance afterwards.
            if (!_FirstPlayDate.HasValue)
            {
                DateTime result;
                if (!GetDate(k_FirstSessionDate, out result))
                {
                    result = TimeManager.Now;
                    SetDate(k_FirstSessionDate, result);
                }
                _FirstPlayDate = result;                
            }
            return _FirstPlayDate.Value;
        }
    }

    DateTime? _LastPlayDate;
    public DateTime LastPlayDate
    {
        get
        {
            // Cached like FirstPlayDate; SaveOnEndSession writes a new date without touching this
            // cache, so within one instance it keeps the date read first.
            if (!_LastPlayDate.HasValue)
            {
                DateTime result;
                if (!GetDate(k_LastSessionDate, out result))
                {
                    result = TimeManager.Now;
                    SetDate(k_LastSessionDate, result);
                }      
                _LastPlayDate = result;  
            }
            return _LastPlayDate.Value;
        }
    }

    DateTime? _LastSocialReset;
    public DateTime LastSocialReset
    {
        get
        {
            if (!_LastSocialReset.HasValue) 
            {
                DateTime result;
                // A missing reset date becomes DateTime.MinValue and is saved, so it is earlier
                // than any real date.
                if (!GetDate(k_LastSocialReset, out result))
                {
                    result = DateTime.MinValue;
                    SetDate(k_LastSocialReset, result);
                }
                _LastSocialReset = result;
            }
            return _LastSocialReset.Value;
        }
        set
        {
            // Updates the cache first and then the remote date so the getter returns the new value
            // at once.
            _LastSocialReset = value;
            SetDate(k_LastSocialReset, value);
        }
    }
    public TimeSpan UtcOffset
    {
        get
        {
            // Rebuilds the offset from the ticks Initialize stored; with nothing stored GetLong
            // gives 0 and the offset is zero.
            return new TimeSpan(this.GetLong(k_UtcOffset));
        }
    }

    private string GetProgressString(string region, MissionPackage.MissionType type)
    {
        // Keys are per region and mission type; for example region Alps with a type whose value is
        // 2 gives Progress.Alps.2.
        string str = "Progress." + region + "." + (int)type;
        return str;
    }

    public void SetProgress(RegionData region, MissionPackage.MissionType type, int progress)
    {
        // Unlike GetProgress there is no null check, so region must not be null.
        m_SavedData.SetValue(GetProgressString(region.Name, type), string.Empty + progress);
    }

    public int GetProgress(RegionData region, MissionPackage.MissionType type)
    {
        // A null region, an empty stored string or a null one (through Convert.ToInt32) all give
        // 0; a non-numeric value throws.
        if (region == null)
            return 0;

        string progStr = GetProgressString(region.Name, type);
        
        string set = m_SavedData.GetValue(progStr);
        if (set == string.Empty)
            return 0;

        int output = Convert.ToInt32(set);
        return output;
    }

    /// <summary>
    /// Same layout as the progress keys with an Attempts prefix, such as Attempts.Alps.2.
    /// </summary>
    private string GetAttemptsString(string region, MissionPackage.MissionType type)
    {
        string str = "Attempts." + region + "." + (int)type;
        return str;
    }

    public void SetAttempts(RegionData region, MissionPackage.MissionType type, int attempts)
    {
        m_SavedData.SetValue(GetAttemptsString(region.Name, type), string.Empty + attempts);
    }

    public int GetAttempts(RegionData region, MissionPackage.MissionType type)
    {
        if (region == null)
            return 0;

        string progStr = GetAttemptsString(region.Name, type);

        string set = m_SavedData.GetValue(progStr);
        // Same zero and exception rules as GetProgress.
        if (set == string.Empty)
            return 0;

        int output = Convert.ToInt32(set);
        return output;
    }
    private string GetLastGiftSentString(string userid)
    {
        // One date key per user id, for example LastGiftSent.42, written through SetDate.
        return "LastGiftSent." + userid;
    }

    public void SetLastGiftSent(string userID, DateTime time)
    {
        SetDate(GetLastGiftSentString(userID), time);
    }

    public DateTime GetLastGiftSentTime(string userID)
    {
        DateTime result;
        // A user with no stored date gets DateTime.MinValue, earlier than any real send time.
        if(GetDate(GetLastGiftSentString(userID), out result))
        {
            return result;
        }
        return DateTime.MinValue;
    }

    private string GetLastRequestSentString(string userid)
    {
        return "LastRequestSent." + userid;
    }

    public void SetLastRequestSent(string userID, DateTime time)
    {
        SetDate(GetLastRequestSentString(userID), time);
    }

    public DateTime GetLastRequestSentTime(string userID)
    {
        DateTime result;
        if(GetDate(GetLastRequestSentString(userID), out result))
        {
            return result;
        }

        return DateTime.MinValue;
    }

    private string GetUnlockedMissionTypesString(string region)
    {
        // These keys use region.name, while the progress and attempts keys use region.Name.
        string str = "UnlockedMissionTypes." + region;
        return str;
    }
    private string GetNewUnlockMissionTypesString(string region)
    {
        string str = "NewMissionTypes." + region;
        return str;
    }
    public void SetUnlockedMissionTypes(RegionData region, BitArray unlocked)
    {
        // Stores one digit per bit in index order, so bits true, false, true are saved as 101.
        m_SavedData.SetValue(GetUnlockedMissionTypesString(region.name), string.Empty+ ToDigitString(unlocked));
    }

    public void SetNewUnlockMissionTypes(RegionData region, BitArray unlocked)
    {
        m_SavedData.SetValue(GetNewUnlockMissionTypesString(region.name), string.Empty + ToDigitString(unlocked));
    }
    public BitArray GetUnlockedMissionTypes(RegionData region)
    {
        string str = GetUnlockedMissionTypesString(region.name);
        string set = m_SavedData.GetValue(str);
        // With nothing stored, returns an all-false array with one bit per MissionType name; a
        // stored string keeps its own length, which can differ from the enum's size.
        if (set == string.Empty || set == null)
            return new BitArray(Enum.GetNames(typeof(MissionPackage.MissionType)).Length);
        return ToBitArray(set);
    }

    public int TotalGoldEarned
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_TotalGold));
        }
        set
        {
            m_SavedData.SetValue(k_TotalGold, string.Empty + value);
        }
    }

    public int TotalCashEarned
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_TotalCash));
        }
        set
        {
            m_SavedData.SetValue(k_TotalCash, string.Empty + value);
        }
    }

    public int TotalCrates
    {
        get
        {
            return Convert.ToInt32(m_SavedData.GetValue(k_TotalCrates));
        }
        set
        {
            m_SavedData.SetValue(k_TotalCrates, string.Empty + value);
        }
    }

    public BitArray GetNewUnlockMissionTypes(RegionData region)
    {
        string str = GetNewUnlockMissionTypesString(region.name);
        string set = m_SavedData.GetValue(str);
        // Same defaults as GetUnlockedMissionTypes.
        if (set == string.Empty || set == null) 
            return new BitArray(Enum.GetNames(typeof(MissionPackage.MissionType)).Length);
        return ToBitArray(set);
    }

    public void SetUpgradeLevel(string gunName, int level)
    {
        // Goes through the inventory's cheat path rather than this store.
        PlayerInventory.Instance.cheat.SetGunUpgradeLevel(gunName, level);
    }
    
    public void SetEquippedGun(Gun.GunType type, string gunName)
    {
        // The DTO carries all three names, so the two unchanged types are copied from the cache; a
        // type with no case here resends all three as they are.
        var newData = new EquippedGunsDto{
            EquippedAssaultRifleName = (type == Gun.GunType.Assault) ? gunName : EquippedGun(Gun.GunType.Assault),
            EquippedShotgunName = (type == Gun.GunType.Shotgun) ? gunName : EquippedGun(Gun.GunType.Shotgun),
            EquippedSniperRifleName = (type == Gun.GunType.Sniper) ? gunName : EquippedGun(Gun.GunType.Sniper),
        };
        RemoteApi.SetEquippedGuns(newData);
    }

    public int GetGun(string gunName)
    {
        return PlayerInventory.Instance.GetGunUpgrades(gunName);
    }

    /// <summary>
    /// Digits follow BitArray index order; ToBitArray reverses this.
    /// </summary>
    public string ToDigitString(BitArray array)
    {
        string result = string.Empty;
        foreach (bool val in array)
        {
            result += val ? "1" : "0";
        }
        return result;
    }

    public BitArray ToBitArray(string s)
    {
        BitArray result = new BitArray(s.Length);
        for (int i = 0; i < result.Length; i++)
        {
            // Any character other than 1 reads as false, so 1x1 gives true, false, true.
            result[i] = (s[i] == '1') ? true : false;
        }
        return result;
    }

    public void SetString(string name, string value)
    {
        m_SavedData.SetValue(name, value);
    }

    public void SetInt(string name, int value)
    {
        // Format writes invariant-culture digits, while GetInt and GetLong parse with the current
        // culture.
        m_SavedData.SetValue(name, Format(value));
    }

    public void SetLong(string name, long value)
    {
        m_SavedData.SetValue(name, Format(value));
    }

    public void SetBool(string name, bool value)
    {
        m_SavedData.SetValue(name, Format(value));
    }

    public void SetDate(string name, DateTime value)
    {
        // Dates go to RemoteApi.SaveDate as ticks, not to the chosen store; SetDate does not touch
        // the cached FirstPlayDate or LastPlayDate fields.
        var dto = new DateDto {
            Key = name,
            DateInTicks = value.Ticks,
        };
        RemoteApi.SaveDate(dto);
    }

    public void SetFloat(string name, float value, EFloatFormat format)
    {
        m_SavedData.SetValue(name, Format(value, format));
    }

    #region static helpers
    static public string Format(int value)
    {
        // For example -42 becomes -42 whatever the device culture.
        return value.ToString("D", System.Globalization.CultureInfo.InvariantCulture);
    }

    static public string Format(bool value)
    {
        // Gives True or False, which bool.TryParse reads back.
        return value.ToString();
    }

    static public string Format(DateTime value)
    {
        // Ticks as decimal digits, the form TryParseDate reads.
        return value.Ticks.ToString();
    }
    
    static public string Format(long value)
    {
        return value.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
    }

    static public string Format(float value, EFloatFormat format)
    {
        string strFormat;
        if(k_floatFormatDict.TryGetValue(format, out strFormat) == false)
        {
            strFormat = "R";
        }

        // For example 3.14159f with fixed3 gives 3.142.
        return value.ToString(strFormat, System.Globalization.CultureInfo.InvariantCulture);
    }

    static public bool TryParseInt(string value, out int result)
    {
        // AllowLeadingSign alone rejects spaces and thousands separators: -5 parses, but " 5" and
        // 1,000 fail.
        return Int32.TryParse(
                    value,
                    System.Globalization.NumberStyles.AllowLeadingSign,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out result);
    }

    static public bool TryParseBool(string value, out bool result)
    {
        return Boolean.TryParse(value, out result);
    }

    static public bool TryParseFloat(string value, out float result)
    {
        // NumberStyles.Float allows surrounding spaces, a sign, a decimal point and an exponent
        // but no thousands separators, so 1.5e3 gives 1500.
        return Single.TryParse(
                value,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out result);
    }

    /// <summary>
    /// Reads a date written by Format(DateTime): its ticks.
    /// </summary>
    static public bool TryParseDate(string value, out DateTime result)
    {
        long ticks;
        // NumberStyles.None accepts digits only, so signed or spaced text fails, and ticks above
        // DateTime.MaxValue.Ticks are refused before the DateTime constructor could throw.
        bool ok = Int64.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out ticks)
                  && ticks <= DateTime.MaxValue.Ticks;
        // On failure the result is default(DateTime), which is DateTime.MinValue.
        result = ok ? new DateTime(ticks) : default(DateTime);
        return ok;
    }
    #endregion
    
    public void SetGunCollection(SniperRemote.Dtos.DictionaryDto<int> dto)
    {
        // Sent straight to RemoteApi, bypassing the chosen store.
        RemoteApi.SaveGunCollection(dto);
    }
    
    public void SetPlayerStats(Dictionary<string,int> playerStats, bool increase)
    {
        // Each dictionary pair becomes one entry and the increase flag is passed through
        // unchanged; an empty dictionary sends an empty entry list.
        var dto = new PlayerStatDto{
            Increase = increase,
            Entries = new List<PlayerStatDto.PlayerStatDtoEntry>(playerStats.Count),
        };
        foreach(var pair in playerStats)
        {
            dto.Entries.Add(new PlayerStatDto.PlayerStatDtoEntry{
                StatName = pair.Key,
                Value = pair.Value,
            });
        }
        RemoteApi.SaveStats(dto);
    }
}
