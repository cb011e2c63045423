// The start: plays the engine's part for the game's scripts, as the Unity player would (see README.md).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sets the engine's paths, creates the first scene's objects that the scripts read and never create
/// themselves, invokes the [RuntimeInitializeOnLoadMethod] methods and runs frames. The tests reuse it.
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
    /// Loads the first scene with its objects and invokes the [RuntimeInitializeOnLoadMethod] methods.
    /// </summary>
    public static void Boot()
    {
        EngineLoop.Start(k_firstScene, typeof(CoroutineManager).Assembly);
        CreateBootScene();
    }

    /// <summary>
    /// The objects of the Boot scene that the scripts read and nothing creates.
    /// </summary>
    public static void CreateBootScene()
    {
        new GameObject("AndroidOBBLoader").AddComponent<AndroidOBBLoader>();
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
