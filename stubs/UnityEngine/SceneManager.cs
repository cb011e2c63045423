// Stand-in for the Unity engine's SceneManager: loaded scenes kept by name (engine scenes hold nothing here), loads applied at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>The stand-in's record of one loaded scene.</summary>
    internal sealed class SceneData
    {
        public string name;
        public bool isLoaded;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A handle to a scene.</summary>
    public struct Scene
    {
        private SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name
        {
            get { return m_Data == null ? null : m_Data.name; }
        }

        /// <summary>-1: the stand-in has no build settings list, like a scene missing from it in Unity.</summary>
        public int buildIndex
        {
            get { return -1; }
        }

        public bool IsValid()
        {
            return m_Data != null;
        }

        public bool isLoaded
        {
            get { return m_Data != null && m_Data.isLoaded; }
        }
    }

    /// <summary>Scene management at run time.</summary>
    public static class SceneManager
    {
        private struct PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static SceneData s_Active;

        /// <summary>Where DontDestroyOnLoad moves root objects; it is not among the loaded scenes.</summary>
        internal static readonly SceneData dontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");

        /// <summary>Raised after a scene has been loaded (the host prints these).</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        /// <summary>The active scene; before any load, the implicit scene new objects go to.</summary>
        internal static SceneData sceneForNewObjects
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData("");
                    s_Active.isLoaded = true;
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(sceneForNewObjects);
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(s_Loaded[index]);
        }

        /// <summary>The loaded scene of that name; an invalid scene where none is loaded.</summary>
        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Find(scene => scene.name == name));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(sceneName, mode, null);
        }

        /// <summary>The load is applied at the end of this frame; the operation is done from the next frame on.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            Queue(sceneName, mode, operation);
            return operation;
        }

        private static void Queue(string sceneName, LoadSceneMode mode, AsyncOperation operation)
        {
            PendingLoad load = new PendingLoad();
            load.name = sceneName;
            load.mode = mode;
            load.operation = operation;
            s_Pending.Add(load);
        }

        /// <summary>The first scene: what was created before it (the implicit scene) becomes its content.</summary>
        internal static void LoadFirst(string sceneName)
        {
            SceneData scene = sceneForNewObjects;
            scene.name = sceneName;
            Time.LevelLoaded();
            RaiseLoaded(scene, LoadSceneMode.Single);
        }

        internal static void ApplyPendingLoads()
        {
            if (s_Pending.Count == 0)
            {
                return;
            }
            PendingLoad[] loads = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (PendingLoad load in loads)
            {
                SceneData scene = new SceneData(load.name);
                scene.isLoaded = true;
                if (load.mode == LoadSceneMode.Single)
                {
                    UnloadAll();
                    s_Active = scene;
                    Time.LevelLoaded();
                }
                s_Loaded.Add(scene);
                if (load.operation != null)
                {
                    load.operation.SetDone();
                }
                RaiseLoaded(scene, load.mode);
            }
        }

        /// <summary>Destroys every root object not under DontDestroyOnLoad and unloads every scene.</summary>
        private static void UnloadAll()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in GameObject.s_All)
            {
                if ((object)go.m_Transform.m_Parent == null && go.m_Scene != dontDestroyOnLoadScene)
                {
                    roots.Add(go);
                }
            }
            foreach (GameObject go in roots)
            {
                Lifecycle.DestroyNow(go);
            }
            SceneData[] unloaded = s_Loaded.ToArray();
            s_Loaded.Clear();
            s_Active = null;
            foreach (SceneData scene in unloaded)
            {
                scene.isLoaded = false;
                if (sceneUnloaded != null)
                {
                    try
                    {
                        sceneUnloaded(new Scene(scene));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static void RaiseLoaded(SceneData scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null)
            {
                return;
            }
            try
            {
                sceneLoaded(new Scene(scene), mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
        }
    }
}
