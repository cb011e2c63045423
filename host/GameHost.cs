// The start: plays the engine's part for the game's scripts, as the Unity player would (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AssetBundles;
using GameClient.Localization;
using GameClient.Localization.UI;
using GameClient.UI;
using GameClient.UI.ErrorPopup;
using StubServices;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Sets the engine's paths, starts the web services stand-in, creates the first scene's objects that
/// the scripts read and never create themselves, invokes the [RuntimeInitializeOnLoadMethod] methods
/// and runs frames. The tests reuse it.
/// </summary>
public static class GameHost
{
    public const string k_firstScene = "Boot";
    public const int k_maxFrames = 30 * 60 * 5;

    /// <summary>
    /// The first error or exception the engine logged, in full; null while there is none.
    /// </summary>
    public static string firstError { get; private set; }

    /// <summary>
    /// The first unhandled exception the engine logged, in full; null while there is none.
    /// </summary>
    public static string firstException { get; private set; }

    /// <summary>
    /// The Boot scene's root objects, inactive until the scene is set up.
    /// </summary>
    private static readonly List<GameObject> s_Placed = new List<GameObject>();

    /// <summary>
    /// The boot's error popup (ShadowNetPopups') and its message text.
    /// </summary>
    private static ShadowNetErrorPopup s_ErrorPopup;
    private static LocalizedText s_ErrorMessage;

    /// <summary>
    /// Where the boot's messages go (loading screen and stuck-task texts); null drops them.
    /// </summary>
    public static Action<string> announce;

    /// <summary>
    /// Resets the engine's world and points its paths at the host's data.
    /// </summary>
    public static void Configure(string persistentDataPath = null)
    {
        string streamingAssets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        if (persistentDataPath == null)
        {
            persistentDataPath = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA")
                ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
        }
        Directory.CreateDirectory(persistentDataPath);

        EngineLoop.Reset();
        EngineLoop.Configure(streamingAssets, persistentDataPath);
        firstError = null;
        firstException = null;
        Application.logMessageReceived += OnLogMessage;
    }

