// Stand-in only (not a Unity API): the player loop the host and the tests drive — reset, configure, start, step one frame, run until a condition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Plays the engine's part: frames, messages, coroutines, destruction and scene loads.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// This stub caps catch-up at 20 fixed steps a frame. Unity instead limits catch-up through
        /// Time.maximumDeltaTime.
        /// </summary>
        private const int k_MaxFixedStepsPerFrame = 20;

        private struct PendingDestroy
        {
            public Object target;
            public float time;
        }

        /// <summary>Scripts whose type has Update, LateUpdate or FixedUpdate.</summary>
        private static readonly List<MonoBehaviour> s_Updated = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }

        internal static void Register(MonoBehaviour behaviour)
        {
            MessageTable table = Messages.Table(behaviour.GetType());
            if (table.Update != null || table.LateUpdate != null || table.FixedUpdate != null)
            {
                s_Updated.Add(behaviour);
            }
        }

        internal static void QueueStart(MonoBehaviour behaviour)
        {
            if (!behaviour.m_StartQueued)
            {
                behaviour.m_StartQueued = true;
                s_StartQueue.Add(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroy pending = new PendingDestroy();
            pending.target = target;
            pending.time = Time.time + delay;
            s_PendingDestroys.Add(pending);
        }

        /// <summary>Sets the paths Application reports and reloads PlayerPrefs from the new folder.</summary>
        public static void Configure(string streamingAssetsPath, string persistentDataPath)
        {
            Application.Configure(streamingAssetsPath, persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>Destroys every object and clears scenes, coroutines, pending work and time.</summary>
        public static void Reset()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in GameObject.s_All)
            {
                if ((object)go.m_Transform.m_Parent == null)
                {
                    roots.Add(go);
                }
            }
            foreach (GameObject go in roots)
            {
                Lifecycle.DestroyNow(go);
            }
            foreach (ScriptableObject asset in ScriptableObject.s_Live.ToArray())
            {
                Lifecycle.DestroyNow(asset);
            }
            GameObject.s_All.Clear();
            s_Updated.Clear();
            s_StartQueue.Clear();
            s_PendingDestroys.Clear();
            CoroutineScheduler.Clear();
            SceneManager.Reset();
            Time.Reset();
            PlayerPrefs.Reload();
            quitRequested = false;
        }

        /// <summary>
        /// Loads the first scene (what already exists becomes its content) and invokes every static
        /// [RuntimeInitializeOnLoadMethod] method of the given assemblies.
        /// </summary>
        public static void Start(string firstScene, params Assembly[] assemblies)
        {
            SceneManager.LoadFirst(firstScene);
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type type in types)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every marked method runs here after the first scene has loaded, whatever
                        // load type the attribute names. Unity runs each one at the point its
                        // RuntimeInitializeLoadType selects, for example before the scene loads.
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        {
                            try
                            {
                                method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One frame: Start, FixedUpdate, Update, coroutines and Invokes, LateUpdate, end-of-frame
        /// coroutines, pending Destroy, pending scene loads; then time advances.
        /// </summary>
        public static void Step()
        {
            RunStarts();

            for (int steps = 0; Time.FixedStepDue() && steps < k_MaxFixedStepsPerFrame; steps++)
            {
                Time.s_InFixedStep = true;
                try
                {
                    SendToUpdated(2);
                    CoroutineScheduler.ResumeFixedUpdate();
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
                Time.AdvanceFixed();
            }

            PendingOperations.Poll();
            SendToUpdated(0);
            CoroutineScheduler.ResumeAfterUpdate();
            SendToUpdated(1);
            CoroutineScheduler.ResumeEndOfFrame();

            // Pending Destroy calls run here only after the end-of-frame coroutines. Unity
            // destroys objects after the current Update loop but before rendering, so ahead of
            // WaitForEndOfFrame.
            DestroyDue();
            SceneManager.ApplyPendingLoads();

            CoroutineScheduler.Compact();
            s_Updated.RemoveAll(b => b.m_Destroyed);
            Time.Advance();
        }

        /// <summary>Steps frames until the condition holds (true) or maxFrames have run (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every script on an active object.</summary>
        public static void SendApplicationMessage(string name, params object[] args)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour && !component.m_Destroyed)
                    {
                        Messages.Send(component, name, args);
                    }
                }
            }
        }

        private static void RunStarts()
        {
            MonoBehaviour[] queue = s_StartQueue.ToArray();
            s_StartQueue.Clear();
            foreach (MonoBehaviour behaviour in queue)
            {
                behaviour.m_StartQueued = false;
                if (behaviour.m_Started || behaviour.m_Destroyed || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                behaviour.m_Started = true;
                IEnumerator routine = Messages.Call(Messages.Table(behaviour.GetType()).Start, behaviour) as IEnumerator;
                if (routine != null && !behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
        }

        /// <summary>0 Update, 1 LateUpdate, 2 FixedUpdate, to started, enabled scripts on active objects.</summary>
        private static void SendToUpdated(int message)
        {
            int count = s_Updated.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour behaviour = s_Updated[i];
                if (!behaviour.m_Started || behaviour.m_Destroyed || !behaviour.enabledFlag || !behaviour.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                MessageTable table = Messages.Table(behaviour.GetType());
                MethodInfo method = message == 0 ? table.Update : message == 1 ? table.LateUpdate : table.FixedUpdate;
                if (method != null)
                {
                    Messages.Call(method, behaviour);
                }
            }
        }

        private static void DestroyDue()
        {
            if (s_PendingDestroys.Count == 0)
            {
                return;
            }
            float now = Time.time;
            PendingDestroy[] pending = s_PendingDestroys.ToArray();
            s_PendingDestroys.Clear();
            foreach (PendingDestroy item in pending)
            {
                if (item.time <= now)
                {
                    Lifecycle.DestroyNow(item.target);
                }
                else if (Object.IsAlive(item.target))
                {
                    s_PendingDestroys.Add(item);
                }
            }
        }
    }
}
