/*
 * A single persistent loading screen that switches between splash, mission, PvP, front-end and
 * black layouts, loads scenes asynchronously with a progress bar, and hides itself once loading is
 * finished. The static methods all reach the one instance stored by Awake, so they rely on Awake
 * having run first. LoadLevels starts the LoadAllLevels coroutine, which loads the first scene in
 * single mode and the rest additively, reports progress through SetLoadingMessage, and sets the
 * internal completion flag. Update waits for that flag and for the external one set by
 * LoadingDone. It then either shows the start button or moves State through Disabling to Disabled
 * over later frames, and finally deactivates the object.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using GameClient.Analytics;
using HfxLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// Kept alive by SingletonHost and reached through static methods; the layout setters all toggle
/// the same set of inspector-assigned UI objects, and each assumes those references are assigned.
/// </summary>
public class LoadingScreen : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Marked serializable so the inspector can show and edit listeners for a float progress value.
    /// </summary>
    [System.Serializable]
    public class ProgressUpdateEvent : UnityEvent<float> { }

    public delegate void LoadEvent();

    /// <summary>
    /// PlayerPrefs key under which SetId stores the id; Awake reads it back so the last id is shown
    /// again in later sessions.
    /// </summary>
    private const string serverIdKey = "ServerPlayerProfileKey";

    /// <summary>
    /// When this and DebugScenesLoaded are both true, HandleMissionSceneLoad clears both and marks
    /// loading as complete internally. This lets a debug scene load end the loading screen without
    /// LoadAllLevels.
    /// </summary>
    public static bool LoadingDebugScenes = false;
    public static bool DebugScenesLoaded = false;

    /// <summary>
    /// Awake and Activate set Enabled, and Update moves it to Disabling and then Disabled. Once it
    /// is Disabled, Update skips its closing logic until Activate is called again.
    /// </summary>
    public enum Status { Enabled, WaitForStart, Disabling, Disabled };
    public static Status State;

    public Image LoadingIcon;
    public float IconRotationSpeed;
    [HideInInspector]
    public static Color upRimColor = Color.white;
    [HideInInspector]
    public static Color downRimColor = Color.white;

    private bool m_InitialDisplayDone;
    /// <summary>
    /// Set by LoadAllLevels or HandleMissionSceneLoad; the screen starts closing only when this
    /// flag and m_LoadingCompleteExternal are both true, and both are reset once it is hidden.
    /// </summary>
    private bool m_LoadingCompleteInternal;
    private bool m_LoadingCompleteExternal;

    /// <summary>
    /// The Singleton instance -- we should never have more than one of these.
    /// </summary>
    static LoadingScreen _Instance = null;

    public Text MissionTitle;
    public Text MissionSummary;
    public Text LoadingMessage;
    public Image MissionHandlerImage;
    public Image MissionPreviewImage;
    public Image HiResSplash;
    public Image MatchmakingScreen;
    public GameObject Visuals;
    public Text OpponentLoadStatus;
    public Image OpponentFlag;
    public Image OpponentAvatar;

    public LoadingBar m_loadingBar;

    public Text id;

    public Button StartButton;
    public GameObject SummaryTextBox;
    /// <summary>
    /// When true and both completion flags are set, the next Update begins closing. PressedStart,
    /// the auto-close branch of Update and LoadAllLevels can all set it.
    /// </summary>
    private bool DisableNextFrame;

    /// <summary>
    /// While true, SetLoadingMessage leaves the text alone but still moves the progress bar.
    /// </summary>
    private bool LockMessage;

    /// <summary>
    /// Seconds LoadAllLevels waits before firing OnLoadStart and starting the first scene load.
    /// </summary>
    public float PreLoadingPadding;
    public float PostLoadingPadding;

    public PrivacyPolicyPopup privacyPolicyPopup;

    public GameObject CHEAT__returnToFrontEndButton;

    public ProgressUpdateEvent OnLoadProgressUpdate;

    /// <summary>
    /// The title and summary are filled only when MissionTitle is assigned; the switch to the
    /// mission layout happens in that branch too.
    /// </summary>
    public static void SetMissionScreen(string title, string summary)
    {
        _Instance.HiResSplash.gameObject.SetActive(false);

        if (_Instance.MissionTitle != null)
        {
            _Instance.MissionTitle.text = TextLocalizationHelper.ExpandLocPlaceholders(title, 0, int.MaxValue);
            _Instance.MissionSummary.text = TextLocalizationHelper.ExpandLocPlaceholders(summary, 0, int.MaxValue);
            SetMissionLoadingScreen();
        }
    }

    /// <summary>
    /// Builds a sprite from the whole avatar texture with a bottom-left pivot. A null avatar leaves
    /// the avatar, the flag and their visibility unchanged.
    /// </summary>
    public static void SetMatchmakingInfo(Texture2D avatar, SocialManager.ENationality country)
    {
        if (avatar != null)
        {
            _Instance.OpponentAvatar.sprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0, 0));
            _Instance.OpponentFlag.sprite = MultiplayerDatabase.instance.GetFlag(country);
            DisplayMatchmakingInfo(true);
        }
    }

    public static void DisplayMatchmakingInfo(bool display)
    {
        _Instance.OpponentFlag.enabled = display;
        _Instance.OpponentAvatar.enabled = display;
    }

    /// <summary>
    /// closeAutomatically is set to true here, so when loading finishes Update closes the screen
    /// without showing the start button.
    /// </summary>
    public static void SetSplashScreen()
    {
        _Instance.HiResSplash.gameObject.SetActive(true);
        _Instance.MatchmakingScreen.gameObject.SetActive(false);
        _Instance.Visuals.SetActive(true);
        _Instance.MissionHandlerImage.gameObject.SetActive(false);
        _Instance.closeAutomatically = true;
        _Instance.MissionPreviewImage.gameObject.SetActive(false);
        _Instance.SummaryTextBox.SetActive(false);
        _Instance.StartButton.gameObject.SetActive(false);

        DisplayMatchmakingInfo(false);
    }

    private static LoadEvent OnLoadStart;
    private static LoadEvent OnLoadComplete;

    /// <summary>
    /// closeAutomatically is false here, so at completion Update shows the start button and waits
    /// for PressedStart instead of closing.
    /// </summary>
    public static void SetMissionLoadingScreen()
    {
        AnalyticsManager.valueStore.OnStartLoading();

        _Instance.HiResSplash.gameObject.SetActive(false);
        _Instance.MatchmakingScreen.gameObject.SetActive(false);
        _Instance.Visuals.SetActive(true);
        _Instance.MissionHandlerImage.gameObject.SetActive(false);
        _Instance.closeAutomatically = false;
        _Instance.MissionPreviewImage.gameObject.SetActive(false);
        _Instance.SummaryTextBox.SetActive(true);
        _Instance.StartButton.gameObject.SetActive(false);
        DisplayMatchmakingInfo(false);
    }

    /// <summary>
    /// The mission handler and preview images are left as the previous layout set them.
    /// </summary>
    public static void SetPVPLoadingScreen()
    {
        _Instance.HiResSplash.gameObject.SetActive(false);
        _Instance.MatchmakingScreen.gameObject.SetActive(true);
        _Instance.SummaryTextBox.SetActive(false);
        _Instance.Visuals.SetActive(true);
        _Instance.StartButton.gameObject.SetActive(false);
        _Instance.closeAutomatically = true;
        DisplayMatchmakingInfo(false);
    }

    /// <summary>
    /// Called from Update on the first closing frame. It hides the text, bar and button but leaves
    /// Visuals active; HideLoadingScreen turns the message and bar back on a frame later so the
    /// next load shows them.
    /// </summary>
    public static void SetBlackScreen()
    {
        AnalyticsManager.valueStore.OnEndLoading();
        _Instance.SummaryTextBox.SetActive(false);
        _Instance.LoadingMessage.gameObject.SetActive(false);
        _Instance.m_loadingBar.gameObject.SetActive(false);
        _Instance.StartButton.gameObject.SetActive(false);
        DisplayMatchmakingInfo(false);
    }

    public static void SetFrontEndLoadingScreen()
    {
        AnalyticsManager.valueStore.OnStartLoading();
        // Once the introductory splash has completed, we enable our FrontEnd assets.
        _Instance.HiResSplash.gameObject.SetActive(false);
        _Instance.MatchmakingScreen.gameObject.SetActive(false);
        _Instance.Visuals.SetActive(true);
        _Instance.MissionHandlerImage.gameObject.SetActive(false);
        _Instance.closeAutomatically = true;
        _Instance.MissionPreviewImage.gameObject.SetActive(false);
        _Instance.SummaryTextBox.SetActive(false);
        _Instance.StartButton.gameObject.SetActive(false);
        DisplayMatchmakingInfo(false);
    }

    /// <summary>
    /// Also persists the id under serverIdKey so Awake can restore it.
    /// </summary>
    public static void SetId(string fedID)
    {
        _Instance.id.text = fedID;
        PlayerPrefs.SetString(serverIdKey, fedID);
    }

    /// <summary>
    /// Turns the loading message and bar back on, after SetBlackScreen hid them, while Visuals goes
    /// off. The next Activate then shows a complete screen.
    /// </summary>
    public static void HideLoadingScreen()
    {
        _Instance.HiResSplash.gameObject.SetActive(false);
        _Instance.LoadingMessage.gameObject.SetActive(true);
        _Instance.m_loadingBar.gameObject.SetActive(true);
        _Instance.Visuals.SetActive(false);
    }

    /// <summary>
    /// closeAutomatically follows the inverse of missionScreenEnabled, so showing the mission
    /// screen means the player must press start.
    /// </summary>
    public static void EnableMissionScreen(bool missionScreenEnabled, bool assetsEnabled)
    {
        if (_Instance.SummaryTextBox != null)
        {
            _Instance.MissionHandlerImage.gameObject.SetActive(missionScreenEnabled);
            _Instance.closeAutomatically = !missionScreenEnabled;
            _Instance.MissionPreviewImage.gameObject.SetActive(missionScreenEnabled);
            _Instance.SummaryTextBox.SetActive(assetsEnabled);
            _Instance.StartButton.gameObject.SetActive(false);
        }
    }

    public static void LockLoadingMessage()
    {
        _Instance.LockMessage = true;
    }

    public static void UnlockLoadingMessage()
    {
        _Instance.LockMessage = false;
    }

    /// <summary>
    /// A negative pct, the default -1, updates only the text and leaves the bar and opponent
    /// sharing untouched; the null check on _Instance guards only the text.
    /// </summary>
    public static void SetLoadingMessage(string message, float pct = -1)
    {
        if (_Instance != null && !_Instance.LockMessage)
        {
            _Instance.LoadingMessage.text = message;
        }

        if (pct >= 0)
        {
            _Instance.m_loadingBar.Progress = pct;

            // Progress is shared only when not booting straight into a mission and a multiplayer
            // mission status exists.
            if (!FlowManager.BootFromMission && MultiplayerManager.Instance != null && MultiplayerManager.Instance.missionStatus != null)
            {
                string opponentName = string.Empty;
                // In MultiplayerPlay the entry at the player's own Team index is used; otherwise
                // the other entry is used, so Team 0 reads playerInfo[1].
                if (MultiplayerManager.MultiplayerPlay)
                {
                    opponentName = MultiplayerManager.Instance.missionStatus.playerInfo[MultiplayerManager.Instance.Team].name;
                }
                else
                {
                    opponentName = MultiplayerManager.Instance.missionStatus.playerInfo[1 - MultiplayerManager.Instance.Team].name;
                }

                if (!string.IsNullOrEmpty(opponentName))
                {
                    MultiplayerManager.Instance.ShareLoadProgress(opponentName, pct);
                }
            }
        }
    }

    /// <summary>
    /// Callbacks accumulate, so registering the same delegate twice invokes it twice; Destroy
    /// clears both lists.
    /// </summary>
    public static void RegisterOnLoadStartCallback(LoadEvent cb)
    {
        OnLoadStart += cb;
    }

    public static void RegisterOnLoadCompleteCallback(LoadEvent cb)
    {
        OnLoadComplete += cb;
    }

    /// <summary>
    /// A second copy destroys its own GameObject, so only the first instance survives. The first
    /// one hands its root object to SingletonHost and registers itself.
    /// </summary>
    void Awake()
    {
        if (_Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            SingletonHost.Instance.Subsume(transform.root.gameObject, true);
            _Instance = this;
            SingletonList.Add(_Instance);
            State = Status.Enabled;
            SetSplashScreen();
            DisableNextFrame = true;

            SetId(PlayerPrefs.GetString(serverIdKey, string.Empty));

            // On a fresh instance this field is still false, so this branch runs and
            // DisableNextFrame ends up false. The splash then stays until a load completes.
            if (!m_InitialDisplayDone)
            {
                m_InitialDisplayDone = true;
                DisableNextFrame = false;
            }
        }
    }

    /// <summary>
    /// A public method distinct from Unity's destruction callbacks. It clears the static callbacks
    /// and the instance, so Exists returns false afterwards.
    /// </summary>
    public void Destroy()
    {
        OnLoadStart = null;
        OnLoadComplete = null;

        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    /// <summary>
    /// Reactivates the GameObject that Update deactivated and shows the icon and its parent again,
    /// which Update hid. It also clears any old opponent status before setting State back to
    /// Enabled.
    /// </summary>
    public static void Activate()
    {
        if (_Instance != null)
        {
            _Instance.gameObject.SetActive(true);

            if (_Instance.LoadingIcon != null)
            {
                _Instance.LoadingIcon.gameObject.SetActive(true);
                _Instance.LoadingIcon.transform.parent.gameObject.SetActive(true);
            }

            ClearOpponentLoadStatus();

            State = Status.Enabled;
        }
    }
    
    /// <summary>
    /// The external half of completion; the screen never closes on the coroutine finishing alone.
    /// </summary>
    public static void LoadingDone()
    {
        if (_Instance != null)
            _Instance.m_LoadingCompleteExternal = true;
    }

    /// <summary>
    /// Saves the mission status and sets DisableNextFrame, so the next Update starts the closing
    /// sequence.
    /// </summary>
    public void PressedStart()
    {
        if (MissionManager.Instance.CurrentMissionType != MissionPackage.MissionType.PVP)
        {
            AnalyticsManager.eventProcessor.OnMissionLaunched();
        }
        MissionManager.Instance.SaveMissionStatus();
        DisableNextFrame = true;
    }

    public static bool Exists()
    {
        return _Instance != null;
    }

    /// <summary>
    /// levels and bundles are parallel lists indexed together, and at least one level is expected.
    /// Each level gets a slice step of the bar: with 4 levels step is 0.25, and level 2 half loaded
    /// gives (0.5 + 0.125) * 100 = 62 in the text. For mission levels halfLoadBar caps the bar at
    /// 0.5, so that same point sets the bar to 0.3125.
    /// </summary>
    IEnumerator LoadAllLevels(List<string> levels, List<string> bundles, bool missionLevel, bool hideLoadingScreenAutomatically = false)
    {
        m_LoadingCompleteInternal = false;
        float step = 1.0f / levels.Count;
        float halfLoadBar = (missionLevel) ? 0.5f : 1f;

        yield return new WaitForSeconds(PreLoadingPadding);
        if (OnLoadStart != null)
        {
            OnLoadStart();
        }

        AsyncOperation op = null;
        AssetBundleLoadOperation abop = null;

        // An empty bundle name loads the scene through SceneManager; otherwise it goes through
        // AssetBundleManager. The first level replaces the current scenes.
        if (!string.IsNullOrEmpty(bundles[0]))
        {
            abop = AssetBundleManager.LoadLevelAsync(bundles[0], levels[0], false, true);
            while (!abop.IsDone())
            {
                float loadPct = abop.Progress();
                float progress = (((0f * step) + (1f * step) * loadPct) * 100f);
                float fullProgress = (((0f * step) + (1f * step) * loadPct) * halfLoadBar);
                SetLoadingMessage("Loading level data (" + (int)progress + "%)", fullProgress);
                yield return 0;
            }
        }
        else
        {
            op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levels[0], UnityEngine.SceneManagement.LoadSceneMode.Single);
            while (!op.isDone)
            {
                float loadPct = op.progress;
                float progress = (((0f * step) + (1f * step) * loadPct) * 100f);
                float fullProgress = (((0f * step) + (1f * step) * loadPct) * halfLoadBar);
                SetLoadingMessage("Loading level data (" + (int)progress + "%)", fullProgress);
                yield return 0;
            }
        }

        // Later levels are added to the first one, and each one's progress is offset by i slices.
        for (int i = 1; i < levels.Count; ++i)
        {
            // There should always be at least two levels passed to this function.  An early level that
            // should stay loaded and a level we're transitioning to.
            string level = levels[i];
            if (!string.IsNullOrEmpty(bundles[i]))
            {
                abop = AssetBundleManager.LoadLevelAsync(bundles[i], levels[i], true, true);
                while (!abop.IsDone())
                {
                    float loadPct = abop.Progress();
                    float progress = (((i * step) + (1f * step) * loadPct) * 100f);
                    float fullProgress = (((i * step) + (1f * step) * loadPct) * halfLoadBar);
                    SetLoadingMessage("Loading level data (" + (int)progress + "%)", fullProgress);
                    yield return 0;
                }
            }
            else
            {
                op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(level, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                while (!op.isDone)
                {
                    float loadPct = op.progress;
                    float progress = (((i * step) + (1f * step) * loadPct) * 100f);
                    float fullProgress = (((i * step) + (1f * step) * loadPct) * halfLoadBar);
                    SetLoadingMessage("Loading level data (" + (int)progress + "%)", fullProgress);
                    yield return 0;
                }
            }

            {
                // Snaps the bar to the end of this level's slice after its load, so with 4 levels
                // the text reads 50% once level 1 is done.
                float progress = (((i * step) + (1f * step) * 1f) * 100f);
                float fullProgress = (((i * step) + (1f * step) * 1f) * halfLoadBar);
                SetLoadingMessage("Loading level data (" + (int)progress + "%)", fullProgress);
            }

            // After the last level of a mission, its bundle is unloaded and the arms are loaded
            // before OnLoadMission fires. Because this sits inside the loop, a single-level list
            // never reaches it.
            if (i == levels.Count - 1)
            {
                if (missionLevel)
                {
                    AssetBundleManager.UnloadAssetBundle(bundles[i], true, false);

                    ArmsManager.LoadArms(transform, this);

                    while (!ArmsManager.IsLoaded())
                        yield return 0;
                        
                    FlowManager.TriggerEvent(FlowEvent.OnLoadMission);
                }
            }

            // A short pause between levels.
            yield return new WaitForSeconds(0.1f);
        }

        // The front end also loads card images; pct -1 keeps the bar where the loop left it.
        if (!missionLevel)
        {
        	SetLoadingMessage("Loading card pictures", -1f);
            yield return CardDictionary.LoadAllCardImages();
        }

        m_LoadingCompleteInternal = true;

        if (OnLoadComplete != null)
        {
            OnLoadComplete();
        }

        // Auto-hiding is skipped in training mode; otherwise DisableNextFrame lets Update close
        // the screen without the start button.
        if (hideLoadingScreenAutomatically)
        {
            if (MultiplayerManager.Instance == null || !MultiplayerManager.TrainingMode)
            {
                DisableNextFrame = true;
            }
        }
    }

    /// <summary>
    /// Clears the card and sprite caches, then builds the scene list. The lighting scene from the
    /// mission bundle loads first in single mode, then "Common" from the build, then any
    /// per-mission graphics scenes, with the mission scene last. With 2 graphics scenes there are 5
    /// levels and step is 0.2.
    /// </summary>
    public static void LoadMissionLevel(MissionData currentMission, bool forceButton)
    {
        WeaponManager.UnloadUnequippedCustomizationData();

        CardDictionary.Clear();
        SpriteDictionary.Clear(true);

        AssetBundleDatabase.Instance.UnloadBundle("cards_pictures", true);

        StatManager.Instance.OnMissionStart();
        ChallengeManager.Instance.OnMissionStart();
        FlurryAnalytics.FlurryIOS.SetBackgroundSessionEnabled(currentMission.Package.Type == MissionPackage.MissionType.PVP);

        string loadedScenesString = currentMission.Bundle;
        var loadedScenes = new List<string>() { currentMission.LightingScene, "Common" };
        var loadedScenesBundles = new List<string>() { loadedScenesString, string.Empty };

        for (int i = 0; i < currentMission.perMissionGraphicsScenes.Length; ++i)
        {
            loadedScenes.Add(currentMission.perMissionGraphicsScenes[i]);
            loadedScenesBundles.Add(loadedScenesString);
        }

        loadedScenes.Add(currentMission.Scene);
        loadedScenesBundles.Add(loadedScenesString);

        MissionManager.Instance.CurrentMissionStatus.StartedMission = true;

        // Only a PvP mission outside training and without forceButton closes without the start
        // button.
        bool hideLoadingScreenAutomatically = (currentMission.Package.Type == MissionPackage.MissionType.PVP) &&
                                              !MultiplayerManager.TrainingMode && !forceButton;

        LoadLevels(loadedScenes, loadedScenesBundles, true, hideLoadingScreenAutomatically);
    }

    /// <summary>
    /// The sleep timeout and time scale are set even when there is no instance to load with.
    /// </summary>
    public static void LoadLevels(List<string> levels, List<string> bundles, bool missionLevel, bool hideLoadingScreenAutomatically = false)
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Time.timeScale = 1.0f;
        if (!Exists())
            return;

        Activate();
        _Instance.StartCoroutine(_Instance.LoadAllLevels(levels, bundles, missionLevel, hideLoadingScreenAutomatically));
    }

    /// <summary>
    /// "Blank" loads in single mode and then "FrontEnd" loads additively, both from the build.
    /// missionLevel is false, so the bar uses its full range and card images are loaded. The screen
    /// still closes by itself because SetFrontEndLoadingScreen set closeAutomatically.
    /// </summary>
    public static void LoadFrontEnd()
    {
        AssetBundleDatabase.Instance.UnloadBundle("cards_pictures", true);
        SpriteDictionary.Unload(true);
        FlurryAnalytics.FlurryIOS.SetBackgroundSessionEnabled(false);

        MultiplayerManager.FindAndDestroy();

        SetFrontEndLoadingScreen();

        List<string> levels = new List<string>() { "Blank", "FrontEnd" };
        List<string> bundles = new List<string>() { string.Empty, string.Empty };

        LoadLevels(levels, bundles, false);
    }

    /// <summary>
    /// Reinitializes the current mission status and reloads the same mission under the mission
    /// layout, without forcing the start button.
    /// </summary>
    public static void ReloadLevel()
    {
        if (!Exists())
            return;

        if (MissionManager.Instance.CurrentMissionStatus != null)
        {
            MissionManager.Instance.CurrentMissionStatus.Reinitialize();
        }

        SetMissionLoadingScreen();
        MissionData currentMission = MissionManager.Instance.CurrentMission;

        LoadMissionLevel(currentMission, false);
    }

    /// <summary>
    /// Polled by Update while internal completion is false, to pick up a finished debug scene load.
    /// </summary>
    void HandleMissionSceneLoad()
    {
        if (LoadingDebugScenes && DebugScenesLoaded)
        {
            LoadingDebugScenes = false;
            DebugScenesLoaded = false;
            m_LoadingCompleteInternal = true;
        }
    }

    /// <summary>
    /// Sets closeAutomatically so the front-end load finishes without waiting for the start button.
    /// </summary>
    public void CHEAT__ReturnToFrontEnd()
    {
        MultiplayerManager.TrainingMode = false;
        closeAutomatically = true;
        OnboardingController.CHEAT__TurnOffOnboarding();

        LoadFrontEnd();
    }

    /// <summary>
    /// When false, Update shows the start button at completion; when true, it schedules closing.
    /// </summary>
    private bool closeAutomatically;
    /// <summary>
    /// Once both flags are set, closing takes three frames. First the icon's parent is hidden and
    /// either the button is shown or DisableNextFrame is set. Next the black screen is shown with
    /// State at Disabling. Finally the flags are reset and the object is deactivated.
    /// </summary>
    void Update()
    {
        if (m_LoadingCompleteInternal == false)
        {
            HandleMissionSceneLoad();
        }

        if (m_LoadingCompleteInternal == true && State != Status.Disabled && m_LoadingCompleteExternal == true)
        {
            if (DisableNextFrame == true)
            {
                DisableNextFrame = false;
                State = Status.Disabling;
                SetBlackScreen();

                if (LoadingIcon != null)
                {
                    LoadingIcon.gameObject.SetActive(false);
                }
            }
            else if (State == Status.Disabling)
            {
                // After this reset, the next load again needs both the coroutine and LoadingDone
                // before the screen closes.
                m_LoadingCompleteExternal = false;
                m_LoadingCompleteInternal = false;
                HideLoadingScreen();
                State = Status.Disabled;
                _Instance.gameObject.SetActive(false);
            }
            else
            {
                if (LoadingIcon != null)
                    LoadingIcon.transform.parent.gameObject.SetActive(false);
                if (!closeAutomatically && StartButton != null)
                {
                    StartButton.gameObject.SetActive(true);
                }
                else
                {
                    DisableNextFrame = true;
                }
            }
        }

        // The icon spins every frame whatever the state. The speed is in degrees per second, so
        // 180 at 60 frames per second turns it 3 degrees a frame.
        if (LoadingIcon != null)
        {
            float seconds = Time.deltaTime;
            LoadingIcon.transform.Rotate(new Vector3(0f, 0f, seconds * IconRotationSpeed));
        }
    }

    /// <summary>
    /// percent is a fraction: 0.456 displays as "name (45%)" because the cast truncates.
    /// </summary>
    public static void SetOpponentLoadStatus(string name, float percent)
    {
        _Instance.OpponentLoadStatus.text = name + " (" + (int)(percent * 100f) + "%)";
    }

    public static void ClearOpponentLoadStatus()
    {
        _Instance.OpponentLoadStatus.text = string.Empty;
    }
}