    /// <summary>
    /// Starts the web services stand-in on 127.0.0.1 with the given data (the host's ServicesData by
    /// default) and points the scripts' host names at it. Dispose it when done.
    /// </summary>
    public static WebServices StartServices(string dataFolder = null)
    {
        WebServices services = WebServices.Start(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "ServicesData"));
        Environment.SetEnvironmentVariable("ENGINE_HOST_MAP", services.HostMap());
        return services;
    }

    /// <summary>
    /// Loads the first scene with its objects and invokes the [RuntimeInitializeOnLoadMethod] methods.
    /// </summary>
    public static void Boot()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        EngineLoop.Start(k_firstScene, typeof(CoroutineManager).Assembly);
    }

    /// <summary>
    /// Creates the Boot scene's objects each time that scene loads (at the start and on each reboot),
    /// as the engine's scene loader does.
    /// </summary>
    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == k_firstScene)
        {
            CreateBootScene();
            CreateBootFlow();
        }
    }

    /// <summary>
    /// The object of the Boot scene that the startup chain (Startup) waits for.
    /// </summary>
    public static void CreateBootScene()
    {
        new GameObject("AndroidOBBLoader").AddComponent<AndroidOBBLoader>();
    }

    /// <summary>
    /// The objects of the Boot scene that the boot (FlowManager.Start) reads and nothing creates.
    /// </summary>
    public static void CreateBootFlow()
    {
        GameObject stuckTask = Place<StuckTask>("StuckTask");
        GameObject stuckPanel = Child(stuckTask, "Panel");
        Child(stuckPanel, "Text").AddComponent<BootText>();
        SetField(stuckTask.GetComponent<StuckTask>(), "m_panel", stuckPanel);

        GameObject localization = Place<LocalizationLoader>("LocalizationLoader");
        SetField(localization.GetComponent<LocalizationLoader>(), "m_Map", SceneAsset<LocalizationMap>("LocalizationMap"));

        GameObject loading = Place<LoadingScreen>("LoadingScreen");
        LoadingScreen screen = loading.GetComponent<LoadingScreen>();
        screen.LoadingMessage = Child(loading, "LoadingMessage").AddComponent<BootText>();
        screen.id = Child(loading, "Id").AddComponent<Text>();
        screen.OpponentLoadStatus = Child(loading, "OpponentLoadStatus").AddComponent<Text>();
        screen.HiResSplash = Child(loading, "HiResSplash").AddComponent<Image>();
        screen.MatchmakingScreen = Child(loading, "MatchmakingScreen").AddComponent<Image>();
        screen.MissionHandlerImage = Child(loading, "MissionHandlerImage").AddComponent<Image>();
        screen.MissionPreviewImage = Child(loading, "MissionPreviewImage").AddComponent<Image>();
        screen.OpponentFlag = Child(loading, "OpponentFlag").AddComponent<Image>();
        screen.OpponentAvatar = Child(loading, "OpponentAvatar").AddComponent<Image>();
        screen.Visuals = Child(loading, "Visuals");
        screen.SummaryTextBox = Child(loading, "SummaryTextBox");
        screen.StartButton = Child(loading, "StartButton").AddComponent<Button>();
        GameObject bar = Child(loading, "LoadingBar");
        SetField(bar.AddComponent<LoadingBar>(), "m_bar", Child(bar, "Bar").AddComponent<Slider>());
        SetField(bar.GetComponent<LoadingBar>(), "m_message", Child(bar, "Message").AddComponent<Text>());
        screen.m_loadingBar = bar.GetComponent<LoadingBar>();

        GameObject dimmer = Place<PopupDimmer>("PopupDimmer");
        // The game's own class is internal; the engine adds it to the scene by its type, as here.
        Type popupsType = typeof(FlowManager).Assembly.GetType("ShadowNetPopups");
        GameObject popups = Place("ShadowNetPopups", popupsType);
        GameObject errorPopup = Child(popups, "ShadowNetErrorPopup");
        GameObject panel = Child(errorPopup, "Panel");
        panel.SetActive(false);
        GameObject button = Child(panel, "Button");
        s_ErrorPopup = errorPopup.AddComponent<ShadowNetErrorPopup>();
        s_ErrorMessage = Child(panel, "Message").AddComponent<LocalizedText>();
        SetField(s_ErrorPopup, "m_Panel", panel);
        SetField(s_ErrorPopup, "m_MessageText", s_ErrorMessage);
        SetField(s_ErrorPopup, "m_Button", button.AddComponent<Button>());
        SetField(s_ErrorPopup, "m_ButtonText", Child(button, "Text").AddComponent<LocalizedText>());
        SetField(s_ErrorPopup, "m_UrlText", Child(panel, "Url").AddComponent<Text>());
        SetField(s_ErrorPopup, "m_PopupDimmer", dimmer.GetComponent<PopupDimmer>());
        SetField(popups.GetComponent(popupsType), "m_ShadownetPopup", s_ErrorPopup);
        GameObject blocking = Place<BlockingAsyncTaskPopup>("BlockingAsyncTaskPopup");
        SetField(blocking.GetComponent<BlockingAsyncTaskPopup>(), "m_Message", Child(blocking, "Message").AddComponent<Text>());
        SetField(blocking.GetComponent<BlockingAsyncTaskPopup>(), "m_PopupDimmer", dimmer.GetComponent<PopupDimmer>());

        Place<CoroutineStarter>("CoroutineStarter");
        Place<AssetBundleDatabase>("AssetBundleDatabase");
        Place<TimeManager>("TimeManager");
        Place<StatManager>("StatManager").GetComponent<StatManager>().statDataList = SceneAssets<StatData>("Stats");
        // The movement settings register themselves by name as they load (MovementType.OnEnable).
        Place<MovementRepository>("MovementRepository").GetComponent<MovementRepository>().MovementTypes = SceneAssets<MovementType>("MovementTypes");
        Place<ChallengeManager>("ChallengeManager");
        Place<WeaponManager>("WeaponManager");
        Place<ValueManager>("ValueManager");
        AIBotGenerator bots = Place<AIBotGenerator>("AIBotGenerator").GetComponent<AIBotGenerator>();
        // The template AIs of the tiers the tier database holds.
        bots.Tier1TemplateAIs = SceneAssets<MPTrainingAI>("AIBots");
        bots.Tier2TemplateAIs = bots.Tier1TemplateAIs;
        bots.Tier3TemplateAIs = bots.Tier1TemplateAIs;
        Place<PlaytimeTracker>("PlaytimeTracker");
        Place<PrivacyPolicyPopup>("PrivacyPolicyPopup");
        AudioManager audio = Place<AudioManager>("AudioManager").GetComponent<AudioManager>();
        SetField(audio, "m_clipDatabase", ScriptableObject.CreateInstance<AudioClipDatabase>());
        SetField(audio, "m_audioMixer", new AudioMixer());
        SetField(audio, "m_musicMixer", new AudioMixer());
        Place<FlowManager>("FlowManager");

        foreach (GameObject root in s_Placed)
        {
            root.SetActive(true);
        }
        s_Placed.Clear();
    }

    /// <summary>
    /// An asset of the Boot scene: the JSON of its fields in BootScene/, read as the engine reads a bundle.
    /// </summary>
    private static T SceneAsset<T>(string name) where T : ScriptableObject
    {
        AssetBundle assets = AssetBundle.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "BootScene"));
        T asset = (T)assets.LoadAsset(name, typeof(T));
        assets.Unload(false);
        return asset;
    }

    /// <summary>
    /// The assets of the Boot scene in a folder of BootScene/, in the order of their names.
    /// </summary>
    private static List<T> SceneAssets<T>(string folder) where T : ScriptableObject
    {
        string path = Path.Combine(AppContext.BaseDirectory, "BootScene", folder);
        AssetBundle assets = AssetBundle.LoadFromFile(path);
        List<string> files = new List<string>(Directory.GetFiles(path));
        files.Sort(StringComparer.Ordinal);
        List<T> list = files.ConvertAll(file => (T)assets.LoadAsset(Path.GetFileName(file), typeof(T)));
        assets.Unload(false);
        return list;
    }

    /// <summary>
    /// A root object of the scene with the component, its fields as the scene holds them (the JSON of
    /// its fields in BootScene/, where there is one), left inactive until the whole scene is set up, so
    /// that Awake sees them, as after the engine's scene loader.
    /// </summary>
    private static GameObject Place<T>(string name) where T : Component
    {
        return Place(name, typeof(T));
    }

    private static GameObject Place(string name, Type type)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Component component = go.AddComponent(type);
        string fields = Path.Combine(AppContext.BaseDirectory, "BootScene", name + ".json");
        if (File.Exists(fields))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(fields), component);
        }
        s_Placed.Add(go);
        return go;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Sets a private serialized field that refers to another object, as the engine's scene loader does.
    /// </summary>
    private static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Whether the boot shows the privacy policy popup and waits for the player to accept it.
    /// </summary>
    public static bool IsWaitingForPrivacyPolicy()
    {
        return PrivacyPolicyPopup.Instance != null && PrivacyPolicyPopup.Instance.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The message of the error popup the boot shows and waits on; null while none is shown.
    /// </summary>
    public static string ShownError()
    {
        return s_ErrorPopup != null && s_ErrorPopup.isShowing ? s_ErrorMessage.text : null;
    }

    public static bool IsSceneLoaded(string name)
    {
        return SceneManager.GetSceneByName(name).isLoaded;
    }

    private static void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            firstError = firstError ?? condition + "\n" + stackTrace;
        }
        if (type == LogType.Exception)
        {
            firstException = firstException ?? condition + "\n" + stackTrace;
        }
    }
}

/// <summary>
/// A UI text of the Boot scene whose new lines (loading screen and stuck-task messages) go to
/// GameHost.announce.
/// </summary>
public class BootText : Text
{
    public override string text
    {
        get { return base.text; }
        set
        {
            string old = base.text;
            base.text = value;
            if (GameHost.announce == null || value == null)
            {
                return;
            }
            List<string> shown = new List<string>(old.Split('\n'));
            foreach (string line in value.Split('\n'))
            {
                if (line.Length > 0 && !shown.Contains(line))
                {
                    GameHost.announce(line);
                }
            }
        }
    }
}
